/*
 * Cell view model for a workout category. It holds a list of workout cells, an open command, and
 * SeeAll and IsAll flags, with IsAll starting true. The auto-properties raise no change
 * notifications when set.
 */
using System.Collections.Generic;
using App.Platform.ViewModels;
using System.Windows.Input;
using App.Platform.Ioc;
using App.Platform.Services.PreferenceService;
using App.Platform.Services.SettingsService;
using Xamarin.Forms;
using App.Platform.Models;
using Member.Base.Pages.Workouts;

namespace Member.Base.ViewModels.Cells
{
    public class WorkoutCategoryViewModel : ElementViewModel
    {
        public bool SeeAll { get; set; }

        public ICommand OpenCategoryCommand { get; set; }

        public List<WorkoutViewModel> WorkoutsItems { get; set; }

        public bool IsAll { get; set; } = true;

        public WorkoutCategoryViewModel()
        {
         
        }

    }
}
