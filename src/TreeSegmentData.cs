/*
 * Serializable wrapper around an array of TreeData prop placements.
 */
using UnityEngine;

[System.Serializable]
public class TreeSegmentData
{
	public TreeData [] treeDataArray;
}
