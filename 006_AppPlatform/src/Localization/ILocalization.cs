namespace App.Platform.Localization
{
    /// <summary>
    /// The interface texts in the current language.
    /// </summary>
    public interface ILocalization
    {
    }
}
