/*
 * Makes the whole layout a tap target by wiring a tap recognizer to the layout's own bindable
 * Command.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace App.Platform.Forms.Controls
{
    /// <summary>
    /// Relative layout that runs Command when tapped.
    /// </summary>
    public class CommandRelativeLayout : RelativeLayout
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(CommandRelativeLayout));

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public CommandRelativeLayout()
        {
            var tap = new TapGestureRecognizer();
            // Because the recognizer is bound to this layout's property, a later change of Command
            // is picked up without adding the recognizer again.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(Command), source: this));
            GestureRecognizers.Add(tap);
        }
    }
}
