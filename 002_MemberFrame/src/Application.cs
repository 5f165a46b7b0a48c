/*
 * Configures startup and dependency setup. InitialAppSync pins the default location tag ids, runs
 * the base sync, then fetches colors and stores them in the repository. SetupPageOverrides swaps
 * in derived page and cell types and sets static display flags. GetCookies renames the first
 * cookie the base returns.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using App.Platform.Ioc;
using App.Platform.Services.DatabaseService;
using App.Platform.Services.SettingsService;
using Member.Base.Api.Controllers.Services;
using Member.Base.Api.Models.Serialize.Service;
using Member.Base.Cells.CollectionCells;
using Member.Base.Cells.CollectionCells.Frame1;
using Member.Base.Pages.Announcement;
using Member.Base.Pages.Club;
using Member.Base.Pages.Content;
using Member.Base.Pages.Home;
using ProgressiveHomePage = Member.Frame.Pages.Home.ProgressiveHomePage;
using Xamarin.Forms;

namespace Member.Frame
{
    public class Application : Base.Application
    {
        
        public override async Task InitialAppSync()
        {
            var database = Resolver.Resolve<IRepository>();
            
            // The single tag id 148 is also the tag filter TrainersPage applies, so the two stay
            // in step only if they are changed together.
            var frameLocationId = new[] { 148L };
            Resolver.Resolve<IRuntimeSettingsService>().Locations.DefaultTagIds = frameLocationId;
            
            // Awaited after the tag ids are set and before the colors call, so the colors are
            // fetched only once the base sync has finished.
            await base.InitialAppSync();
            
            // Colors API
            var colorResponse = await new ServicesController().ColorsAsync();
            database.SaveAll(colorResponse.Colors);
        }

        protected override void SetupPageOverrides(IDependencyContainer c)
        {
            c.Register<CollectionTrainerCell, CollectionTrainerItem>();

            /* Progressive pages */
            RegisterProgressivePages(c);

            /* Home page */
            c.Register<HomePage, ProgressiveHomePage>();

            /* Announcement page */
            AnnouncementPage.ShouldShowStarButtonInToolbar = true;

            /* Announcements page */
            AnnouncementsPage.ShouldShowStarButtonInToolbar = true;

            /* Label */
            Base.Views.EscapeTitleLabel.ForceLineBreakOnSpace = false;

            /* Club page */
            EscapeContentProvidersPage.UseSquareCells = true;

            // Custom pop up view
            App.Platform.GlobalConfig.UseCustomPopUp = true;
        }

        public override List<Cookie> GetCookies(string domain)
        {
            var cookie = base.GetCookies(domain);
            // Only the first entry is renamed; the list must hold at least one cookie, or the
            // index throws ArgumentOutOfRangeException.
            cookie[0].Name = "brasalia_app_token";
            return cookie;
        }
    }
}
