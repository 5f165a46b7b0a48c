/*
 * Skia canvas that draws QrCodeContent as a QR code filling the largest square that fits the
 * surface. Setting the content invalidates the surface, and the next paint pass clears it and
 * renders a fresh code, or leaves it blank when the content is null or empty.
 */
using System;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using SkiaSharp.QrCode;
using Xamarin.Forms;

namespace App.Platform.Forms.Controls
{
    public class SkQrCodeImage : SKCanvasView
    {
        #region Atributos
        /// <summary>
        /// Registered as an attached property, but read here through the instance wrapper.
        /// </summary>
        public static readonly BindableProperty QrCodeContentProperty = BindableProperty.CreateAttached(nameof(QrCodeContent), typeof(string), typeof(SkQrCodeImage), null, BindingMode.OneWay, null, OnQrCodeContentPropertyChanged);
        #endregion

        #region Propriedades
        public string QrCodeContent
        {
            get => (string)this.GetValue(QrCodeContentProperty);
            set => this.SetValue(QrCodeContentProperty, value);
        }
        #endregion

        /// <summary>
        /// Only requests a repaint; the code itself is built in OnPaintSurface.
        /// </summary>
        private static void OnQrCodeContentPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            (bindable as SkQrCodeImage).InvalidateSurface();
        }

        protected override void OnPaintSurface(SKPaintSurfaceEventArgs args)
        {
            base.OnPaintSurface(args);

            SKImageInfo info = args.Info;
            SKCanvas canvas = args.Surface.Canvas;

            // Erase surface
            canvas.Clear();

            // Do not render if there is no content
            if (string.IsNullOrEmpty(this.QrCodeContent))
                return;

            using (var generator = new QRCodeGenerator())
            {
                // ECC level L is the lowest QR error-correction level, which keeps the module
                // count smallest for a given text.
                var data = generator.CreateQrCode(this.QrCodeContent, ECCLevel.L);

                // Ensure path is generated within the visible space, considering the surface limitations.
                var side = Math.Min(info.Width, info.Height);

                // Render scaled image
                canvas.Render(data, side, side);
            }

        }
    }

}
