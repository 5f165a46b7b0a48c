/*
 * List cell that shows an activity category's name in one styled label, and is registered with the
 * IoC container under its own type.
 */
using App.Platform.Ioc;
using Xamarin.Forms;
using Index = Member.Base.Api.Models.Serialize.ActivityCategory.Index;

namespace Member.Base.Cells
{
    /// <summary>
    /// Activity category entry for category lists: the name.
    /// </summary>
    [Provides(typeof(ActivityCategoryCell))]
    public class ActivityCategoryCell : App.Platform.Forms.ViewCell
    {
        protected override void SetupUI()
        {
            NameLabel = new Label { StyleClass = new[] { "ActivityCategoryCellStackLayoutLabel" } };

            View = new StackLayout
            {
                StyleClass = new[] { "ActivityCategoryCellStackLayout" },
                Children = { NameLabel }
            };
        }

        protected override void OnModelUpdated(object model)
        {
            // The as cast gives null for a null model or one of another type, and that null name
            // is passed on to ToUpperIfConfigured.
            NameLabel.Text = UIConfig.ToUpperIfConfigured((model as Index)?.Name);
        }
    }
}
