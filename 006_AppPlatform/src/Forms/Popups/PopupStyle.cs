namespace App.Platform.Forms.Popups
{
    /// <summary>
    /// Where a popup is placed on its page.
    /// </summary>
    public enum PopupStyle
    {
        Center,
        Bottom,
        OverTabBar,
        UnderNavigationBar
    }
}
