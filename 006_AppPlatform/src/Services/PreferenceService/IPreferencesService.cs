namespace App.Platform.Services.PreferenceService
{
    /// <summary>
    /// Reads and writes values kept between runs.
    /// </summary>
    public interface IPreferencesService
    {
        T Get<T>(string key, T defaultValue = default(T)) where T : new();

        bool Get(string key, bool defaultValue = false);

        void Save(string key, object value);
    }
}
