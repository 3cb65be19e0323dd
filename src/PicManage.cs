/*
 * Crops, scales and loads GDI+ images, and saves crops to disk at encoder quality 100 in a format
 * chosen by file extension. The file-based SplitPic opens the source and passes it to the
 * Image-based SplitPic, which draws a clamped source rectangle into a new Bitmap. It then asks
 * GetCodeInfo for the JPEG, BMP or TIFF encoder that matches the target path. ZoomAuto stretches a
 * whole image onto a white canvas of a given size, and GetFromFile loads an image from an
 * in-memory copy of a file. All methods are static and share no state.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace WpfScreenCapture
{
    internal class PicManage
    {
        #region 图片裁剪方法1
        /// <summary>
        /// 图片裁剪1
        /// </summary>
        /// <param name="fromFile">原始图Url，既要进行操作的图Url</param>
        /// <param name="startX">开始裁剪X轴位置,既从原始图的什么位置开始X</param>
        /// <param name="startY">开始裁剪Y轴位置,既从原始图的什么位置开始Y</param>
        /// <param name="width">要裁剪的宽度</param>
        /// <param name="height">要裁剪的高度</param>
        /// <param name="fileSaveUrl">文件保存路径</param> 
        /// <returns></returns>
        public static bool SplitPic(string fromFile, int startX, int startY, int width, int height, string fileSaveUrl)
        {
            //从文件取得图片对象，并使用流中嵌入的颜色管理信息
            // Embedded color management is turned on. The stream stays open until the using
            // block ends, which GDI+ needs while initImage is still drawn from; initImage is
            // released just before it.
            using (FileStream fs = new FileStream(fromFile, FileMode.Open, FileAccess.Read))
            using (Image initImage = Image.FromStream(fs, true))
            {
                //要保存的图片质量
                int imageQuality = 100;
                // The overload below fills destImage through its ref parameter, or returns false
                // when the start lies at or past the source's right or bottom edge.
                Image destImage = null;
                if (!SplitPic(initImage, startX, startY, width, height, ref destImage))
                {
                    return false;
                }

                //保存时用什么样的格式，按目标文件的扩展名取得编码器
                ImageCodecInfo myImageCodecInfo = GetCodeInfo(fileSaveUrl);
                System.Drawing.Imaging.EncoderParameters myEncoderParameters = new System.Drawing.Imaging.EncoderParameters(1);

                // The quality value is cast to long so that the Int64 EncoderParameter constructor
                // is used.
                myEncoderParameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)imageQuality);
                // The saved format follows fileSaveUrl's extension through the encoder picked
                // above. Failures while saving surface as exceptions rather than as a false
                // result.
                destImage.Save(fileSaveUrl, myImageCodecInfo, myEncoderParameters);
                destImage.Dispose();
            }

            // Reached only when the crop was made and nothing threw.
            return true;
        }

        #region 获得Image格式类型
        /// <summary>
        /// 获得Image格式类型
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static ImageCodecInfo GetCodeInfo(string filePath)
        {
            // The extension is lowercased so ".JPG" matches. Only .jpg, .bmp and .tif are
            // recognized, not .jpeg or .tiff.
            string fileType = Path.GetExtension(filePath).ToLower();

            // Scans the installed GDI+ encoders and returns the first one whose MIME type fits the
            // extension.
            foreach (ImageCodecInfo ici in ImageCodecInfo.GetImageEncoders())
            {
                if (fileType == ".jpg" && ici.MimeType == "image/jpeg")
                {
                    return ici;
                }
                if (fileType == ".bmp" && ici.MimeType == "image/bmp")
                {
                    return ici;
                }
                if (fileType == ".tif" && ici.MimeType == "image/tiff")
                {
                    return ici;
                }
            }
            // Returned for any other extension, or when the path has no extension.
            return null;
        }
        #endregion

        #endregion
        #region 图片裁剪方法2
        /// <summary>
        /// 图片切割2
        /// </summary>
        /// <param name="initImage">原始图片</param>
        /// <param name="startX">开始裁剪X轴位置,既从原始图的什么位置开始X</param>
        /// <param name="startY">开始裁剪Y轴位置,既从原始图的什么位置开始Y</param>
        /// <param name="width">要裁剪的宽度</param>
        /// <param name="height">要裁剪的高度</param>
        /// <param name="destImage">目标图片变量</param>
        /// <param name="destWidth">目标图片宽度，为0时取裁剪宽度</param>
        /// <returns></returns>
        public static bool SplitPic(Image initImage, int startX, int startY, int width, int height, ref Image destImage, int destWidth = 0)
        {
            // The start point must lie inside the source. A start at or past the right or bottom
            // edge returns false and leaves destImage untouched.
            if (startX >= initImage.Width || startY >= initImage.Height)
            {
                return false;
            }

            //要占出来的宽度高度
            int destWidth2 = Math.Min(width, initImage.Width - startX);
            // The crop is clamped to what remains of the source. For example, an 800x600 source
            // with startX 700 and width 200 gives destWidth2 = min(200, 100) = 100.
            int destHeight2 = Math.Min(height, initImage.Height - startY);

            int destHeight;
            // A destWidth of 0 keeps the crop's own size. Otherwise the height scales in
            // proportion: a 100x300 crop with destWidth 50 gives 300*50/100 = 150. The
            // multiplication comes before the integer division, so truncation happens only once,
            // at the end.
            if (destWidth == 0)
            {
                destWidth = destWidth2;
                destHeight = destHeight2;
            }
            else
            {
                destHeight = destHeight2 * destWidth / destWidth2;
            }

            // The source rectangle uses the clamped size, so the draw never reads past the source
            // edges.
            width = destWidth2;
            height = destHeight2;

            // The new bitmap is handed to the caller, who owns it.
            destImage = new System.Drawing.Bitmap(destWidth, destHeight);


            Graphics g = Graphics.FromImage(destImage);

            Rectangle from = new Rectangle(0, 0, 0, 0);
            Rectangle to = new Rectangle(0, 0, 0, 0);


            from.X = startX;
            from.Y = startY;
            from.Width = width;
            from.Height = height;

            to.X = 0;
            to.Y = 0;
            to.Width = destWidth;
            to.Height = destHeight;

            //设置质量插值法
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            g.SmoothingMode = SmoothingMode.HighQuality;
            // Draws the clamped source rectangle stretched over the whole destination, which
            // scales it whenever destWidth was given.
            g.DrawImage(initImage, to, from, GraphicsUnit.Pixel);
            g.Dispose();

            return true;
        }
        #endregion

        #region 图片缩放方法1

        /// <summary>
        /// 图片缩放
        /// </summary>
        /// <param name="initImage">初始化Image</param>
        /// <param name="newImage">返回Image</param>
        /// <param name="newWidth">缩放宽度</param> 
        /// <param name="newHeight">缩放高度</param> 
        /// <returns></returns>
        public static bool ZoomAuto(System.Drawing.Image initImage, ref System.Drawing.Image newImage, double newWidth, double newHeight)
        {
            // Casting truncates fractional sizes, so 199.9 becomes 199.
            newImage = new Bitmap((int)newWidth, (int)newHeight);
            Graphics g = Graphics.FromImage(newImage);

            //设置质量 
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            g.SmoothingMode = SmoothingMode.HighQuality;
            // The white fill shows through wherever the source has transparent pixels.
            g.Clear(Color.White);

            //呈现！将整幅原图绘制到新图区域
            g.DrawImage(
                 initImage,
                 new Rectangle(0, 0, newImage.Width, newImage.Height),
                 0,
                 0, initImage.Width,
                 initImage.Height,
                 GraphicsUnit.Pixel);

            // Only the Graphics is released here; the new bitmap passes to the caller.
            g.Dispose();

            return true;
        }
        #endregion

        #region 获取图片
        /// <summary>
        /// 获取图片
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static System.Drawing.Image GetFromFile(string filePath)
        {
            // The whole file is read into a byte array and closed before decoding, so the file is
            // not held open for the image's lifetime. The image instead rests on a MemoryStream
            // that is left open, as GDI+ requires.
            FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            int byteLength = (int)fs.Length;
            byte[] fileBytes = new byte[byteLength];
            fs.Read(fileBytes, 0, byteLength);
            fs.Close();
            return System.Drawing.Image.FromStream(new MemoryStream(fileBytes));
        }
        #endregion
    }
}
