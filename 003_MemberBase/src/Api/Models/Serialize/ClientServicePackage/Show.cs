using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Serialize.ClientServicePackage
{
    /// <summary>
    /// A package the member owns, as its details page shows it.
    /// </summary>
    public class Show : Index
    {
    }
}
