/*
 * Response holding one trainer's details under the key trainer, as a Trainer Show model.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Trainers.Show
{
    public class Response : Brasalia.Core.Api.ResponseMessage
    {
        [JsonProperty("trainer")]
        public Member.Base.Api.Models.Serialize.Trainer.Show Trainer { get; set; }
    }
}
