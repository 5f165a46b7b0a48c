/*
 * Loads the signed-in user's profile and lets them edit either the billing address or the shipping
 * address, chosen by the intent's Type, then saves the whole profile back. SetupControls builds
 * the entry rows, the country picker and the billing-as-shipping switch, and SetupLayout places
 * them in a scroll view above the switch row. LoadPageAsync fetches the profile and country list
 * before OnPageLoaded binds the entries. In shipping mode the entries bind to
 * Model.ShippingAddress, so both modes edit the same Model object that Save sends. The switch
 * copies billing into shipping or restores the earlier shipping values, and locks the form while
 * it is on.
 */
using App.Platform;
using App.Platform.Forms;
using App.Platform.Forms.CollectionItems;
using App.Platform.Forms.Helpers;
using App.Platform.Forms.Pages;
using App.Platform.Ioc;
using App.Platform.Localization;
using Brasalia.Core.Api;
using Brasalia.Core.Api.Fields;
using Brasalia.Core.Api.Models.Profile.Update;
using Brasalia.Core.Api.Models.Serialize.Error;
using Brasalia.Core.Api.Models.Serialize.Profile;
using Member.Base.Api.Controllers.Lookups;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using ApiProfileShowResponse = Brasalia.Core.Api.Models.Profile.Show.Response;
using Index = Brasalia.Core.Api.Models.Serialize.Error.Index;
using ProfileController = App.Platform.Api.Controllers.Users.ProfileController;
using UpdateRequest = Brasalia.Core.Api.Models.Profile.Update.Request;
using UpdateResponse = Brasalia.Core.Api.Models.Profile.Update.Response;

namespace Member.Base.Pages.Settings
{
    [Provides(typeof(SettingsEditBillingAddressPage))]
    public class SettingsEditBillingAddressPage : AsyncContentPageWithIntent<EditBillingAddressIntent>
    {
        /// <summary>
        /// Entry rows for the address fields; SetBindingsToItems binds each one by property name to
        /// whatever object is MainLayout's binding context.
        /// </summary>
        private CollectionEntryItem nameItem;

        private CollectionEntryItem titleItem;

        private CollectionEntryItem mobileNumberItem;

        private CollectionEntryItem addressItem1;

        private CollectionEntryItem addressItem2;

        private CollectionEntryItem townItem;

        private CollectionEntryItem postcodeItem;

        protected override bool UseSafeAreaOnPage => true;

        /// <summary>
        /// The profile returned by the server; LoadPageAsync replaces it each time it runs,
        /// including the reload after a successful Save.
        /// </summary>
        public Form Model { get; set; }

        public List<Country> CountriesList { get; set; }

        /// <summary>
        /// Holds all the field rows; SetupControls replaces this initial instance, so SetupLayout
        /// must run after SetupControls for the populated layout to end up in the scroll view.
        /// </summary>
        protected StackLayout MainLayout { get; set; } = new StackLayout();

        protected Xamarin.Forms.Switch BillingAsShippingSwitch { get; set; }

        protected CollectionSelectOptionItem CountryCell { get; set; }

        /// <summary>
        /// The country picker that is actually placed in MainLayout; LoadPageAsync fills its option
        /// list from CountriesList.
        /// </summary>
        protected CollectionSelectOptionItem Countryitem { get; set; }

        protected override async Task LoadPageAsync()
        {
            // The title is picked from the intent type, billing or shipping.
            Title = Intent.Type == EditBillingAddressIntentType.Billing ? Localization.SettingsEditBillingAddressPage.BillingTitle : Localization.SettingsEditBillingAddressPage.ShippingTitle;
            ApiProfileShowResponse profileResponse = await new ProfileController().ShowAsync();
            // Without a profile there is nothing to bind, so the page is marked failed and the
            // country list is not requested.
            if (!profileResponse.IsSuccessStatusCode)
            {
                OnPageFailed();
                return;
            }
            Model = profileResponse.User;
            Model.PopulateShippingAddress();
            CountriesList = (await new CountriesController().IndexAsync()).Countries;
            Countryitem.OptionList = CountriesList;
            // In billing mode the switch's parent, the row holding its label and the switch, is
            // hidden, so the copy option appears only when editing shipping.
            if (Intent.Type == EditBillingAddressIntentType.Billing)
            {
                ((Xamarin.Forms.View)BillingAsShippingSwitch.Parent).IsVisible = false;
            }
            else
            {
                // Setting IsToggled raises the switch's Toggled event when the value changes. A
                // profile already using billing as shipping therefore runs
                // SetBillingAddressAsShipping and makes MainLayout input-transparent here.
                BillingAsShippingSwitch.IsToggled = Model.IsBillingAsShipping;
            }
        }

