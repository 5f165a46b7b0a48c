// Stand-in for Microsoft.AppCenter.Analytics (not served here): events are written to the local log.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Microsoft.AppCenter.Analytics
{
    public class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            AppCenter.Write($"event {name} user={AppCenter.UserId} {JsonConvert.SerializeObject(properties)}");
        }
    }
}
