namespace App.Platform.Forms
{
    /// <summary>
    /// The button at the left of the navigation bar.
    /// </summary>
    public enum NavigationBarLeftButton
    {
        None,
        Back,
        Menu,
        XMark
    }
}
