using UnityEngine;


namespace PriroMex
{
    /// <summary>
    /// Values start at 1, so default(BorderEdge) matches no named member. BorderSide uses the same
    /// numbers.
    /// </summary>
    public enum BorderEdge
    {
        TOP = 1,
        BOTTOM = 2,
        LEFT = 3,
        RIGHT = 4
    }

    public enum BorderSide
    {
        TOP = 1,
        BOTTOM = 2,
        LEFT = 3,
        RIGHT = 4
    }
}
