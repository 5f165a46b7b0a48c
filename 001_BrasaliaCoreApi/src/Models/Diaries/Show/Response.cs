/*
 * Holds the single diary returned under "diary", in the Diary.Index shape that the list also uses.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Brasalia.Core.Api.Models.Diaries.Show
{
    public class Response : ResponseMessage
    {
        #region Diary

        [JsonProperty(PropertyName = @"diary")]
        public Serialize.Diary.Index Diary { get; set; }

        #endregion
    }
}
