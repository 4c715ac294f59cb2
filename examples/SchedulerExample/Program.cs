/*
 * Acts as both the engine and a caller of the scheduler package. It first runs the package's
 * start-up methods, which create the registry and the scheduler and hook the scheduler into the
 * player loop. It then reads each argument in order, scheduling a console message for NAME=SECONDS
 * or cancelling for -NAME. Finally it runs player-loop frames until no action is pending, then
 * detaches the scheduler.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using Unity.Services.Core.Internal;
using Unity.Services.Core.Scheduler.Internal;
using UnityEngine;
using UnityEngine.LowLevel;

namespace Unity.Services.Core.Scheduler.Example
{
    /// <summary>
    /// Plays the engine's part (calls the package's start, runs player-loop frames)
    /// and a caller's (schedules and cancels actions named in the arguments).
    /// </summary>
    internal static class Program
    {
        static int Main(string[] args)
        {
            // Looks through every type in the scheduler's assembly, public or not, for static
            // methods marked with the load attribute, as the engine would at load.
            var startMethods = typeof(ActionScheduler).Assembly.GetTypes()
                .SelectMany(type => type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .Where(method => method.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute)));
            foreach (var method in startMethods)
            {
                method.Invoke(null, null);
            }

            // This only works after the start methods have run, because Instance stays null until
            // then.
            var scheduler = CoreRegistry.Instance.GetServiceComponent<IActionScheduler>();
            // Holds each name's ID for a later -NAME; a repeated NAME overwrites the ID, so only
            // its latest action can be cancelled.
            var ids = new Dictionary<string, long>();
            foreach (var arg in args)
            {
                var parts = arg.Split('=');
                // Parsing uses the invariant culture, so "a=1.5" has a 1.5 s delay whatever the
                // locale; "a=1=2" splits into three parts and is rejected.
                if (parts.Length == 2 && double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds))
                {
                    var name = parts[0];
                    var watch = Stopwatch.StartNew();
                    ids[name] = scheduler.ScheduleAction(() => Console.WriteLine($"{name} ran after {watch.Elapsed.TotalSeconds:F2} s"), seconds);
                }
                else if (arg.StartsWith("-") && ids.TryGetValue(arg.Substring(1), out var id))
                {
                    // The lookup only sees names from earlier arguments, so "a=2 -a" cancels but
                    // "-a a=2" fails with exit code 2.
                    scheduler.CancelAction(id);
                    Console.WriteLine($"cancelled {arg.Substring(1)}");
                }
                else
                {
                    Console.Error.WriteLine($"bad argument: {arg} (expected NAME=SECONDS, or -NAME after NAME=SECONDS)");
                    return 2;
                }
            }

            // The cast is needed because the count and the detach call are not part of
            // IActionScheduler.
            var actionScheduler = (ActionScheduler)scheduler;
            while (actionScheduler.ScheduledActionsCount > 0)
            {
                // Fetches the loop again each frame, so it runs whatever SetPlayerLoop last
                // stored, including the appended scheduler system.
                RunFrame(PlayerLoop.GetCurrentPlayerLoop());
                // A 16 ms pause allows at most about 62 frames per second, so a printed time can
                // run a little past its delay.
                Thread.Sleep(16);
            }

            actionScheduler.QuitPlayerLoopSystem();
            return 0;
        }

        static void RunFrame(PlayerLoopSystem system)
        {
            // Depth-first: a system's own delegate runs before its children, a null delegate is
            // skipped and a null subsystem list counts as empty.
            system.updateDelegate?.Invoke();
            foreach (var subSystem in system.subSystemList ?? Array.Empty<PlayerLoopSystem>())
            {
                RunFrame(subSystem);
            }
        }
    }
}
