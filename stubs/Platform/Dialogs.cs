// Stands in for the phone's native alert, action sheet and prompt dialogs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Stubs.Platform
{
    /// <summary>Keeps the open DisplayAlert / DisplayActionSheet / DisplayPromptAsync until a button answers it.</summary>
    public class Dialogs
    {
        readonly List<object> _open = new();

        public Dialogs()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (_, a) => Open(a));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (_, a) => Open(a));
            MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (_, a) => Open(a));
        }

        /// <summary>Drops the open dialogs, as a restart of the app does.</summary>
        public void Clear()
        {
            lock (_open) _open.Clear();
        }

        /// <summary>The dialog on top (AlertArguments, ActionSheetArguments or PromptArguments), or null.</summary>
        public object Pending
        {
            get { lock (_open) return _open.LastOrDefault(); }
        }

        /// <summary>The buttons of the open dialog.</summary>
        public IList<string> Buttons => Pending switch
        {
            AlertArguments a => new[] { a.Accept, a.Cancel }.Where(b => b != null).ToList(),
            ActionSheetArguments s => s.Buttons.Concat(new[] { s.Destruction, s.Cancel }).Where(b => b != null).ToList(),
            PromptArguments p => new[] { p.Accept, p.Cancel }.Where(b => b != null).ToList(),
            _ => new List<string>()
        };

        /// <summary>Completes the open dialog with the button (or, for a prompt, the text) given; false if it has no such button.</summary>
        public bool Answer(string answer)
        {
            var pending = Pending;
            var button = Buttons.FirstOrDefault(b => string.Equals(b, answer, StringComparison.OrdinalIgnoreCase))
                ?? Buttons.FirstOrDefault(b => b.Contains(answer, StringComparison.OrdinalIgnoreCase));
            switch (pending)
            {
                case AlertArguments a when button != null:
                    Close(a);
                    a.SetResult(button == a.Accept);
                    return true;
                case ActionSheetArguments s when button != null:
                    Close(s);
                    s.SetResult(button);
                    return true;
                case PromptArguments p:
                    Close(p);
                    p.SetResult(string.Equals(answer, p.Cancel, StringComparison.OrdinalIgnoreCase) ? null
                        : string.Equals(answer, p.Accept, StringComparison.OrdinalIgnoreCase) ? p.InitialValue ?? "" : answer);
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>The open dialog as text, or null.</summary>
        public string Describe()
        {
            var pending = Pending;
            if (pending == null)
                return null;
            var text = new StringBuilder();
            switch (pending)
            {
                case AlertArguments a:
                    text.AppendLine("Alert: " + a.Title).AppendLine("  " + a.Message);
                    break;
                case ActionSheetArguments s:
                    text.AppendLine("Action sheet: " + s.Title);
                    break;
                case PromptArguments p:
                    text.AppendLine("Prompt: " + p.Title).AppendLine("  " + p.Message)
                        .AppendLine("  [" + p.Placeholder + ": " + p.InitialValue + "]");
                    break;
            }
            text.AppendLine("  " + string.Join("  ", Buttons.Select(b => "<" + b + ">")));
            return text.ToString();
        }

        void Open(object dialog)
        {
            lock (_open) _open.Add(dialog);
        }

        void Close(object dialog)
        {
            lock (_open) _open.Remove(dialog);
        }
    }
}
