/*
 * Shows trainers in a grid of CellsInRow columns, with no bottom bar and an empty search
 * placeholder. It requests only trainers tagged with id 148, the same id Application sets as the
 * default location tag.
 */
using App.Platform.Api;
using App.Platform.Ioc;
using Brasalia.Core.Api;
using Member.Base.Api.Models.Trainers.Index;
using Xamarin.Forms;

namespace Member.Frame.Pages.Trainers
{
    [Provides(typeof(Base.Pages.Trainers.TrainersPage))]
    public class TrainersPage : Base.Pages.Trainers.TrainersPage
    {
        protected override void SetupControls()
        {
            base.SetupControls();
            
            SearchBar.Placeholder = string.Empty;
            CollectionList.ItemsLayout = new GridItemsLayout(CellsInRow, ItemsLayoutOrientation.Vertical);
        }

        protected override void SetupBottomBar()
        {
            
        }

        protected override Request PrepareRequest()
        {
            var frameFilter = base.PrepareRequest();
            // The base request's trainer location filter is cleared, so the tag filter alone
            // narrows the list.
            frameFilter.UnifiedFilters.TrainerActivityLocationIds = null;
            frameFilter.UnifiedFilters.TagIds = RequestHelper.NullOrArray(148L);
            return frameFilter;
        }
    }
}
