// Stand-in for Xamarin.Essentials (its netstandard build throws here): the app's version, read from the
// assembly of the running Xamarin.Forms application (else the entry assembly).
using System;
using System.Reflection;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        /// <summary>Major.minor.build of the app, like a store version name.</summary>
        public static Version Version => new Version(AssemblyVersion.ToString(3));

        /// <summary>The version of the app's assembly.</summary>
        internal static Version AssemblyVersion
        {
            get
            {
                var assembly = Xamarin.Forms.Application.Current?.GetType().Assembly ?? Assembly.GetEntryAssembly();
                return assembly?.GetName().Version ?? new Version(1, 0, 0, 0);
            }
        }
    }

    public static class VersionTracking
    {
        public static string CurrentVersion => AppInfo.Version.ToString();

        /// <summary>The fourth part of the assembly version, like a store build number.</summary>
        public static string CurrentBuild => AppInfo.AssemblyVersion.Revision.ToString();
    }
}
