/*
 * Checks DPIUtils' screen, DPI, desktop and screenshot queries against an X server whose monitor
 * layout and background the facts change through the xrandr and xsetroot tools, which Run starts
 * as child processes. Facts that split the screen into two monitors join it again in a finally
 * block, so later facts see the single 1280x720 screen. An X connection opened for each test
 * instance and closed in Dispose keeps those settings alive while a fact runs.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using Rain;
using Xunit;

namespace Rain.Tests
{
    // run under the README's Xvfb display, 1280x720 at 96 DPI; one class, so its tests take turns on it,
    // and in the collection of the tests that open windows, which would cover the screenshot
    [Collection("Windows")]
    public class DPIUtilsTests : IDisposable
    {
        [DllImport("libX11")]
        static extern IntPtr XOpenDisplay(string name);

        [DllImport("libX11")]
        static extern int XCloseDisplay(IntPtr display);

        // while a client stays connected, Xvfb keeps the monitors and background the tests set
        readonly IntPtr display = XOpenDisplay(null);

        public void Dispose() => XCloseDisplay(display);

        static void Run(string file, string args)
        {
            // Output is read to the end before WaitForExit so that the child cannot block on a
            // full pipe, and a nonzero exit code fails the fact.
            var info = new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true };
            using (var p = Process.Start(info))
            {
                p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                Assert.Equal(0, p.ExitCode);
            }
        }

        // Xvfb's screen as two monitors: 800x720 at 96 DPI (on its one output), then 480x720 at 48 DPI
        static void SplitScreen()
        {
            // xrandr takes width/mm x height/mm +x+y: 800 px over 212 mm and 720 px over 190 mm
            // both come to about 96 DPI.
            Run("xrandr", "--setmonitor left 800/212x720/190+0+0 screen");
            // 480 over 254 and 720 over 381 come to about 48 DPI, and +800+0 places this monitor
            // right of the left one.
            Run("xrandr", "--setmonitor right 480/254x720/381+800+0 none");
        }

        static void JoinScreen()
        {
            // Monitors are removed in the reverse order of SplitScreen.
            Run("xrandr", "--delmonitor right");
            Run("xrandr", "--delmonitor left");
        }

        [Fact]
        public void OneDisplayIsOneScreenAt96Dpi()
        {
            int dpiX = 0, dpiY = 0;
            Assert.Equal(new[] { new Rect(0, 0, 1280, 720) }, DPIUtils.GetScreens(ref dpiX, ref dpiY));
            Assert.Equal((96, 96), (dpiX, dpiY));

            // The values are reset so the check shows that the second call sets them too.
            dpiX = dpiY = 0;
            Assert.Equal(new[] { new Rectangle(0, 0, 1280, 720) }, DPIUtils.GetScreenBoundsList(ref dpiX, ref dpiY));
            Assert.Equal((96, 96), (dpiX, dpiY));
        }

        [Fact]
        public void TwoMonitorsAreTwoScreens()
        {
            SplitScreen();
            try
            {
                int dpiX = 0, dpiY = 0;
                var left = new Rect(0, 0, 800, 720);
                var right = new Rect(800, 0, 480, 720);
                Assert.Equal(new[] { left, right }, DPIUtils.GetScreens(ref dpiX, ref dpiY));
                Assert.Equal(new[] { new Rectangle(0, 0, 800, 720), new Rectangle(800, 0, 480, 720) }, DPIUtils.GetScreenBoundsList(ref dpiX, ref dpiY));
                // GetRect is the union of both monitors.
                Assert.Equal(new Rect(0, 0, 1280, 720), DPIUtils.GetRect(ref dpiX, ref dpiY));
                Assert.Equal(right, DPIUtils.GetScreenRect(1, ref dpiX, ref dpiY));
            }
            finally
            {
                JoinScreen();
            }
        }

        [Fact]
        public void SetWinPicksTheMonitorAtThatOrigin()
        {
            SplitScreen();
            try
            {
                // (800, 0) is the right monitor's origin, so the DPI, working area and desktop
                // come from that monitor, while DISPLAY1 still names the left one.
                DPIUtils.SetWin(800, 0);
                Assert.Equal((48, 48), (DPIUtils.DpiX, DPIUtils.DpiY));
                Assert.Equal(new System.Drawing.Size(480, 720), DPIUtils.WorkingArea);
                Assert.Equal(new System.Drawing.Size(480, 720), DPIUtils.DESKTOP);
                Assert.Equal(new System.Drawing.Size(800, 720), DPIUtils.GetDesktop(@"\\.\DISPLAY1"));
            }
            finally
            {
                JoinScreen();
            }
        }

        [Fact]
        public void ScreenshotIsScaledToFitTheDesignSize()
        {
            Run("xsetroot", "-solid #ff0000");
            // A 200x100 region fitted into 100x100 is scaled by half to 100x50, and its centre
            // pixel (50, 25) must be the red that xsetroot set.
            using (Bitmap shot = DPIUtils.GetSreenShot(new Rectangle(100, 50, 200, 100), 100, 100))
            {
                Assert.Equal(new System.Drawing.Size(100, 50), shot.Size);
                Assert.Equal(Color.Red.ToArgb(), shot.GetPixel(50, 25).ToArgb());
            }
        }
    }
}
