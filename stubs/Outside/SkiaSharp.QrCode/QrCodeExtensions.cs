// Stand-in for SkiaSharp.QrCode (not served here): draws a QR code's modules on a SkiaSharp canvas.
using System;

namespace SkiaSharp.QrCode
{
    public static class QrCodeExtensions
    {
        /// <summary>Clears to transparent and draws the dark modules in black, scaled to width x height.</summary>
        public static void Render(this SKCanvas canvas, QRCodeData data, int width, int height)
        {
            canvas.Clear(SKColors.Transparent);

            var matrix = data.Data.ModuleMatrix;
            var count = matrix.Count;
            var cellWidth = (float)width / count;
            var cellHeight = (float)height / count;

            using (var paint = new SKPaint { Color = SKColors.Black, Style = SKPaintStyle.Fill })
            {
                for (var row = 0; row < count; row++)
                {
                    for (var column = 0; column < count; column++)
                    {
                        if (matrix[row][column])
                        {
                            canvas.DrawRect(SKRect.Create(column * cellWidth, row * cellHeight, cellWidth, cellHeight), paint);
                        }
                    }
                }
            }
        }
    }
}
