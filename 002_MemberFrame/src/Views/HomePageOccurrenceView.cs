/*
 * Restyles the home page's next-occurrence card and refills its labels after the base loads the
 * next occurrence; nothing changes when there is none.
 */
using System.Threading.Tasks;
using App.Platform.Forms.Helpers;
using App.Platform.Ioc;
using App.Platform.Utils;
using Member.Base.Views;
using Member.Frame.Extensions;
using Xamarin.Forms;

namespace Member.Frame.Views
{
    [Provides(typeof(Base.Views.HomePageOccurrenceView))]
    public class HomePageOccurrenceView : Base.Views.HomePageOccurrenceView
    {
        public override void SetupView(ContentPage parentPage, string title = null)
        {
            base.SetupView(parentPage, title);
            
            NavigableElementHelper.SetStyleClass(DateLabel, "ServiceTitle");
            NavigableElementHelper.SetStyleClass(ServiceLabel, "InstructorAndDate");
            NavigableElementHelper.SetStyleClass(LocationLabel, "InstructorAndDate");
        }

        public override async Task LoadNextOccurrence()
        {
            await base.LoadNextOccurrence();

            if (NextOccurrence == null) return;
            
            // The labels hold other data than their names say. DateLabel shows the uppercased
            // service title, and ServiceLabel shows "with" plus the trainer's first name.
            // LocationLabel shows the start in club time as abbreviated weekday, day, abbreviated
            // month and 24-hour time in the localization culture.
            DateLabel.Text = NextOccurrence.ServiceTitle.RemoveAwesomeBracketForFastSorting().ToUpper();
            ServiceLabel.Text = "with " + NextOccurrence.TrainerName.GetFirstName();
            LocationLabel.Text = NextOccurrence.OccursAt.ToClubTime().ToString("ddd d MMM HH:mm", _localization.Culture);
        }
    }
}
