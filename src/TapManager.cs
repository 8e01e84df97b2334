using UnityEngine;

namespace PriroMex
{
    /// <summary>
    /// Implemented by pooled objects that can be killed.
    /// </summary>
    public interface IRecyclable
    {
        void Kill();
    }

    public enum HapticFeedbackType
    {
        Selection,
        Success,
        Warning,
        Failure,
        LightImpact,
        MediumImpact,
        HeavyImpact
    }
}
