/*
 * Steps a workout player by hand, calling Tick instead of waiting on a timer, and checks the
 * events it raises and the time it reports. The first test records every event as text and
 * compares the whole sequence for a two-cycle interval exercise followed by a timed one. The
 * second checks that moving between exercises changes the current index and the time left. The
 * container holds only network client and logging services that return empty values.
 */
using System.Collections.Generic;
using Member.Base;
using Xunit;
using Excercise = Member.Base.Api.Models.Serialize.Excercise.Show;
using Workout = Member.Base.Api.Models.Serialize.Workout.Show;

namespace Program.Tests.MemberBase
{
    /// <summary>
    /// The workout timer's steps (Member.Base WorkoutPlayer over ExercisePlayer): one tick a second through each
    /// exercise's prepare, work and rest, cycle by cycle, then the next exercise, to the end.
    /// </summary>
    [Collection("Resolver")]
    public class WorkoutPlayerTests : System.IDisposable
    {
        // The player reports its steps to the stats endpoint; here those reports go nowhere.
        readonly System.IDisposable _container = TestRegistrator.Use(c =>
        {
            c.RegisterSingle(Fake<App.Platform.Api.Network.IServiceClient>.Create());
            c.RegisterSingle(Fake<App.Platform.Providers.ILoggingServiceProvider>.Create());
        });

        public void Dispose() => _container.Dispose();

        [Fact]
        public void The_timer_counts_through_each_exercise_and_rest_to_the_end()
        {
            var workout = new Workout
            {
                Id = 1,
                Excercises = new List<Excercise>
                {
                    new Excercise { Id = 11, Kind = Excercise.KindEnum.Tabata, Prepare = 1, Work = 2, Rest = 1, Cycles = 2, Sessions = 1 },
                    new Excercise { Id = 12, Kind = Excercise.KindEnum.Time, Work = 2 }
                }
            };
            var steps = new List<string>();
            var player = new WorkoutPlayer(workout);
            player.OnExerciseStart += i => steps.Add("exercise " + i);
            player.OnPrepare += (s, c) => steps.Add("prepare");
            player.OnWork += (s, c) => steps.Add("work " + c);
            player.OnRest += (s, c) => steps.Add("rest " + c);
            player.OnWorkTick += seconds => steps.Add(seconds.ToString());
            player.OnDone += () => steps.Add("done");

            player.Start();
            // 9 = prepare 1 + (work 2 + rest 1) × 2 cycles for the first exercise, plus work 2 for
            // the second.
            Assert.Equal(9, player.TimeRemaining);
            var ticks = 0;
            // Capped at 20 ticks so a player that never stops ends the loop and fails the
            // assertions instead of hanging.
            while (!player.IsStopped && ticks < 20)
            {
                player.Tick();
                ticks++;
            }

            Assert.Equal(new[] { "exercise 0", "prepare", "work 1", "2", "1", "rest 1", "work 2", "2", "1", "rest 2",
                "exercise 1", "work 1", "2", "1", "done" }, steps);
            // Nine ticks, one for each second counted at the start.
            Assert.Equal(9, ticks);
        }

        [Fact]
        public void Next_and_previous_restart_an_exercise_and_the_time_left_follows()
        {
            var workout = new Workout
            {
                Excercises = new List<Excercise>
                {
                    new Excercise { Kind = Excercise.KindEnum.Time, Work = 30 },
                    new Excercise { Kind = Excercise.KindEnum.Time, Work = 45 }
                }
            };
            var player = new WorkoutPlayer(workout);
            player.Start();
            player.Tick();

            // After one tick of the 30-second first exercise, Next moves to the second and shows
            // its full 45.
            player.NextExercise();
            Assert.Equal(1, player.CurrentExerciseIndex);
            Assert.Equal(45, player.TimeRemaining);

            // After two Prev calls the index is 0 and the time left is the full 75 = 30 + 45, so
            // neither the earlier tick nor any time in the second exercise is counted.
            player.PrevExercise();
            player.PrevExercise();
            Assert.Equal(0, player.CurrentExerciseIndex);
            Assert.Equal(75, player.TimeRemaining);
        }
    }
}
