/*
 * A Picker subclass that adds no members of its own.
 */
using Xamarin.Forms;

namespace App.Platform.Forms.Controls
{
    public class EmbeddedPicker : Picker
    {
    }
}
