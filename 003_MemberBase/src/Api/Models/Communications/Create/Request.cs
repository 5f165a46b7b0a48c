/*
 * Request to create a communication, with no fields beyond RequestMessage.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Communications.Create
{
    public class Request : Brasalia.Core.Api.RequestMessage
    {
    }
}
