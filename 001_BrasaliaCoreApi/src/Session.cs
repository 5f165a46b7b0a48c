/*
 * Holds the signed-in state: the current user, club, club settings, profile form and the product
 * types in play.
 */
using Brasalia.Core.Api.Models.Serialize.Club;
using Brasalia.Core.Api.Models.Serialize.ContentProviderCategory;
using Brasalia.Core.Api.Models.Serialize.Identity;
using Brasalia.Core.Api.Models.Serialize.Profile;
using Brasalia.Core.Api.Models.Serialize.User;

namespace Brasalia.Core.Api
{
    public class Session
    {
        #region CurrentUser

        /// <summary>
        /// Uses the same record type that the sign-in response carries as user.
        /// </summary>
        public Models.Serialize.User.Auth CurrentUser { get; set; }

        #endregion

        #region CurrentClubSettings

        public Settings CurrentClubSettings { get; set; }

        #endregion

        #region CurrentUserProfile

        public Form CurrentUserProfile { get; set; }

        #endregion

        #region CurrentClub

        public Models.Serialize.Club.Auth CurrentClub { get; set; }

        #endregion

        #region ProductTypes

        /// <summary>
        /// This backing field has no initializer, so ProductTypes returns null until the setter
        /// first runs.
        /// </summary>
        Models.Serialize.ContentProviderCategory.TypeEnum[] _productTypes;

        public Models.Serialize.ContentProviderCategory.TypeEnum[] ProductTypes
        {
            get
            {
                return _productTypes;
            }
            set
            {
                // A null assignment is replaced by Merchandise, Program, Video and Workout, so
                // after any set the getter returns a non-null array.
                _productTypes = value ?? new[]
                                              {
                                                  TypeEnum.Merchandise,
                                                  TypeEnum.Program,
                                                  TypeEnum.Video,
                                                  TypeEnum.Workout
                                              };
            }
        }

        #endregion
    }
}
