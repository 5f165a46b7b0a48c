/*
 * Shows a title on two stacked rows, each label wrapped in its own inner stack layout. Setting
 * Text splits the value at its first space between the rows. Every row change re-checks both
 * lengths so both rows share one style class. The two static fields are shared by every instance.
 */
using System;
using Xamarin.Forms;

namespace Member.Base.Views
{
    public class EscapeTitleLabel : StackLayout
    {
        /// <summary>
        /// Static, so a change affects all instances. A row longer than this many characters (15 or
        /// more with the default) puts both rows in the long-name style.
        /// </summary>
        public static int LongNameLength = 14;
        public static bool ForceLineBreakOnSpace = true;

        public Label LineOne { get; set; } = new Label();
        protected Label LineTwo { get; set; } = new Label();

        public EscapeTitleLabel()
        {
            VerticalOptions = LayoutOptions.End;

            LineOne.StyleClass = new[] { "EscapeTitleLabelStackLayoutLabel" };
            LineTwo.StyleClass = new[] { "EscapeTitleLabelStackLayoutLabel" };

            Children.Add(new StackLayout { StyleClass = new[] { "EscapeTitleLabelStackLayout" }, Children = { LineOne } });
            Children.Add(new StackLayout { StyleClass = new[] { "EscapeTitleLabelStackLayout" }, Children = { LineTwo } });
        }

        private void CheckForLongName()
        {
            // Either row being long restyles both, so the rows always match: "Hi" above a
            // 20-character second row uses the long-name class for both.
            if ((LineOne.Text != null && LineOne.Text.Length > LongNameLength) || (LineTwo.Text != null && LineTwo.Text.Length > LongNameLength))
            {
                LineOne.StyleClass = new[] { "EscapeTitleLabelStackLayoutLongNameLabel" };
                LineTwo.StyleClass = new[] { "EscapeTitleLabelStackLayoutLongNameLabel" };
            }
            else
            {
                LineOne.StyleClass = new[] { "EscapeTitleLabelStackLayoutLabel" };
                LineTwo.StyleClass = new[] { "EscapeTitleLabelStackLayoutLabel" };
            }
        }

        private Tuple<string, string> SplitText(string text)
        {
            // Null or empty input leaves row one empty and passes the input to row two.
            if (string.IsNullOrEmpty(text))
                return new Tuple<string, string>(null, text);

            // Only the first space splits: "Full Body Burn" gives "Full" and "Body Burn".
            var idx = text.IndexOf(' ');
            if (idx >= 0 && ForceLineBreakOnSpace)
                return new Tuple<string, string>(text.Substring(0, idx), text.Substring(idx + 1));

            // With no space, or with ForceLineBreakOnSpace off, the whole text goes to row two and
            // row one is empty.
            return new Tuple<string, string>(null, text);
        }

        public string Text
        {
            set
            {
                // Each setter runs CheckForLongName, so the check after row two sees both new
                // texts.
                var split = SplitText(value);
                LineOneText = split.Item1;
                LineTwoText = split.Item2;
            }
        }

        public string LineOneText
        {
            set
            {
                // Null is stored as "", so the length check treats it as short.
                LineOne.Text = !string.IsNullOrEmpty(value) ? value : "";

                // Hides empty Label, so that spacing between both rows stays consistent

                if (Device.RuntimePlatform == Device.Android) LineOne.IsVisible = !string.IsNullOrEmpty(value);

                CheckForLongName();
            }
        }

        public string LineTwoText
        {
            set
            {
                // Unlike row one, this row stays visible on Android when empty.
                LineTwo.Text = !string.IsNullOrEmpty(value) ? value : "";
                CheckForLongName();
            }
        }
    }
}
