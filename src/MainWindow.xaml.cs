/*
 * Runs the small always-on-top launcher window: each capture button snapshots the whole desktop,
 * hands it to a modal WindowScreen, and collects the cut image it returns. Each result is shown,
 * copied to the clipboard and kept in a newest-first history list capped at maxImgPool entries;
 * selecting a history item copies it to the clipboard again.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WpfScreenCapture
{
	public partial class MainWindow : Window
	{
		/// <summary>
		/// Upper bound on history items; once a 51st is inserted at the front, the oldest at the
		/// end is removed.
		/// </summary>
		private int maxImgPool = 50;

		public MainWindow()
		{
			InitializeComponent();
			imgScreen.Visibility = Visibility.Hidden;
			Topmost = true;
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			WindowStartupLocation = WindowStartupLocation.Manual;
			Left = 5.0;
			Top = 10.0;
		}

		private void BtnCapture_Click(object sender, RoutedEventArgs e)
		{
			Hide();
			ShowCaptureWnd(false);
		}

		private void BtnCaptureAndEdit_Click(object sender, RoutedEventArgs e)
		{
			Hide();
			ShowCaptureWnd(true);
		}

		private void ShowCaptureWnd(bool cutImageEdit)
		{
			WindowScreen windowScreen = new WindowScreen();
			windowScreen.BitmapScreen = ImageHelper.GetScreenSnapshot();
			windowScreen.CutImageEdit = cutImageEdit;
			// IsChecked is nullable, so both false and null select 动态.
			windowScreen.ImgCutType = ((radioStaticCut.IsChecked!=true) ? EN_ImgCutType.动态 : EN_ImgCutType.静态);
			// ShowDialog blocks until the capture window closes; a null BitmapSourceCut leaves
			// image, clipboard and history unchanged.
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
			// Restores the window hidden by the button handlers.
			Visibility = Visibility.Visible;
		}

		private void BtnCaptureNotHideWnd_Click(object sender, RoutedEventArgs e)
		{
			// No Hide here, so this window is still on screen when the snapshot is taken.
			ShowCaptureWnd(false);
		}

		private void Window_MouseDown(object sender, MouseButtonEventArgs e)
		{
		}

		private void Window_MouseUp(object sender, MouseButtonEventArgs e)
		{
			ReleaseMouseCapture();
		}

		private void StackPanel_MouseDown(object sender, MouseButtonEventArgs e)
		{
			if (e.LeftButton == MouseButtonState.Pressed)
			{
				DragMove();
			}
		}

		private void TxtMinimize_MouseDown(object sender, MouseButtonEventArgs e)
		{
			WindowState = WindowState.Minimized;
		}

		private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
		{
			Close();
		}

		private void ListboxImgCut_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (listboxImgCut.SelectedItem is ListBoxImgInfo listBoxImgInfo)
			{
				Clipboard.SetImage(listBoxImgInfo.ImgSource);
			}
		}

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