        protected override void OnPageLoaded()
        {
            SetBindingsToItems();
        }

        private void SetBindingsToItems()
        {
            // Child views inherit MainLayout's binding context, so the property paths below
            // resolve against Model in billing mode and against Model.ShippingAddress in shipping
            // mode; both objects need the same property names for the entries to show values.
            if (Intent.Type == EditBillingAddressIntentType.Billing)
            {
                MainLayout.BindingContext = Model;
            }
            else
            {
                MainLayout.BindingContext = Model.ShippingAddress;
            }
            nameItem.ValueEntry.SetBinding(Entry.TextProperty, "Name");
            titleItem.ValueEntry.SetBinding(Entry.TextProperty, "Title");
            mobileNumberItem.ValueEntry.SetBinding(Entry.TextProperty, "MobileNo");
            addressItem1.ValueEntry.SetBinding(Entry.TextProperty, "Address1");
            addressItem2.ValueEntry.SetBinding(Entry.TextProperty, "Address2");
            townItem.ValueEntry.SetBinding(Entry.TextProperty, "Town");
            postcodeItem.ValueEntry.SetBinding(Entry.TextProperty, "Postcode");
            // Unlike the entries, the country picker binds two-way on the CountryId path through
            // an explicit Source instead of the inherited context.
            Binding binding = new Binding
            {
                Source = CountryCell,
                Path = "CountryId",
                Mode = BindingMode.TwoWay
            };
            Countryitem.SetBinding(CollectionSelectOptionItem.SelectedOptionProperty, binding);
        }

        protected override void SetupControls()
        {
            base.SetupControls();
            NavigableElementHelper.SetStyleClass(MainLayout, "MainLayout");
            base.Title = Localization.SettingsProfilePage.Title;
            nameItem = new CollectionEntryItem
            {
                Label = Localization.SettingsProfilePage.NameLabel,
                Placeholder = Localization.SettingsProfilePage.NamePlaceholder
            };
            titleItem = new CollectionEntryItem
            {
                Label = Localization.SettingsProfilePage.TitleLabel,
                Placeholder = Localization.SettingsProfilePage.TitlePlaceholder
            };
            mobileNumberItem = new CollectionEntryItem
            {
                Label = Localization.SettingsProfilePage.MobileNumberLabel,
                Placeholder = Localization.SettingsProfilePage.MobileNumberPlaceholder
            };
            addressItem1 = new CollectionEntryItem
            {
                Label = Localization.SettingsProfilePage.Address1Label,
                Placeholder = Localization.SettingsProfilePage.Address1Placeholder
            };
            addressItem2 = new CollectionEntryItem
            {
                Label = Localization.SettingsProfilePage.Address2Label,
                Placeholder = Localization.SettingsProfilePage.Address2Placeholder
            };
            townItem = new CollectionEntryItem
            {
                Label = Localization.SettingsProfilePage.TownLabel,
                Placeholder = Localization.SettingsProfilePage.TownPlaceholder
            };
            postcodeItem = new CollectionEntryItem
            {
                Label = Localization.SettingsProfilePage.PostcodeLabel,
                Placeholder = Localization.SettingsProfilePage.PostcodePlaceholder
            };
            // The display function casts each option to Country and shows its Name; Id is named as
            // the value property and Description as the description property.
            Countryitem = new CollectionSelectOptionItem(Localization.SettingsProfilePage.CountryLabel, (object country) => (country as Country).Name)
            {
                Label = Localization.SettingsProfilePage.CountryLabel,
                TitlePropertyName = "Name",
                ValuePropertyName = "Id",
                DescriptionPropertyName = "Description"
            };
            // Screen order comes from this list, not from the order in which the rows are created
            // above.
            MainLayout = new StackLayout
            {
                Children = 
                {
                    titleItem, nameItem, Countryitem, addressItem1, addressItem2, townItem, postcodeItem,
                    mobileNumberItem
                }
            };
            BillingAsShippingSwitch = new Xamarin.Forms.Switch
            {
                StyleClass = new string[1] { "UseBillingAsShippingLayoutSwitch" }
            };
            // Turning the switch on copies the billing details into the shipping address, and
            // MainLayout then ignores input so the copy cannot be edited. Turning it off restores
            // the previous shipping values and re-enables editing.
            BillingAsShippingSwitch.Toggled += delegate(object sender, ToggledEventArgs e)
            {
                if (e.Value)
                {
                    Model.SetBillingAddressAsShipping();
                }
                else
                {
                    Model.RestorePreviousShippingAddress();
                }
                MainLayout.InputTransparent = e.Value;
            };
        }

