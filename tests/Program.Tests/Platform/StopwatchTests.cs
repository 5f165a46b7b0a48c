/*
 * Drives StopwatchSession through Headless, making each call inside Headless.Invoke. Real sleeps
 * pass time between calls, so the timing asserts use loose bounds. One test splits twice and then
 * resets. The other starts the prepare countdown, stops it part way and starts it again.
 */
using System.Threading;
using App.Platform.Utils;
using Stubs.Platform;
using Xunit;

namespace Program.Tests.Platform
{
    /// <summary>
    /// The stopwatch's rules (App.Platform StopwatchSession): splits number the laps and start the next one; an
    /// unfinished countdown resumes where it stopped.
    /// </summary>
    [Collection("App")]
    public class StopwatchTests
    {
        [Fact]
        public void A_split_records_the_lap_and_starts_the_next_one_and_a_reset_clears_them()
        {
            Headless.Start();
            var session = Headless.Invoke(() => { var s = new StopwatchSession(); s.Start(); return s; });
            Thread.Sleep(200);
            Headless.Invoke(() => session.Split());
            Thread.Sleep(120);
            Headless.Invoke(() => session.Split());

            var (laps, lapTime, total) = Headless.Invoke(() => (session.Laps.ToArray(), session.LapTime, session.TotalTime));
            Assert.Equal(new[] { 1, 2 }, System.Array.ConvertAll(laps, l => l.Number));
            // The first lap slept for 200 ms. Checking against 150 leaves room for timer slack.
            Assert.True(laps[0].Time.TotalMilliseconds >= 150);
            // The laps add up to no more than the total, allowing 1 ms for rounding.
            Assert.True(laps[0].Time + laps[1].Time <= total + System.TimeSpan.FromMilliseconds(1));
            // The current lap is zero because the second split has just started a new one.
            Assert.Equal(System.TimeSpan.Zero, lapTime);

            Headless.Invoke(() => { session.Stop(); session.Reset(); });
            Assert.Empty(session.Laps);
            Assert.Equal(System.TimeSpan.Zero, session.TotalTime);
            Assert.True(session.IsReseted);
        }

        [Fact]
        public void A_countdown_stopped_part_way_resumes_from_where_it_stopped()
        {
            Headless.Start();
            var session = Headless.Invoke(() => { var s = new StopwatchSession(); s.Prepare(); return s; });
            Assert.Equal(5, session.PrepareTime);
            Thread.Sleep(1300);
            Headless.Invoke(() => session.Stop());
            // After 1300 ms one whole second has passed, so the count goes from 5 to 4.
            Assert.Equal(4, session.PrepareTime);
            Assert.True(session.IsReseted);

            Headless.Invoke(() => session.Prepare());
            // Preparing again continues from 4 instead of restarting at 5.
            Assert.Equal(4, session.PrepareTime);
            // Stops the countdown so it does not keep running after the test.
            Headless.Invoke(() => session.Stop());
        }
    }
}
