/*
 * Contract for objects that report an integer priority through GetPriority.
 */
using UnityEngine;

namespace PriroMex
{
    public interface IPrioritized
    {
        int GetPriority();
    }
}
