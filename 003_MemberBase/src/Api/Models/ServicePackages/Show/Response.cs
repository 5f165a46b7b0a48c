/*
 * Reply with one service package as the show model, which extends the list model with an image and
 * a video.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.ServicePackages.Show
{
    public class Response : Brasalia.Core.Api.ResponseMessage
    {
        [JsonProperty("service_package")]
        public Member.Base.Api.Models.Serialize.ServicePackage.Show ServicePackage { get; set; }
    }
}
