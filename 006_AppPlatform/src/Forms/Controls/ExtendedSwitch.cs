using System;
using Xamarin.Forms;

namespace App.Platform.Forms.Controls
{
    /// <summary>
    /// A switch whose Toggled hands its handlers the new state.
    /// </summary>
    public class ExtendedSwitch : Switch
    {
        public ExtendedSwitch()
        {
            base.Toggled += (sender, e) => Toggled?.Invoke(e.Value);
        }

        public new event Action<bool> Toggled;
    }
}
