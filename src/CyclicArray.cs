/*
 * Wraps an array with a start offset, so that index 0 of the view is Array[Offset] and reads past
 * the end wrap to the front. The enumerator, the indexer and IndexOf all map through the same
 * offset, and MoveNext or MovePrevious rotate the view without moving any element.
 */
using System.Collections;
using System.Collections.Generic;
using System;

public struct CyclicArray<T>: IEnumerable, IEnumerable<T>
{
	public CyclicArray(T[] array, int offset)
	{
		Array = array;
		Offset = offset;
	}

	#region IEnumerable implementation

	IEnumerator IEnumerable.GetEnumerator()
	{
		return ((IEnumerable<T>)this).GetEnumerator();
	}

	#endregion

	#region IEnumerable<T> implementation

	/// <summary>
	/// Yields Offset to the end and then 0 to Offset-1; with 4 items and Offset 1 the order is
	/// Array[1], [2], [3], [0].
	/// </summary>
	IEnumerator<T> IEnumerable<T>.GetEnumerator()
	{
		for (int i = Offset; i < Length; ++i)
		{
			yield return Array[i];
		}

		for (int i = 0; i < Offset; ++i)
		{
			yield return Array[i];
		}
	}

	#endregion

	public T[] Array { get; private set; }
	public int Offset { get; private set; }
	public int Length
	{
		get
		{
			if (Array != null)
				return Array.Length;

			return 0;
		}
	}

	public void MoveNext()
	{
		Offset = (Offset + 1) % Length;
	}

	public void MovePrevious()
	{
		// Adding Length before the modulo keeps the result non-negative: Offset 0 with Length 4
		// gives (0-1+4)%4 = 3.
		Offset = (Offset - 1 + Length) % Length;
	}

	public int IndexOf(T item)
	{
		return InternalToCyclicIndex(System.Array.IndexOf(Array, item));
	}

	public T this[int index]
	{
		get { return Array[CyclicToInternalIndex(index)]; }
		set { Array[CyclicToInternalIndex(index)] = value; }
	}

	int CyclicToInternalIndex(int index)
	{
		return Length > 0 ? (index + Offset) % Length : index;
	}

	int InternalToCyclicIndex(int index)
	{
		// A not-found result of -1 is passed through unchanged instead of being rotated.
		return Length > 0 && index >= 0 ? (index - Offset + Length) % Length : index;
	}

	public static explicit operator CyclicArray<T>(T[] array)
	{
		return new CyclicArray<T>(array, 0);
	}
}
