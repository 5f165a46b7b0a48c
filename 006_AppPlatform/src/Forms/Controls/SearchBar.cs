/*
 * Xamarin.Forms SearchBar extended with a text-area background colour, a search icon name and a
 * cancel command. The colour and icon are bindable properties and can be set by bindings or
 * styles. The command is a plain property.
 */
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace App.Platform.Forms.Controls
{
    public class SearchBar : Xamarin.Forms.SearchBar
    {
        /// <summary>
        /// Defaults to white; one-way, so changes flow only from source to control.
        /// </summary>
        public static readonly BindableProperty TextBackgroundProperty = BindableProperty.Create(nameof(TextBackground), typeof(Color), typeof(SearchBar), Color.White, BindingMode.OneWay);
        public static readonly BindableProperty SearchIconProperty = BindableProperty.Create(nameof(SearchIcon), typeof(string), typeof(SearchBar), null, BindingMode.OneWay);

        /// <summary>
        /// A plain property, not bindable, so it cannot be set by a binding.
        /// </summary>
        public ICommand CancelCommand { get; set; }

        public Color TextBackground
        {
            get => (Color) GetValue(TextBackgroundProperty);
            set => SetValue(TextBackgroundProperty, value);
        }

        public string SearchIcon
        {
            get => (string)GetValue(SearchIconProperty);
            set => SetValue(SearchIconProperty, value);
        }

        public SearchBar()
        {
        }
    }
}
