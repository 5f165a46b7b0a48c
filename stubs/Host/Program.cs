// Stands in for the Android head (004 MainActivity): starts the club's app on the headless platform.
using System;
using System.Globalization;
using Stubs.Platform;
using Stubs.Platform.Services;

namespace Host
{
    /// <summary>Starts Member.Frame's app headless and drives it with text commands read from standard input.</summary>
    public static class Program
    {
        /// <summary>Options: --base-url &lt;url&gt;, --access-key &lt;base32 key&gt;, --settle &lt;ms&gt; (how long the app must stay idle after a command).</summary>
        public static void Main(string[] args)
        {
            var registrator = new PlatformRegistrator();
            for (var i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--base-url")
                    registrator.BaseUrl = args[++i];
                else if (args[i] == "--access-key")
                    registrator.AccessControlSecureKey = args[++i];
                else if (args[i] == "--settle")
                    Headless.QuietMilliseconds = int.Parse(args[++i], CultureInfo.InvariantCulture);
            }
            App.Platform.Ioc.Resolver.PlatformRegistrator = registrator;
            HostLoop.Run(() => new Member.Frame.Application(), Console.In, Console.Out);
        }
    }
}
