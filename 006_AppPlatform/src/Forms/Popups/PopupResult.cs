namespace App.Platform.Forms.Popups
{
    /// <summary>
    /// How a popup was closed; the confirming names are one value.
    /// </summary>
    public enum PopupResult
    {
        None,
        Ok,
        Cancel,
        OK = Ok,
        Positive = Ok,
        Confirmed = Ok,
        Success = Ok
    }
}
