/*
 * Encodes a string as a QR code in byte mode with error-correction level H at 10 pixels per
 * module, then draws it on a white 24-bit canvas with an equal margin on every side and returns
 * that canvas for the caller to dispose.
 */
using MessagingToolkit.QRCode.Codec;
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace Rain
{
    public class QRCodeUtils
    {
        public static Bitmap JPCreateQRCode(string codeStr)
        {
            Bitmap source = new QRCodeEncoder
            {
                QRCodeEncodeMode = QRCodeEncoder.ENCODE_MODE.BYTE,
                QRCodeErrorCorrect = QRCodeEncoder.ERROR_CORRECTION.H,
                QRCodeScale = 10
            }.Encode(codeStr);
            // Margin per side in pixels: a 330x330 code becomes a 378x378 bitmap.
            int border = 24;
            Bitmap bitmap = new Bitmap(source.Width + border * 2, source.Height + border * 2, PixelFormat.Format24bppRgb);
            bitmap.SetResolution(source.HorizontalResolution, source.VerticalResolution);

            Graphics graphics = Graphics.FromImage(bitmap);
            Rectangle rect = new Rectangle(0, 0, source.Width + border * 2, source.Height + border * 2);
            SolidBrush brush = new SolidBrush(Color.White);
            graphics.FillRectangle(brush, rect);
            graphics.DrawImage(source, border, border, rect, GraphicsUnit.Pixel);
            graphics.Dispose();
            brush.Dispose();
            source.Dispose();
            GC.Collect();
            return bitmap;
        }
    }
}
