using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Brasalia.Core.Api.Models.Diaries.Index
{
    public class Request : Brasalia.Core.Api.RequestMessage
    {
    }
}
