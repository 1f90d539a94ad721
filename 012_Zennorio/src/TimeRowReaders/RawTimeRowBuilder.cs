/*
 * Collects measurement pairs for up to 16 boxes into one 32-slot row. Every member takes the same
 * lock, so the slots, the last box and the set of seen boxes always change together. Readers see a
 * cleared row as all -1 with no last box, and they get a snapshot through CreateCopy rather than
 * the live array.
 */
using System;
using System.Collections.Generic;

namespace Zennorio.TimeRowReaders {

	/// <summary>
	/// Builds a raw time row line by line.
	/// </summary>
	internal class RawTimeRowBuilder {
		private readonly object syncLock = new object();
		private readonly int[] rawTimeRow = new int[32];
		private readonly HashSet<int> seenBoxes = new HashSet<int>();
		private int lastBoxId;

		internal static readonly TimeSpan MaxTimeoutBetweenLines = TimeSpan.FromSeconds(5);

		internal RawTimeRowBuilder() {
			Clear();
		}

		internal void Clear() {
			lock (syncLock) {
				for (int i = 0; i < rawTimeRow.Length; i++) {
					rawTimeRow[i] = -1;
				}
				lastBoxId = -1;
				seenBoxes.Clear();
			}
		}

		internal bool IsEmpty {
			get {
				lock (syncLock) {
					return lastBoxId == -1;
				}
			}
		}

		internal void Set(int boxNum, int measurement1, int measurement2) {
			lock (syncLock) {
				// Box n owns slots 2n and 2n+1. For example, box 15 writes slots 30 and 31, while
				// box 16 would need 32 and 33 and is dropped by the check below without any
				// change.
				int first = boxNum * 2;
				int second = first + 1;
				if (second >= rawTimeRow.Length) {
					return;
				}
				rawTimeRow[first] = measurement1;
				rawTimeRow[second] = measurement2;
				lastBoxId = boxNum;
				seenBoxes.Add(boxNum);
			}
		}

		internal int[] CreateCopy() {
			lock (syncLock) {
				var copy = (int[])rawTimeRow.Clone();
				return copy;
			}
		}

		internal int? LastBoxId {
			get {
				lock (syncLock) {
					return (lastBoxId != -1) ? (int?)lastBoxId : null;
				}
			}
		}

		internal bool HasBoxId(int boxNum) {
			lock (syncLock) {
				return seenBoxes.Contains(boxNum);
			}
		}
	}

}
