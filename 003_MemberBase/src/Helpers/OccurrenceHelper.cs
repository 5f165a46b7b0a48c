using System;
using System.Linq;
using System.Linq.Expressions;
using App.Platform.Ioc;
using App.Platform.Services.DatabaseService;
using Xamarin.Forms;
using ServiceColor = Member.Base.Api.Models.Serialize.Service.Color;

namespace Member.Base.Helpers
{
    /// <summary>
    /// Brand colours of activity categories, service categories and tags, from the colours the app
    /// sync saved locally (Member.Frame Application.InitialAppSync).
    /// </summary>
    public static class OccurrenceHelper
    {
        public static Color GetActivityCategoryColor(long activityCategoryId, Color defaultColor = default)
        {
            return GetColor(x => x.ActivityCategoryId == activityCategoryId, defaultColor);
        }

        public static Color GetServiceCategoryColor(long serviceCategoryId)
        {
            return GetColor(x => x.ServiceCategoryId == serviceCategoryId, Color.Default);
        }

        public static Color GetTagColor(long? tagId)
        {
            return tagId == null ? Color.Default : GetColor(x => x.TagId == tagId, Color.Default);
        }

        /// <summary>
        /// The first saved colour matching the filter, or defaultColor when none is saved.
        /// </summary>
        private static Color GetColor(Expression<Func<ServiceColor, bool>> filter, Color defaultColor)
        {
            var color = Resolver.Resolve<IRepository>().GetAll(filter).FirstOrDefault();
            return string.IsNullOrEmpty(color?.Hex) ? defaultColor : Color.FromHex(color.Hex);
        }
    }
}
