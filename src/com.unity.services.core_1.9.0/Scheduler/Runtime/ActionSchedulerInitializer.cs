using Unity.Services.Core.Internal;
using UnityEngine;

namespace Unity.Services.Core.Scheduler.Internal
{
    /// <summary>
    /// The package's start: creates the scheduler, joins it to the player loop and registers it.
    /// </summary>
    internal static class ActionSchedulerInitializer
    {
        /// <summary>
        /// The attribute is what lets the engine, or the example host scanning for it, find this
        /// method.
        /// </summary>
        [RuntimeInitializeOnLoadMethod]
        internal static void Initialize()
        {
            // Keeps an existing registry, so components registered earlier stay.
            if (!CoreRegistry.Exists)
            {
                CoreRegistry.Instance = new CoreRegistry();
            }

            var scheduler = new ActionScheduler();
            scheduler.JoinPlayerLoopSystem();
            CoreRegistry.Instance.RegisterServiceComponent<IActionScheduler>(scheduler);
        }
    }
}
