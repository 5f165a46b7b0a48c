/*
 * One answer inside a benchmark: the raw value, whether it counts toward a score, the score
 * itself, and the choices offered.
 */
using Newtonsoft.Json;

namespace Brasalia.Core.Api.Models.Serialize.BenchmarkValue
{
    /// <summary>
    /// The member's answer to one question of a benchmark.
    /// </summary>
    public class Index
    {
        #region NormId

        /// <summary>
        /// NormId is nullable, so an answer can carry no norm; the other numbers default to 0 and
        /// false.
        /// </summary>
        [JsonProperty(PropertyName = @"norm_id")]
        public long? NormId { get; set; }

        #endregion

        #region Value

        [JsonProperty(PropertyName = @"value")]
        public double Value { get; set; }

        #endregion

        #region Scored

        [JsonProperty(PropertyName = @"scored")]
        public bool Scored { get; set; }

        #endregion

        #region Score

        [JsonProperty(PropertyName = @"score")]
        public double Score { get; set; }

        #endregion

        #region Options

        [JsonProperty(PropertyName = @"options")]
        public OptionsHash Options { get; set; }

        /// <summary>
        /// Options holds only the choice strings; it is null when the reply gives no options.
        /// </summary>
        public class OptionsHash
        {
            [JsonProperty(PropertyName = @"choices")]
            public string[] Choices { get; set; }
        }

        #endregion
    }
}
