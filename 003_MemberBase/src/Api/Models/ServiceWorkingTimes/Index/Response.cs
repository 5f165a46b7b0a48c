/*
 * Reply with service working times; it adds no fields to its base class.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.ServiceWorkingTimes.Index
{
    public class Response : Brasalia.Core.Api.ResponseMessage
    {
    }
}
