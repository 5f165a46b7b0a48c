/*
 * Asks for one diary, sent under the key "diary" as a full Diary object.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Brasalia.Core.Api.Models.Diaries.Show
{
    public class Request : RequestMessage
    {
        #region Diary

        [JsonProperty(PropertyName = @"diary")]
        public Serialize.Diary.Diary Diary { get; set; }

        #endregion
    }
}
