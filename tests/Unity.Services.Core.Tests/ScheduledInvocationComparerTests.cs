/*
 * Checks that invocations sort by time first and by ID only when times are equal, comparing each
 * pair both ways.
 */
using System;
using NUnit.Framework;
using Unity.Services.Core.Scheduler.Internal;

namespace Unity.Services.Core.Tests
{
    public class ScheduledInvocationComparerTests
    {
        [Test]
        public void EarlierTimeFirstThenLowerIdAtSameTimeAndMethod()
        {
            var comparer = new ScheduledInvocationComparer();
            var now = DateTime.UtcNow;
            Action action = () => { };
            var first = new ScheduledInvocation { Action = action, InvocationTime = now, ActionId = 2 };
            var sameTimeLaterId = new ScheduledInvocation { Action = action, InvocationTime = now, ActionId = 3 };
            // Has the lowest ID but the latest time, so sorting after first shows that time
            // outranks ID.
            var later = new ScheduledInvocation { Action = action, InvocationTime = now.AddSeconds(1), ActionId = 1 };

            Assert.That(comparer.Compare(first, later), Is.LessThan(0));
            Assert.That(comparer.Compare(later, first), Is.GreaterThan(0));
            // Same time and same action, so only the IDs 2 and 3 decide the order.
            Assert.That(comparer.Compare(first, sameTimeLaterId), Is.LessThan(0));
            Assert.That(comparer.Compare(sameTimeLaterId, first), Is.GreaterThan(0));
        }
    }
}
