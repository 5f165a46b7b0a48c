/*
 * Turns a set of permission keys into named flags, where each property asks whether one exact key
 * is in All. Keys are matched whole, so holding my_development does not imply
 * my_development.workouts.
 */
using System.Collections.Generic;

namespace Brasalia.Core.Api
{
    public class Permissions
    {
        #region Misc

        public bool CanAddClient => Contains("clients.create");

        public bool CanEditClient => Contains("clients.overview.update");

        public bool CanSeeProfile => Contains(@"settings.profile");

        public bool CanUpdateProfile => Contains(@"settings.profile.update");

        public bool CanChangePassword => Contains(@"settings.profile.change_password");

        public bool CanManagePastAppointments => Contains("schedule.can_manage_past_appointments");

        public bool CanSeeMessageButton => Contains("clients.message");

        public bool CanSeePackagesButton => Contains("clients.products.service_packages");

        public bool CanCreatePackage => Contains("clients.products.service_packages.create");

        public bool CanSeeAssesmentsButton => Contains("clients.benchmarks");

        public bool CanCreateAssesments => Contains("clients.benchmarks.create");

        public bool CanUpdateAssesments => Contains("clients.benchmarks.update");

        public bool CanSeeMyDevelopment => Contains("my_development");

        public bool CanSeeMyDevelopmentWorkouts => Contains("my_development.workouts");

        public bool CanSeeMyDevelopmentAnnouncements => Contains("my_development.announcements");

        public bool CanSeeClientsMoneyTransaction => Contains("money");



        #endregion

        #region Helpers

        /// <summary>
        /// Any exception, such as the one raised when All has been set to null, yields false, so
        /// every flag reads false instead of throwing.
        /// </summary>
        bool Contains(string id)
        {
            try
            {
                return All.Contains(id);
            }
            catch
            {
                return false;
            }
        }

        #endregion

        /// <summary>
        /// Starts empty, so every flag is false until keys are loaded; the default string comparer
        /// makes matching case-sensitive.
        /// </summary>
        public HashSet<string> All { get; set; } = new HashSet<string>();
    }
}
