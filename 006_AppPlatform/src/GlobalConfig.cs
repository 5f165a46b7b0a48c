/*
 * Holds process-wide static switches for layout and pop-up behaviour, and the tutorial image sets;
 * nothing here synchronizes access.
 */
using System;
using SkiaSharp;

namespace App.Platform
{
    public static class GlobalConfig
    {
        public static bool UseSafeArea { get; set; }
        public static bool EnableTabsBar { get; set; } = false;
        public static bool UseCustomPopUp { get; set; } = false;
        public static bool IsSocialsOnMenuLayout { get; set; }
        /// <summary>
        /// Write-only from outside, and read only through ToUpperPopUpIfConfigured.
        /// </summary>
        public static bool UseCapitalizedPopUps { private get; set; }

        public static string ToUpperPopUpIfConfigured(this string text)
        {
            if (!UseCapitalizedPopUps)
                return text;
            // Null text stays null, and ToUpper follows the current culture.
            return text?.ToUpper();
        }
        
        public static TutorialImageSet[] TutorialAssets { get; set; }

        public class TutorialImageSet
        {
            public double Ratio { get; set; }
            public string[] Asset { get; set; }
        }
    }
}
