/*
 * Holds the display density used for device-pixel conversion and moves pictures between WPF and
 * GDI+. ScreenDpi is shared static state, 96 by 96 until set. It is read by PxToPix and by
 * CutImage, which stamps it on its crops. CutImage copies a pixel rectangle into a new
 * BitmapSource, ImageSourceToBitmap copies WPF pixels into a GDI+ Bitmap, and BitmapToBitmapImage
 * goes back through an in-memory BMP.
 */
using System.IO;
using System.Drawing;
using System.Windows;
using System.Windows.Media;
using System.Windows.Interop;
using System.Drawing.Drawing2D;
using System.Windows.Media.Imaging;
using System.Drawing.Imaging;

namespace WpfScreenCapture
{
    public static class SystemUtils
    {
        #region ScreenDpi

        /// <summary>
        /// At 96 dpi PxToPix returns its input truncated, unchanged in scale.
        /// </summary>
        private static Dpi _screenDpi = new Dpi { X = 96, Y = 96 };

        public static Dpi ScreenDpi 
        {
            get
            {
                return _screenDpi;
            }
            set
            {
                _screenDpi = value;
            }
        }

        public static int PxToPix(Dpi dpi, double px)
        {
            // Only the horizontal density is used. For example, 100 px at 144 dpi gives 100 / 96 *
            // 144 = 150; fractions are truncated toward zero.
            return (int)(px / 96.0 * dpi.X);
        }

        public static int PxToPix(double px)
        {
            // Uses the shared ScreenDpi.
            return PxToPix(ScreenDpi, px);
        }

        #endregion

        public static BitmapSource CutImage(BitmapSource bitmapSource, Int32Rect cut)
        {
            // Bytes per row of the crop: 32 bits per pixel over a width of 10 gives 40.
            int stride = bitmapSource.Format.BitsPerPixel * cut.Width / 8;
            byte[] image = new byte[cut.Height * stride];

            // The cut rectangle must lie within the source, or CopyPixels throws.
            bitmapSource.CopyPixels(cut, image, stride, 0);

            // Stamps ScreenDpi rather than the source's own density, and labels the pixels as
            // Bgr32.
            return BitmapSource.Create(cut.Width, cut.Height, ScreenDpi.X, ScreenDpi.Y, PixelFormats.Bgr32, null, image, stride);
        }

        public static Bitmap ImageSourceToBitmap(ImageSource imageSource)
        {
            // The cast throws InvalidCastException for any ImageSource that is not a BitmapSource.
            BitmapSource m = new FormatConvertedBitmap((BitmapSource)imageSource, PixelFormats.Pbgra32, null, 0); //WPF类型的Bitmap

            Bitmap bmp = new Bitmap( m.PixelWidth,  m.PixelHeight, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
            System.Drawing.Imaging.BitmapData data = bmp.LockBits(new System.Drawing.Rectangle(System.Drawing.Point.Empty, bmp.Size), System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
            // Int32Rect.Empty copies the whole source, converted above to the bitmap's premultiplied
            // 32-bit layout, into the locked bitmap memory, using GDI+'s stride.
            m.CopyPixels(Int32Rect.Empty, data.Scan0, data.Height * data.Stride, data.Stride);
            bmp.UnlockBits(data);

            return bmp;
        }

        public static BitmapImage BitmapToBitmapImage(Bitmap bitmap)
        {
            using (var memory = new MemoryStream())
            {
                bitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Bmp);
                memory.Position = 0;

                var bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                // OnLoad decodes everything during EndInit, so the MemoryStream can be disposed
                // when the using block ends. Freeze makes the result immutable and usable from
                // other threads.
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.StreamSource = memory;
                bitmapImage.EndInit();
                bitmapImage.Freeze();

                return bitmapImage;
            }
        }
    }
}
