namespace App.Platform.Extensions
{
    /// <summary>
    /// Sizes in which the server's images can be fetched.
    /// </summary>
    public enum ImageResolution
    {
        Original,
        R24,
        R36,
        R48,
        R256,
        R512,

        // Names some callers use, for the sizes above.
        Regular = R512,
        Normal = R512,
        Medium = R256,
        Half = R256,
        Large = Original,
        high = Original
    }
}
