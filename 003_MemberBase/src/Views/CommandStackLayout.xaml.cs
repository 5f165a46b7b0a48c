/*
 * Makes a StackLayout tappable. A single tap recognizer is attached in the constructor, and the
 * Command property reads and writes that recognizer's command, so a tap anywhere on the layout
 * runs it.
 */
using System.Windows.Input;
using App.Platform.Commands;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Member.Base.Views
{
    public class CommandStackLayout : StackLayout
    {
        protected TapGestureRecognizer gestureRecognizer;

        public ICommand Command
        {
            get => gestureRecognizer.Command;
            set => gestureRecognizer.Command = value;
        }

        public CommandStackLayout()
        {
            gestureRecognizer = new TapGestureRecognizer();
            GestureRecognizers.Add(gestureRecognizer);
        }
    }
}
