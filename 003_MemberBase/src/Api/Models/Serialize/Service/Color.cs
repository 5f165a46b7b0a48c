using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Serialize.Service
{
    /// <summary>
    /// A service's brand colour, kept in SQLite.
    /// </summary>
    public class Color
    {
        [JsonProperty("id")]
        [PrimaryKey]
        public long Id { get; set; }

        [JsonProperty("color")]
        public string Hex { get; set; }
    }
}
