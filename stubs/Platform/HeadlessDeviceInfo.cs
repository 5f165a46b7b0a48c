// Stands in for the phone's display metrics (set by Forms.Init on a device).
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Stubs.Platform
{
    /// <summary>A portrait phone screen of 412 x 846 units at 2.625 pixels a unit.</summary>
    public class HeadlessDeviceInfo : DeviceInfo
    {
        public HeadlessDeviceInfo(Size scaled) => ScaledScreenSize = scaled;

        public override Size ScaledScreenSize { get; }

        public override Size PixelScreenSize => new(ScaledScreenSize.Width * ScalingFactor, ScaledScreenSize.Height * ScalingFactor);

        public override double ScalingFactor => 2.625;
    }
}
