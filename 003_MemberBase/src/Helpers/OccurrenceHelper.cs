using App.Platform.Ioc;
using App.Platform.Services.DatabaseService;
using Xamarin.Forms;
using ServiceColor = Member.Base.Api.Models.Serialize.Service.Color;

namespace Member.Base.Helpers
{
    /// <summary>
    /// Brand colours for classes, service categories and tags, from the colours the app sync
    /// saved locally (Member.Frame Application.InitialAppSync).
    /// </summary>
    public static class OccurrenceHelper
    {
        public static Color GetActivityCategoryColor(long activityCategoryId, Color defaultColor = default)
        {
            return GetColor(activityCategoryId, defaultColor);
        }

        public static Color GetServiceCategoryColor(long serviceCategoryId)
        {
            return GetColor(serviceCategoryId, Color.Default);
        }

        public static Color GetTagColor(long? tagId)
        {
            return GetColor(tagId, Color.Default);
        }

        /// <summary>
        /// The saved colour with this id, or defaultColor when none is saved.
        /// </summary>
        private static Color GetColor(long? id, Color defaultColor)
        {
            if (id == null)
            {
                return defaultColor;
            }

            var color = Resolver.Resolve<IRepository>().Get<ServiceColor>(id.Value);
            return string.IsNullOrEmpty(color?.Hex) ? defaultColor : Color.FromHex(color.Hex);
        }
    }
}
