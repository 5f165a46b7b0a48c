/*
 * Sends one analytics event to every registered analytics service, starting a separate task for
 * each service so the caller never waits on any of them.
 */
using App.Platform.Services.AnalyticsService;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace App.Platform.Providers
{
    /// <inheritdoc cref="IAnalyticsServiceProvider"/>
    public class AnalyticsServiceProvider : IAnalyticsServiceProvider
    {
        private readonly ILoggingServiceProvider _logger;
        private readonly IEnumerable<IAnalyticsService> _services;

        /// <summary>
        /// <see cref=" AnalyticsServiceProvider"/>
        /// </summary>
        public AnalyticsServiceProvider(ILoggingServiceProvider logger, IEnumerable<IAnalyticsService> analytics)
        {
            _services = analytics;
            _logger = logger;
        }

        /// <inheritdoc cref="IAnalyticsServiceProvider.TrackEvent(string, IDictionary{string, string})"/>
        public void TrackEvent(string name, IDictionary<string, string> data = null)
        {
            try
            {
                foreach (var service in _services)
                {
                    // The task is not awaited, so the catch below only sees failures while
                    // enumerating services or starting tasks. An exception inside a service's
                    // TrackEvent stays in its own task.
                    Task.Factory.StartNew(() => service.TrackEvent(name, data));
                }
            }
            catch (Exception ex)
            {
                _logger.Debug(ex);
            }
        }
    }
}
