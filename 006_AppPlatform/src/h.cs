namespace App.Platform
{
    /// <summary>
    /// A migration script's version with the resource path it is read from.
    /// </summary>
    public class h<TVersion, TPath>
    {
        public TVersion SqlVersion { get; }

        public TPath Path { get; }

        public h(TVersion sqlVersion, TPath path)
        {
            SqlVersion = sqlVersion;
            Path = path;
        }
    }
}
