/*
 * Cell view model for an exercise preview. It passes the model to the base constructor and adds a
 * section title, an expand flag and an expand command.
 */
using App.Platform.Models;
using App.Platform.ViewModels;
using System.Windows.Input;

namespace Member.Base.ViewModels.Cells
{
    public class PreviewExerciseViewModel : ElementViewModel
    {
        public string SectionTitle { get; set; }

        public bool IsExpand { get; set; }
        public ICommand ExpandCommand { get; set; }

        public PreviewExerciseViewModel(object model) : base(model)
        {
        }
    }
}
