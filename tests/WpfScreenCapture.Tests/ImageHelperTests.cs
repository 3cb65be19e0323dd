using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using Point = System.Windows.Point;
using Rect = System.Windows.Rect;

namespace WpfScreenCapture.Tests
{
    public class ImageHelperTests
    {
        [Fact]
        public void GetScreenSnapshotCopiesTheWholeVirtualScreen()
        {
            using (Bitmap snapshot = ImageHelper.GetScreenSnapshot())
            {
                Assert.Equal(SystemInformation.VirtualScreen.Size, snapshot.Size);
                // A new bitmap is transparent; pixels copied from the screen are opaque.
                Assert.Equal(255, snapshot.GetPixel(0, 0).A);
                Assert.Equal(255, snapshot.GetPixel(snapshot.Width - 1, snapshot.Height - 1).A);
            }
        }

        [Fact]
        public void ToRectTakesCornersInEitherOrderAndClampsAtZero()
        {
            Assert.Equal(new Rect(10, 5, 20, 35), ImageHelper.ToRect(new Point(30, 40), new Point(10, 5)));
            Assert.Equal(new Rect(10, 5, 20, 35), ImageHelper.ToRect(new Point(10, 5), new Point(30, 40)));

            Rect clamped = ImageHelper.ToRect(new Point(-10, -5), new Point(20, 30));
            Assert.Equal(new Point(0, 0), clamped.TopLeft);
        }

        [Fact]
        public void AdjustSealBitmapFileMakesTheThreeLightestGreysTransparent()
        {
            Bitmap seal = new Bitmap(4, 1);
            for (int i = 0; i < 4; i++)
            {
                seal.SetPixel(i, 0, Color.FromArgb(255 - i, 255 - i, 255 - i));
            }

            Bitmap adjusted = ImageHelper.ToBitmap(ImageHelper.GetBitmapPngData(ImageHelper.AdjustSealBitmapFile(seal)));

            Assert.Equal(new[] { 0, 0, 0, 255 }, new[] { 0, 1, 2, 3 }.Select(i => (int)adjusted.GetPixel(i, 0).A));
        }
    }
}
