/*
 * Wraps one captured BitmapSource as an item for the main window's capture history list.
 */
using System.Windows;
using System.Windows.Media.Imaging;

namespace WpfScreenCapture
{
	public class ListBoxImgInfo
	{
		private BitmapSource imgSource;

		public BitmapSource ImgSource
		{
			get
			{
				return imgSource;
			}
			set
			{
				imgSource = value;
			}
		}
	}
}
