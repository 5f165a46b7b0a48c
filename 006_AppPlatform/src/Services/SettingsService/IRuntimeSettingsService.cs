/*
 * Declares the member's state while the app runs. Four properties have setters and the rest are
 * read-only here. Separate methods reset the state, load saved data, and initialize or update the
 * location and linked clients; the two initializers return Tasks to await.
 */
using System.Threading.Tasks;
using Brasalia.Core.Api;

namespace App.Platform.Services.SettingsService
{
    /// <summary>
    /// The member's state while the app runs: session, locations, linked clients and settings.
    /// </summary>
    public interface IRuntimeSettingsService
    {
        Brasalia.Core.Api.Models.MobileApplications.Settings.Response AppSettings { get; set; }

        LinkedClients LinkedClients { get; }

        Permissions Permissions { get; set; }

        Locations Locations { get; }

        string StoreUrl { get; set; }

        ContentProviders ContentProviders { get; set; }

        Session Session { get; }

        Tags Tags { get; }

        ServiceCategories ServiceCategories { get; }

        void Reset();

        void LoadSavedData();

        Task InitializeLocation();

        Task InitializeLinkedClients();

        void UpdateCurrentLocation();

        void UpdateLinkedClients();
    }
}
