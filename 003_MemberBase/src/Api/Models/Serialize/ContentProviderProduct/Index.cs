using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Serialize.ContentProviderProduct
{
    public class Index
    {
    }
}
