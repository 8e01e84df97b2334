using UnityEngine;


namespace PriroMex
{
    /// <summary>
    /// Values start at 1, so default(RoadArea) matches no named member. CarPosition uses the same
    /// numbers.
    /// </summary>
    public enum RoadArea
    {
        TOP = 1,
        BOTTOM = 2,
        LEFT = 3,
        RIGHT = 4
    }

    public enum CarPosition
    {
        TOP = 1,
        BOTTOM = 2,
        LEFT = 3,
        RIGHT = 4
    }
}
