/*
 * Response listing trainers under the key trainers, each as a Trainer Index serialize model.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Trainers.Index
{
    public class Response : Brasalia.Core.Api.ResponseMessage
    {
        [JsonProperty("trainers")]
        public List<Member.Base.Api.Models.Serialize.Trainer.Index> Trainers { get; set; }
    }
}
