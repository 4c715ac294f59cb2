/*
 * Holds one scheduled callback, the time it becomes due and its identifying ID.
 */
using System;

namespace Unity.Services.Core.Scheduler.Internal
{
    /// <summary>Conatiner to schedule actions.</summary>
    internal class ScheduledInvocation
    {
        public Action Action;

        public DateTime InvocationTime;

        public long ActionId;
    }
}
