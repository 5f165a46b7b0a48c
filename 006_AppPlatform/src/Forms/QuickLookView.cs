using Xamarin.Forms;

namespace App.Platform.Forms
{
    /// <summary>
    /// Shows a local file with the platform's document viewer.
    /// </summary>
    public class QuickLookView : View
    {
        public static readonly BindableProperty FilePathProperty = BindableProperty.Create(nameof(FilePath), typeof(string), typeof(QuickLookView));

        public string FilePath
        {
            get => (string)GetValue(FilePathProperty);
            set => SetValue(FilePathProperty, value);
        }
    }
}
