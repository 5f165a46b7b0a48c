using System;
using System.IO;
using System.Linq;
using App.Platform.Ioc;
using App.Platform.Services.DatabaseService;
using Stubs.Platform;
using Stubs.Platform.Services;
using Stubs.Server;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Program.Tests.Jobs
{
    /// <summary>
    /// The club's server stand-in on a free loopback port, started once for the job tests.
    /// </summary>
    public class ClubServerFixture : IDisposable
    {
        public ClubServerFixture()
        {
            (Server, Url, Data) = ClubServer.Start();
        }

        public Microsoft.AspNetCore.Builder.WebApplication Server { get; }

        public string Url { get; }

        public ClubData Data { get; }

        readonly System.Collections.Generic.List<Microsoft.AspNetCore.Builder.WebApplication> _others = new();

        /// <summary>Another server a test started, stopped with this one.</summary>
        public void StopAtEnd(Microsoft.AspNetCore.Builder.WebApplication other)
        {
            if (other != null)
                _others.Add(other);
        }

        public void Dispose()
        {
            foreach (var server in _others.Append(Server))
                server.StopAsync().GetAwaiter().GetResult();
        }
    }

    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<ClubServerFixture>
    {
    }

    /// <summary>
    /// The app started as the host starts it (the real Member.Frame.Application on the headless platform), driven
    /// with the host's text commands.
    /// </summary>
    public class Phone
    {
        /// <summary>The club's access-control key the tests' app is given (Configuration.json ships none).</summary>
        public const string AccessKey = "JBSWY3DPEHPK3PXP";

        readonly Commands _commands = new Commands();

        /// <summary>
        /// Starts the app; a new install gets an empty app-data folder, else the last one's data stays. With a link, the
        /// app is opened by it: the link is handed over right after the start, as the Android head does.
        /// </summary>
        public static Phone Start(ClubServerFixture server, bool newInstall = true, string link = null)
        {
            // The app before this one is closed: its client no longer reports connectivity (popups) to anyone.
            if (Xamarin.Forms.Application.Current != null)
                Resolver.Resolve<App.Platform.Api.Network.IServiceClient>().ConnectivityStatusChanged = null;
            Resolver.PlatformRegistrator = new PlatformRegistrator { BaseUrl = server.Url, AccessControlSecureKey = AccessKey };
            Headless.Launch(() =>
            {
                if (newInstall)
                    NewInstall();
                var app = new Member.Frame.Application();
                // The container is made anew for this app: one that a closed app's work made meanwhile holds that app.
                Resolver.Invalidate();
                if (link != null)
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() => app.SendOnAppLinkRequestReceived(new Uri(link)));
                return app;
            });
            var phone = new Phone();
            phone.Do("screen");
            return phone;
        }

        /// <summary>
        /// An empty app-data folder. SqliteStorage keeps the first app's database file for the whole process, so the
        /// last app's tables are emptied: a new install answers no request from an earlier app's cache.
        /// </summary>
        static void NewInstall()
        {
            Environment.SetEnvironmentVariable("PROGRAM_APP_DATA", Directory.CreateTempSubdirectory("program-app-").FullName);
            if (Xamarin.Forms.Application.Current == null)
                return;
            var storage = Resolver.Resolve<ISqliteStorage>();
            var database = storage.SynchronousConnection;
            foreach (var table in database.QueryScalars<string>("SELECT name FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite_%'"))
                storage.AttemptAndRetry(() => database.Execute($"DELETE FROM \"{table}\""));
        }

        public Screen Screen => _commands.Screen;

        public string Do(string command)
        {
            var shown = _commands.Execute(command);
            Assert.Empty(Headless.TakeErrors());
            return shown;
        }

        /// <summary>From the getting-started page to the home page (or the account page) with these credentials.</summary>
        public string SignIn(string email, string password)
        {
            Do("tap Get started");
            Type("Email", email);
            Type("Password", password);
            return Do("tap Sign in");
        }

        /// <summary>Types into the entry whose placeholder starts the line, e.g. "[Email: ...]".</summary>
        public string Type(string placeholder, string text)
        {
            var line = Screen.Lines.First(l => l.Text.StartsWith("[" + placeholder, StringComparison.OrdinalIgnoreCase));
            return Do($"type #{line.Number} {text}");
        }
    }
}
