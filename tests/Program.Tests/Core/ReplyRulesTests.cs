/*
 * Pins down the reply and permission rules the rest of the app relies on. A failed
 * DataResponseModel still carries a Data object, but its User is null and it is not a success.
 * Only a Permissions list that holds the matching entry grants a check, and Session.ProductTypes
 * gets its four default types only when null is assigned to it.
 */
using System.Net;

using Brasalia.Core.Api;
using Brasalia.Core.Api.Models.Serialize.ContentProviderCategory;
using Brasalia.Core.Api.Models.Serialize.Error;

using Xunit;

namespace Program.Tests.Core
{
    /// <summary>
    /// The rules of part 001 that every job's reply handling rests on.
    /// </summary>
    public class ReplyRulesTests
    {
        [Fact]
        public void A_failed_reply_has_an_empty_payload_and_is_not_a_success()
        {
            var failed = new DataResponseModel<Brasalia.Core.Api.Models.Sessions.Auth.Response>("boom", ResponseErrorType.Exception);

            Assert.NotNull(failed.Data);
            Assert.Null(failed.Data.User);
            Assert.False(failed.IsSuccessStatusCode);
            Assert.Equal(ResponseErrorType.Exception, failed.ErrorType);

            // Success is tied to 200 itself: 201 Created is also a 2xx code, yet it reads as not
            // successful.
            Assert.True(new DataResponseModel<Brasalia.Core.Api.Models.Sessions.Auth.Response>(null, HttpStatusCode.OK).IsSuccessStatusCode);
            Assert.False(new DataResponseModel<Brasalia.Core.Api.Models.Sessions.Auth.Response>(null, HttpStatusCode.Created).IsSuccessStatusCode);
        }

        [Fact]
        public void Permissions_and_product_types_fall_back_to_safe_defaults()
        {
            var permissions = new Permissions();
            Assert.False(permissions.CanSeeProfile);
            permissions.All.Add("settings.profile");
            Assert.True(permissions.CanSeeProfile);
            Assert.False(permissions.CanUpdateProfile);
            // Setting the list to null makes the check answer false rather than throw.
            permissions.All = null;
            Assert.False(permissions.CanSeeProfile);

            var session = new Session();
            // A new Session reports null. Only an explicit null assignment brings in the four
            // default types, so the default is applied when the value is set, not when it is read.
            Assert.Null(session.ProductTypes);
            session.ProductTypes = null;
            Assert.Equal(new[] { TypeEnum.Merchandise, TypeEnum.Program, TypeEnum.Video, TypeEnum.Workout }, session.ProductTypes);
        }
    }
}
