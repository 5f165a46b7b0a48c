// Stand-in for SkiaSharp.Views.Forms (not served here): a touch on an SKCanvasView, in canvas pixels.
using System;
using SkiaSharp;

namespace SkiaSharp.Views.Forms
{
    public enum SKTouchAction
    {
        Entered,
        Pressed,
        Moved,
        Released,
        Cancelled,
        Exited,
        WheelChanged
    }

    public class SKTouchEventArgs : EventArgs
    {
        public SKTouchEventArgs(long id, SKTouchAction type, SKPoint location, bool inContact)
        {
            Id = id;
            ActionType = type;
            Location = location;
            InContact = inContact;
        }

        /// <summary>Set by a handler that takes the touch, so the following moves and release come to it.</summary>
        public bool Handled { get; set; }

        public long Id { get; }

        public SKTouchAction ActionType { get; }

        public SKPoint Location { get; }

        public bool InContact { get; }
    }
}
