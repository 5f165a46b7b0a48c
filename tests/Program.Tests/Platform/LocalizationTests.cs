/*
 * Builds a localization object over two fake assemblies and checks the merged texts and the flow
 * direction for three language codes in turn. Each assembly serves its embedded Locales JSON files
 * from a dictionary. TestRegistrator supplies a faked device, settings service and resource
 * service. Setting CurrentLanguageCode is the step that loads texts. The resource service's calls
 * are captured in a local dictionary, so the test can read the FlowDirection it was given.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using App.Platform.Services.ResourceService;
using App.Platform.Services.SettingsService;
using App.Platform.Utils;
using Xamarin.Forms;
using Xunit;

namespace Program.Tests.Platform
{
    /// <summary>
    /// The interface texts come from Locales/{code}.json of the base assembly, then of the app
    /// assembly, over the English defaults.
    /// </summary>
    [Collection("Resolver")]
    public class LocalizationTests
    {
        /// <summary>
        /// An assembly that holds only the given embedded files.
        /// </summary>
        private class FilesAssembly : Assembly
        {
            /// <summary>
            /// Maps a full resource name, such as "Locales/ES.json", to its JSON text.
            /// </summary>
            private readonly Dictionary<string, string> _files;

            public FilesAssembly(Dictionary<string, string> files) => _files = files;

            /// <summary>
            /// Each call returns a new stream over the UTF-8 bytes, so one file can be read more
            /// than once. A name that is not in the dictionary gives null, which is how a missing
            /// resource looks to the caller.
            /// </summary>
            public override Stream GetManifestResourceStream(string name) =>
                _files.TryGetValue(name, out var text) ? new MemoryStream(Encoding.UTF8.GetBytes(text)) : null;
        }

        /// <summary>
        /// Points BaseAssembly and AppAssembly at the fakes, so the localization looks for its
        /// files there.
        /// </summary>
        private class TestAppDomain : App.Platform.Forms.AppDomain
        {
            public TestAppDomain(Assembly baseAssembly, Assembly appAssembly)
            {
                BaseAssembly = baseAssembly;
                AppAssembly = appAssembly;
            }
        }

        [Fact]
        public void Texts_fill_from_the_base_then_the_app_json_over_English()
        {
            // Only the English file has all three keys, including the nested CommitmentPage. The
            // base Spanish file has only Continue.
            var baseAssembly = new FilesAssembly(new Dictionary<string, string>
            {
                ["Locales/EN.json"] = "{\"Continue\":\"Continue\",\"Close\":\"Close\",\"CommitmentPage\":{\"AcceptButtonText\":\"Accept\"}}",
                ["Locales/ES.json"] = "{\"Continue\":\"Continuar\"}",
            });
            // The app assembly adds Close for Spanish and Arabic. No assembly has a German file,
            // which the fallback case below relies on.
            var appAssembly = new FilesAssembly(new Dictionary<string, string>
            {
                ["Locales/ES.json"] = "{\"Close\":\"Cerrar\"}",
                ["Locales/AR.json"] = "{\"Close\":\"إغلاق\"}",
            });
            // Receives every SetGlobalResource call as key and value, so FlowDirection can be
            // asserted after a language change.
            var resources = new Dictionary<string, object>();

            using (TestRegistrator.Use(c =>
            {
                c.RegisterSingle<App.Platform.Forms.AppDomain>(new TestAppDomain(baseAssembly, appAssembly));
                // "de" is the device language that an unknown code falls back to.
                c.RegisterSingle(Fake<IDevice>.With(new() { ["Language"] = _ => "de" }));
                c.RegisterSingle(Fake<IRuntimeSettingsService>.With());
                c.RegisterSingle(Fake<IResourceDictionaryService>.With(new()
                {
                    ["SetGlobalResource"] = a => resources[(string)a[0]] = a[1]
                }));
            }))
            {
                // The code is given in lower case, and the next assert shows it is kept as "ES".
                var localization = new App.Platform.Localization.Localization { CurrentLanguageCode = "es" };

                Assert.Equal("ES", localization.CurrentLanguageCode);
                // Each key shows one layer: Continue comes from the base Spanish file, Close from
                // the app Spanish file, and AcceptButtonText from English because neither Spanish
                // file has it.
                Assert.Equal("Continuar", localization.Continue);
                Assert.Equal("Cerrar", localization.Close);
                Assert.Equal("Accept", localization.CommitmentPage.AcceptButtonText);
                Assert.Equal(FlowDirection.LeftToRight, resources["FlowDirection"]);

                // An unsupported code falls back to the device's language; with no file for it the
                // English texts come back.
                localization.CurrentLanguageCode = "xx";

                // "xx" resolves to the device's "de". With no DE file, every text is English.
                Assert.Equal("DE", localization.CurrentLanguageCode);
                Assert.Equal("Continue", localization.Continue);
                Assert.Equal("Close", localization.Close);

                localization.CurrentLanguageCode = "ar";

                Assert.Equal("إغلاق", localization.Close);
                // Switching to Arabic also sets the global FlowDirection to right to left.
                Assert.Equal(FlowDirection.RightToLeft, resources["FlowDirection"]);
            }
        }
    }
}
