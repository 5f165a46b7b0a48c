/*
 * Asks for clients linked to the current user, with an include_self switch and a start/count
 * window, and returns client index models with a count. ClientsController.LinkedAsync sends this
 * request.
 */
using Newtonsoft.Json;

using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Clients.Linked
{
    public class Request : Brasalia.Core.Api.RequestMessage
    {
        /// <summary>
        /// IncludeSelf is a plain bool, so a default request carries false for it.
        /// </summary>
        [JsonProperty("include_self")]
        public bool IncludeSelf
        { get; set; }
        
        [JsonProperty("limit")]
        public LimitHash Limit
        { get; set; }
        
        public class LimitHash
        {
            [JsonProperty("start")]
            public long Start
            { get; set; }
            
    
            [JsonProperty("count")]
            public long Count
            { get; set; }
            
        }
    }
}
namespace Member.Base.Api.Models.Clients.Linked
{
    public class Response : Brasalia.Core.Api.ResponseMessage
    {
        [JsonProperty("clients")]
        public List<Brasalia.Core.Api.Models.Serialize.Client.Index> Clients
        { get; set; }
        

        [JsonProperty("count")]
        public long Count
        { get; set; }
        
    }
}
