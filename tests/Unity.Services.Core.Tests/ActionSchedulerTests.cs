/*
 * Covers the scheduler's ordering, cancellation, error logging and player-loop hook-up. Most tests
 * call ExecuteExpiredActions directly instead of running frames. One test goes through the start
 * method and the player loop, as the engine would. Setup clears the static registry and player
 * loop before each test, so no test sees another test's scheduler.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NUnit.Framework;
using Unity.Services.Core.Internal;
using Unity.Services.Core.Scheduler.Internal;
using UnityEngine.LowLevel;

namespace Unity.Services.Core.Tests
{
    public class ActionSchedulerTests
    {
        [SetUp]
        public void ResetEngineState()
        {
            // Initialize only creates a registry when none exists, so clearing it gives each test
            // a new one.
            CoreRegistry.Instance = null;
            // A default loop has no subsystems, so systems appended by earlier tests are gone.
            PlayerLoop.SetPlayerLoop(default);
        }

        [Test]
        public void StartRegistersSchedulerThatRunsFromPlayerLoop()
        {
            ActionSchedulerInitializer.Initialize();
            var ran = false;
            // With no delay given, the action is due at once.
            CoreRegistry.Instance.GetServiceComponent<IActionScheduler>().ScheduleAction(() => ran = true);

            // Only one level is run; after the reset, the scheduler's appended system is the sole
            // top-level subsystem.
            foreach (var system in PlayerLoop.GetCurrentPlayerLoop().subSystemList)
            {
                system.updateDelegate?.Invoke();
            }

            Assert.That(ran, Is.True);
        }

        [Test]
        public void DueActionsRunInTimeOrderAndLaterOnesWait()
        {
            var scheduler = new ActionScheduler();
            var order = new List<string>();
            scheduler.ScheduleAction(() => order.Add("now"));
            // Negative delays put the due time in the past: -2 s is before -1 s, which is before 0
            // s. The expected order therefore shows sorting by time, not by insertion.
            scheduler.ScheduleAction(() => order.Add("earliest"), -2);
            scheduler.ScheduleAction(() => order.Add("earlier"), -1);

            scheduler.ExecuteExpiredActions();

            Assert.That(order, Is.EqualTo(new[] { "earliest", "earlier", "now" }));
            // A count of zero shows that actions are removed once they have run.
            Assert.That(scheduler.ScheduledActionsCount, Is.EqualTo(0));

            // At 60 s the action is not yet due, so it must stay queued and not run.
            scheduler.ScheduleAction(() => order.Add("later"), 60);
            scheduler.ExecuteExpiredActions();

            Assert.That(order, Has.No.Member("later"));
            Assert.That(scheduler.ScheduledActionsCount, Is.EqualTo(1));
        }

        [Test]
        public void CancelledActionNeverRunsAndUnknownIdChangesNothing()
        {
            var scheduler = new ActionScheduler();
            var ran = new List<string>();
            var cancelledId = scheduler.ScheduleAction(() => ran.Add("cancelled"));
            scheduler.ScheduleAction(() => ran.Add("kept"));

            scheduler.CancelAction(cancelledId);
            // This ID was never issued, so the call must neither throw nor touch the kept action.
            scheduler.CancelAction(cancelledId + 100);
            scheduler.ExecuteExpiredActions();

            Assert.That(ran, Is.EqualTo(new[] { "kept" }));
        }

        [Test]
        public void ThrowingActionIsLoggedAndLaterActionsStillRun()
        {
            var scheduler = new ActionScheduler();
            var ran = false;
            // Scheduled earlier than the other action, so it runs first; the kept action still
            // running proves that one exception does not stop the batch.
            scheduler.ScheduleAction(() => throw new InvalidOperationException("boom"), -1);
            scheduler.ScheduleAction(() => ran = true);
            var errors = new StringWriter();
            var standardError = Console.Error;
            // Debug.LogError as defined here writes to Console.Error, so redirecting it captures
            // the logged message.
            Console.SetError(errors);

            try
            {
                scheduler.ExecuteExpiredActions();
            }
            finally
            {
                // Restoring inside finally keeps the real error stream for later tests even if
                // execution throws.
                Console.SetError(standardError);
            }

            Assert.That(ran, Is.True);
            Assert.That(errors.ToString(), Does.Contain("Exception while trying to invoke scheduled action").And.Contain("boom"));
        }

        [Test]
        public void JoinAndQuitPlayerLoopSystem()
        {
            var scheduler = new ActionScheduler();
            scheduler.ScheduleAction(() => { }, 60);

            scheduler.JoinPlayerLoopSystem();
            Assert.That(PlayerLoop.GetCurrentPlayerLoop().subSystemList.Select(system => system.type), Does.Contain(typeof(ActionScheduler)));

            scheduler.QuitPlayerLoopSystem();
            Assert.That(PlayerLoop.GetCurrentPlayerLoop().subSystemList.Select(system => system.type), Does.Not.Contain(typeof(ActionScheduler)));
            // Leaving the loop does not drop pending actions; the 60 s action is still counted.
            Assert.That(scheduler.ScheduledActionsCount, Is.EqualTo(1));
        }
    }
}
