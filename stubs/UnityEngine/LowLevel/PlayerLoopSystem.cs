// Stand-in for the Unity engine: only the members that the package calls.
using System;

namespace UnityEngine.LowLevel
{
    public struct PlayerLoopSystem
    {
        public delegate void UpdateFunction();

        public Type type;
        public UpdateFunction updateDelegate;
        public PlayerLoopSystem[] subSystemList;
    }
}
