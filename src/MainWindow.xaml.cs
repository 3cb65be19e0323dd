using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WpfScreenCapture
{
	public partial class MainWindow : Window
	{
		private int maxImgPool = 50;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public MainWindow()
		{
			InitializeComponent();
			imgScreen.Visibility = Visibility.Hidden;
			base.Topmost = true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			base.WindowStartupLocation = WindowStartupLocation.Manual;
			base.Left = 5.0;
			base.Top = 10.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BtnCapture_Click(object sender, RoutedEventArgs e)
		{
			Hide();
			ShowCaptureWnd(false);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BtnCaptureAndEdit_Click(object sender, RoutedEventArgs e)
		{
			Hide();
			ShowCaptureWnd(true);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ShowCaptureWnd(bool cutImageEdit)
		{
			WindowScreen windowScreen = new WindowScreen();
			windowScreen.BitmapScreen = ImageHelper.GetScreenSnapshot();
			windowScreen.CutImageEdit = cutImageEdit;
			windowScreen.ImgCutType = ((radioStaticCut.IsChecked!=true) ? EN_ImgCutType.动态 : EN_ImgCutType.静态);
			windowScreen.ShowDialog();
			if (windowScreen.BitmapSourceCut != null)
			{
				imgScreen.Source = windowScreen.BitmapSourceCut;
				Clipboard.SetImage(windowScreen.BitmapSourceCut);
				ListBoxImgInfo newItem = new ListBoxImgInfo
				{
					ImgSource = windowScreen.BitmapSourceCut
				};
				listboxImgCut.Items.Insert(0, newItem);
				while (listboxImgCut.Items.Count > maxImgPool)
				{
					listboxImgCut.Items.RemoveAt(listboxImgCut.Items.Count - 1);
				}
			}
			base.Visibility = Visibility.Visible;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BtnCaptureNotHideWnd_Click(object sender, RoutedEventArgs e)
		{
			ShowCaptureWnd(false);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Window_MouseDown(object sender, MouseButtonEventArgs e)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Window_MouseUp(object sender, MouseButtonEventArgs e)
		{
			ReleaseMouseCapture();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void StackPanel_MouseDown(object sender, MouseButtonEventArgs e)
		{
			if (e.LeftButton == MouseButtonState.Pressed)
			{
				DragMove();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void TxtMinimize_MouseDown(object sender, MouseButtonEventArgs e)
		{
			base.WindowState = WindowState.Minimized;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
		{
			Close();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ListboxImgCut_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (listboxImgCut.SelectedItem is ListBoxImgInfo listBoxImgInfo)
			{
				Clipboard.SetImage(listBoxImgInfo.ImgSource);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BtnShowImgList_Click(object sender, RoutedEventArgs e)
		{
			if (listboxImgCut.Visibility == Visibility.Visible)
			{
				listboxImgCut.Visibility = Visibility.Hidden;
			}
			else
			{
				listboxImgCut.Visibility = Visibility.Visible;
			}
		}
	}
}
