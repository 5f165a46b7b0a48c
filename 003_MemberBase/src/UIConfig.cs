/*
 * Holds app-wide UI switches as static properties, one of which drives a string extension that
 * upper-cases text when enabled.
 */
using System;
using App.Platform.Ioc;
using App.Platform.Services.SettingsService;
using Brasalia.Core.Api.Models.Serialize.Club;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Member.Base
{
    public static class UIConfig
    {
        public static bool IsProgressiveBottomBar { get; set; } = false;

        public static bool IsGroupShortNameBindingEnabled { get; set; } = false;

        public static bool UseCapitalizedSubtitles { private get; set; } = false;

        public static string ToUpperIfConfigured(this string text)
        {
            // Null text passes through as null; ToUpper uses the current culture.
            return UseCapitalizedSubtitles ? text?.ToUpper() : text;
        }
    }
}
