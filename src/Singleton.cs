/*
 * Exposes the most recently constructed T as instance, assigned in the constructor; as a Neuron,
 * it also receives events.
 */
using UnityEngine;

namespace PriroMex
{
    public abstract class Singleton<T> : Neuron where T : Singleton<T>
    {
		public static T instance {
            get;
            private set;
		}

        public Singleton()
        {
            instance = (T)this;
        }
    }
}
