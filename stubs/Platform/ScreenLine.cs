// Stands in for one thing a person sees on the phone's screen (part of the text screen).
using System;
using Xamarin.Forms;

namespace Stubs.Platform
{
    /// <summary>One numbered line of the text screen: what it shows, the element behind it and what a tap on it does.</summary>
    public class ScreenLine
    {
        /// <summary>The number shown before the line (1-based).</summary>
        public int Number { get; set; }

        /// <summary>The text shown.</summary>
        public string Text { get; set; }

        /// <summary>The element shown (a Label, Entry, Picker, ... or a list).</summary>
        public Element Element { get; set; }

        /// <summary>What tapping it does, or null if it is not tappable.</summary>
        public Action Tap { get; set; }

        /// <summary>Indentation, for the items of a list.</summary>
        public string Indent { get; set; } = "";

        public override string ToString() => $"{Number,3}{(Tap != null ? "*" : " ")} {Indent}{Text}";
    }
}
