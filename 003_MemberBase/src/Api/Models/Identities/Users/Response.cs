/*
 * Empty response type that adds no fields beyond the base response message.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Identities.Users
{
    public class Response : Brasalia.Core.Api.ResponseMessage
    {
    }
}
