/*
 * Checks the generic minimum heap: building from a collection, growing past its starting capacity,
 * removing an arbitrary entry, and the exceptions on empty or invalid input. Each ordering test
 * empties the heap through ExtractMin and compares the sequence.
 */
using System;
using System.Collections.Generic;
using NUnit.Framework;
using Unity.Services.Core.Scheduler.Internal;

namespace Unity.Services.Core.Tests
{
    public class MinimumBinaryHeapTests
    {
        [Test]
        public void HeapBuiltFromCollectionAndFilledPastCapacityExtractsInOrder()
        {
            // The starting capacity of 2 is below the 4 given values and the 10 total, so the heap
            // must grow; extraction must still give 0 through 9 in order.
            var heap = new MinimumBinaryHeap<int>(new[] { 7, 3, 9, 1 }, Comparer<int>.Default, 2);
            foreach (var value in new[] { 8, 2, 6, 0, 5, 4 })
            {
                heap.Insert(value);
            }

            var extracted = new List<int>();
            while (heap.Count > 0)
            {
                extracted.Add(heap.ExtractMin());
            }

            Assert.That(extracted, Is.EqualTo(new[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 }));
        }

        [Test]
        public void RemoveTakesOutInvocationByActionId()
        {
            var heap = new MinimumBinaryHeap<ScheduledInvocation>(new ScheduledInvocationComparer());
            var now = DateTime.UtcNow;
            for (var id = 1; id <= 4; id++)
            {
                heap.Insert(new ScheduledInvocation { Action = () => { }, InvocationTime = now.AddSeconds(id), ActionId = id });
            }

            // The probe carries only ActionId 2, with no action or time, yet the stored entry with
            // that ID is the one removed.
            heap.Remove(new ScheduledInvocation { ActionId = 2 });

            var ids = new List<long>();
            while (heap.Count > 0)
            {
                ids.Add(heap.ExtractMin().ActionId);
            }

            Assert.That(ids, Is.EqualTo(new[] { 1, 3, 4 }));
        }

        [Test]
        public void EmptyHeapAndNullCollectionThrow()
        {
            var heap = new MinimumBinaryHeap<int>();

            Assert.Throws<InvalidOperationException>(() => _ = heap.Min);
            Assert.Throws<InvalidOperationException>(() => heap.ExtractMin());
            // Removing a value that is not present throws ArgumentException rather than being
            // ignored.
            Assert.Throws<ArgumentException>(() => heap.Remove(1));
            Assert.Throws<ArgumentException>(() => new MinimumBinaryHeap<int>(null, Comparer<int>.Default));
        }
    }
}
