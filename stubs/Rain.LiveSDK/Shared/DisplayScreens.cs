// Stand-in for the vendor SDK wrapper: the screens that screen capture can share,
// those of the X display, and their thumbnails.
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Rain.LiveSDK
{
    internal static class DisplayScreens
    {
        /// <summary>
        /// The bounds of the display's screens; none without a display.
        /// </summary>
        internal static Rectangle[] Bounds()
        {
            try
            {
                return System.Array.ConvertAll(Screen.AllScreens, s => s.Bounds);
            }
            catch
            {
                return new Rectangle[0];
            }
        }

        /// <summary>
        /// What the display shows in source, scaled to width x height, as 32-bit BGRA rows.
        /// </summary>
        internal static byte[] Thumbnail(Rectangle source, int width, int height)
        {
            using (var shot = new Bitmap(source.Width, source.Height, PixelFormat.Format32bppArgb))
            using (var thumb = new Bitmap(width, height, PixelFormat.Format32bppArgb))
            {
                using (Graphics g = Graphics.FromImage(shot))
                {
                    g.CopyFromScreen(source.X, source.Y, 0, 0, source.Size, CopyPixelOperation.SourceCopy);
                }
                using (Graphics g = Graphics.FromImage(thumb))
                {
                    g.DrawImage(shot, 0, 0, width, height);
                }
                BitmapData data = thumb.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                var bytes = new byte[width * height * 4];
                for (int row = 0; row < height; row++)
                {
                    Marshal.Copy(data.Scan0 + row * data.Stride, bytes, row * width * 4, width * 4);
                }
                thumb.UnlockBits(data);
                return bytes;
            }
        }
    }
}
