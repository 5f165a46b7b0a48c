// Stands in for a person's fingers on the phone: the text commands of the headless host.
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using App.Platform.Ioc;
using App.Platform.Services.AppLinkService;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Stubs.Platform
{
    /// <summary>Runs one command line against the app, waits until it settles and returns what the screen then shows.</summary>
    public class Commands
    {
        /// <summary>The commands, shown at the start and for an unknown command.</summary>
        public const string Help = "screen | tap <text> | tap #<n> | type #<n> <text>[\\n] | pick #<n> <item> | answer <button or text> | back | menu | link <url> | push <message> [<link>] | network off|on | wait <seconds> | quit";

        /// <summary>The screen last shown; `#n` numbers refer to it.</summary>
        public Screen Screen { get; private set; }

        /// <summary>True once `quit` was given.</summary>
        public bool Quit { get; private set; }

        /// <summary>Runs the command, settles, and returns any message followed by the screen.</summary>
        public string Execute(string line)
        {
            line = line?.Trim() ?? "quit";
            var space = line.IndexOf(' ');
            var verb = (space < 0 ? line : line[..space]).ToLowerInvariant();
            var argument = space < 0 ? "" : line[(space + 1)..].Trim();
            string message;
            try
            {
                message = verb switch
                {
                    "" or "screen" => null,
                    "tap" => Tap(argument),
                    "type" => Type(argument),
                    "pick" => Pick(argument),
                    "answer" => Headless.Invoke(() => Headless.Dialogs.Answer(argument)) ? null : "no dialog button '" + argument + "'",
                    "back" => Back(),
                    "menu" => Menu(),
                    "link" => Link(argument),
                    "push" => Push(argument),
                    "network" => Network(argument),
                    "wait" => Wait(argument),
                    "quit" => Stop(),
                    _ => "unknown command; commands: " + Help
                };
            }
            catch (Exception e)
            {
                message = "! " + e.GetType().Name + ": " + e.Message;
                Console.Error.WriteLine(e);
            }
            if (Quit)
                return message;
            if (!Headless.Settle())
                message = (message == null ? "" : message + "\n") + "(still busy after " + Headless.SettleTimeoutMilliseconds + " ms)";
            try
            {
                Screen = Headless.Capture();
            }
            catch (Exception e)
            {
                message = (message == null ? "" : message + "\n") + "! the screen could not be read: " + e.Message;
                Console.Error.WriteLine(e);
            }
            foreach (var error in Headless.TakeErrors())
                message = (message == null ? "" : message + "\n") + "! " + error.GetType().Name + ": " + error.Message;
            return (message == null ? "" : message + "\n") + Screen;
        }

        #region - Commands

        string Tap(string argument)
        {
            if (Headless.Dialogs.Pending != null)
                return Headless.Invoke(() => Headless.Dialogs.Answer(argument)) ? null : "a dialog is open: answer one of its buttons";
            var line = Find(argument, true);
            if (line == null)
                return "nothing tappable shows '" + argument + "'";
            if (line.Tap == null)
                return "#" + line.Number + " is not tappable";
            Headless.Invoke(line.Tap);
            return null;
        }

        string Type(string argument)
        {
            var (line, text) = Numbered(argument);
            var enter = text.EndsWith("\\n");
            text = enter ? text[..^2] : text;
            Headless.Invoke(() =>
            {
                Focus(line.Element, true);
                switch (line.Element)
                {
                    case InputView input:
                        // Sets the whole text in one step, so the field's TextChanged fires once
                        // with the final text. Typing on a phone changes the text one character at
                        // a time and raises it for each.
                        input.Text = text;
                        break;
                    case EntryCell cell:
                        cell.Text = text;
                        break;
                    default:
                        throw new InvalidOperationException("#" + line.Number + " is not a text field");
                }
                Focus(line.Element, false);
                if (enter)
                    switch (line.Element)
                    {
                        case Entry entry: entry.SendCompleted(); break;
                        case Editor editor: editor.SendCompleted(); break;
                        case SearchBar search: search.OnSearchButtonPressed(); break;
                        case EntryCell cell: cell.SendCompleted(); break;
                    }
            });
            return null;
        }

        string Pick(string argument)
        {
            var (line, item) = Numbered(argument);
            Headless.Invoke(() =>
            {
                Focus(line.Element, true);
                switch (line.Element)
                {
                    case Picker picker:
                        var index = picker.Items.IndexOf(picker.Items.FirstOrDefault(i => string.Equals(i, item, StringComparison.OrdinalIgnoreCase))
                            ?? picker.Items.FirstOrDefault(i => i.Contains(item, StringComparison.OrdinalIgnoreCase)));
                        if (index < 0)
                            throw new InvalidOperationException("no item '" + item + "' in: " + string.Join(", ", picker.Items));
                        picker.SelectedIndex = index;
                        break;
                    case Switch toggle:
                        toggle.IsToggled = Toggle(item, toggle.IsToggled);
                        break;
                    case SwitchCell cell:
                        cell.On = Toggle(item, cell.On);
                        break;
                    case CheckBox check:
                        check.IsChecked = Toggle(item, check.IsChecked);
                        break;
                    case DatePicker date:
                        date.Date = DateTime.Parse(item, CultureInfo.InvariantCulture).Date;
                        break;
                    case TimePicker time:
                        time.Time = TimeSpan.Parse(item, CultureInfo.InvariantCulture);
                        break;
                    case Slider slider:
                        slider.Value = double.Parse(item, CultureInfo.InvariantCulture);
                        break;
                    case Stepper stepper:
                        stepper.Value = double.Parse(item, CultureInfo.InvariantCulture);
                        break;
                    case CarouselView carousel:
                        var count = carousel.ItemsSource?.Cast<object>().Count() ?? 0;
                        carousel.Position = item == "next" ? Math.Min(carousel.Position + 1, count - 1)
                            : item == "previous" ? Math.Max(carousel.Position - 1, 0) : int.Parse(item) - 1;
                        break;
                    default:
                        throw new InvalidOperationException("#" + line.Number + " has nothing to pick");
                }
                Focus(line.Element, false);
            });
            return null;
        }

        /// <summary>The phone's back button: closes the menu, pops a modal or a page, unless the page blocks it.</summary>
        string Back() => Headless.Invoke(() =>
        {
            var root = Application.Current?.MainPage;
            if (root == null)
                return "no page";
            var modal = root.Navigation.ModalStack.LastOrDefault();
            if (modal != null)
            {
                if (!modal.SendBackButtonPressed())
                    root.Navigation.PopModalAsync();
                return null;
            }
            // When no page handles the back button, Android would close the app; here the app
            // keeps running and only this note comes back.
            return root.SendBackButtonPressed() ? null : "(back: the app would close)";
        });

        string Menu() => Headless.Invoke(() =>
        {
            var flyout = Headless.Pages.Shown.OfType<FlyoutPage>().FirstOrDefault();
            if (flyout == null)
                return "this page has no menu";
            flyout.IsPresented = !flyout.IsPresented;
            return null;
        });

        /// <summary>A link that opens the app, handed over as the Android head does (OnAppLinkRequestReceived).</summary>
        static string Link(string argument)
        {
            var uri = new Uri(argument);
            Headless.Invoke(() => Application.Current.SendOnAppLinkRequestReceived(uri));
            return null;
        }

        /// <summary>
        /// A push notification, handed over as the phone's push receiver does: received (AppLinkService.ReceivePush),
        /// then opened by the member (OpenPush). A last word with "://" is the notification's link.
        /// </summary>
        static string Push(string argument)
        {
            var space = argument.LastIndexOf(' ');
            var last = argument[(space + 1)..];
            var link = last.Contains("://") ? new Uri(last) : null;
            var data = new AppLinkData { Message = link == null ? argument : argument[..Math.Max(space, 0)].Trim(), Link = link, Date = DateTime.UtcNow };
            Headless.Invoke(() =>
            {
                // The receive and open calls stand on Member.Base's service, not on the interface.
                dynamic service = Resolver.Resolve<IAppLinkService>();
                service.ReceivePush(data);
                service.OpenPush(data);
            });
            return null;
        }

        /// <summary>Flight mode: `network off` takes the phone's network away, `network on` gives it back.</summary>
        static string Network(string argument)
        {
            var off = argument.ToLowerInvariant() switch
            {
                "off" => true,
                "on" => false,
                _ => throw new InvalidOperationException("give network off or network on")
            };
            Headless.Invoke(() => Connectivity.FlightMode = off);
            return null;
        }

        static string Wait(string argument)
        {
            Thread.Sleep(TimeSpan.FromSeconds(double.Parse(argument, CultureInfo.InvariantCulture)));
            return null;
        }

        string Stop()
        {
            Quit = true;
            return null;
        }

        #endregion

        #region - Helpers

        /// <summary>The line numbered `#n` (on the screen last shown), or the first tappable line showing the text.</summary>
        ScreenLine Find(string argument, bool tappable)
        {
            if (argument.StartsWith("#"))
                return (Screen ??= Headless.Capture())[int.Parse(argument[1..])] ?? throw new InvalidOperationException("no line " + argument);
            var lines = Headless.Capture().Lines.Where(l => l.Text.Contains(argument, StringComparison.OrdinalIgnoreCase)).ToList();
            var clean = lines.Where(l => !tappable || l.Tap != null).ToList();
            return clean.FirstOrDefault(l => string.Equals(l.Text.Trim('<', '>', ' '), argument, StringComparison.OrdinalIgnoreCase))
                ?? clean.FirstOrDefault() ?? lines.FirstOrDefault();
        }

        (ScreenLine Line, string Text) Numbered(string argument)
        {
            var space = argument.IndexOf(' ');
            var number = space < 0 ? argument : argument[..space];
            if (!number.StartsWith("#"))
                throw new InvalidOperationException("give the line as #<n>");
            return (Find(number, false), space < 0 ? "" : argument[(space + 1)..]);
        }

        static bool Toggle(string item, bool current) => item.ToLowerInvariant() switch
        {
            "on" or "true" or "yes" or "x" => true,
            "off" or "false" or "no" or "" => false,
            _ => !current
        };

        /// <summary>What the platform does as a field gains or loses focus (Focused / Unfocused).</summary>
        static void Focus(Element element, bool focused)
        {
            if (element is VisualElement visual)
                Headless.Pages.Focus(visual, focused);
        }

        #endregion
    }
}
