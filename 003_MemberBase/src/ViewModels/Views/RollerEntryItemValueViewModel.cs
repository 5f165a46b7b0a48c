/*
 * Holds one selectable value of a roller entry: its id, name, background colour and a selection
 * flag set through SetField, wrapping the model passed to the base constructor.
 */
using App.Platform.ViewModels;
using Xamarin.Forms;

namespace Member.Base.ViewModels.Views
{
    public class RollerEntryItemValueViewModel : ElementViewModel
    {
        public long Id { get; set; }

        public string Name { get; set; }

        private bool _isSelected;
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                SetField(ref _isSelected, value);
            }
        }

        public Color Background { get; set; }


        public RollerEntryItemValueViewModel(object model)
            :base(model)
        {
        }
    }
}
