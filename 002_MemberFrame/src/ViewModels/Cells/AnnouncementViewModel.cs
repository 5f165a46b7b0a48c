/*
 * Wraps a model object with cell state: position index, expanded flag, background color and an
 * expand command, all plain settable auto-properties.
 */
using System.Windows.Input;
using App.Platform.ViewModels;
using Xamarin.Forms;

namespace Member.Frame.ViewModels.Cells
{
    public class AnnouncementViewModel : ElementViewModel
    {
        public int Index { get; set; }
        
        public bool IsExpand { get; set; }
        
        public Color Background { get; set; }
        
        public ICommand ExpandCommand { get; set; }

        public AnnouncementViewModel(object model) : base(model)
        {
        }
    }
}
