/*
 * Base for replies. Its status fields are set by the caller and never read from JSON.
 */
using Brasalia.Core.Api.Models.Serialize.Error;

using Newtonsoft.Json;

using System;
using System.Net;

namespace Brasalia.Core.Api
{
    public class ResponseMessage
    {
        #region StatusCode

        /// <summary>
        /// Gives Completed only when the status is exactly 200; a null status counts as Failed.
        /// </summary>
        [Obsolete("Don't use this property anymore! Use 'IsSuccessStatusCode' or 'ErrorType'.")]
        [JsonIgnore]
        public StatusCode StatusCode =>
            HttpStatusCode == System.Net.HttpStatusCode.OK ? StatusCode.Completed : StatusCode.Failed;

        [JsonIgnore]
        public HttpStatusCode? HttpStatusCode { get; set; }

        [JsonIgnore]
        public ResponseErrorType ErrorType { get; set; }

        /// <summary>
        /// Only exactly 200 counts; 201, 204 or a null status give false.
        /// </summary>
        [JsonIgnore]
        public bool IsSuccessStatusCode => HttpStatusCode == System.Net.HttpStatusCode.OK;
        
        #endregion
    }
}
