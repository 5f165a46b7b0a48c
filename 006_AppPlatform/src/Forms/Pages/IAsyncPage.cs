namespace App.Platform.Forms.Pages
{
    /// <summary>
    /// A page the navigation service hands an intent to, reloads and destroys.
    /// </summary>
    public interface IAsyncPage
    {
        void SetIntent(object intent);

        void ForceReload();

        void Destroy();
    }
}
