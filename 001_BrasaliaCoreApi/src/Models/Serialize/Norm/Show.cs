using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Brasalia.Core.Api.Models.Serialize.Norm
{
    /// <summary>
    /// One question of a questionnaire, with the choices it offers.
    /// </summary>
    public class Show
    {
        #region Id

        [JsonProperty(PropertyName = @"id")]
        public long Id { get; set; }

        #endregion

        #region Title

        /// <summary>
        /// May carry the rules on how many choices to pick.
        /// </summary>
        [JsonProperty(PropertyName = @"title")]
        public string Title { get; set; }

        #endregion

        #region Unit

        [JsonProperty(PropertyName = @"unit")]
        public UnitEnum Unit { get; set; }

        public enum UnitEnum
        {
            None,
            [EnumMember(Value = @"number_1_to_10")]
            Number1To10
        }

        #endregion

        #region Options

        [JsonProperty(PropertyName = @"options")]
        public OptionsHash Options { get; set; }

        public class OptionsHash
        {
            /// <summary>
            /// Set from the choices offered; read back, the choices the member selected.
            /// </summary>
            [JsonProperty(PropertyName = @"choices")]
            public List<string> Choices
            {
                get => ChoiceModels?.Where(x => x.IsSelected).Select(x => x.Value).ToList();
                set => ChoiceModels = value?.Select(x => new ChoiceModel { Value = x }).ToList();
            }

            [JsonIgnore]
            public List<ChoiceModel> ChoiceModels { get; set; }

            /// <summary>
            /// One choice and whether the member selected it.
            /// </summary>
            public class ChoiceModel
            {
                public string Value { get; set; }

                public bool IsSelected { get; set; }
            }
        }

        #endregion
    }
}
