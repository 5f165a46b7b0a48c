using System.Collections.Generic;

namespace App.Platform.Services.AnalyticsService
{
    /// <summary>
    /// One destination for usage events.
    /// </summary>
    public interface IAnalyticsService
    {
        void TrackEvent(string name, IDictionary<string, string> data = null);
    }
}
