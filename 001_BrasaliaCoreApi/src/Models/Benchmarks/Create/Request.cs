/*
 * Carries a new benchmark under the JSON key "benchmark": a dated record for one user and one set,
 * with an optional score and one value entry per answered question.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Brasalia.Core.Api.Models.Benchmarks.Create
{
    /// <summary>
    /// A new benchmark: the member's answers to a questionnaire.
    /// </summary>
    public class Request : RequestMessage
    {
        #region Benchmark

        /// <summary>
        /// A null hash is written as a null "benchmark" unless the serializer settings drop nulls.
        /// </summary>
        [JsonProperty(PropertyName = @"benchmark")]
        public BenchmarkHash Benchmark { get; set; }

        public class BenchmarkHash
        {
            [JsonProperty(PropertyName = @"date")]
            public DateTime Date { get; set; }

            [JsonProperty(PropertyName = @"scored")]
            public bool Scored { get; set; }

            [JsonProperty(PropertyName = @"score")]
            public double Score { get; set; }

            [JsonProperty(PropertyName = @"notes")]
            public string Notes { get; set; }

            /// <summary>
            /// UserId and SetId are plain longs, so an unset one is written as 0, not left out.
            /// </summary>
            [JsonProperty(PropertyName = @"user_id")]
            public long UserId { get; set; }

            [JsonProperty(PropertyName = @"set_id")]
            public long SetId { get; set; }

            /// <summary>
            /// Each entry carries its own norm id, value and score; see BenchmarkValue.Index.
            /// </summary>
            [JsonProperty(PropertyName = @"benchmark_values")]
            public List<Serialize.BenchmarkValue.Index> BenchmarkValues { get; set; }
        }

        #endregion
    }
}
