/*
 * Lets the user pick one of OptionList. Each option is wrapped with a flag set when its
 * ValuePropertyName value equals SelectedOption, then sorted by SortExpression. A tap stores that
 * value and rebuilds the list so the flag moves. The Done button completes the page result with
 * the stored value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using App.Platform.Forms.Helpers;
using App.Platform.Ioc;
using App.Platform.Localization;
using App.Platform.Utils;
using App.Platform.ViewModels;
using Xamarin.Forms;

namespace App.Platform.Forms.Pages
{
    [Provides(typeof(SelectOptionPage))]
    [XamlRef("SelectOptionPage")]
    public class SelectOptionPage : BaseAsyncBaseListViewPageWithIntent<EmptyIntent, CollectionOptionCell>
    {
        public class OptionWithSelectedStatus: ExtendedBindableObject
        {
            private bool _selected;

            public object Option { get; set; }
            public bool Selected
            {
                get => _selected;
                set => SetField(ref _selected, value);
            }
        }

        protected override NavigationBarLeftButton LeftButton => NavigationBarLeftButton.None;

        public string PageTitle { get; set; }

        public Func<object, string> SortExpression { get; set; }

        public IEnumerable<object> OptionList { get; set; }

        public object SelectedOption { get; set; }

        public string TitlePropertyName { get; set; }

        public string DescriptionPropertyName { get; set; }

        public string ValuePropertyName { get; set; }

        protected override bool UseCollectionView => true;

        protected override void SetupControls()
        {
            base.SetupControls();
            NothingToShowView = new Label();
            PageLoadFailedView = new Label();
        }

        protected override void OnIntentSet()
        {
            base.OnIntentSet();

            // The configuration properties must be set before the intent, because this is where
            // they are read. A null PageTitle falls back to the localized default.
            Title = PageTitle ?? Resolver.Resolve<ILocalization>().SelectOptionPage.Title;
            ListCellBindings = new[] { TitlePropertyName, DescriptionPropertyName };
            ReloadListView();
        }

        protected override Task OnItemTapped(object item)
        {
            // Stores the option's value property, not the option itself, matching what
            // ReloadListView compares against.
            SelectedOption = (item as OptionWithSelectedStatus).Option.GetPropertyValue(ValuePropertyName);

            ReloadListView();
            return Task.FromResult(true);
        }

        private void ReloadListView()
        {
            // With no SortExpression every key is null, and OrderBy, which is stable, keeps the
            // original order.
            var optionList = OptionList?.Select(option => new OptionWithSelectedStatus
            {
                Option = option,
                Selected = Equals(option.GetPropertyValue(ValuePropertyName), SelectedOption)
            }).OrderBy(cell => SortExpression?.Invoke(cell.Option)).ToList();

            // A null OptionList produces an empty list instead of a null ItemsSource.
            ItemsSource = new List<OptionWithSelectedStatus>(optionList ?? Enumerable.Empty<OptionWithSelectedStatus>());
        }

        protected override void SetupToolbar()
        {
            var doneButton = new Button
            {
                Command = new Command(() => SetForResult(SelectedOption)),
                Text = Resolver.Resolve<ILocalization>().SelectOptionPage.Done
            };
            doneButton.SetStyleClass("ToolbarLayoutButtonToolbarRectangleButton");

            ToolbarElements.Add(doneButton);
        }

        /// <summary>
        /// Returning true handles the hardware back button, so it does not leave the page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }
    }
}
