/*
 * Wraps an ExtendedLabel in a stack; when a command is given, a tap anywhere on the stack runs it
 * with the stack itself as the parameter.
 */
using System.Windows.Input;
using App.Platform.Forms.Controls;
using Xamarin.Forms;

namespace Member.Base.Pages.Menu
{
    public class TitleLabelStack : StackLayout
    {
        public ExtendedLabel Label { get; }

        public TitleLabelStack(ExtendedLabel label, ICommand command = null)
        {
            if (command != null)
                GestureRecognizers.Add(new TapGestureRecognizer {Command = command, CommandParameter = this});
            Label = label;
            Children.Add(label);
        }
    }
}
