/*
 * Supplies the current time against which scheduled invocation times are computed and checked.
 */
using System;

namespace Unity.Services.Core.Scheduler.Internal
{
    internal interface ITimeProvider
    {
        DateTime Now { get; }
    }
}
