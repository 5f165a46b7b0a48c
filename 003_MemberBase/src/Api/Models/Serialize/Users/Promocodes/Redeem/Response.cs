/*
 * Reply to redeeming a promocode; it adds no fields to its base class.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Serialize.Users.Promocodes.Redeem
{
    public class Response : Brasalia.Core.Api.ResponseMessage
    {
    }
}
