// Stand-in for SkiaSharp.QrCode (not served here): QR encoding handed on to QRCoder.
using System;

namespace SkiaSharp.QrCode
{
    /// <summary>
    /// ToQrCoder maps each level to QRCoder's level of the same name, and any value outside these
    /// four becomes L.
    /// </summary>
    public enum ECCLevel
    {
        L,
        M,
        Q,
        H
    }

    /// <summary>The encoded modules of a QR code, quiet zone included.</summary>
    public class QRCodeData
    {
        internal QRCodeData(QRCoder.QRCodeData data)
        {
            Data = data;
        }

        internal QRCoder.QRCodeData Data { get; }
    }

    public class QRCodeGenerator : IDisposable
    {
        readonly QRCoder.QRCodeGenerator _generator = new QRCoder.QRCodeGenerator();

        public QRCodeData CreateQrCode(string plainText, ECCLevel eccLevel)
        {
            return new QRCodeData(_generator.CreateQrCode(plainText, ToQrCoder(eccLevel)));
        }

        static QRCoder.QRCodeGenerator.ECCLevel ToQrCoder(ECCLevel level)
        {
            switch (level)
            {
                case ECCLevel.M: return QRCoder.QRCodeGenerator.ECCLevel.M;
                case ECCLevel.Q: return QRCoder.QRCodeGenerator.ECCLevel.Q;
                case ECCLevel.H: return QRCoder.QRCodeGenerator.ECCLevel.H;
                default: return QRCoder.QRCodeGenerator.ECCLevel.L;
            }
        }

        public void Dispose()
        {
            _generator.Dispose();
        }
    }
}
