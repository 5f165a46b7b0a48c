/*
 * Describes a service colour that maps both to JSON and to a SQLite table. Id is the table's
 * primary key, so each stored colour needs a distinct id. The activity category, service category
 * and tag ids are nullable and may each be absent.
 */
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

        [JsonProperty("activity_category_id")]
        public long? ActivityCategoryId { get; set; }

        [JsonProperty("service_category_id")]
        public long? ServiceCategoryId { get; set; }

        [JsonProperty("tag_id")]
        public long? TagId { get; set; }

        /// <summary>
        /// The property is called Hex, but it reads and writes the JSON key color.
        /// </summary>
        [JsonProperty("color")]
        public string Hex { get; set; }
    }
}
