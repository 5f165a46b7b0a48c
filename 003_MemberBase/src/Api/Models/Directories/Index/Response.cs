/*
 * Response that maps the "directories" array to full directory entries, the same type the
 * single-directory show response holds.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Directories.Index
{
    public class Response : Brasalia.Core.Api.ResponseMessage
    {
        [JsonProperty("directories")]
        public List<Member.Base.Api.Models.Serialize.Directory.Show> Directories { get; set; }
    }
}
