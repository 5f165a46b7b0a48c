namespace App.Platform.Forms
{
    /// <summary>
    /// What a new root page is wrapped in.
    /// </summary>
    public enum RootNavigationType
    {
        None,
        NavigationPage,
        FlyoutPage
    }
}
