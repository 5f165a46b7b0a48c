namespace App.Platform.Forms.Pages.Auth
{
    /// <summary>
    /// Marks the page that signs the member in.
    /// </summary>
    public interface ILoginPage
    {
    }
}
