/*
 * Builds a time-based one-time password generator for an item and formats its current code into a
 * QR string that bound views observe. CreateTotp must run before GenerateQrString, because TotpNet
 * stays null until then.
 */
using System.Text;
using App.Platform.ViewModels;
using OtpNet;

namespace Member.Base.ViewModels.Views
{
    public class ItemQrCodeViewModel : ExtendedBindableObject
    {
        public long Id { get; set; }

        public string Name { get; set; }
         
        public bool IsNotSingle { get; set; }

        public string QrCodePattern { get; set; }

        private string _qrCodeString;
        public string QrCodeString
        {
            get
            {
                return _qrCodeString;
            }
            set
            {
                SetField(ref _qrCodeString, value);
            }
        }

        public Totp TotpNet { get; private set; }

        public void CreateTotp(string secureKeyBase32, int interval)
        {
            // The Id is zero-padded to ten digits (42 becomes "0000000042"), Base32-encoded and
            // appended to the shared key, so each item gets its own TOTP secret.
            var secret = Id.ToString().PadLeft(10, '0');
            var secureKeyBase32Client = OtpNet.Base32Encoding.ToString(Encoding.ASCII.GetBytes(secret));
            var totpKey = OtpNet.Base32Encoding.ToBytes(secureKeyBase32 + secureKeyBase32Client);
            TotpNet = new Totp(totpKey, interval);
        }
         
        public void GenerateQrString()
        {
            var pin = TotpNet.ComputeTotp();
            QrCodeString = string.Format(QrCodePattern, pin);
        }
    }
}
