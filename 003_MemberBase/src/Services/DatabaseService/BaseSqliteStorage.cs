/*
 * Copies settings from legacy tables in the SQLite database into the preferences service, and
 * provides this storage as the shared ISqliteStorage. MigrateDataFromLegacyDb checks four legacy
 * tables in turn. For each table that exists it reads the first row, and if there is one it writes
 * that row's values into the matching preferences. The preferences service is resolved once in the
 * constructor, but the repository is resolved only when migration runs. PreMigration and
 * PostMigration only return the base class's task.
 */
using System.Linq;
using System.Threading.Tasks;

using App.Platform.Forms;
using App.Platform.Ioc;
using App.Platform.Models.Settings;
using App.Platform.Services.DatabaseService;
using App.Platform.Services.PreferenceService;
using Member.Base.Models.Settings;

using Stopwatch = Member.Base.Models.Settings.Stopwatch;

namespace Member.Base.Services.DatabaseService
{
    [Provides(typeof(ISqliteStorage), Singleton = true)]
    public class BaseSqliteStorage : SqliteStorage
    {
        readonly IBasePreferences _preferencesService;
        IRepository _repository;

        protected override int DatabaseVersion => 1;

        public BaseSqliteStorage(AppDomain appDomain) : base(appDomain)
        {
            _preferencesService = Resolver.Resolve<IBasePreferences>();
        }

        protected override async Task MigrateDataFromLegacyDb()
        {
            // Assigned each time migration runs, and kept in the field after that.
            _repository = Resolver.Resolve<IRepository>();

            // The existence check guards the read, so a database without this legacy table skips
            // the setting instead of querying a table that is not there.
            if (SynchronousConnection.TableIsExist(typeof(RememberMe)))
            {
                // Only the first row is used; any further rows in the legacy table are ignored.
                RememberMe rememberMe = _repository.GetAll<RememberMe>(null, false).FirstOrDefault();

                if (rememberMe != null)
                {
                    _preferencesService.RememberMe = rememberMe;
                }
            }

            if (SynchronousConnection.TableIsExist(typeof(Stopwatch)))
            {
                Stopwatch stopwatch = _repository.GetAll<Stopwatch>(null, false).FirstOrDefault();

                if (stopwatch != null)
                {
                    // Only the countdown value is carried over, not the whole Stopwatch row.
                    _preferencesService.StopwatchCountdown = stopwatch.Countdown;
                }
            }

            if (SynchronousConnection.TableIsExist(typeof(RateMeSettings)))
            {
                RateMeSettings rateMeSettings = _repository.GetAll<RateMeSettings>(null, false).FirstOrDefault();

                if (rateMeSettings != null)
                {
                    _preferencesService.RateMeSettings = rateMeSettings;
                }
            }

            if (SynchronousConnection.TableIsExist(typeof(AutoLoginSettings)))
            {
                AutoLoginSettings autoLoginSettings = _repository.GetAll<AutoLoginSettings>(null, false).FirstOrDefault();

                if (autoLoginSettings != null)
                {
                    // One legacy auto-login row is split across several separate preferences; the
                    // user, club and settings values are copied even when they are null.
                    _preferencesService.UserAuth = autoLoginSettings.User;
                    _preferencesService.ClubAuth = autoLoginSettings.Club;
                    _preferencesService.ClubSettings = autoLoginSettings.ClubSettings;
                    // Left untouched if the legacy row stored no product types.
                    if (autoLoginSettings.ProductTypes != null)
                    {
                        _preferencesService.ProductTypes = autoLoginSettings.ProductTypes.ToList();
                    }
                    _preferencesService.AppSettings = autoLoginSettings.AppSettings;
                    _preferencesService.ContentProviders = autoLoginSettings.ContentProviders;
                    _preferencesService.UserLocale = autoLoginSettings.UserLocale;
                }
            }
        }

        protected override Task PreMigration()
        {
            return base.PreMigration();
        }

        protected override Task PostMigration()
        {
            return base.PostMigration();
        }
    }
}
