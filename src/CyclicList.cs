/*
 * Presents an IList<T> as a rotated list whose index 0 is List[Offset], and maps every indexed
 * read, write, insert and removal through CyclicToInternalIndex. Inserts and removals before
 * Offset shift Offset so the view keeps starting at the same element. Offset lives in the struct
 * while List is shared, so a copy keeps its own Offset but sees the same items.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

public struct CyclicList<T> : IEnumerable, ICollection<T>, IList<T>, IEnumerable<T>
{
	public CyclicList(IList<T> list, int offset)
	{
		List = list;
		Offset = offset;
	}

	#region IEnumerable implementation

	IEnumerator IEnumerable.GetEnumerator()
	{
		return ((IEnumerable<T>)this).GetEnumerator();
	}

	#endregion

	#region IEnumerable<T> implementation

	IEnumerator<T> IEnumerable<T>.GetEnumerator()
	{
		for (int i = Offset; i < Count; ++i)
		{
			yield return List[i];
		}

		for (int i = 0; i < Offset; ++i)
		{
			yield return List[i];
		}
	}

	#endregion

	public IList<T> List { get; private set; }
	public int Offset { get; private set; }

	public void MoveNext()
	{
		if (Count > 0)
			Offset = (Offset + 1) % Count;
	}

	public void MovePrevious()
	{
		if (Count > 0)
			Offset = (Offset - 1 + Count) % Count;
	}

	/// <summary>
	/// Inserting at Offset and then stepping forward puts the item last in the view: [a,b,c] with
	/// Offset 1 shows b,c,a, and Add(x) makes [a,x,b,c] with Offset 2, which shows b,c,a,x.
	/// </summary>
	public void Add(T item)
	{
		List.Insert(Offset, item);
		MoveNext();
	}

	public void Clear()
	{
		List.Clear();
		Offset = 0;
	}

	public bool Contains(T item)
	{
		return List.Contains(item);
	}

	public void CopyTo(T[] array, int arrayIndex)
	{
		int dstIndex = arrayIndex;

		foreach (T item in this)
		{
			array.SetValue(item, dstIndex);
			dstIndex++;
		}
	}

	public bool Remove(T item)
	{
		int index = List.IndexOf(item);
		bool result = List.Remove(item);

		// Removing an element before Offset shifts the start element down by one, so Offset
		// follows it; a missing item gives index -1 and a false result.
		if (result && index < Offset)
		{
			MovePrevious();
		}

		return result;
	}

	public int Count
	{
		get { return List.Count; }
	}

	public bool IsReadOnly
	{
		get { return List.IsReadOnly; }
	}

	public int IndexOf(T item)
	{
		return InternalToCyclicIndex(List.IndexOf(item));
	}

	/// <summary>
	/// Example: [a,b,c] with Offset 1; Insert(2,x) maps to internal 0, giving [x,a,b,c], then
	/// Offset becomes 2 and the view reads b,c,x,a.
	/// </summary>
	public void Insert(int index, T item)
	{
		index = CyclicToInternalIndex(index);

		List.Insert(index, item);

		if (index < Offset)
		{
			MoveNext();
		}
	}

	public void RemoveAt(int index)
	{
		index = CyclicToInternalIndex(index);

		List.RemoveAt(index);

		if (index < Offset)
		{
			MovePrevious();
		}
	}

	public T this[int index]
	{
		get { return List[CyclicToInternalIndex(index)]; }
		set { List[CyclicToInternalIndex(index)] = value; }
	}

	int CyclicToInternalIndex(int index)
	{
		return Count > 0 ? (index + Offset) % Count : index;
	}

	int InternalToCyclicIndex(int index)
	{
		return Count > 0 && index >= 0 ? (index - Offset + Count) % Count : index;
	}

	/// <summary>
	/// Copies the list, then rotates it: with Count 5 and Offset 2, result[0..2] takes items 2..4
	/// and result[3..4] takes items 0..1.
	/// </summary>
	public T[] ToArray()
	{
		T[] array = new T[Count];

		// Copie la liste originale.
		List.CopyTo(array, 0);

		T[] result = new T[Count];
		// Liste finale : Partie utile, jusqu'a la fin du tableau.
		Array.Copy(array, Offset, result, 0, Count - Offset);
		// Liste finale : Partie utile, du debut de la liste jusqu'a l'offset.
		Array.Copy(array, 0, result, Count - Offset, Offset);

		return result;
	}

	public static explicit operator CyclicList<T>(List<T> list)
	{
		return new CyclicList<T>(list, 0);
	}

	/// <summary>
	/// An array used as an IList&lt;T&gt; is fixed-size, so Add, Insert, Remove and Clear on a list
	/// built from one throw NotSupportedException.
	/// </summary>
	public static explicit operator CyclicList<T>(T[] array)
	{
		return new CyclicList<T>(array, 0);
	}
}
