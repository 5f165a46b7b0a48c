using Brasalia.Core.Api;
using Newtonsoft.Json;
using Member.Base.Api.Models.Serialize;
using Member.Base.Api.Models.Serialize.Order;
using Member.Base.Api.Models.Serialize.ServicePackage;
using Member.Base.Api.Models.Serialize.Service;
using Member.Base.Api.Models.Orders.Update;
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using System.Security.Authentication;
using System.Threading.Tasks;
using App.Platform.Api;

namespace Member.Base.Api.Controllers.Orders
{
    public class OrdersController : App.Platform.Api.Controller
    {
        #region Methods

        /// <summary>
        ///   <para>Update member orders. This endpoint is used to update a payment detail </para>
        /// </summary>
        /// <param name="id">Define the order id of the Order to Update.</param>
        /// <param name="request">The actual order.
        /// <para>See <see cref="Request"/> documentation for list of parameters (optional parameters listed)</para></param>
        ///
        ///  <returns>
        /// The updated order for the member.
        /// Includes the following optional objects:
        ///   - member 
        ///   - member has order
        ///   - installments
        ///   - outstanding payments
        ///   - service packages
        ///   - services
        ///   - service categories
        /// and the following fields:
        ///   - required hold stock level
        /// </returns>
        public async Task<Models.Orders.Update.Response> UpdateAsync(long id, Models.Orders.Update.Request request = null)
        {
            // A null request is replaced with an empty one, so the PUT always carries a body;
            // callers may omit it to send no changed fields.
            request = request ?? new Models.Orders.Update.Request();

            // The order id is placed in the path as a plain number, so any long, including zero or
            // negative values, is sent as given.
            string path = $"/api/unified/orders/orders/{id}";

            path += ".json";

            // No cancellation source is passed, so this update cannot be cancelled by the caller
            // once started.
            return await ServiceClient.SendAsync<Models.Orders.Update.Request, Models.Orders.Update.Response>(path, HttpMethod.Put, request, null);
        }

        #endregion
    }
}
