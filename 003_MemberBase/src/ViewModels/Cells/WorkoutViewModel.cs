/*
 * Cell view model for a single workout. It wraps its model and exposes see and expand commands
 * plus a plain expanded flag.
 */
using App.Platform.ViewModels;
using System.Windows.Input;

namespace Member.Base.ViewModels.Cells
{
    public class WorkoutViewModel : ElementViewModel
    {
        public ICommand SeeWorkoutCommand { get; set; }

        public ICommand ExpandCommand { get; set; }

        public bool IsExpand { get; set; }

        public WorkoutViewModel(object model) : base(model)
        {
         }
    }
}
