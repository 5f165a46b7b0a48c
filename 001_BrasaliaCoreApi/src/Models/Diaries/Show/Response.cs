using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Brasalia.Core.Api.Models.Diaries.Show
{
    public class Response : Brasalia.Core.Api.ResponseMessage
    {
    }
}
