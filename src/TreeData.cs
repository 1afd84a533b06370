/*
 * Serializable placement of one prop: its type, position, rotation and scale.
 */
using UnityEngine;
using System;

[System.Serializable]
public class TreeData
{
	public Props type;
	public Vector3 position;
	public Quaternion rotation;
	public Vector3 scale;
}
