/*
 * Wraps a typed payload together with the inherited status fields. One constructor stores data and
 * an HTTP status; the other builds an empty payload and records an error type.
 */
using System.Net;

using Brasalia.Core.Api.Models.Serialize.Announcement;
using Brasalia.Core.Api.Models.Serialize.Error;

using Newtonsoft.Json;

namespace Brasalia.Core.Api
{
    public class DataResponseModel<T> : ResponseMessage where T : class
    {
        #region Data

        public T Data { get; private set; }

        #endregion

        #region Constructor

        public DataResponseModel(T data, HttpStatusCode statusCode)
        {
            Data           = data;
            HttpStatusCode = statusCode;
        }

        public DataResponseModel(string serverErrorMessage, ResponseErrorType errorType)
        {
            // Deserializing an empty JSON object gives a fresh T with default members, for any T
            // Newtonsoft can construct, so Data is not null; HttpStatusCode stays null, so
            // IsSuccessStatusCode is false.
            Data = JsonConvert.DeserializeObject<T>(@"{}");
            ErrorType = errorType;
        }

        #endregion
    }
}
