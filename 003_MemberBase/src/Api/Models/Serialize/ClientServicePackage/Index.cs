/*
 * Data model for an owned package: its package definition, assignment and expiry dates, credit
 * counts, a cost discount and pause state. It holds values only, and no member derives remaining
 * credits or checks dates. The show model derives from it without adding fields.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Serialize.ClientServicePackage
{
    /// <summary>
    /// A package the member owns, with its credits.
    /// </summary>
    public class Index
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("service_package")]
        public Member.Base.Api.Models.Serialize.ServicePackage.Show ServicePackage { get; set; }

        [JsonProperty("assigned_at")]
        public DateTime AssignedAt { get; set; }

        /// <summary>
        /// Nullable, unlike the assignment date, so a package can come without an expiry value.
        /// </summary>
        [JsonProperty("expires_at")]
        public DateTime? ExpiresAt { get; set; }

        [JsonProperty("total_credits")]
        public long TotalCredits { get; set; }

        [JsonProperty("used_credits")]
        public long UsedCredits { get; set; }

        [JsonProperty("cost_discount")]
        public Brasalia.Core.Api.Fields.Money CostDiscount { get; set; }

        [JsonProperty("paused")]
        public bool Paused { get; set; }

        /// <summary>
        /// Pause start and end are nullable dates, held apart from the Paused flag and the pause
        /// allowance count.
        /// </summary>
        [JsonProperty("pause_start_on")]
        public DateTime? PauseStartOn { get; set; }

        [JsonProperty("pause_end_on")]
        public DateTime? PauseEndOn { get; set; }

        [JsonProperty("pause_allowance_used")]
        public long PauseAllowanceUsed { get; set; }

        [JsonProperty("possible_pause_dates")]
        public List<DateTime> PossiblePauseDates { get; set; }
    }
}
