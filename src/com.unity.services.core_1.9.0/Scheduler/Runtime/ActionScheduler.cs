using System;
using System.Diagnostics;
using JetBrains.Annotations;
using Unity.Services.Core.Internal;
using UnityEngine;
using UnityEngine.LowLevel;
using Debug = UnityEngine.Debug;

namespace Unity.Services.Core.Scheduler.Internal
{
    /// <summary>
    /// Service designed to handle scheduling code execution.
    /// Should be created once on VContainer setup.
    /// </summary>
    internal class ActionScheduler : IActionScheduler, IServiceComponent
    {
        /// <summary> Min-Heap of all scheduled actions. </summary>
        MinimumBinaryHeap<ScheduledInvocation> m_ScheduledActionHeap = new MinimumBinaryHeap<ScheduledInvocation>(new ScheduledInvocationComparer());

        /// <summary> Provider for when cool-down ends. </summary>
        ITimeProvider m_TimeProvider = new UtcTimeProvider();

        /// <summary> Index used to differentiate between two actions scheduled for same time </summary>
        long m_IndexProvider;

        /// <summary> PlayerLoopSystem used to check if scheduled actions should execute </summary>
        internal readonly PlayerLoopSystem SchedulerLoopSystem = new PlayerLoopSystem
        {
            type = typeof(ActionScheduler),
            updateDelegate = ExecuteScheduledActions
        };

        /// <summary>
        /// Returns how many actions remains in the Scheduler.
        /// </summary>
        public int ScheduledActionsCount => m_ScheduledActionHeap.Count;

        /// <summary>
        /// Schedule an action for print/execution after delay.
        /// </summary>
        /// <param name="action"> The action to schedule.</param>
        /// <param name="delaySeconds"> Seconds to wait before executing the action. Defaults to zero delay.</param>
        /// <returns> The ID of the newly scheduled action, can be used for Cancelling the Action.</returns>
        public long ScheduleAction([NotNull] Action action, double delaySeconds = default)
        {
            // The delay is added to the current UTC time. A delay of zero, or a negative one,
            // makes the action due on the next pass.
            var invocationScheduleTime = m_TimeProvider.Now.AddSeconds(delaySeconds);
            // Pre-increment, so ids start at 1 and only grow. The id also breaks ties between
            // actions due at the same time.
            var id = ++m_IndexProvider;
            var actionSchedule = new ScheduledInvocation()
            {
                Action = action,
                InvocationTime = invocationScheduleTime,
                ActionId = id
            };

            m_ScheduledActionHeap.Insert(actionSchedule);
            return id;
        }

        /// <summary>
        /// Cancels Action scheduled by ScheduledAction
        /// </summary>
        /// <param name="actionId">The id that the object has as a field</param>
        public void CancelAction(long actionId)
        {
            // This walks the whole backing array. Slots past Count hold null, hence the
            // null-conditional check. An unknown id changes nothing.
            foreach (var invocation in m_ScheduledActionHeap.HeapArray)
            {
                if (invocation?.ActionId == actionId)
                {
                    // Stop right after removing. The heap has rearranged its array and may have
                    // reallocated it, so further slots are stale.
                    m_ScheduledActionHeap.Remove(invocation);
                    break;
                }
            }
        }

        /// <summary>
        /// Execute all actions that are ready to be executed.
        /// </summary>
        internal void ExecuteExpiredActions()
        {
            // One time snapshot is taken for the whole pass, and the loop stops at the first
            // action due after it.
            var now = m_TimeProvider.Now;

            while (m_ScheduledActionHeap.Count > 0)
            {
                var nextAction = m_ScheduledActionHeap.Min;
                // The heap minimum is the earliest action. If it is not due yet, nothing behind it
                // is either.
                if (nextAction.InvocationTime > now)
                {
                    break;
                }

                // Extract before invoking, so an action that throws, cancels or schedules does not
                // leave itself in the heap.
                var extractedAction = m_ScheduledActionHeap.ExtractMin();

                try
                {
                    extractedAction.Action();
                }
                catch (Exception ex)
                {
                    // Catch and log to not trigger errors in other scheduled actions
                    Debug.LogError($"Exception while trying to invoke scheduled action: {ex}");
                }
            }
        }

        /// <summary>Callback for Unity's custom Player Loop.</summary>
        static void ExecuteScheduledActions()
        {
            // Will be set by the V-Container build
            if (CoreRegistry.Exists)
            {
                // The cast requires the registered IActionScheduler to be this class.
                var actionScheduler = (ActionScheduler)CoreRegistry.Instance.GetServiceComponent<IActionScheduler>();
                actionScheduler.ExecuteExpiredActions();
            }
        }

        /// <summary>Adds SchedulerLoopSystem to UnityEngine.LowLevel.PlayerLoopSystem unless it's already there.</summary>
        /// <exception cref="InvalidOperationException">If  SchedulerLoopSystem is already added.</exception>
        public void JoinPlayerLoopSystem()
        {
            if (SchedulerLoopSystem.subSystemList?.Length > 0)
            {
                throw new InvalidOperationException($"{nameof(SchedulerLoopSystem)} is already added.");
            }

            // PlayerLoopSystem is a struct, so the loop is a copy. Changes take effect only once
            // it is passed back to SetPlayerLoop.
            var playerLoop = PlayerLoop.GetCurrentPlayerLoop();
            playerLoop.AppendToSubsystem(SchedulerLoopSystem);
            PlayerLoop.SetPlayerLoop(playerLoop);
        }

        /// <summary>Removes SchedulerLoopSystem from UnityEngine.LowLevel.PlayerLoopSystem if exists.</summary>
        public void QuitPlayerLoopSystem()
        {
            // Same read-modify-write as joining. Skipping SetPlayerLoop would leave the running
            // loop untouched.
            var playerLoop = PlayerLoop.GetCurrentPlayerLoop();
            playerLoop.RemoveFromSubsystem(SchedulerLoopSystem);
            PlayerLoop.SetPlayerLoop(playerLoop);
        }
    }
}
