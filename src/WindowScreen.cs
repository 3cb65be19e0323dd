/*
 * A full-screen WPF window shows a screenshot, lets the user drag one rectangle over it and crops
 * that area into BitmapSourceCut, converting the selection from WPF logical units to physical
 * pixels. Window_Loaded displays BitmapScreen and measures where imgScreen sits inside gridMain.
 * The mouse handlers on imgScreen then draw the selection and size the cover grids, and the first
 * mouse-up ends the selection. In 动态 mode a fresh snapshot is taken at release. When CutImageEdit
 * is true, red arrows and text boxes can be added on canvasEdit, which is rendered back into the
 * result. A BitmapSourceCut of null after Close signals cancel or an empty selection.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using YiYan127.WPF.Arrows;
using System.IO;

namespace WpfScreenCapture
{
    /// <summary>
    /// WindowScreen.xaml 的交互逻辑
    /// </summary>
    public partial class WindowScreen : Window
    {
        /// <summary>
        ///  原始截屏
        /// </summary>
        private System.Drawing.Bitmap m_BitmapScreen = null;
        /// <summary>
        /// Must be set before the window loads, because Window_Loaded converts it into imgScreen's
        /// source.
        /// </summary>
        public System.Drawing.Bitmap BitmapScreen
        {
            get { return m_BitmapScreen; }
            set { m_BitmapScreen = value; }
        }

        /// <summary>
        /// The constructor resets this to 动态, so callers must assign another mode after
        /// construction and before Loaded.
        /// </summary>
        public EN_ImgCutType ImgCutType = EN_ImgCutType.动态;
        /// <summary>
        /// Offset of imgScreen's origin within gridMain, measured once at load; MouseMove adds it
        /// to image-relative points to position the cover grids.
        /// </summary>
        double xDelta_OuterToImgScreen = 0;
        double yDelta_OuterToImgScreen = 0;

        Point _startPoint;//记录鼠标按下位置(相对 gridMain)

        bool _isMouseDown = false;//记录鼠标是否按下
        /// <summary>
        /// Set at the first mouse-up and never cleared, so each window takes exactly one selection
        /// and later presses on imgScreen are ignored.
        /// </summary>
        bool _isCutOver = false;//标记截屏是否结束

        private BitmapSource m_BitmapSourceCut = null;
        /// <summary>
        /// Read by the caller after Close; null means Escape, cancel or a selection that rounded to
        /// zero size.
        /// </summary>
        public BitmapSource BitmapSourceCut
        {
            get { return m_BitmapSourceCut; }
            set { m_BitmapSourceCut = value; }
        }
        bool m_CutImageEdit = false;
        /// <summary>
        /// When true, mouse-up keeps the window open for editing instead of closing at once.
        /// </summary>
        public bool CutImageEdit
        {
            get { return m_CutImageEdit; }
            internal set { m_CutImageEdit = value; }
        }
        /// <summary>
        /// Built from two points taken relative to imgScreen, so it is in imgScreen's logical units
        /// until GetCutRect scales it.
        /// </summary>
        Rect _rectImgCut;//保存截屏范围(相对 gridMain)

        bool _isMouseDownInCutImg = false;//记录鼠标是否在截屏图像内按下

        public WindowScreen()
        {

            ImgCutType = EN_ImgCutType.动态;
            InitializeComponent();
            stackEdit.Visibility = Visibility.Collapsed;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Cached for GetGridCutImgPngData, which renders at this DPI.
            SystemUtils.ScreenDpi = GetDpiFromVisual(this);

            imgScreen.Source = ImageHelper.ToBitmapSource(BitmapScreen);

            // Forces layout so the two mouse positions below are measured against imgScreen's
            // final placement.
            this.imgScreen.UpdateLayout();


            var mouse = Mouse.GetPosition(imgScreen);//鼠标位置(相对 imgScreen)

            var mouse_Outer = Mouse.GetPosition(gridMain);//鼠标位置(相对 Window, 包括标题栏)

            // Both positions describe the same mouse point, so their difference is imgScreen's
            // offset: (110,60) in gridMain and (100,50) in imgScreen give (10,10).
            xDelta_OuterToImgScreen = mouse_Outer.X - mouse.X;
            yDelta_OuterToImgScreen = mouse_Outer.Y - mouse.Y;

            this.gridMain.Background = Brushes.Transparent;

            // In 动态 mode the preloaded screenshot is barely visible, and mouse-up takes a new
            // snapshot, so the cut shows the screen at release time.
            if (ImgCutType == EN_ImgCutType.动态)
            {
                //图片透明度起作用，但显示为全黑屏
                imgScreen.Opacity = 0.0001;
            }

        }

        private void ImgScreen_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (_isCutOver)
            {
                return;
            }

            this._isMouseDown = true;
            // Stored in the same imgScreen space as MouseMove's points, so _rectImgCut needs no
            // conversion.
            this._startPoint = e.GetPosition(this.imgScreen);

            // Capture keeps MouseMove and MouseUp arriving even if the drag leaves imgScreen.
            imgScreen.CaptureMouse();
        }

        private void ImgScreen_MouseMove(object sender, MouseEventArgs e)
        {
            if (!_isMouseDown)
            {
                return;
            }

            if (_isCutOver)
            {
                return;
            }

            Point mouse = e.GetPosition(imgScreen);//鼠标位置(相对 imgScreen)
            Point mouseSelect = e.GetPosition(borderSelect);//鼠标位置(相对 borderSelect)

            //gridMain内偏移量
            double delta_x = xDelta_OuterToImgScreen;
            double delta_y = yDelta_OuterToImgScreen;

            this._rectImgCut = ImageHelper.ToRect(mouse, _startPoint);//保存截屏范围(相对 gridMain)
            // The same rectangle shifted by the load-time offset; its Top and Left size the top
            // and left cover grids.
            Rect rectOuter = ImageHelper.ToRect(new Point(mouse.X + delta_x, mouse.Y + delta_y), new Point(_startPoint.X + delta_x, _startPoint.Y + delta_y));//截取区域(相对 Window, 包括标题栏)

            // Absolute differences give a positive size whichever direction the drag goes.
            borderSelect.Width = Math.Abs(this._startPoint.X - mouse.X);
            borderSelect.Height = Math.Abs(this._startPoint.Y - mouse.Y);
            borderSelect.Visibility = Visibility.Visible;

            //these are coverXXX size
            gridCoverTop.Height = rectOuter.Top;
            gridCoverLeft.Width = rectOuter.Left;

            // Size is shown in physical pixels: at 144 DPI a 200 x 100 logical drag reports about
            // 300 x 150, subject to PxToPix rounding.
            Int32Rect rectCut = GetCutRect(_rectImgCut);
            this.txtCutInfo.Text = string.Format("{0} x {1}", rectCut.Width, rectCut.Height);
        }

        private async void ImgScreen_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (_isCutOver)
            {
                return;
            }

            // Set before the await so a repeated mouse-up during the delay returns immediately.
            this._isCutOver = true;

            this._isMouseDown = false;
            this.txtTip.Visibility = Visibility.Hidden;
            imgScreen.ReleaseMouseCapture();


            if (this.ImgCutType == EN_ImgCutType.动态)
            {
                // Hiding gridMain and yielding briefly lets the hide take effect before
                // GetScreenSnapshot runs.
                this.gridMain.Visibility = Visibility.Hidden;
                await Task.Delay(26);

                // GetBitmapCut crops whatever imgScreen.Source holds, so replacing it here makes
                // the cut come from this new snapshot.
                this.imgScreen.Source = ImageHelper.ToBitmapSource(ImageHelper.GetScreenSnapshot());

                BitmapSourceCut = GetBitmapCut();
                // Null means the selection rounded to zero width or height, as after a click
                // without a drag; the window closes with no result.
                if (BitmapSourceCut == null)
                {
                    this.Close();
                    return;
                }
                this.canvasEdit.Width = BitmapSourceCut.Width;
                this.canvasEdit.Height = BitmapSourceCut.Height;
                this.gridMain.Visibility = Visibility.Visible;
            }
            else
            {
                BitmapSourceCut = GetBitmapCut();
                if (BitmapSourceCut == null)
                {
                    this.Close();
                    return;
                }
                this.canvasEdit.Width = BitmapSourceCut.Width;
                this.canvasEdit.Height = BitmapSourceCut.Height;

            }

            // In edit mode the cut becomes the first child of canvasEdit, so arrows and text added
            // later draw above it.
            if (CutImageEdit)
            {
                System.Windows.Controls.Image img1 = new System.Windows.Controls.Image();
                img1.Source = BitmapSourceCut;
                this.canvasEdit.Children.Add(img1);

                this.stackEdit.Visibility = Visibility.Visible;
            }
            else
            {
                this.Close();
            }

        }

        private BitmapSource GetBitmapCut()
        {
            BitmapSource bitmapScreen = this.imgScreen.Source as BitmapSource;


            Int32Rect rectCutPhys = GetCutRect(_rectImgCut);
            // A click without a drag, or one under a physical pixel, gives zero here and yields
            // null.
            if (rectCutPhys.Width == 0 || rectCutPhys.Height == 0)
            {
                return null;
            }

            return SystemUtils.CutImage(bitmapScreen, rectCutPhys);//改用物理分辨率截屏
        }

        /// <summary>
        /// 根据 Wpf 逻辑分辨率的 Rect 计算出 物理分辨率的 Int32Rect
        /// </summary>
        /// <param name="wpfRect">WPF中基于逻辑分辨率的 Rect</param>
        public Int32Rect GetCutRect(Rect wpfRect)
        {
            // DPI is read from the window on every call and is 96 per axis if it has no
            // presentation source.
            Dpi dpi = GetDpiFromVisual(this);

            int iX, iY, iWidth, iHeight;
            iX = SystemUtils.PxToPix(dpi, wpfRect.X);
            iY = SystemUtils.PxToPix(dpi, wpfRect.Y);
            iWidth = SystemUtils.PxToPix(dpi, wpfRect.Width);
            iHeight = SystemUtils.PxToPix(dpi, wpfRect.Height);

            return new Int32Rect(iX, iY, iWidth, iHeight);
        }

        /// <summary>
        /// 获取当前 Dpi
        /// </summary>
        public static Dpi GetDpiFromVisual(Visual visual)
        {
            var source = PresentationSource.FromVisual(visual);
            double dpiX = 96.0, dpiY = 96.0;
            // M11 and M22 are the device scale factors, so 150% scaling gives 96 × 1.5 = 144.
            if (source?.CompositionTarget != null)
            {
                dpiX = 96.0 * source.CompositionTarget.TransformToDevice.M11;
                dpiY = 96.0 * source.CompositionTarget.TransformToDevice.M22;
            }

            return new Dpi(dpiX, dpiY);
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Cleared before Close so the caller sees a cancel even if a cut was already made.
                this.BitmapSourceCut = null;
                this.Close();
            }
        }

        private void RadioArrow_Click(object sender, RoutedEventArgs e)
        {

        }

        private void RadioText_Click(object sender, RoutedEventArgs e)
        {

        }

        private void RadioClose_Click(object sender, RoutedEventArgs e)
        {
            // Renders the edited canvas to PNG and decodes it back, so arrows and text become part
            // of the returned bitmap.
            var bmsaves = ImageHelper.ToBitmapSource(GetGridCutImgPngData());
            BitmapSourceCut = bmsaves;
            this.Close();
        }

        private void ImgCut_MouseDown(object sender, MouseButtonEventArgs e)
        {
            _isMouseDownInCutImg = true;

            var mouse = e.GetPosition(canvasEdit);

            // Starts a zero-length arrow at the click point, which MouseMove then stretches.
            if (radioArrow.IsChecked == true)
            {
                _drawArrowLine = new ArrowLine();
                _drawArrowLine.Stroke = Brushes.Red;
                _drawArrowLine.StrokeThickness = 2;
                _drawArrowLine.StartPoint = mouse;
                _drawArrowLine.EndPoint = mouse;

                canvasEdit.Children.Add(_drawArrowLine);
            }
            if (radioText.IsChecked == true)
            {
                // A default Thickness is all zeros, so the text box is placed exactly at the click
                // point.
                var margin = new Thickness();

                TextBox tb = new TextBox();
                tb.Foreground = Brushes.Red;

                tb.HorizontalAlignment = HorizontalAlignment.Left;
                tb.VerticalAlignment = VerticalAlignment.Top;
                tb.SetValue(Canvas.LeftProperty, mouse.X + margin.Left);
                tb.SetValue(Canvas.TopProperty, mouse.Y + margin.Top);
                tb.Padding = new Thickness(3);

                tb.MinWidth = 30;
                tb.AcceptsReturn = true;

                canvasEdit.Children.Add(tb);
                // Unchecked after one box so the next click does not add another.
                radioText.IsChecked = false;
            }
        }

        /// <summary>
        /// Arrow being dragged: set on mouse-down and cleared on mouse-up, so moves after release
        /// leave it alone.
        /// </summary>
        ArrowLine _drawArrowLine;

        private void ImgCut_MouseMove(object sender, MouseEventArgs e)
        {
            var mouse = e.GetPosition(canvasEdit);

            if (_isMouseDownInCutImg)
            {
                if (radioArrow.IsChecked == true && _drawArrowLine != null)
                {
                    var margin = this.canvasEdit.Margin;

                    _drawArrowLine.EndPoint = new Point(mouse.X + margin.Left, mouse.Y + margin.Top);

                }
            }
        }

        private void ImgCut_MouseUp(object sender, MouseButtonEventArgs e)
        {
            _isMouseDownInCutImg = false;
            this._drawArrowLine = null;
        }

        /// <summary>
        /// 获取编辑图片
        /// </summary>
        private byte[] GetGridCutImgPngData()
        {
            // Pixel size of the canvas, combined with the ScreenDpi cached at load so the render
            // matches physical resolution.
            int iWidth = SystemUtils.PxToPix(canvasEdit.ActualWidth);
            int iHeight = SystemUtils.PxToPix(canvasEdit.ActualHeight);

            RenderTargetBitmap bmp = new RenderTargetBitmap(iWidth, iHeight, SystemUtils.ScreenDpi.X, SystemUtils.ScreenDpi.Y, PixelFormats.Default);
            // Renders canvasEdit with all of its children: the cut image, the arrows and the text
            // boxes.
            bmp.Render(canvasEdit);

            BitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bmp));

            byte[] data = null;
            using (MemoryStream stream = new MemoryStream())
            {
                encoder.Save(stream);
                // The encoded PNG is copied out before the stream is disposed.
                data = stream.ToArray();
            }

            return data;
        }

        private void RadioCancel_Click(object sender, RoutedEventArgs e)
        {
            // Same cancel signal as Escape: no result, whatever was cut or drawn.
            this.BitmapSourceCut = null;
            this.Close();
        }
    }

    /// <summary>
    /// Wpf与到像素的比例
    /// </summary>
    public struct Dpi
    {
        /// <summary>
        /// Dots per inch on each axis; 96 means no scaling.
        /// </summary>
        public Dpi(double x, double y)
        {
            this.X = x;
            this.Y = y;
        }

        /// <summary>
        /// 水平比例
        /// </summary>
        public double X { get; set; }

        /// <summary>
        /// 垂直比例
        /// </summary>
        public double Y { get; set; }
    }

}
