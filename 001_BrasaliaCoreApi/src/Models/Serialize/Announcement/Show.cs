using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Brasalia.Core.Api.Models.Serialize.Announcement
{
    public class Show
    {
    }
}
