/*
 * Response holding one directory under "directory", using the same entry type as the directory
 * list response.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Directories.Show
{
    public class Response : Brasalia.Core.Api.ResponseMessage
    {
        [JsonProperty("directory")]
        public Member.Base.Api.Models.Serialize.Directory.Show Directory { get; set; }
    }
}
