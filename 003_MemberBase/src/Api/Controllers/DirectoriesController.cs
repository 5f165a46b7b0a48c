/*
 * Reads directory data from the unified API with HTTP GET through the inherited ServiceClient.
 * IndexAsync fetches the list and ShowAsync fetches one record by id. Each method swaps a null
 * request for a fresh default one, builds the path, appends the .json suffix and awaits the typed
 * response.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

using Newtonsoft.Json;

namespace Member.Base.Api.Controllers
{
    public class DirectoriesController : App.Platform.Api.Controller
    {
        public async Task<Models.Directories.Index.Response> IndexAsync(
            Models.Directories.Index.Request request = null)
        {
            request = request ?? new Models.Directories.Index.Request();

            var path = $"/api/unified/directories";
    
            path = path + ".json";
            return await ServiceClient.SendAsync<Models.Directories.Index.Request, Models.Directories.Index.Response>(path,
                HttpMethod.Get, request);
        }


        public async Task<Models.Directories.Show.Response> ShowAsync(long id,
            Brasalia.Core.Api.RequestMessage request = null)
        {
            request = request ?? new Brasalia.Core.Api.RequestMessage();
            
            // The id goes straight into the path, so for id 42 the final path is
            // /api/unified/directories/42.json. ShowAsync sends only the base RequestMessage,
            // which has no show-specific fields.
            var path = $"/api/unified/directories/{id}";

            path = path + ".json";
            return await ServiceClient.SendAsync<Brasalia.Core.Api.RequestMessage, Models.Directories.Show.Response>(path,
                HttpMethod.Get, request);                
        }
    }
}
