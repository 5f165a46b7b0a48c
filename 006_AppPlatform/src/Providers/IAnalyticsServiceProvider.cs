using System.Collections.Generic;

namespace App.Platform.Providers
{
    /// <summary>
    /// Sends usage events to every registered analytics service.
    /// </summary>
    public interface IAnalyticsServiceProvider
    {
        void TrackEvent(string name, IDictionary<string, string> data = null);
    }
}
