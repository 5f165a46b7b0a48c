/*
 * One confirmation step as read from JSON: its id, a server type and a finer type that picks the
 * page, plus optional text, images, PIN and questionnaire set.
 */
using Newtonsoft.Json;

namespace Brasalia.Core.Api.Models.Serialize.Confirmation
{
    /// <summary>
    /// A step the member must confirm before using the app: terms, details, a PIN, slides or a questionnaire.
    /// </summary>
    public class Index
    {
        #region Id

        [JsonProperty(PropertyName = @"id")]
        public long Id { get; set; }

        #endregion

        #region Type

        [JsonProperty(PropertyName = @"type")]
        public TypeEnum Type { get; set; }

        #endregion

        #region ActualConfirmationType

        /// <summary>
        /// Left at None when the key is missing, since None is the enum's zero value.
        /// </summary>
        [JsonProperty(PropertyName = @"actual_confirmation_type")]
        public ActualConfirmationTypeEnum ActualConfirmationType { get; set; }

        #endregion

        #region Text

        [JsonProperty(PropertyName = @"text")]
        public string Text { get; set; }

        #endregion

        #region ImageUrls

        [JsonProperty(PropertyName = @"image_urls")]
        public string[] ImageUrls { get; set; }

        #endregion

        #region AccessPin

        /// <summary>
        /// Kept as a string, so it is used as given, without numeric parsing.
        /// </summary>
        [JsonProperty(PropertyName = @"access_pin")]
        public string AccessPin { get; set; }

        #endregion

        #region NormSet

        /// <summary>
        /// NormSet is null when the reply has no "norm_set".
        /// </summary>
        [JsonProperty(PropertyName = @"norm_set")]
        public NormSet.Show NormSet { get; set; }

        #endregion
    }
}
