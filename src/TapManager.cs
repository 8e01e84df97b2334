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

    /// <summary>
    /// Turns a press of the screen into Neuron.Tap at the pointer's screen position.
    /// </summary>
    public sealed class TapManager : Essential<TapManager>
    {
        private void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                Vector3 position = Input.mousePosition;
                Neuron.Tap(new Vector2(position.x, position.y));
            }
        }
    }
}
