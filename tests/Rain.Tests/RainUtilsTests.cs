/*
 * Exercises three helpers: drawing a QR code, packing pictures with an id into one bundle file and
 * reading them back, and converting a 32-bit BGRA frame to I420 planes. Each test checks exact
 * results: pixel colours and decoded text, the id and the picture sizes read back, and the raw
 * plane bytes.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading.Tasks;
using Rain;
using Xunit;

namespace Rain.Tests
{
    public class RainUtilsTests
    {
        [Fact]
        public void QRCodeHasWhiteBorderAndDecodesToText()
        {
            const string text = "https://www.yuketang.cn/lesson/12345";
            using (Bitmap bitmap = QRCodeUtils.JPCreateQRCode(text))
            {
                // The first 24 pixels must be white on three lines: in from the left and right
                // edges along the middle row, and down from the top along the middle column.
                for (int i = 0; i < 24; i++)
                {
                    Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(i, bitmap.Height / 2).ToArgb());
                    Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(bitmap.Width - 1 - i, bitmap.Height / 2).ToArgb());
                    Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(bitmap.Width / 2, i).ToArgb());
                }
                // the finder pattern starts right after the border
                Assert.Equal(Color.Black.ToArgb(), bitmap.GetPixel(24, 24).ToArgb());
                var result = new ZXing.BarcodeReader().Decode(bitmap);
                Assert.Equal(text, result.Text);
            }
        }

        [Fact]
        public void PicturesArePackedUnderIdAndReadBack()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            string[] files = { Path.Combine(dir, "a.png"), Path.Combine(dir, "notes.txt"), Path.Combine(dir, "b.png") };
            using (var a = new Bitmap(3, 2)) a.Save(files[0], ImageFormat.Png);
            File.WriteAllText(files[1], "not a picture");
            using (var b = new Bitmap(5, 7)) b.Save(files[2], ImageFormat.Png);
            string bundle = Path.Combine(dir, "bundle.dat");

            // The text file sits between the two pictures, so reading back 3x2 and then 5x7 at
            // indexes 0 and 1 shows it was dropped without shifting the order.
            StreamFileUtils.FileToStream("课堂-42", files, bundle);
            StreamFileUtils.GetStream(bundle);

            Assert.Equal("课堂-42", StreamFileUtils.ID);
            Assert.Equal(2, StreamFileUtils.imageList.Count);
            Assert.Equal(new Size(3, 2), StreamFileUtils.CheckFile(0).Size);
            Assert.Equal(new Size(5, 7), StreamFileUtils.CheckFile(1).Size);
            // Index 2 is past both pictures and gives null instead of throwing.
            Assert.Null(StreamFileUtils.CheckFile(2));

            // a bundle with an empty id and no pictures
            StreamFileUtils.FileToStream("", new string[0], bundle);
            // The read runs on a task with a five-second limit, so a bundle with no pictures must
            // return rather than block the test.
            Assert.True(Task.Run(() => StreamFileUtils.GetStream(bundle)).Wait(5000));
            Assert.Equal("", StreamFileUtils.ID);
            Assert.Empty(StreamFileUtils.imageList);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void Rgb32FrameConvertsToI420Planes()
        {
            // 4x2 frame, bytes B,G,R,A: left half red, right half blue
            byte[] red = { 0, 0, 255, 255 }, blue = { 255, 0, 0, 255 };
            var src = new byte[4 * 2 * 4];
            for (int y = 0; y < 2; y++)
                for (int x = 0; x < 4; x++)
                    (x < 2 ? red : blue).CopyTo(src, (y * 4 + x) * 4);

            Assert.Equal(0, StreamFileUtils.RGB32_to_I420(4, 2, src, out byte[] dst));

            // Y holds one byte per pixel, then U and V hold one byte per 2x2 block, so the length
            // is 8 + 2 + 2 = 12. Red gives Y 82, U 90 and V 240, and blue gives Y 41, U 240 and V
            // 110. The left chroma bytes therefore come from the red block and the right ones from
            // the blue block.
            Assert.Equal(new byte[] { 82, 82, 41, 41, 82, 82, 41, 41, 90, 240, 240, 110 }, dst);
        }
    }
}
