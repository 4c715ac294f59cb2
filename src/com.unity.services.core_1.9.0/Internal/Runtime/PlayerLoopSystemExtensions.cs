using System;
using System.Linq;
using UnityEngine.LowLevel;

namespace Unity.Services.Core.Internal
{
    /// <summary>
    /// PlayerLoopSystem is a struct, so both methods take it by ref and assign a new array back.
    /// Removal matches by type, so every subsystem of that type goes.
    /// </summary>
    internal static class PlayerLoopSystemExtensions
    {
        /// <summary> Adds <paramref name="system"/> at the end of the loop's subsystems. </summary>
        public static void AppendToSubsystem(ref this PlayerLoopSystem loop, PlayerLoopSystem system)
            => loop.subSystemList = (loop.subSystemList ?? Array.Empty<PlayerLoopSystem>()).Append(system).ToArray();

        /// <summary> Removes the loop's subsystems of the same type as <paramref name="system"/>. </summary>
        public static void RemoveFromSubsystem(ref this PlayerLoopSystem loop, PlayerLoopSystem system)
            => loop.subSystemList = loop.subSystemList?.Where(subSystem => subSystem.type != system.type).ToArray();
    }
}
