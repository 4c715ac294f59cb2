// Stand-in for the Unity engine: marks a static method that the engine calls at load.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Nothing here calls marked methods at load, unlike Unity.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
    }
}
