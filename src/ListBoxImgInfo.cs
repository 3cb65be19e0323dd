using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media.Imaging;

namespace WpfScreenCapture
{
	public class ListBoxImgInfo
	{
		private BitmapSource imgSource;

		public BitmapSource ImgSource
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return imgSource;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				imgSource = value;
			}
		}
	}
}
