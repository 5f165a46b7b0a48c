using System;

namespace App.Platform
{
    /// <summary>
    /// Screen orientations the app allows.
    /// </summary>
    [Flags]
    public enum InterfaceOrientations
    {
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 4,
        LandscapeRight = 8
    }
}
