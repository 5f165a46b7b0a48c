/*
 * Reply to a sign-up; it adds no fields to its base class.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Sessions.SignUp
{
    public class Response : Brasalia.Core.Api.ResponseMessage
    {
    }
}
