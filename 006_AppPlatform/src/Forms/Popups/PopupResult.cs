namespace App.Platform.Forms.Popups
{
    /// <summary>
    /// How a popup was closed.
    /// </summary>
    public enum PopupResult
    {
        None,
        Ok,
        Cancel
    }
}
