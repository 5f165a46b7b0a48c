/*
 * Declares the member and club state kept between runs as settable properties, mostly typed with
 * Brasalia.Core.Api models, plus a Save that stores any object under a key and LogOut.
 */
using System.Collections.Generic;
using App.Platform.Models.Settings;
using Brasalia.Core.Api;
using Brasalia.Core.Api.Models.Serialize.Profile;

namespace App.Platform.Services.PreferenceService
{
    /// <summary>
    /// The signed-in member's state kept between runs.
    /// </summary>
    public interface IBasePreferences
    {
        RememberMe RememberMe { get; set; }

        bool StopwatchCountdown { get; set; }

        RateMeSettings RateMeSettings { get; set; }

        string UserLocale { get; set; }

        /// <summary>
        /// User.Auth and Club.Auth share a short name, so both are written with their full
        /// namespaces.
        /// </summary>
        Brasalia.Core.Api.Models.Serialize.User.Auth UserAuth { get; set; }

        Form UserProfile { get; set; }

        Brasalia.Core.Api.Models.Serialize.Club.Auth ClubAuth { get; set; }

        Brasalia.Core.Api.Models.Serialize.Club.Settings ClubSettings { get; set; }

        List<Brasalia.Core.Api.Models.Serialize.ContentProviderCategory.TypeEnum> ProductTypes { get; set; }

        /// <summary>
        /// Being fully qualified, this is the same type as IRuntimeSettingsService.AppSettings.
        /// </summary>
        Brasalia.Core.Api.Models.MobileApplications.Settings.Response AppSettings { get; set; }

        ContentProviders ContentProviders { get; set; }

        Permissions Permissions { get; set; }

        void Save(string key, object value);

        void LogOut();
    }
}
