/*
 * Drives an exercise log popup on a headless UI thread to check that Submit with only blank sets
 * and reps leaves it open, and that filling in a weight lets it close with an Ok result. All popup
 * work goes through Headless.Invoke, and the task returned by Show is the sign that the popup
 * closed.
 */
using System.Linq;
using System.Threading;
using App.Platform.Forms.Popups;
using Member.Base.Popups;
using Stubs.Platform;
using Xamarin.Forms;
using Xunit;

namespace Program.Tests.MemberBase
{
    /// <summary>
    /// The exercise log's blank check (Member.Base ExerciseLogPopup): Submit closes only when sets, reps or weight
    /// holds more than blanks.
    /// </summary>
    [Collection("App")]
    public class ExerciseLogPopupTests
    {
        [Fact]
        public void Submit_needs_one_field_with_more_than_blanks()
        {
            Headless.Start();
            var (popup, result) = Headless.Invoke(() =>
            {
                var p = new ExerciseLogPopup();
                var shown = p.Show(new Xamarin.Forms.ContentPage());
                new StackLayout().Children.Add(p);
                return (p, shown);
            });
            var submit = Headless.Invoke(() => popup.ContentLayout.OfType<Button>().Single(b => b.Text == "Submit"));

            Headless.Invoke(() =>
            {
                popup.Sets = "  ";
                popup.Reps = "";
                submit.Command.Execute(null);
            });
            // Gives a close that might have been scheduled time to happen before checking that the
            // result is still pending.
            Thread.Sleep(300);
            Assert.False(result.IsCompleted);

            Headless.Invoke(() =>
            {
                popup.Weight = "20";
                submit.Command.Execute(null);
            });
            // Waits up to two seconds for the popup to close after the weight "20" is set.
            Assert.True(result.Wait(2000));
            Assert.Equal(PopupResult.Ok, result.Result);
        }
    }
}
