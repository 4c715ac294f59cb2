// Stand-in for the Unity engine: keeps the current player loop, which the host runs each frame.
namespace UnityEngine.LowLevel
{
    public static class PlayerLoop
    {
        /// <summary>
        /// Starts as an empty system, unlike Unity's loop of engine systems.
        /// </summary>
        static PlayerLoopSystem s_CurrentPlayerLoop;

        public static PlayerLoopSystem GetCurrentPlayerLoop() => s_CurrentPlayerLoop;

        public static void SetPlayerLoop(PlayerLoopSystem loop) => s_CurrentPlayerLoop = loop;
    }
}
