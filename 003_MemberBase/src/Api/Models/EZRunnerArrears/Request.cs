/*
 * Empty request type that adds nothing to the base request message.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.EZRunnerArrears
{
    public class Request : Brasalia.Core.Api.RequestMessage
    {
    }
}
