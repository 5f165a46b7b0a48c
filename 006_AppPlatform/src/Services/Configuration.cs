/*
 * Builds the app's settings by reading a resource stream named Configuration.json and copying its
 * JSON values onto the instance's own properties during construction, so a new instance is ready
 * to use at once. If the resource cannot be found, construction fails with a BaseException.
 */
using App.Platform.Exceptions;
using App.Platform.Ioc;
using Newtonsoft.Json;
using System.IO;

namespace App.Platform.Services
{
    public class Configuration : IConfiguration
    {
        public Configuration()
        {
            using (Stream stream = ResourceHelper.LoadStreamFromResource("Configuration.json"))
            {
                if (stream != null)
                {
                    using (var reader = new StreamReader(stream))
                    {
                        string fileSettingsRaw = reader.ReadToEnd();
                        // PopulateObject sets only the keys present in the JSON, so an omitted
                        // AllowPDFSharing keeps its initial value of true.
                        JsonConvert.PopulateObject(fileSettingsRaw, this);
                    }
                }
                else
                {
                    throw new BaseException("Configuration.json not found.");
                }
            }
        }

        public string BaseUrl{ get; set; }

        public string AccessControlSecureKey { get; set; }

        public string Version { get; set; }

        public string App { get; set; }

        public string OAuthURL { get; set; }

        public OnPlatform AppCenter { get; set; }

        public StripeSettings Stripe { get; set; }

        public OnPlatform RateMe { get; set; }

        public bool UseNativeInApps { get; set; }

        public bool AllowOfflineMode { get; set; }

        public string UrlScheme { get; set; }

        public bool AllowPDFSharing { get; set; } = true;
    }
}
