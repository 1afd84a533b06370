/*
 * Component holding a single TreeRoadData reference for the scene.
 */
using UnityEngine;

public class TreeRoadConfig : MonoBehaviour 
{
	public TreeRoadData m_treeRoadData;
}
