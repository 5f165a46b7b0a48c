/*
 * Holds the UI strings for the current language, filled by deserializing embedded
 * Locales/{code}.json resources onto this object. Setting CurrentLanguageCode settles on a
 * supported code, then loads the base assembly's JSON and then the app assembly's. Because each
 * load only overwrites keys present in the JSON, app values layer over base values and the default
 * language fills gaps. Each successful load also publishes a global FlowDirection resource.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Platform.Ioc;
using App.Platform.Services.ResourceService;
using App.Platform.Services.SettingsService;
using App.Platform.Utils;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace App.Platform.Localization
{
    public class Localization: ILocalization
    {
        #region Attributes

        private string _defaultLanguageCode = "EN";
        /// <summary>
        /// Codes are upper case because CurrentLanguageCode upper-cases its input before comparing.
        /// SupportedLanguages keeps this array order when filtering.
        /// </summary>
        private readonly Locale[] _allLanguages = {
            new Locale { Code = "EN", Name = "English" },
            new Locale { Code = "ES", Name = "Español" },
            new Locale { Code = "TR", Name = "Türkçe" },
            new Locale { Code = "PT", Name = "Português" },
            new Locale { Code = "JA", Name = "日本語" },
            new Locale { Code = "NL", Name = "Dutch" },
            new Locale { Code = "FR", Name = "Français" },
            new Locale { Code = "DE", Name = "Deutsche" },
            new Locale { Code = "IT", Name = "Italiano" },
            new Locale { Code = "AR", Name = " عربى" },
            new Locale { Code = "CA", Name = "Català" },
            new Locale { Code = "ZH-CN", Name = "中文" }
        };

        private string _currentLanguageCode;

        #endregion

        #region Properties

        /// <summary>
        /// Builds a new CultureInfo from the current code on every read.
        /// </summary>
        public System.Globalization.CultureInfo Culture => new System.Globalization.CultureInfo(CurrentLanguageCode);
        public string Continue { get; set; }
        public string Finish { get; set; }

        public string Close { get; set; }
        public string Cancel { get; set; }
        public string Back { get; set; }

        public string SkipText { get; set; }

        public string ThankYou { get; set; }

        public string QuestionStepOfCountPattern { get; set; }

        public string Select { get; set; }

        public string SelectUpTo { get; set; }

        public string SelectAtLeast { get; set; }

        public string SelectAsManyAsYouLike { get; set; }

        public PreviewPageLocalization PreviewPage { get; set; }

        public string PriceCurrencyValuePattern { get; set; }

        public string SearchMusic { get; set; }
        /// <summary>
        /// Reads through SelectOptionPage, so it has a value only after a locale JSON has populated
        /// that object.
        /// </summary>
        public string Done => SelectOptionPage.Done;
        public string ModifyMusic { get; }

        public string NoSongsSelected { get; set; }

        public ImagePickerMenuLocalization ImagePickerMenu { get; set; }

        public ScheduleLocalization Schedule { get; set; }

        public SelectOptionPageLocalization SelectOptionPage { get; set; }

        public AlertLocalization OutdatedVersionAlert { get; set; }

        public RateMeLocalization RateMe { get; set; }

        public string AllOptions { get; set; }

        public string FacebookTitle { get; set; }

        public string InstagramTitle { get; set; }

        public string TwitterTitle { get; set; }

        public StopwatchSettingsPageLocalization StopwatchSettingsPage { get; set; }
        public StopwatchPageLocalization StopwatchPage { get; set; }

        public AlertLocalization NoInternetConnectionAlert { get; set; }

        public AlertLocalization NoServerConnectionAlert { get; set; }

        public CommitmentPageLocalization CommitmentPage { get; set; }

        public SettingsChangePasswordPageLocalization SettingsChangePasswordPage { get; set; }
 
        public GettingStartedPageLocalization GettingStartedPage { get; set; }

        public LoginPageLocalization LoginPage { get; set; }

        /// <summary>
        /// Evaluated on each read. When club settings give a List&lt;string&gt;, only languages
        /// whose code is a case-insensitive prefix of an enabled entry are kept. For example,
        /// "pt-BR" keeps PT, but "zh" does not keep ZH-CN. Otherwise, including when there is no
        /// session, all languages are returned.
        /// </summary>
        public Locale[] SupportedLanguages => Resolver.Resolve<IRuntimeSettingsService>().Session?.CurrentClubSettings?.OtherLocales is List<string> enabledLangs ?
            _allLanguages.Where(x => enabledLangs.Any(y => y.StartsWith(x.Code, StringComparison.OrdinalIgnoreCase))).ToArray()
            : _allLanguages;

        public string CurrentLanguageCode
        {
            get => _currentLanguageCode;
            set
            {
                // Null stays null here and then falls through to the device language.
                value = value?.ToUpper();

                string deviceLanguage = Resolver.Resolve<IDevice>().Language.ToUpper();
                // Resolution order is the requested code, then the device language, then EN. For
                // example, "xx" on a device reporting "de" resolves to DE, and an unsupported
                // device language gives EN even when EN is filtered out of the supported list.
                value = SupportedLanguages.FirstOrDefault(x => x.Code == value)?.Code ?? SupportedLanguages.FirstOrDefault(x => x.Code == deviceLanguage)?.Code ?? _defaultLanguageCode;
               
                // The resolved code is stored before the comparison, so setting the same code
                // again returns without reloading.
                var oldCode = _currentLanguageCode;
                _currentLanguageCode = value;

                if (oldCode == value)
                {
                    return;
                }

                var appDomain = Resolver.Resolve<Forms.AppDomain>();
                // The base load always applies EN first. If the base assembly has the requested
                // file, the app load skips the default. Trace for FR when the base has FR.json:
                // base EN, then base FR, then app FR. If the base lacks FR: base EN, then app EN,
                // then app FR.
                bool successUpdate = TryUpdateLocale(value, appDomain.BaseAssembly, true);
                TryUpdateLocale(value, appDomain.AppAssembly, !successUpdate);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The recursive call passes false so the default preload cannot recurse again. Its result
        /// is ignored, so the return value reflects only the requested code.
        /// </summary>
        private bool TryUpdateLocale(string code, System.Reflection.Assembly assembly, bool useDefaultCodeIsAbsent)
        {
            if (useDefaultCodeIsAbsent)
            {
                TryUpdateLocale(_defaultLanguageCode, assembly, false);
            }

            using (var manifestResourceStream = assembly.GetManifestResourceStream($"Locales/{code}.json"))
            {
                // A missing resource leaves previously populated values untouched and reports
                // false.
                if (manifestResourceStream == null)
                {
                    return false;
                }

                using (var sr = new System.IO.StreamReader(manifestResourceStream))
                {
                    var languageJsonContent = sr.ReadToEnd();
                    // Only properties present in the JSON are overwritten, which is what lets
                    // later loads layer over earlier ones.
                    JsonConvert.PopulateObject(languageJsonContent, this);
                    // Only AR switches to right to left. Since each successful load sets this
                    // resource, the last successful load decides.
                    var flowDirection = code == "AR" ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
                    Resolver.Resolve<IResourceDictionaryService>().SetGlobalResource("FlowDirection", flowDirection);

                    return true;
                }    
            }

        }
        #endregion
    }
}
