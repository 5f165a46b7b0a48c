/*
 * Shows one class occurrence as a header row of location, service title, time and spaces status
 * above a separator. The whole row is tinted with the occurrence's activity category colour.
 * SpacesLabel reads "I'M IN" when the member has joined, the localized full text when no spaces
 * remain, and is blank otherwise.
 */
using App.Platform.Forms.Helpers;
using App.Platform.Ioc;
using App.Platform.Utils;
using App.Platform.ViewModels;
using Member.Base.Api.Models.Serialize.Occurrence;
using Member.Base.Helpers;
using Member.Frame.Extensions;
using Xamarin.Forms;

namespace Member.Frame.Cells.CollectionCells
{
    [Provides(typeof(Member.Base.Cells.CollectionCells.CollectionOccurrenceCell))]
    public class CollectionOccurrenceCell : Member.Base.Cells.CollectionCells.CollectionOccurrenceCell
    {
        Grid _headerLayout;

        Image _occurrenceImage;

        Member.Base.Localization _localization;

        protected override void SetupUI()
        {
            _localization = Resolver.Resolve<Member.Base.Localization>();

            _headerLayout = new Grid();
            _headerLayout.SetStyleClass("OccurrenceCellHeaderLayout");
            _headerLayout.Children.Add(LocationLabel, 0, 0);
            _headerLayout.Children.Add(ServiceTitleLabel, 1, 0);
            _headerLayout.Children.Add(TimeLabel, 2, 0);
            _headerLayout.Children.Add(SpacesLabel, 3, 0);

            var line = new BoxView();
            line.SetStyleClass("Separator");
            _headerLayout.Children.Add(line, 0, 1);
            Grid.SetColumnSpan(line, 4);

            Content = _headerLayout;
        }

        protected override void OnModelUpdated(object model)
        {
            // Every later line reads the occurrence directly, so the model is expected to yield an
            // occurrence Index.
            var occurrence = model.GetModelFromObject<Index>();
            // White is passed to the helper as the fallback colour for the category lookup.
            var color = OccurrenceHelper.GetActivityCategoryColor(activityCategoryId: occurrence.ActivityCategoryId, Color.White);
            // Reset first so a recycled cell shows a blank status unless one of the cases below
            // applies.
            SpacesLabel.Text = string.Empty;

            if (occurrence.IsJoined)
            {
                SpacesLabel.Text = "I'M IN";
            }
            else
            {
                // Full only when the remaining spaces are exactly zero. For example, a group size
                // of 12 with 12 attended shows full, while 12 with 10 leaves the label blank.
                if (occurrence.ServiceGroupSize - occurrence.AttendedClientsCount == 0)
                {
                    SpacesLabel.Text = _localization.Full;
                }
            }

            LocationLabel.Text = occurrence.LocationName;
            // Any leading '[' characters are stripped from the displayed title.
            ServiceTitleLabel.Text = occurrence.ServiceTitle.RemoveAwesomeBracketForFastSorting();
            TimeLabel.Text = occurrence.OccursAt.ToClubTime().ToString("HH:mm", Resolver.Resolve<Member.Base.Localization>().Culture);

            Content.BackgroundColor = color;
        }
    }
}
