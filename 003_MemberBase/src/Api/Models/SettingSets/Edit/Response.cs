/*
 * Reply to editing a setting set; it adds no fields to its base class.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.SettingSets.Edit
{
    public class Response : Brasalia.Core.Api.ResponseMessage
    {
    }
}
