/*
 * Base for menu entries: a title, a Position that SetupMenuItems sorts by, a command run on tap
 * and an optional image. IsSelected raises change notification through SetField.
 */
using System.Windows.Input;
using App.Platform.ViewModels;

namespace Member.Base.Pages.Menu
{
    public abstract class Item : ExtendedBindableObject
    {
        private bool _isSelected;

        public string Title { get; set; }

        public int Position { get; set; }

        public ICommand Command { get; set; }

        public string Image { get; set; }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetField(ref _isSelected, value);
        }

        public string StyleClass { get; set; }
        
        public override string ToString ()
        {
            return Title;
        }
    }
}
