// Stands in for the Android head (004 MainActivity): starts the club's app on the headless platform.
using System;
using System.Globalization;
using Stubs.Platform;

namespace Host
{
    /// <summary>Starts Member.Frame's app headless and drives it with text commands read from standard input.</summary>
    public static class Program
    {
        /// <summary>The server the app talks to, from --base-url; null keeps the one in Configuration.json.</summary>
        public static string BaseUrl { get; private set; }

        /// <summary>Options: --base-url &lt;url&gt;, --settle &lt;ms&gt; (how long the app must stay idle after a command).</summary>
        public static void Main(string[] args)
        {
            for (var i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--base-url")
                    BaseUrl = args[++i];
                else if (args[i] == "--settle")
                    Headless.QuietMilliseconds = int.Parse(args[++i], CultureInfo.InvariantCulture);
            }
            HostLoop.Run(() => new Member.Frame.Application(), Console.In, Console.Out);
        }
    }
}
