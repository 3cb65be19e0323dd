using Xunit;

namespace WpfScreenCapture.Tests
{
    public class SystemUtilsTests
    {
        [Fact]
        public void PxToPixScalesByTheHorizontalDpiAndTruncates()
        {
            Assert.Equal(150, SystemUtils.PxToPix(new Dpi(144, 144), 100));
            Assert.Equal(15, SystemUtils.PxToPix(new Dpi(144, 96), 10.5));
        }

        [Fact]
        public void PxToPixWithoutDpiFollowsScreenDpi()
        {
            Dpi before = SystemUtils.ScreenDpi;
            try
            {
                SystemUtils.ScreenDpi = new Dpi(192, 192);
                Assert.Equal(20, SystemUtils.PxToPix(10));
            }
            finally
            {
                SystemUtils.ScreenDpi = before;
            }
        }
    }
}
