/*
 * Declares an empty view type with no properties or behavior.
 */
using Xamarin.Forms;

namespace App.Platform.Forms.Controls
{
	public class VolumeSlider : View
	{
		public VolumeSlider()
		{
		}
	}
}
