/*
 * Serializable pairing of a Props type with the integer nMaxBySegment.
 */
using UnityEngine;

[System.Serializable]
public class TreeTypeData
{
	public Props type;
	public int nMaxBySegment;
}
