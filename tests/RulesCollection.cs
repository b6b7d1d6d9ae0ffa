using System;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The rule tests run the scripts in this process, which keep static state (singletons, static
    /// events, ResManager's dictionaries), so they never run in parallel with each other.
    /// </summary>
    [CollectionDefinition("InProcess", DisableParallelization = true)]
    public class InProcessCollection
    {
    }

    /// <summary>
    /// An inactive holder for a rule test's objects, destroyed after the test.
    /// </summary>
    public abstract class InactiveHolder : IDisposable
    {
        private readonly GameObject _holder;

        protected InactiveHolder()
        {
            _holder = new GameObject(GetType().Name);
            _holder.SetActive(false);
        }

        public void Dispose()
        {
            UnityEngine.Object.DestroyImmediate(_holder);
        }

        /// <summary>
        /// A component on a new object under the holder (or parent), so Awake and OnEnable don't run.
        /// </summary>
        protected T Make<T>(Transform parent = null) where T : Component
        {
            GameObject go = new GameObject(typeof(T).Name);
            go.transform.SetParent(parent ?? _holder.transform, false);
            return go.AddComponent<T>();
        }
    }
}
