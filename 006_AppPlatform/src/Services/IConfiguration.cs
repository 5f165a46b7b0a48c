namespace App.Platform.Services
{
    /// <summary>
    /// The app's settings from the embedded Configuration.json.
    /// </summary>
    public interface IConfiguration
    {
        string BaseUrl { get; set; }

        string AccessControlSecureKey { get; }

        string App { get; }

        string OAuthURL { get; }

        OnPlatform AppCenter { get; }

        StripeSettings Stripe { get; }

        string UrlScheme { get; }

        bool AllowPDFSharing { get; }
    }
}
