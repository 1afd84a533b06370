/*
 * ScriptableObject asset that stores arrays of tree segment data and tree type data.
 */
using UnityEngine;
using System;
			
[Serializable]
public class TreeRoadData : ScriptableObject {
	public TreeSegmentData[] m_treeSegmentDataArray;
	public TreeTypeData[] m_treeTypeDataArray;
}
