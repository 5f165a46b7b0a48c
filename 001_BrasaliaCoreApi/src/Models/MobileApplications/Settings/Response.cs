using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Brasalia.Core.Api.Models.MobileApplications.Settings
{
    public class Response : Brasalia.Core.Api.ResponseMessage
    {
    }
}
