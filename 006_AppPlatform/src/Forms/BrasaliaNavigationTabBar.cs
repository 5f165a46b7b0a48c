/*
 * Draws one tab button per entry in the navigation service's Tabs, each in its own grid column,
 * and mirrors the service's CurrentTabIndex as the selected button. The colors and font are read
 * from the bindable properties only when SetButtons builds the buttons, so later changes apply
 * after the next SetButtons call. SelectTabIndex uses the array that SetButtons fills, so
 * SetButtons must run first.
 */
using System;
using App.Platform.Forms.Controls;
using App.Platform.Ioc;
using App.Platform.Services.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace App.Platform.Forms
{
	public class BrasaliaNavigationTabBar : Grid
	{
		private TabItemButton [] _buttons;

		public static BindableProperty ItemColorProperty = BindableProperty.Create(nameof(ItemColor), typeof(Color), typeof(BrasaliaNavigationTabBar), defaultBindingMode: BindingMode.OneWay);
		public Color ItemColor
		{
			get => (Color) GetValue(ItemColorProperty);
			set => SetValue(ItemColorProperty, value);
		}

		public static BindableProperty ItemColorSelectedProperty = BindableProperty.Create(nameof(ItemColorSelected), typeof(Color), typeof(BrasaliaNavigationTabBar), defaultBindingMode: BindingMode.OneWay);
		public Color ItemColorSelected
		{
			get => (Color) GetValue(ItemColorSelectedProperty);
			set => SetValue(ItemColorSelectedProperty, value);
		}
		
		public static BindableProperty FontFamilyProperty = BindableProperty.Create(nameof(FontFamily), typeof(string), typeof(BrasaliaNavigationTabBar), defaultBindingMode: BindingMode.OneWay);
		public string FontFamily
		{
			get => (string) GetValue(FontFamilyProperty);
			set => SetValue(FontFamilyProperty, value);
		}
		
		public BrasaliaNavigationTabBar ()
		{
			ColumnSpacing = 0;
		}

		public void SetButtons()
		{
			var navigationService = Resolver.Resolve<INavigationService> ();
			_buttons = new TabItemButton [navigationService.Tabs.Length];

			Children.Clear ();
			for (var i = 0; i < navigationService.Tabs.Length; i++) {
				var button = new TabItemButton (navigationService.Tabs [i], ItemColor, ItemColorSelected, FontFamily);
				button.Clicked += ItemClicked;
				// Column i matches index i in both Tabs and _buttons, and ItemClicked relies on
				// this to map a tapped button back to its tab.
				Children.Add (button, i, 0);
				_buttons [i] = button;
			}

			SelectTabIndex ();
		}
		
		private void ItemClicked(object obj)
		{
			var navigationService = Resolver.Resolve<INavigationService> ();
			var index = _buttons.IndexOf (obj);
			var tabModel = navigationService.Tabs [index];
			// The tab model itself is passed as the command parameter, and a tab without a command
			// does nothing.
			navigationService.Tabs [index].Command?.Execute (tabModel);
		}
		
		public void SelectTabIndex()
		{
			var navigationService = Resolver.Resolve<INavigationService> ();
			var tabIndex = navigationService.CurrentTabIndex;

			// An out-of-range index clears every selection: with 4 tabs, index 2 selects the third
			// button, while -1 or 4 selects none.
			if (_buttons.Length > tabIndex && tabIndex > -1) {
				var currentSelectedButton = _buttons [tabIndex];

				foreach (var button in _buttons) {
					button.SetSelected (button == currentSelectedButton);
				}
			} else {
				foreach (var button in _buttons) {
					button.SetSelected (false);
				}
			}
		}
	}
}
