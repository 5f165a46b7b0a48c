using System.Collections.Generic;
using Microsoft.AppCenter.Analytics;

namespace App.Platform.Services.AnalyticsService
{
    /// <inheritdoc cref="IAnalyticsService"/>
    public class AppCenterAnalyticsService : IAnalyticsService
    {
        /// <inheritdoc cref="IAnalyticsService.TrackEvent(string, IDictionary{string, string})"/>
        public void TrackEvent(string name, IDictionary<string, string> data = null) => Analytics.TrackEvent(name, data);
    }
}
