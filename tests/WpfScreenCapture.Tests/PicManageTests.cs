using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Xunit;

namespace WpfScreenCapture.Tests
{
    public class PicManageTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public PicManageTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        // 40x30: red left of x = 20, blue from there on.
        private static Bitmap TwoHalves()
        {
            Bitmap bitmap = new Bitmap(40, 30);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.Red);
                g.FillRectangle(Brushes.Blue, 20, 0, 20, 30);
            }
            return bitmap;
        }

        private string SavedSource()
        {
            string path = Path.Combine(dir, "source.png");
            using (Bitmap bitmap = TwoHalves())
            {
                bitmap.Save(path, ImageFormat.Png);
            }
            return path;
        }

        [Fact]
        public void SplitPicFileCropsClampedAtTheEdgeAndSaves()
        {
            string target = Path.Combine(dir, "crop.bmp");

            Assert.True(PicManage.SplitPic(SavedSource(), 30, 20, 50, 50, target));

            using (Bitmap saved = new Bitmap(target))
            {
                Assert.Equal(new Size(10, 10), saved.Size);
                Assert.Equal(Color.Blue.ToArgb(), saved.GetPixel(0, 0).ToArgb());
                Assert.Equal(Color.Blue.ToArgb(), saved.GetPixel(9, 9).ToArgb());
            }
        }

        [Theory]
        [InlineData("crop.JPG")]
        [InlineData("crop.Tif")]
        public void SplitPicFileSavesInTheFormatOfTheExtension(string name)
        {
            string target = Path.Combine(dir, name);

            PicManage.SplitPic(SavedSource(), 0, 0, 10, 10, target);

            using (Image saved = Image.FromFile(target))
            {
                Assert.Equal(name.EndsWith("JPG") ? ImageFormat.Jpeg : ImageFormat.Tiff, saved.RawFormat);
            }
        }

        [Fact]
        public void SplitPicFileThrowsWhenNoEncoderFitsTheExtension()
        {
            Assert.ThrowsAny<Exception>(() => PicManage.SplitPic(SavedSource(), 0, 0, 10, 10, Path.Combine(dir, "crop.png")));
        }

        [Fact]
        public void SplitPicImageScalesTheHeightWithDestWidth()
        {
            Image dest = null;

            Assert.True(PicManage.SplitPic(TwoHalves(), 0, 0, 20, 30, ref dest, 10));

            Assert.Equal(new Size(10, 15), dest.Size);
        }

        [Theory]
        [InlineData(40, 0)]
        [InlineData(0, 30)]
        public void SplitPicImageRefusesAStartAtTheRightOrBottomEdge(int startX, int startY)
        {
            Image dest = null;

            Assert.False(PicManage.SplitPic(TwoHalves(), startX, startY, 10, 10, ref dest));
            Assert.Null(dest);
        }

        [Fact]
        public void ZoomAutoTruncatesTheSizeAndPaintsTransparencyWhite()
        {
            Image zoomed = null;

            PicManage.ZoomAuto(new Bitmap(4, 4), ref zoomed, 10.9, 5.5);

            Assert.Equal(new Size(10, 5), zoomed.Size);
            Assert.Equal(Color.White.ToArgb(), ((Bitmap)zoomed).GetPixel(5, 2).ToArgb());
        }

        [Fact]
        public void GetFromFileGivesThePictureInTheFile()
        {
            using (Bitmap loaded = new Bitmap(PicManage.GetFromFile(SavedSource())))
            {
                Assert.Equal(new Size(40, 30), loaded.Size);
                Assert.Equal(Color.Red.ToArgb(), loaded.GetPixel(0, 0).ToArgb());
                Assert.Equal(Color.Blue.ToArgb(), loaded.GetPixel(39, 0).ToArgb());
            }
        }
    }
}
