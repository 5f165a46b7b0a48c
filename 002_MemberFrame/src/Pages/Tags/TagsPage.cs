/*
 * Shows the tags of the current announcement category as a vertical list and opens the
 * announcements page for a tapped tag. PrepareRequest narrows the base request to the selected tag
 * category and the announcement category.
 */
using System.Threading.Tasks;
using App.Platform.Api;
using App.Platform.Ioc;
using Member.Base.Api.Models.Tags.Index;
using Member.Base.Pages.Announcement;
using Xamarin.Forms;

namespace Member.Frame.Pages.Tags
{
    [Provides(typeof(Base.Pages.Tags.TagsPage))]
    public class TagsPage : Base.Pages.Tags.TagsPage
    {
        protected override void SetupControls()
        {
            base.SetupControls();
            
            // Replaces the base items layout with a single column whose items are 3 units apart.
            CollectionList.ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical)
            {
                ItemSpacing = 3
            };
        }

        protected override void SetupListViewHeader()
        {
            CollectionList.Footer = new BoxView
            {
                HeightRequest = 20,
            };
        }

        protected override Request PrepareRequest()
        {
            var request = base.PrepareRequest();
            request.UnifiedFilters.TagCategories = RequestHelper.NullOrArray(TagCategory);
            // AnnouncementCategory is read without a null check, so it must be set before the
            // request is built.
            request.UnifiedFilters.AnnouncementCategoryId = AnnouncementCategory.Id;
            return request;
        }

        protected override async Task OnItemTapped(object item)
        {
            if (item is Brasalia.Core.Api.Models.Serialize.Tag.Index tag)
            {
                await NavigationService.NavigateToAsync<Brasalia.Core.Api.Models.Serialize.AnnouncementCategory.Index, AnnouncementsPage>(page =>
                {
                    // The target page gets the tapped tag as its only default tag id and as its
                    // tag category, and the current announcement category is passed as the
                    // navigation intent.
                    page.DefaultTags = new[] { tag.Id };
                    page.TagCategory = tag;
                }, AnnouncementCategory, true);
            }
        }
    }
}
