/*
 * Converts capture and seal images between GDI+ Bitmaps, encoded byte arrays and frozen WPF
 * BitmapSources, and supplies the full-desktop snapshot and the selection-rectangle math. Most WPF
 * conversions pass through a PNG byte array decoded by ImageSourceConverter, while
 * ToBitmapSourceFast2 copies locked pixel memory instead. Non-PNG seal data is decoded, has
 * near-white keyed out, and is re-encoded as PNG.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace WpfScreenCapture
{
	internal class ImageHelper
	{
		/// <summary>
		/// The MemoryStream is left open because GDI+ reads from it for the returned Bitmap's
		/// lifetime.
		/// </summary>
		public static Bitmap ToBitmap(byte[] imageData)
		{
			return (Bitmap)Image.FromStream(new MemoryStream(imageData));
		}

		/// <summary>
		/// Keys out (255,255,255), (254,254,254) and (253,253,253) in place and returns the same
		/// instance.
		/// </summary>
		public static Bitmap AdjustSealBitmapFile(Bitmap bitmap)
		{
			for (int i = 0; i < 3; i++)
			{
				System.Drawing.Color transparencyKey = System.Drawing.Color.FromArgb(255 - i, 255 - i, 255 - i);
				bitmap.MakeTransparent(transparencyKey);
			}
			return bitmap;
		}

		public static byte[] GetBitmapPngData(Bitmap bitmap)
		{
			using (MemoryStream memoryStream = new MemoryStream())
			{
				bitmap.Save(memoryStream, ImageFormat.Png);
				return memoryStream.ToArray();
			}
		}

		public static BitmapSource SealDataToBitmapSource(byte[] imageData, bool isPng)
		{
			if (isPng)
			{
				return ToBitmapSource(imageData);
			}
			// Paths are relative to the current directory; if Seal is missing, WriteAllBytes
			// throws before conversion.
			File.WriteAllBytes("Seal/json_sealdata.bmp", imageData);
			Bitmap bitmap = ToBitmap(imageData);
			AdjustSealBitmapFile(bitmap);
			byte[] bitmapPngData = GetBitmapPngData(bitmap);
			File.WriteAllBytes("Seal/json_sealdata_adjust.png", bitmapPngData);
			return ToBitmapSource(bitmapPngData);
		}

		public static BitmapSource ToBitmapSource(byte[] imageData)
		{
			return ToBitmapSourceNew(imageData);
		}

		/// <summary>
		/// Any GDI+ format besides these four throws, so ToBitmapSourceFast2 fails for such
		/// bitmaps.
		/// </summary>
		private static System.Windows.Media.PixelFormat ToWPFImageFormats(System.Drawing.Imaging.PixelFormat pixelFormat)
		{
			if (pixelFormat == System.Drawing.Imaging.PixelFormat.Format24bppRgb)
			{
				return System.Windows.Media.PixelFormats.Bgr24;
			}
			if (pixelFormat == System.Drawing.Imaging.PixelFormat.Format32bppRgb)
			{
				return System.Windows.Media.PixelFormats.Bgr32;
			}
			if (pixelFormat == System.Drawing.Imaging.PixelFormat.Format32bppArgb)
			{
				return System.Windows.Media.PixelFormats.Bgra32;
			}
			if (pixelFormat == System.Drawing.Imaging.PixelFormat.Format8bppIndexed)
			{
				return System.Windows.Media.PixelFormats.Indexed8;
			}
			throw new Exception("不支持的格式");
		}

		public static BitmapSource ToBitmapSourceNew(byte[] imageData)
		{
			BitmapSource bitmapSource = new ImageSourceConverter().ConvertFrom(imageData) as BitmapSource;
			bitmapSource.Freeze();
			return bitmapSource;
		}

		public static BitmapSource ToBitmapSource(System.Drawing.Bitmap bitmap)
		{
			return ToBitmapSourceNew(GetBitmapPngData(bitmap));
		}

		public static BitmapSource ToBitmapSourceFast2(Bitmap bitmap)
		{
			// Locking in the bitmap's own format keeps the byte layout matching the chosen WPF
			// format; a 100x50 32bppArgb bitmap has stride 400, so 20000 bytes are copied.
			BitmapData bitmapData = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, bitmap.PixelFormat);
			try
			{
				System.Windows.Media.PixelFormat pixelFormats = ToWPFImageFormats(bitmap.PixelFormat);
				BitmapPalette palette = (pixelFormats == System.Windows.Media.PixelFormats.Indexed8) ? new BitmapPalette(bitmap.Palette.Entries.Select(c => System.Windows.Media.Color.FromArgb(c.A, c.R, c.G, c.B)).ToList()) : null;
				BitmapSource result = BitmapSource.Create(bitmapData.Width, bitmapData.Height, bitmap.HorizontalResolution, bitmap.VerticalResolution, pixelFormats, palette, bitmapData.Scan0, bitmapData.Stride * bitmapData.Height, bitmapData.Stride);
				return result;
			}
			finally
			{
				// BitmapSource.Create has already copied the buffer, so the result stays valid
				// after unlocking.
				bitmap.UnlockBits(bitmapData);
			}
		}

		public static ImageSource FromFile(string fileName)
		{
			BitmapImage bitmapImage = new BitmapImage();
			using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
			{
				bitmapImage.BeginInit();
				// OnLoad reads the whole file during EndInit, so the stream can close while the
				// image stays usable.
				bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
				bitmapImage.StreamSource = fileStream;
				bitmapImage.EndInit();
			}
			bitmapImage.Freeze();
			return bitmapImage;
		}

		public static Bitmap GetScreenSnapshot()
		{
			System.Drawing.Rectangle virtualScreen = System.Windows.Forms.SystemInformation.VirtualScreen;
			Bitmap bitmap = new Bitmap(virtualScreen.Width, virtualScreen.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			using (Graphics graphics = Graphics.FromImage(bitmap))
			{
				// The virtual screen spans all monitors and may start at a negative X, e.g. -1920,
				// which is copied to bitmap column 0.
				graphics.CopyFromScreen(virtualScreen.X, virtualScreen.Y, 0, 0, virtualScreen.Size, CopyPixelOperation.SourceCopy);
			}
			return bitmap;
		}

		public static System.Windows.Rect ToRect(System.Windows.Point pt1, System.Windows.Point pt2)
		{
			// The corner is clamped to zero but the size keeps the full distance: (-10,20) and
			// (30,5) give origin (0,5), size 40x15.
			System.Windows.Point point = new System.Windows.Point(Math.Min(pt1.X, pt2.X), Math.Min(pt1.Y, pt2.Y));
			point = new System.Windows.Point(Math.Max(0.0, point.X), Math.Max(0.0, point.Y));
			System.Windows.Size size = new System.Windows.Size(Math.Abs(pt1.X - pt2.X), Math.Abs(pt1.Y - pt2.Y));
			return new System.Windows.Rect(point, size);
		}
	}
}
