using System;
using JetBrains.Annotations;
using Unity.Services.Core.Internal;

namespace Unity.Services.Core.Scheduler.Internal
{
    /// <summary>
    /// Schedules code to run after a delay.
    /// </summary>
    internal interface IActionScheduler : IServiceComponent
    {
        /// <summary> Schedules <paramref name="action"/> to run after <paramref name="delaySeconds"/>. </summary>
        /// <returns> The ID of the scheduled action, for cancelling it.</returns>
        long ScheduleAction([NotNull] Action action, double delaySeconds = default);

        /// <summary> Cancels the action scheduled under <paramref name="actionId"/>. </summary>
        void CancelAction(long actionId);
    }
}
