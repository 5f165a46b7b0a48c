using System;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using App.Platform.Forms.Controls;
using App.Platform.Ioc;
using App.Platform.Services;
using OtpNet;
using SkiaSharp;
using Stubs.Platform;
using Xunit;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;

namespace Program.Tests.Jobs
{
    /// <summary>
    /// J13 (and the home jobs of issue 11), driven as a member drives them, from the app's start.
    /// </summary>
    [Collection("App")]
    public class HomeJobsTests : IDisposable
    {
        readonly ClubServerFixture _server;
        readonly JsonNode _identities;

        public HomeJobsTests(ClubServerFixture server)
        {
            _server = server;
            _identities = server.Data.Root["access_identities"].DeepClone();
        }

        /// <summary>The members' access identities as data.json has them, whatever a test registered.</summary>
        public void Dispose()
        {
            lock (_server.Data.Sync)
                _server.Data.Root["access_identities"] = _identities.DeepClone();
        }

        /// <summary>The text of the QR code the page drew, read from its pixels as the club's scanner reads it.</summary>
        static string Scan(Screen screen)
        {
            var qr = (SkQrCodeImage)screen.Lines.Single(l => l.Element is SkQrCodeImage).Element;
            var drawn = Headless.Invoke(() => qr.Snapshot);
            var info = new SKImageInfo(drawn.Width, drawn.Height, SKColorType.Bgra8888);
            using var surface = SKSurface.Create(info);
            surface.Canvas.Clear(SKColors.White);
            surface.Canvas.DrawImage(drawn, 0, 0);
            using var bitmap = SKBitmap.FromImage(surface.Snapshot());
            var source = new RGBLuminanceSource(bitmap.Bytes, info.Width, info.Height, RGBLuminanceSource.BitmapFormat.BGRA32);
            return new QRCodeReader().decode(new BinaryBitmap(new HybridBinarizer(source))).Text;
        }

        /// <summary>The client's time-based codes now and a step before (the page may not have turned yet).</summary>
        static string[] Codes(long clientId)
        {
            var client = Base32Encoding.ToString(Encoding.ASCII.GetBytes(clientId.ToString().PadLeft(10, '0')));
            var totp = new Totp(Base32Encoding.ToBytes(Phone.AccessKey + client), 30);
            return new[] { totp.ComputeTotp(), totp.ComputeTotp(DateTime.UtcNow.AddSeconds(-30)) };
        }

        [Fact]
        public void J13_the_scan_icon_registers_the_phone_and_shows_a_QR_code_per_client_with_the_current_code()
        {
            var phone = Phone.Start(_server);
            phone.SignIn("sam@club.example", "sam123");
            phone.Do("tap Sam Rivers");

            // Sam's one phone identity was last changed months ago: this phone takes it over.
            phone.Do("tap #3");
            Assert.Contains("Register this device", phone.Screen.ToString());
            phone.Do("tap REGISTER");
            Assert.Equal("Club access", phone.Screen.Title);
            Assert.Contains("Sam Rivers", phone.Screen.ToString());
            var deviceId = Headless.Run(() => Resolver.Resolve<IDeviceInfo>().GetUniqueId());
            Assert.Contains(_server.Data.All("access_identities"), x => (string)x["value"] == deviceId && (long)x["user_id"] == 201);

            var member = Scan(phone.Screen);
            Assert.StartsWith("K", member);
            Assert.Contains(member[^6..], Codes(201));

            phone.Do("pick #4 next");
            Assert.Contains("Kim Rivers", phone.Screen.ToString());
            var kim = Scan(phone.Screen);
            Assert.Contains(kim, Codes(202).Select(c => "202-" + c));
        }

        [Fact]
        public void J13_a_refused_registration_says_so_and_goes_back()
        {
            var phone = Phone.Start(_server);
            phone.SignIn("anna@club.example", "anna123");
            var deviceId = Headless.Run(() => Resolver.Resolve<IDeviceInfo>().GetUniqueId());
            lock (_server.Data.Sync)
                _server.Data.Root["access_identities"].AsArray().Add(new JsonObject
                {
                    ["id"] = 899L, ["user_id"] = 202L, ["identities_type_id"] = 2L, ["value"] = deviceId, ["updated_at"] = DateTime.UtcNow
                });

            phone.Do("tap #3");
            var shown = phone.Do("tap REGISTER");
            Assert.Contains("Registration failed", shown);
            phone.Do("tap OK");
            Assert.Equal("HEY ANNA", phone.Screen.Title);
        }
    }
}
