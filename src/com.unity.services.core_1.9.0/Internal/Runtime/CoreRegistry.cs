using System;
using System.Collections.Generic;

namespace Unity.Services.Core.Internal
{
    /// <summary>
    /// Holds the components that services share, one for each type they are registered as.
    /// </summary>
    internal class CoreRegistry
    {
        /// <summary>
        /// Keyed by the type a component is registered as, not its runtime type. Registering again
        /// under a type replaces the earlier component, and reading a type never registered throws
        /// KeyNotFoundException.
        /// </summary>
        readonly Dictionary<Type, IServiceComponent> m_Components = new Dictionary<Type, IServiceComponent>();

        /// <summary> The registry in use, set by the package at start-up. </summary>
        public static CoreRegistry Instance { get; internal set; }

        /// <summary> Whether an instance is set. </summary>
        public static bool Exists => Instance != null;

        /// <summary> Returns the component registered for <typeparamref name="T"/>. </summary>
        public T GetServiceComponent<T>() where T : IServiceComponent => (T)m_Components[typeof(T)];

        /// <summary> Registers <paramref name="component"/> as the component for <typeparamref name="T"/>. </summary>
        public void RegisterServiceComponent<T>(T component) where T : IServiceComponent => m_Components[typeof(T)] = component;
    }
}
