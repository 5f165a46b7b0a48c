/*
 * Describes a studio room map as it arrives from the API. Rows gives, for each row, how many spots
 * sit on the left, centre and right. Spots lists the individual spots, and each one names its own
 * row and side. Colours holds the strings used to paint spots in each state. The row counts and
 * the spot list are separate lists, so a view has to match spots to rows using each spot's Row and
 * Side.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Serialize.RoomMap
{
    /// <summary>
    /// A studio's spot layout: rows with spot counts per side, the spots, and their colours.
    /// </summary>
    public class Index
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("colours")]
        public ColoursHash Colours { get; set; }

        /// <summary>
        /// Row objects hold nullable counts, so a side the server leaves out stays null rather than
        /// becoming 0.
        /// </summary>
        [JsonProperty("rows")]
        public List<Row> Rows { get; set; }

        [JsonProperty("spots")]
        public List<RoomMapSpot.Index> Spots { get; set; }

        /// <summary>
        /// Holds nine colour strings: text, fill and border for the available, unavailable and
        /// selected states. The selected state's keys are select_text, select_fill and
        /// selected_border, exactly as the server spells them.
        /// </summary>
        public class ColoursHash
        {
            [JsonProperty("available_text")]
            public string AvailableText { get; set; }

            [JsonProperty("available_fill")]
            public string AvailableFill { get; set; }

            [JsonProperty("available_border")]
            public string AvailableBorder { get; set; }

            [JsonProperty("unavailable_text")]
            public string UnavailableText { get; set; }

            [JsonProperty("unavailable_fill")]
            public string UnavailableFill { get; set; }

            [JsonProperty("unavailable_border")]
            public string UnavailableBorder { get; set; }

            [JsonProperty("select_text")]
            public string SelectText { get; set; }

            [JsonProperty("select_fill")]
            public string SelectFill { get; set; }

            [JsonProperty("selected_border")]
            public string SelectedBorder { get; set; }
        }
    }
}
