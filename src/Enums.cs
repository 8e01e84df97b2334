/*
 * Shared enums for scene roles, haptic feedback strengths, and clockwise or counter-clockwise
 * movement.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

namespace PriroMex
{
    public enum ScenePurpose
    {
        INIT = 0,
        LEVEL = 1,
        VIDEO = 2
    }

    public enum HapticStrength
    {
        None,
        Micro,
        Light,
        Medium,
        Heavy,
        Success,
        Warning,
        Failure,
        Full
    }

    /// <summary>
    /// Values start at 1, so default(MoveDirection) is 0 and matches neither member.
    /// </summary>
    public enum MoveDirection
    {
        CW = 1,
        CCW = 2
    }

}
