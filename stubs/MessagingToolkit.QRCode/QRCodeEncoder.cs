// Stand-in for MessagingToolkit.QRCode's QRCodeEncoder (the package is not served here):
// only the members QRCodeUtils uses; the encoding itself is handed on to QRCoder.
using System.Drawing;
using QRCoder;

namespace MessagingToolkit.QRCode.Codec
{
    public class QRCodeEncoder
    {
        public enum ENCODE_MODE { ALPHA_NUMERIC, NUMERIC, BYTE }

        public enum ERROR_CORRECTION { L, M, Q, H }

        public ENCODE_MODE QRCodeEncodeMode { get; set; } = ENCODE_MODE.BYTE;

        public ERROR_CORRECTION QRCodeErrorCorrect { get; set; } = ERROR_CORRECTION.M;

        public int QRCodeScale { get; set; } = 4;

        /// <summary>The symbol of the text, QRCodeScale pixels a module, without a quiet zone, at 96 DPI
        /// (libgdiplus leaves a new bitmap's resolution at 0, which SetResolution refuses).</summary>
        public Bitmap Encode(string content)
        {
            var level = (QRCodeGenerator.ECCLevel)System.Enum.Parse(typeof(QRCodeGenerator.ECCLevel), QRCodeErrorCorrect.ToString());
            using (var generator = new QRCodeGenerator())
            using (var data = generator.CreateQrCode(content, level, QRCodeEncodeMode == ENCODE_MODE.BYTE))
            using (var code = new QRCoder.QRCode(data))
            {
                Bitmap bitmap = code.GetGraphic(QRCodeScale, Color.Black, Color.White, false);
                bitmap.SetResolution(96, 96);
                return bitmap;
            }
        }
    }
}
