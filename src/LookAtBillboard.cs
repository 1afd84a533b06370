/*
 * Turns the direct children of each billboard root toward a target transform, by default the main
 * camera, in each frame where at least one root is active. Rotation happens only when the target
 * is within the camera's far clip distance and this object lies ahead of the target's facing.
 */
using UnityEngine;

[AddComponentMenu("Crazy Cars/FX/Look At Billboard")]
public class LookAtBillboard : MonoBehaviour
{
	public Transform lookAt;
	public Transform[] billboardRoots;
	
	Transform m_transform;
	
	/// <summary>
	/// Squared far clip distance, compared with a squared magnitude to avoid a square root. It
	/// stays 0 until a main camera is found, which blocks rotation.
	/// </summary>
	float m_fSqrDistanceMax;
	
	void Start()
	{
		m_transform = transform;
		
		PollCamera();
	}
	
	void Update()
	{
		if (lookAt == null)
			PollCamera();
		
		if ((lookAt != null) && (billboardRoots != null) && (billboardRoots.Length > 0))
		{
			bool bShouldUpdate = false;
			foreach (Transform root in billboardRoots)
				if (root.gameObject.active)
				{
					bShouldUpdate = true;
					break;
				}
			
			if (bShouldUpdate)
			{
				Vector3 lookAtPosition = lookAt.position;
			
				Vector3 vPos = lookAtPosition - m_transform.position;
				
				// A dot product below zero means the vector from this object to the target opposes
				// the target's forward, so the object is in front of it.
				if (
					(vPos.sqrMagnitude < m_fSqrDistanceMax)
					&& (Vector3.Dot(lookAt.forward, vPos) < 0.0f)
				)
				{
					Quaternion lookRotation = Quaternion.LookRotation(vPos, Vector3.up);
					foreach (Transform root in billboardRoots)
						foreach (Transform sub in root)
							sub.rotation = lookRotation;
				}
			}
		}
	}
	
	/// <summary>
	/// Retried from Update while lookAt is null. A lookAt set in the inspector is kept, but the
	/// distance limit still comes from Camera.main.
	/// </summary>
	void PollCamera()
	{
		if (Camera.main != null)
		{
			if (lookAt == null)
				lookAt = Camera.main.transform;
			
			m_fSqrDistanceMax = Camera.main.farClipPlane;
			m_fSqrDistanceMax *= m_fSqrDistanceMax;
		}
	}
}
