/*
 * Small shared helpers: hex colour parsing, a table of pitch ratios, a partial in-place shuffle, a
 * piecewise-linear mapping that is evaluated on each read, a linked list that reuses its nodes,
 * and a one-shot wait signal for coroutines. None of these types depends on another.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

namespace PriroMex {
	public static class Utilities {
		/// <summary>
		/// Reads the first six characters as RRGGBB with no '#', and alpha stays 1: "ff8000" gives
		/// r 1, g 128/255 ≈ 0.502, b 0. Upper case is accepted through ToLower, and fewer than six
		/// characters throws.
		/// </summary>
		public static Color HexToColor(this string hex) {
			Color result = new Color(0f, 0f, 0f, 1f);
			hex = hex.ToLower();
			result.r = ((ConvertHexChar(hex[0]) * 16) + ConvertHexChar(hex[1])) / 255f;
			result.g = ((ConvertHexChar(hex[2]) * 16) + ConvertHexChar(hex[3])) / 255f;
			result.b = ((ConvertHexChar(hex[4]) * 16) + ConvertHexChar(hex[5])) / 255f;
			return result;
		}

		private static int ConvertHexChar(char c) {
			switch (c) {
				case 'a':
					return 10;

				case 'b':
					return 11;

				case 'c':
					return 12;

				case 'd':
					return 13;

				case 'e':
					return 14;

				case 'f':
					return 15;

				default:
					// Digits go through int.Parse, so any character other than 0-9 or a-f throws a
					// FormatException.
					return int.Parse(c.ToString());
			}
		}
		
		/// <summary>
		/// Indexes 1 to 6 return the just major-scale ratios above the root (9/8, 5/4, about 4/3,
		/// 3/2, about 5/3, 15/8); any other index, including 0 and 7, returns 1.
		/// </summary>
		public static float GetNote(int index) {
			switch (index) {
				case 1:
					return 9f / 8f;

				case 2:
					return 5f / 4f;

				case 3:
					return 1.333f;

				case 4:
					return 3f / 2f;

				case 5:
					return 1.666f;

				case 6:
					return 15f / 8f;
			}

			return 1f;
		}
		
		/// <summary>
		/// Shuffles values in place, so the caller's array is changed. count must not exceed
		/// values.Length.
		/// </summary>
		public static T[] Sample<T>(T[] values, int count) {
			T[] sample = new T[count];

			for (int i = 0; i < count; i++) {
				// At the last element nothing is left to swap with, so it is taken as is.
				if (i == values.Length - 1) {
					sample[i] = values[i];
				} else {
					// Range's upper bound is exclusive, so the swap partner comes from position i
					// or after it.
					int index = UnityEngine.Random.Range(i, values.Length);
					T temp = values[index];
					values[index] = values[i];
					values[i] = temp;
					sample[i] = temp;
				}
			}

			return sample;
		}
	}

	public struct PiecewiseCurve {
		public delegate float ValueProvider();

		private readonly ValueProvider internalValue;
		private readonly float inf0;
		private readonly float inf1;
		private readonly float sup0;
		private readonly float sup1;
		private readonly int count;
		private readonly float[] supK;
		private readonly float[] infA;
		private readonly float[] infB;

		/// <summary>
		/// values are (x, y) pairs with x rounded to an int. For example, (0,0, 10,1, 20,5) gives
		/// count 2, with slopes 0.1 and 0.4 and intercepts 0 and -3. Rounded x values must differ,
		/// or the slope divides by zero, and an odd trailing value is ignored.
		/// </summary>
		public PiecewiseCurve(ValueProvider InternalValue, params float[] values) {
			internalValue = InternalValue;
			inf0 = sup0 = Mathf.RoundToInt(values[0]);
			inf1 = sup1 = values[1];
			count = values.Length / 2 - 1;
			supK = new float[count];
			infA = new float[count];
			infB = new float[count];

			for (int i = 0; i < count; i++) {
				sup0 = Mathf.RoundToInt(values[i * 2 + 2]);
				sup1 = values[i * 2 + 3];

				supK[i] = sup0;
				float a = (sup1 - inf1) / (sup0 - inf0);
				infA[i] = a;
				infB[i] = inf1 - inf0 * a;

				inf0 = sup0;
				inf1 = sup1;
			}

			// The loop moved inf0/inf1 along the points, so they are reset to the first point,
			// while sup0/sup1 keep the last.
			inf0 = Mathf.RoundToInt(values[0]);
			inf1 = values[1];
		}

		/// <summary>
		/// Every conversion calls the provider again, so two reads can differ.
		/// </summary>
		public static implicit operator float(PiecewiseCurve distribution) {
			return distribution.Sample();
		} 

		/// <summary>
		/// With the example curve, x = 15 gives 15*0.4-3 = 3, x &lt; 0 gives 0 and x ≥ 20 gives 5.
		/// </summary>
		public float Sample() {
			float x = internalValue();
			if (x < inf0) {
				return inf1;
			}

			for (int i = 0; i < count; i++) {
				if (x < supK[i]) {
					return x * infA[i] + infB[i];
				}
			}

			return sup1;
		}
	}
    
    /// <summary>
    /// A singly linked list whose end node is always an empty sentinel. Set fills a node and
    /// creates its next only when there is none, so nodes left behind by Clear are filled again in
    /// place.
    /// </summary>
    public sealed class Sequence<T> : IEnumerable<T> {
		private class Tick {
			private T item;
			private Tick next;

			public Tick() {
				item = default(T);
				next = null;
			}

			public Tick GetNext() {
				return next;
			}

			public T GetItem() {
				return item;
			}

			public Tick Set(T givenItem) {
				item = givenItem;
				if (next == null) {
					next = new Tick();
				}

				return next;
			}
		}

		private Tick start = null;
		private Tick end = null;
		private int length;

		public Sequence() {
			start = null;
			end = new Tick();
			length = 0;
		}

		public void Add(T item) {
			if (start == null) {
				start = end;
			}

			length++;
			end = end.Set(item);
		}

		public void Clear() {
			if (start != null) {
				// Rewinds end to the first node without cutting off the later ones, which the next
				// Adds overwrite.
				end = start;
				start = null;
				length = 0;
			}
		}

		public int GetLength() {
			return length;
		}

		public IEnumerator<T> GetEnumerator() {
			if (start != null) {
				Tick current = start;
				// The walk stops at the sentinel, so items left over from before a Clear are never
				// yielded.
				while (current != end) {
					yield return current.GetItem();
					current = current.GetNext();
				}
			}
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}
	}

	/// <summary>
	/// A coroutine yields this object and waits until Trigger is called.
	/// </summary>
	public sealed class TriggerSignal : CustomYieldInstruction {
		private bool flag;

		public override bool keepWaiting {
			get {
				// Reading keepWaiting consumes the flag, so each Trigger releases one wait, and a
				// Trigger that comes before the wait releases it at once.
				if (flag) {
					flag = false;
					return false;
				}
				return true;
			}
		}

		public TriggerSignal() {
			flag = false;
		}

		public void Trigger() {
			flag = true;
		}

		/// <summary>
		/// Cancels a Trigger that no wait has consumed yet.
		/// </summary>
		public void Clear() {
			flag = false;
		}
	}
}
