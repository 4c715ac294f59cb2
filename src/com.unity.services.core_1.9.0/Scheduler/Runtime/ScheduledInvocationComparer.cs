/*
 * Orders scheduled invocations by invocation time, earliest first; when times match and both
 * actions' method strings match ignoring case, the lower ActionId comes first, and every other
 * case returns -1.
 */
using System;
using System.Collections.Generic;

namespace Unity.Services.Core.Scheduler.Internal
{
    /// <summary>Compares ScheduledInvocations.</summary>
    internal class ScheduledInvocationComparer : IComparer<ScheduledInvocation>
    {
        public int Compare(ScheduledInvocation x, ScheduledInvocation y)
        {
            if (x!.InvocationTime > y!.InvocationTime)
            {
                return 1;
            }

            if (x.InvocationTime == y.InvocationTime && String.Compare(x.Action.Method.ToString(), y.Action.Method.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
            {
                return x.ActionId > y.ActionId ? 1 : -1;
            }

            return -1;
        }
    }
}
