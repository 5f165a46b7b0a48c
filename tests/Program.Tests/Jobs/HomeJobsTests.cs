/*
 * Drives the real app through the phone harness against the shared club server to check three
 * things: the home page, the scan icon's device registration with its per-client QR codes, and how
 * the QR page behaves offline or while the server is gone. Each test gets a new instance. Its
 * constructor copies the server's access identities and Dispose puts that copy back, so identities
 * one test registers are gone for the next. Scan reads a drawn QR code back to text, and Codes
 * recomputes the time-based codes that text must end with. The tests share one server fixture
 * through the "App" collection and run one at a time.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using App.Platform.Forms.Controls;
using App.Platform.Ioc;
using App.Platform.Services;
using App.Platform.Utils;
using OtpNet;
using SkiaSharp;
using Xamarin.Essentials;
using Xamarin.Forms;
using Stubs.Platform;
using Stubs.Server;
using Xunit;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;

namespace Program.Tests.Jobs
{
    /// <summary>
    /// J11, J13 and J55, driven as a member drives them, from the app's start.
    /// </summary>
    [Collection("App")]
    public class HomeJobsTests : IDisposable
    {
        readonly ClubServerFixture _server;
        readonly JsonNode _identities;

        public HomeJobsTests(ClubServerFixture server)
        {
            _server = server;
            // DeepClone detaches the copy, so later edits to the live data tree leave this
            // snapshot unchanged.
            _identities = server.Data.Root["access_identities"].DeepClone();
        }

        /// <summary>The members' access identities as data.json has them, whatever a test registered.</summary>
        public void Dispose()
        {
            // Written under the data's lock, as the tests' other edits are. The snapshot is cloned
            // again because a JsonNode can belong to only one parent, and this keeps the saved
            // copy detached.
            lock (_server.Data.Sync)
                _server.Data.Root["access_identities"] = _identities.DeepClone();
        }

        /// <summary>The text of the QR code the page drew, read from its pixels as the club's scanner reads it.</summary>
        static string Scan(Screen screen)
        {
            // Single throws unless the screen holds exactly one QR image.
            var qr = (SkQrCodeImage)screen.Lines.Single(l => l.Element is SkQrCodeImage).Element;
            // The snapshot is read on the app's UI thread.
            var drawn = Headless.Invoke(() => qr.Snapshot);
            var info = new SKImageInfo(drawn.Width, drawn.Height, SKColorType.Bgra8888);
            using var surface = SKSurface.Create(info);
            // The drawing goes over white so any area the image leaves transparent reads as light
            // background, which a QR reader needs around the dark modules.
            surface.Canvas.Clear(SKColors.White);
            surface.Canvas.DrawImage(drawn, 0, 0);
            using var bitmap = SKBitmap.FromImage(surface.Snapshot());
            // BGRA32 matches the Bgra8888 layout of the surface the bitmap came from.
            var source = new RGBLuminanceSource(bitmap.Bytes, info.Width, info.Height, RGBLuminanceSource.BitmapFormat.BGRA32);
            // decode throws if no QR code is found.
            return new QRCodeReader().decode(new BinaryBitmap(new HybridBinarizer(source))).Text;
        }

        /// <summary>The client's time-based codes now and a step before (the page may not have turned yet).</summary>
        static string[] Codes(long clientId)
        {
            // Client 201 is padded to "0000000201", ten ASCII bytes, which base32-encode to
            // exactly 16 characters with no padding.
            var client = Base32Encoding.ToString(Encoding.ASCII.GetBytes(clientId.ToString().PadLeft(10, '0')));
            // Because the client part has no padding, the key text and the client text join into
            // one base32 string that decodes to a single secret. The code then steps every 30
            // seconds.
            var totp = new Totp(Base32Encoding.ToBytes(Phone.AccessKey + client), 30);
            // The previous step's code is kept because the page may have drawn its code just
            // before the step turned.
            return new[] { totp.ComputeTotp(), totp.ComputeTotp(DateTime.UtcNow.AddSeconds(-30)) };
        }

        /// <summary>The file the home page's cover image shows.</summary>
        static string Cover(Phone phone) => Headless.Invoke(() =>
            (phone.Screen.CurrentPage.Descendants().OfType<Image>().First(i => i.StyleClass?.Contains("FrameCoverImage") == true).Source as FileImageSource)?.File);

        /// <summary>
        /// Yields null when no scan element is on screen.
        /// </summary>
        static ScreenLine ScanIcon(Phone phone) =>
            phone.Screen.Lines.FirstOrDefault(l => l.Element is VisualElement v && v.StyleClass?.Contains("ToolbarLayoutScanElement") == true);

        /// <summary>
        /// The icon is tapped by its line number, so this throws if the icon is absent.
        /// </summary>
        static string TapScanIcon(Phone phone) => phone.Do($"tap #{ScanIcon(phone).Number}");

        /// <summary>
        /// Looks up the downloader's cached file for the full URL. TrimEnd stops a doubled slash
        /// when the server URL ends in one.
        /// </summary>
        string Downloaded(string path) => Headless.Invoke(() => Resolver.Resolve<FileDownloader>().CheckCachedVersionOfFile(_server.Url.TrimEnd('/') + path));

        [Fact]
        public void J11_the_home_page_greets_the_member_shows_their_cover_next_session_and_shortcuts()
        {
            var phone = Phone.Start(_server);
            phone.SignIn("anna@club.example", "anna123");
            Assert.Equal("HEY ANNA", phone.Screen.Title);
            Assert.Contains("Your next session", phone.Screen.ToString());
            // Anna has no cover photo: the club's default shows.
            Assert.NotNull(Downloaded("/images/club-cover.bmp"));
            // The cover must be the cached default file, not just any image.
            Assert.Equal(Downloaded("/images/club-cover.bmp"), Cover(phone));
            Assert.NotNull(ScanIcon(phone));

            phone.Do("tap Book a class");
            Assert.Equal("Timetable", phone.Screen.Title);
            phone.Do("back");
            phone.Do("tap Memberships");
            Assert.Equal("How to pay", phone.Screen.Title);
            phone.Do("back");
            Assert.Equal("HEY ANNA", phone.Screen.Title);

            // A new install for Sam. Sam has two accounts, so the account is picked on the
            // chooser.
            phone = Phone.Start(_server);
            phone.SignIn("sam@club.example", "sam123");
            phone.Do("tap Sam Rivers");
            Assert.Equal(Downloaded("/images/sam-cover.bmp"), Cover(phone));

            // Without access control the club has no QR codes to scan.
            var settings = _server.Data.Find("clubs", 1)["settings"];
            settings["access_control_enabled"] = false;
            try
            {
                // With data kept, the stored sign-in is reused and the home page is reached
                // without the chooser, now under the changed club settings.
                phone = Phone.Start(_server, newInstall: false);
                Assert.Equal("HEY SAM", phone.Screen.Title);
                Assert.Null(ScanIcon(phone));
            }
            finally
            {
                // Restored in finally so a failed assertion does not leave access control off for
                // later tests.
                settings["access_control_enabled"] = true;
            }
        }

        [Fact]
        public void J13_the_scan_icon_registers_the_phone_and_shows_a_QR_code_per_client_with_the_current_code()
        {
            var phone = Phone.Start(_server);
            phone.SignIn("sam@club.example", "sam123");
            phone.Do("tap Sam Rivers");

            // Sam's one phone identity was last changed months ago: this phone takes it over.
            TapScanIcon(phone);
            Assert.Contains("Register this device", phone.Screen.ToString());
            phone.Do("tap REGISTER");
            Assert.Equal("Club access", phone.Screen.Title);
            Assert.Contains("Sam Rivers", phone.Screen.ToString());
            var deviceId = Headless.Run(() => Resolver.Resolve<IDeviceInfo>().GetUniqueId());
            // The server must now hold an identity whose value is this device's id, bound to Sam's
            // user id 201.
            Assert.Contains(_server.Data.All("access_identities"), x => (string)x["value"] == deviceId && (long)x["user_id"] == 201);

            var member = Scan(phone.Screen);
            Assert.StartsWith("K", member);
            // Sam's own code starts with "K" and ends with the six-digit time code, checked
            // through its last six characters.
            Assert.Contains(member[^6..], Codes(201));

            phone.Do("pick #4 next");
            Assert.Contains("Kim Rivers", phone.Screen.ToString());
            var kim = Scan(phone.Screen);
            // Kim's code has a different form: her client id, a dash, then the time code, for
            // example "202-" followed by six digits.
            Assert.Contains(kim, Codes(202).Select(c => "202-" + c));
        }

        [Fact]
        public void J13_a_refused_registration_says_so_and_goes_back()
        {
            var phone = Phone.Start(_server);
            phone.SignIn("anna@club.example", "anna123");
            var deviceId = Headless.Run(() => Resolver.Resolve<IDeviceInfo>().GetUniqueId());
            // Binds this device's id to Kim's user 202 before Anna registers, which is the case
            // the test expects the server to refuse.
            lock (_server.Data.Sync)
                _server.Data.Root["access_identities"].AsArray().Add(new JsonObject
                {
                    ["id"] = 899L, ["user_id"] = 202L, ["identities_type_id"] = 2L, ["value"] = deviceId, ["updated_at"] = DateTime.UtcNow
                });

            TapScanIcon(phone);
            var shown = phone.Do("tap REGISTER");
            Assert.Contains("Registration failed", shown);
            phone.Do("tap OK");
            Assert.Equal("HEY ANNA", phone.Screen.Title);
        }
    
        [Fact]
        public void J13_a_phone_identity_changed_within_the_days_allowed_is_not_taken_over()
        {
            // Identity 802 is dated 29 days back, inside the allowed window, unlike the months-old
            // one the registration test takes over.
            lock (_server.Data.Sync)
                _server.Data.Find("access_identities", 802)["updated_at"] = DateTime.UtcNow.AddDays(-29);
            var phone = Phone.Start(_server);
            phone.SignIn("sam@club.example", "sam123");
            phone.Do("tap Sam Rivers");

            var shown = TapScanIcon(phone);
            Assert.Contains("Device not registered", shown);
            phone.Do("tap OK");
            Assert.Equal("HEY SAM", phone.Screen.Title);
        }

        [Fact]
        public void J55_offline_the_QR_code_comes_from_the_cache_and_a_lost_server_is_waited_for()
        {
            // This test builds its own fixture because it stops that server, and the shared one
            // must keep running.
            var server = new ClubServerFixture();
            WebApplication restarted = null;
            try
            {
                var phone = Phone.Start(server);
                phone.SignIn("anna@club.example", "anna123");
                TapScanIcon(phone);
                phone.Do("tap REGISTER");
                // Registering stores a QR code the offline path can later show from the cache.
                phone.Do("back");

                // Flight mode: the club allows offline entry, so the popup offers the cached QR code.
                phone.Do("network off");
                Assert.Contains("No internet connection", phone.Screen.ToString());
                phone.Do("tap USE OFFLINE");
                Assert.Equal("Club access (modal)", phone.Screen.Title);
                Assert.Contains(phone.Screen.Lines, l => l.Text.StartsWith("(QR code: K"));
                phone.Do("network on");
                Assert.DoesNotContain("No internet connection", phone.Screen.ToString());
                phone.Do("back");

                // The server stops: after the client's retries the popup says so and the request waits.
                server.Server.StopAsync().GetAwaiter().GetResult();
                TapScanIcon(phone);
                // Polls for at most 15 two-second waits, about 30 seconds, for the client's
                // retries to run out.
                for (var i = 0; i < 15 && !phone.Screen.ToString().Contains("Can't reach the server"); i++)
                    phone.Do("wait 2");
                Assert.Contains("Can't reach the server", phone.Screen.ToString());

                // The server is back (with its sessions and identities): the popup goes and the page loads.
                ClubData data;
                (restarted, _, data) = ClubServer.Start(new Uri(server.Url).Port);
                lock (data.Sync)
                {
                    foreach (var session in server.Data.Sessions)
                        data.Sessions[session.Key] = session.Value;
                    data.Root["access_identities"] = server.Data.Root["access_identities"].DeepClone();
                }
                // Waits at most 20 times two seconds, about 40 seconds, for the popup to clear.
                for (var i = 0; i < 20 && phone.Screen.ToString().Contains("Can't reach the server"); i++)
                    phone.Do("wait 2");
                Assert.DoesNotContain("Can't reach the server", phone.Screen.ToString());
                Assert.Contains(phone.Screen.Lines, l => l.Text.StartsWith("(QR code: K"));
            }
            finally
            {
                // Flight mode is reset even when the test fails, so later tests keep their
                // network.
                Connectivity.FlightMode = false;
                // This app lives on beside the next tests' apps, and a request of its that finds no server would put
                // its connectivity popup on theirs: its server stays until the tests end.
                _server.StopAtEnd(restarted);
            }
        }
    }
}
