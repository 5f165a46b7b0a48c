/*
 * Shows and edits the user's profile, covering personal details, phone numbers, address, country
 * and app language. SetupControls builds one collection item per field inside MainLayout.
 * LoadPageAsync fetches the profile into Model, along with the country list. OnPageLoaded then
 * binds each item to Model, so the items read and write that shared object. Save sends the whole
 * Model back through the profile controller. Because LoadPageAsync swaps the stored locale for the
 * UI language, Save restores and normalises it before the update, then re-logs in and reshows the
 * root page when the language changed.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Member.Base.Api.Controllers.Lookups;
using App.Platform;
using App.Platform.Api.Controllers.Users;
using App.Platform.Forms.CollectionItems;
using App.Platform.Forms.Helpers;
using App.Platform.Forms.Pages;
using App.Platform.Ioc;
using App.Platform.Localization;
using App.Platform.Providers;
using App.Platform.Services.SettingsService;
using Brasalia.Core.Api;
using Brasalia.Core.Api.Models.Profile.Update;
using Brasalia.Core.Api.Models.Serialize.Profile;
using Brasalia.Core.Api.Models.Serialize.Error;
using App.Platform.Forms;
using Brasalia.Core.Api.Fields;

namespace Member.Base.Pages.Settings
{
    [Provides(typeof(SettingsProfilePage))]
    public class SettingsProfilePage : AsyncContentPageWithIntent<App.Platform.Forms.Pages.EmptyIntent>
    {
        /// <summary>
        /// Holds the locale returned by the server. Model.Locale is overwritten with the UI
        /// language while the page is open, and Save puts this value back when Model.Locale still
        /// equals the UI language.
        /// </summary>
        private string _realLocaleCode;

        #region Controls

        /// <summary>
        /// Starts as an empty StackLayout so it is never null. SetupControls replaces it with a new
        /// layout holding every item, and SetupLayout and SetBindingsToItems use whichever instance
        /// is current when they run.
        /// </summary>
        protected StackLayout MainLayout { get; set; } = new StackLayout();

        //
        // Profile
        //
        private CollectionNameAndAvatarItem nameItem;
        private CollectionEntryItem titleItem;
        private CollectionSelectOptionItem sexItem;
        private CollectionDatePickerItem dateOfBirthItem;
        private CollectionEntryItem mobileNumberItem;

        //
        // Address
        //
        private CollectionEntryItem phoneNumberCell;
        private CollectionEntryItem workNumberItem;
        private CollectionEntryItem addressItem1;
        private CollectionEntryItem addressItem2;
        private CollectionEntryItem addressItem3;
        private CollectionEntryItem townItem;
        private CollectionEntryItem postcodeItem;
        /// <summary>
        /// Checked for null in LoadPageAsync, so the country list is pushed into the cell only once
        /// the cell exists.
        /// </summary>
        protected CollectionSelectOptionItem CountryCell { get; set; }

        //
        // Other
        //
        private CollectionSelectOptionItem languageItem;

        //
        // Data
        //
        public Form Model { get; set; }
        /// <summary>
        /// Countries fetched after Model.Locale is set to the UI language. They become
        /// CountryCell's options, shown by Name and keyed by Id.
        /// </summary>
        public List<Country> CountriesList { get; set; }

        #endregion
        #region Controls setup

        /// <summary>
        /// Main setup method for controls, should be called only once
        /// </summary>
        protected override void SetupControls()
        {
            base.SetupControls();

            MainLayout.SetStyleClass("MainLayout");

            Title = this.Localization.SettingsProfilePage.Title;

            #region Profile items

            // Name and avatar share one item; its NameEntry text and its ImageProperty are bound
            // separately in SetBindingsToItems.
            nameItem = new CollectionNameAndAvatarItem
            {
                Placeholder = this.Localization.SettingsProfilePage.NamePlaceholder,
            };

            titleItem = new CollectionEntryItem
            {
                Label = this.Localization.SettingsProfilePage.TitleLabel,
                Placeholder = this.Localization.SettingsProfilePage.TitlePlaceholder
            };

            // Sex is a three-state bool?: true is male, false is female and null is not declared,
            // so a missing value on Form.Sex selects the not-declared option.
            sexItem = new CollectionSelectOptionItem()
            {
                Label = this.Localization.SettingsProfilePage.SexLabel,
                OptionList = new List<GenericOption<bool?>>(){
                    new GenericOption<bool?>()
                    {
                        Title = this.Localization.SettingsProfilePage.Male,
                        Value = true
                    },
                    new GenericOption<bool?>()
                    {
                        Title = this.Localization.SettingsProfilePage.Female,
                        Value = false
                    },
                    new GenericOption<bool?>()
                    {
                        Title = this.Localization.SettingsProfilePage.NotDeclared,
                        Value = null
                    }
                },
                TitlePropertyName = nameof(GenericOption<object>.Title),
                ValuePropertyName = nameof(GenericOption<object>.Value)
            };

            // Shows the bound Form.Dob as day, full month name and year.
            dateOfBirthItem = new CollectionDatePickerItem
            {
                Label = this.Localization.SettingsProfilePage.DateOfBirthLabel,
                DateFormat = "dd MMMM yyyy"
            };

            mobileNumberItem = new CollectionEntryItem
            {
                Label = this.Localization.SettingsProfilePage.MobileNumberLabel,
                Placeholder = this.Localization.SettingsProfilePage.MobileNumberPlaceholder
            };

            phoneNumberCell = new CollectionEntryItem
            {
                Label = this.Localization.SettingsProfilePage.PhoneNumberLabel,
                Placeholder = this.Localization.SettingsProfilePage.PhoneNumberPlaceholder
            };

            workNumberItem = new CollectionEntryItem
            {
                Label = this.Localization.SettingsProfilePage.WorkNumberLabel,
                Placeholder = this.Localization.SettingsProfilePage.WorkNumberPlaceholder
            };

            #endregion
            #region Address items

            addressItem1 = new CollectionEntryItem
            {
                Label = this.Localization.SettingsProfilePage.Address1Label,
                Placeholder = this.Localization.SettingsProfilePage.Address1Placeholder
            };

            addressItem2 = new CollectionEntryItem
            {
                Label = this.Localization.SettingsProfilePage.Address2Label,
                Placeholder = this.Localization.SettingsProfilePage.Address2Placeholder
            };

            addressItem3 = new CollectionEntryItem
            {
                Label = this.Localization.SettingsProfilePage.Address3Label,
                Placeholder = this.Localization.SettingsProfilePage.Address3Placeholder
            };

            townItem = new CollectionEntryItem
            {
                Label = this.Localization.SettingsProfilePage.TownLabel,
                Placeholder = this.Localization.SettingsProfilePage.TownPlaceholder
            };

            postcodeItem = new CollectionEntryItem
            {
                Label = this.Localization.SettingsProfilePage.PostcodeLabel,
                Placeholder = this.Localization.SettingsProfilePage.PostcodePlaceholder
            };

            // The constructor's lambda casts each option to Country to display its Name, so
            // OptionList must hold only Country objects, as LoadPageAsync supplies.
            CountryCell = new CollectionSelectOptionItem(this.Localization.SettingsProfilePage.CountryLabel, country => (country as Country).Name)
            {
                Label = this.Localization.SettingsProfilePage.CountryLabel,
                TitlePropertyName = nameof(Country.Name),
                ValuePropertyName = nameof(Country.Id)
            };

            #endregion
            #region Other items

            // Language options come from the resolved localization's supported languages, with the
            // display name as title and the language code as value; Form.Locale is bound to the
            // selection.
            ILocalization localization = Resolver.Resolve<ILocalization>();
            languageItem = new CollectionSelectOptionItem
            {
                Label = this.Localization.SettingsProfilePage.LanguageLabel,
                OptionList = new List<GenericOption<string>>(localization.SupportedLanguages.Select(l => new GenericOption<string>
                {
                    Title = l.Name,
                    Value = l.Code
                })),
                TitlePropertyName = nameof(GenericOption<object>.Title),
                ValuePropertyName = nameof(GenericOption<object>.Value)
            };

            #endregion

            // The order of Children is the on-screen order, top to bottom, inside the ScrollView
            // that SetupLayout builds around this layout.
            MainLayout = new StackLayout
            {
                Children =
                {
                    nameItem,
                    titleItem,
                    sexItem,
                    dateOfBirthItem,
                    mobileNumberItem,

                    phoneNumberCell,
                    workNumberItem,

                    addressItem1,
                    addressItem2,
                    addressItem3,
                    townItem,
                    postcodeItem,
                    CountryCell,

                    languageItem
                }
            };
        }

        /// <summary>
        /// Performs layout setup, for example content placeholder
        /// </summary>
        protected override void SetupLayout()
        {
            Content =  new ScrollView {
                StyleClass = new[] { "ScrollLayout" },
                Content = MainLayout
            };
        }

        /// <summary>
        /// Performs toolbar elements setup
        /// </summary>
        protected override void SetupToolbar()
        {
            // The only toolbar button runs Save. Save is async void, so the command returns before
            // the update finishes.
            ToolbarElements.Add(new Button {
                StyleClass = new[] { "ToolbarLayoutButtonToolbarRectangleButton" },
                Command = new Command(Save),
                Text = this.Localization.SettingsProfilePage.SaveButtonText
            });
        }

        #endregion
        #region Controls Bindings

        /// <summary>
        /// Main setup method for bindings, should be called only once
        /// </summary>
        private void SetBindingsToItems()
        {
            // Every path-based binding below resolves against Model through this context.
            // Assigning a new object to Model afterwards would not rebind these items.
            MainLayout.BindingContext = Model;

            //
            // Profile
            //
            nameItem.NameEntry.SetBinding(Entry.TextProperty, nameof(Form.Name));
            // Binds the avatar to the Url of Form.Image; a null Image leaves the path unresolved
            // rather than throwing.
            nameItem.SetBinding(CollectionNameAndAvatarItem.ImageProperty, $"{nameof(Form.Image)}.Url");
            titleItem.ValueEntry.SetBinding(Entry.TextProperty, nameof(Title));
            sexItem.SetBinding(CollectionSelectOptionItem.SelectedOptionProperty, nameof(Form.Sex));
            dateOfBirthItem.SetBinding(CollectionDatePickerItem.DateProperty, nameof(Form.Dob));
            mobileNumberItem.ValueEntry.SetBinding(Entry.TextProperty, nameof(Form.MobileNo));

            //
            // Address
            //
            phoneNumberCell.ValueEntry.SetBinding(Entry.TextProperty, nameof(Form.PhoneNo));
            workNumberItem.ValueEntry.SetBinding(Entry.TextProperty, nameof(Form.WorkNo));
            addressItem1.ValueEntry.SetBinding(Entry.TextProperty, nameof(Form.Address1));
            addressItem2.ValueEntry.SetBinding(Entry.TextProperty, nameof(Form.Address2));
            addressItem3.ValueEntry.SetBinding(Entry.TextProperty, nameof(Form.Address3));
            townItem.ValueEntry.SetBinding(Entry.TextProperty, nameof(Form.Town));
            postcodeItem.ValueEntry.SetBinding(Entry.TextProperty, nameof(Form.Postcode));

            // Bound to the Model's country one way only, so choosing a country here does not
            // write back into the form.
            var binding = new Binding // Read only
            {
                Source = Model,
                Path = "CountryId",
                Mode = BindingMode.OneWay
            };
            // Because Source is set explicitly to Model, this binding does not depend on the
            // layout's BindingContext.
            CountryCell.SetBinding(CollectionSelectOptionItem.SelectedOptionProperty, binding);

            //
            // Other
            //
            languageItem.SetBinding(CollectionSelectOptionItem.SelectedOptionProperty, nameof(Form.Locale));
        }

        #endregion
        #region Framework methods override

        /// <summary>
        /// Makes two sequential requests. If either throws, the later assignments in this method do
        /// not happen.
        /// </summary>
        protected override async Task LoadPageAsync()
        {
            var response = await new ProfileController().ShowAsync();
            Model = response.User;
            // Saved before the override below, so that Save can restore the locale the server
            // stored.
            _realLocaleCode = Model.Locale;
            //fake the locale code to get the right countries lists
            Model.Locale = this.Localization.CurrentLanguageCode;

            var listCountry = await new CountriesController().IndexAsync();
            CountriesList = listCountry.Countries;
            // If the cell does not exist yet, CountriesList is kept but not shown.
            if (CountryCell != null) {
                CountryCell.OptionList = CountriesList;
            }
        }

        protected override void OnPageLoaded()
        {
            SetBindingsToItems();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Restores and normalises the locale, then sends the whole Model as the update. It shows
        /// the first error or a success alert. When the language changed, it switches the UI
        /// language, waits for a background login and reshows the root page. Any exception is
        /// logged rather than passed to the caller.
        /// </summary>
        public async void Save()
        {
            try
            {
                //Handle fake locale code
                if (this.Localization.CurrentLanguageCode == Model.Locale) {
                    Model.Locale = _realLocaleCode;
                }

                {
                    // Normalises to a lower-case language and upper-case region. "EN-gb" becomes
                    // "en-gb", splits into two parts and becomes "en-GB". "fr", or a code with
                    // more than one dash, stays all lower-case, and null stays null.
                    Model.Locale = Model.Locale?.ToLower();
                    var localeSplit = Model.Locale?.Split('-');
                    if (localeSplit != null && localeSplit.Length == 2) {
                        Model.Locale = $"{localeSplit[0]}-{localeSplit[1].ToUpper()}";
                    }
                }

                var request = new Request {
                    User = Model
                };
                // The request carries the whole Model, so every bound field is sent, including
                // CountryId, which the one-way country binding never changes.
                var response = await new ProfileController().UpdateAsync(request);
                // Only the first error is shown. A null response, user or error list makes the
                // count null, and the comparison with zero is then false, so it is treated as no
                // errors.
                if(response?.User?.Errors?.Count > 0) {
                    Brasalia.Core.Api.Models.Serialize.Error.Index firstError = response.User.Errors[0];
                    string message = Localization.SettingsEditBillingAddressPage.UnknownError;
                    try {
                        // Looks the message up by the error's field (On) and its Type. If the
                        // lookup throws, the empty catch keeps the generic unknown-error text.
                        message = Localization.SettingsProfilePage.Errors[firstError.On][firstError.Type];
                    } catch {}

                    await DisplayAlert(Localization.SettingsEditBillingAddressPage.Error,
                        GlobalConfig.ToUpperPopUpIfConfigured(message),
                        Localization.SettingsEditBillingAddressPage.Ok);
                    return;
                }

                Task proceedLoginTask = null;
                // Check if lang refresh needed 
                bool needRefresh = Localization.CurrentLanguageCode?.ToUpper() != Model.Locale?.ToUpper();
                if (needRefresh) {
                    Localization.CurrentLanguageCode = Model.Locale;
                    // The background login starts before the success alert, so it runs while the
                    // alert is open; it is awaited only after the alert closes.
                    proceedLoginTask = Resolver.Resolve<IUserConfigService>().ProceedBackgroundLogin(false);
                }

                await DisplayAlert(Localization.SettingsEditBillingAddressPage.Success,
                        GlobalConfig.ToUpperPopUpIfConfigured(Localization.SettingsProfilePage.SuccessMessage),
                        Localization.SettingsEditBillingAddressPage.Ok);

                if (needRefresh) {
                    // Reshowing the root page waits until the background login has finished.
                    await proceedLoginTask;
                    ((Application)Resolver.Resolve<App.Platform.Forms.Application>()).ShowRootPage();
                }
            }
            catch(Exception e) {
                Resolver.Resolve<ILoggingServiceProvider>().Error(e);
            }
        }

        #endregion

        public SettingsProfilePage()
        {
        }

        public static bool IsAvailable { get; set; } = true;
    }
}
