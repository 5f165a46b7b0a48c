/*
 * Answers two separate questions: whether the device reports any network access, and whether the
 * API server answers a GET on its health path without a 500–510 status.
 */
using App.Platform.Api.Network;
using App.Platform.Ioc;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace App.Platform.Services
{
    public class ConnectivityService
    {
        public bool IsInternetAvailable
        {
            get
            {
                return Connectivity.NetworkAccess != NetworkAccess.None;
            }
        }

        public async Task<bool> CheckIsServerAvailable()
        {
            try
            {
                var client = Resolver.Resolve<IServiceClient>();
                var url = $"{client.BaseUri.AbsoluteUri}health";

                using (var httpClient = new HttpClient())
                {
                    HttpResponseMessage response = await httpClient.GetAsync(url);
                    int statusCode = (int)response.StatusCode;

                    // Any other status, e.g. 404 or 401, counts as reachable because the server
                    // answered; an exception such as a timeout returns false below.
                    return statusCode < 500 || statusCode > 510;
                }
            }
            catch
            {
                return false;
            }
        }
    }
}
