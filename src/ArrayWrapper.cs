using System;
using System.Collections.ObjectModel;

// Read-only window of nCount elements of an array, from nStart
public class ArrayWrapper<T> : ReadOnlyCollection<T>
{
	public ArrayWrapper(T[] array, int nStart, int nCount) : base(new ArraySegment<T>(array, nStart, nCount))
	{
	}
}
