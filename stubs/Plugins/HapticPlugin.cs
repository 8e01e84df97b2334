// Stands in for the native haptic plug-in, the phone's vibration motor: each feedback is logged.
using UnityEngine;

namespace PriroMex
{
    public static class HapticPlugin
    {
        public static void Haptic(HapticFeedbackType type)
        {
            Debug.Log("Haptic: " + type);
        }
    }
}
