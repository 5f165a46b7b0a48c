/*
 * Reply to a Spreedly checkout; it adds no fields to its base class.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Shop.Payments.Spreedly.Checkout
{
    public class Response : Brasalia.Core.Api.ResponseMessage
    {
    }
}
