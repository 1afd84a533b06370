/*
 * Component that needs a MeshCollider and holds its owning RoadPiece and a wall mesh.
 */
using UnityEngine;

[AddComponentMenu("Crazy Cars/Road/Wall Collider")]
[RequireComponent (typeof(MeshCollider))]
public class WallCollider : MonoBehaviour {
	public RoadPiece owner;

	public Mesh m_wallColliderMesh;
}
