/*
 * Response that maps the "countries" JSON array to a list of country fields; if the key is absent,
 * the list stays null.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Countries.Index
{
    public class Response : Brasalia.Core.Api.ResponseMessage
    {
        [JsonProperty("countries")]
        public List<Brasalia.Core.Api.Fields.Country> Countries { get; set; }
    }
}
