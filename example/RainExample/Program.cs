// Example: how a caller uses Rain.dll. Usage: RainExample <text> <output folder>
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Rain;

class Program
{
    static int Main(string[] args)
    {
        // Both the text to encode and the output folder are required; with fewer arguments the
        // program prints its usage and exits with 1.
        if (args.Length < 2)
        {
            Console.WriteLine("usage: RainExample <text> <output folder>");
            return 1;
        }
        string folder = args[1];
        // CreateDirectory also creates any missing parent folders, and leaves a folder that
        // already exists as it is.
        Directory.CreateDirectory(folder);

        string qrFile = Path.Combine(folder, "qrcode.png");
        // The QR bitmap is disposed when the block ends, after it has been saved and its size
        // printed.
        using (Bitmap qr = QRCodeUtils.JPCreateQRCode(args[0]))
        {
            qr.Save(qrFile, ImageFormat.Png);
            Console.WriteLine("QR code: {0} ({1}x{2})", qrFile, qr.Width, qr.Height);
        }

        string logoFile = Path.Combine(folder, "logo.png");
        // A plain 64x64 picture in one colour serves as the second picture of the bundle.
        using (var logo = new Bitmap(64, 64))
        {
            using (Graphics g = Graphics.FromImage(logo))
                g.Clear(Color.SteelBlue);
            logo.Save(logoFile, ImageFormat.Png);
        }

        string bundle = Path.Combine(folder, "bundle.dat");
        // The text and both saved pictures go into one bundle file, which GetStream then reads
        // back; ID and imageList are read only after that call.
        StreamFileUtils.FileToStream(args[0], new[] { qrFile, logoFile }, bundle);
        StreamFileUtils.GetStream(bundle);
        Console.WriteLine("Bundle: {0}, id \"{1}\", {2} pictures", bundle, StreamFileUtils.ID, StreamFileUtils.imageList.Count);
        // The loop stops at the first index for which CheckFile gives null.
        for (int i = 0; StreamFileUtils.CheckFile(i) != null; i++)
            Console.WriteLine("  picture {0}: {1}x{2}", i, StreamFileUtils.CheckFile(i).Width, StreamFileUtils.CheckFile(i).Height);

        int dpiX = 0, dpiY = 0;
        var screens = DPIUtils.GetScreenBoundsList(ref dpiX, ref dpiY);
        Console.WriteLine("Screens: {0}", screens.Count);
        foreach (Rectangle screen in screens)
        {
            // DpiX and DpiY are read right after SetWin with the screen's top-left corner, so each
            // line shows the values that call left for that screen.
            DPIUtils.SetWin(screen.X, screen.Y);
            Console.WriteLine("  {0},{1} {2}x{3} at {4}x{5} DPI", screen.X, screen.Y, screen.Width, screen.Height, DPIUtils.DpiX, DPIUtils.DpiY);
        }
        return 0;
    }
}
