/*
 * Data model for a directory entry: text, images, contact details, optional coordinates and
 * location, a service category, schedule link settings and opening hours. It holds values only,
 * and nothing here validates or formats them. Both the directory list and show responses use it.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Serialize.Directory
{
    /// <summary>
    /// A club of the directory with its address, hours and pictures.
    /// </summary>
    public class Show
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("image_url")]
        public string ImageUrl { get; set; }

        [JsonProperty("cover_image_urls")]
        public List<string> CoverImageUrls { get; set; }

        [JsonProperty("address")]
        public string Address { get; set; }

        [JsonProperty("phone_no")]
        public string PhoneNo { get; set; }

        /// <summary>
        /// Coordinates are nullable, so an entry may lack a position; check both before use.
        /// </summary>
        [JsonProperty("lat")]
        public double? Lat { get; set; }

        [JsonProperty("lng")]
        public double? Lng { get; set; }

        [JsonProperty("location_id")]
        public long? LocationId { get; set; }

        [JsonProperty("service_category")]
        public Brasalia.Core.Api.Models.Serialize.ServiceCategory.Index ServiceCategory { get; set; }

        /// <summary>
        /// The schedule flag is a plain bool that defaults to false, while the PDF flag is nullable
        /// and may be unset.
        /// </summary>
        [JsonProperty("link_to_schedule_enabled")]
        public bool LinkToScheduleEnabled { get; set; }

        [JsonProperty("link_to_pdf_enabled")]
        public bool? LinkToPdfEnabled { get; set; }

        [JsonProperty("schedule_pdf_url")]
        public string SchedulePdfUrl { get; set; }

        /// <summary>
        /// Opening hours stay null if the key is absent.
        /// </summary>
        [JsonProperty("opening_hours")]
        public List<DirectoryOpeningHours.Index> OpeningHours { get; set; }
    }
}