        protected override void SetupLayout()
        {
            base.SetupLayout();
            // The switch row sits below the ScrollView inside the outer StackLayout, so it stays
            // in view while the field list scrolls.
            base.Content = new StackLayout
            {
                StyleClass = new string[1] { "PageLayout" },
                Children = 
                {
                    new ScrollView
                    {
                        Content = MainLayout,
                        StyleClass = new string[1] { "ScrollLayout" }
                    },
                    new StackLayout
                    {
                        StyleClass = new string[1] { "UseBillingAsShippingLayout" },
                        ClassId = "UseBillingAsShippingLayout",
                        Children = 
                        {
                            new Xamarin.Forms.Label
                            {
                                StyleClass = new string[1] { "UseBillingAsShippingLayoutLabel" },
                                Text = Localization.SettingsEditBillingAddressPage.UseBillingAsShippingLabel
                            },
                            BillingAsShippingSwitch
                        }
                    }
                }
            };
        }

        protected override void SetupToolbar()
        {
            // The single toolbar button runs Save through a Command.
            base.ToolbarElements.Add(new Xamarin.Forms.Button
            {
                StyleClass = new string[1] { "ToolbarLayoutButtonToolbarRectangleButton" },
                Command = new Command(Save),
                Text = Localization.SettingsProfilePage.SaveButtonText
            });
        }

        /// <summary>
        /// Sends the whole Model as the update request, not only the edited address; a shipping
        /// edit reaches the server inside Model.ShippingAddress.
        /// </summary>
        public async void Save()
        {
            UpdateRequest request = new UpdateRequest
            {
                User = Model
            };
            UpdateResponse response = await new ProfileController().UpdateAsync(request);
            // The success path is taken when the response, its User or its Errors list is null, or
            // when the list is empty. It then reloads the profile and countries from the server
            // before showing the success alert.
            if (response?.User?.Errors == null || response.User.Errors.Count <= 0)
            {
                await LoadPageAsync();
                await DisplayAlert(Localization.SettingsEditBillingAddressPage.Success, GlobalConfig.ToUpperPopUpIfConfigured(Localization.SettingsEditBillingAddressPage.SuccessMessage), Localization.SettingsEditBillingAddressPage.Ok);
                return;
            }
            // Only the first error is reported. Its On value selects a per-field table from the
            // profile page's error localizations, and its Type selects the message; for example,
            // On "Postcode" with Type "blank" looks up Errors["Postcode"]["blank"].
            Index index = response.User.Errors[0];
            string value = string.Empty;
            ErrorLocalization fieldErrors;
            Localization.SettingsProfilePage.Errors.TryGetValue(index.On, out fieldErrors);
            fieldErrors?.TryGetValue(index.Type, out value);
            // A missing field table, a missing type entry or an empty message all leave value null
            // or empty, so they fall back to the generic unknown-error text.
            if (string.IsNullOrEmpty(value))
            {
                value = Localization.SettingsEditBillingAddressPage.UnknownError;
            }
            await DisplayAlert(Localization.SettingsEditBillingAddressPage.Error, GlobalConfig.ToUpperPopUpIfConfigured(value), Localization.SettingsEditBillingAddressPage.Ok);
        }
    }
}
