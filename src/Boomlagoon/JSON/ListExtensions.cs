/*
 * Adds a stack-style Pop to List<T> that returns the last element and removes it from the list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Boomlagoon.JSON
{
    using Debug = UnityEngine.Debug;

    public static class ListExtensions
    {
        public static T Pop<T>(this List<T> inThis)
        {
            // On an empty list the index is -1, so the indexer throws ArgumentOutOfRangeException.
            T result = inThis[inThis.Count - 1];

            inThis.RemoveAt(inThis.Count - 1);

            return result;
        }
    }
}
