/*
 * Holds the diary entries read from the "diaries" key.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Brasalia.Core.Api.Models.Diaries.Index
{
    public class Response : ResponseMessage
    {
        #region Diaries

        /// <summary>
        /// Null, not empty, when the key is absent.
        /// </summary>
        [JsonProperty(PropertyName = @"diaries")]
        public List<Serialize.Diary.Index> Diaries { get; set; }

        #endregion
    }
}
