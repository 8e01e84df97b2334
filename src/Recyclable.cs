/*
 * Gives each subclass T its own static pool of reusable instances. Get reuses a pooled object or
 * instantiates the Resources prefab named after T, Kill returns an object to the pool, and
 * OnEnabled and OnDisabled run on each hand-out and return.
 */
using UnityEngine;

namespace PriroMex
{
    public abstract class Recyclable<T> : Neuron, IRecyclable where T : Recyclable<T>
    {
        private static readonly Pool<T> pool;

        static Recyclable()
        {
            pool = new Pool<T>();
        }

        private bool alive = false;

        protected override void Awake ()
        {
            base.Awake();
            // Instances survive scene loads, so pooled objects are not destroyed while they are
            // still queued.
            DontDestroyOnLoad (this);
        }

        public static T Get()
        {
            T obj = !pool.IsEmpty() ? pool.Pop() : (Instantiate(Resources.Load(typeof(T).Name)) as GameObject).GetComponent<T>();
            obj.alive = true;
            obj.OnEnabled();
            return obj;
        }

        public void Kill()
        {
            // alive makes Kill idempotent: a second call before the next Get adds nothing.
            if (alive)
            {
                alive = false;
                pool.Add((T)this);
                OnDisabled();
            }
        }
        
        
        protected abstract int GetCacheCount();

        protected virtual void OnEnabled()
        {
        }

        protected virtual void OnDisabled()
        {
        }

        /// <summary>
        /// Pre-fills the pool by taking GetCacheCount instances, with the count read from the first
        /// one, and then killing them all; the count must be at least 1 because the first instance
        /// is stored at index 0.
        /// </summary>
        private static void Cache()
        {
            T first = Get();
            int cacheCount = first.GetCacheCount();
            T[] instances = new T[cacheCount];
            instances[0] = first;
            for (int index = 1; index < cacheCount; ++index)
                instances[index] = Get();
            for (int index = 0; index < cacheCount; ++index)
                instances[index].Kill();
        }
    }
}
