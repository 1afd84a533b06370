using UnityEngine;

/// <summary>
/// The Bonus Truck can only be positioned or scaled using its visual: its rigidbody is used to link to the trailer (the visual is 'pulled').
/// NOTE: The visual's root object will always match the rigidbody's position/rotation.
/// </summary>
[AddComponentMenu("Crazy Cars/Traffic/Bonus Truck")]
public class BonusTruck : TrafficVehicleBase
{
	TrafficVisual[] m_visuals = null;

	#region Public Overrides

	public override void SetVisible (bool bIsVisible)
	{
		if (instance == null)
			return;

		GameObject visual = instance.visual;

		if (visual != null)
		{
            // Break the joint:
            Joint joint = visual.GetComponent<Joint>();
            joint.connectedBody = null;

			// Update the active status of the visual object, lights and physics:
            visual.SetActiveRecursively(bIsVisible);

			// Position the visual directly onto this vehicle:
			Transform thisTransform = m_transform;
			Transform visTransform = visual.transform;
			
			visTransform.position = thisTransform.position;
			visTransform.rotation = thisTransform.rotation;

			// Push the visual apart by the wheel offset:
			float fWheelOffset = 0.0f;
			m_visuals = visual.GetComponents<TrafficVisual>();
			Transform rearWheel = m_visuals[0].backWheels[2];
			if (rearWheel != null)
			{
				Vector3 v3WheelPos = visTransform.InverseTransformPoint(rearWheel.position);
				
				// Make the hinge at that wheel position:
				Vector3 anchor = Vector3.zero;
                anchor.y = v3WheelPos.y;
				anchor.z = fWheelOffset = v3WheelPos.z;
                joint.anchor = anchor;
			}

            visTransform.position -= fWheelOffset * visTransform.forward;

            // Link the gameObject's rigidbody to the visual:
            if (bIsVisible)
            {
                joint.connectedBody = base.rigidbody;
            }

			// Make sound only when visible:
            AudioSource audio = base.audio;
			if (audio != null)
			{
				if (bIsVisible && !audio.isPlaying)
				{
                    audio.Play();
                }
				else if (!bIsVisible)
				{
					audio.Stop();
				}
			}

			m_bIsVisible = bIsVisible;
		}
	}

    protected override void OnDestroy()
    {
        base.OnDestroy();

        m_visuals = null;
    }

	#endregion

	#region Unity Functions

	void OnDrawGizmos ()
	{
		if (instance != null && instance.visual != null)
		{
			Joint joint = instance.visual.GetComponent<Joint>();

			if (joint)
			{
				Vector3 anchor = joint.anchor;
				Gizmos.color = Color.yellow;
				
				Gizmos.DrawLine(instance.visual.transform.TransformPoint(anchor), transform.position);
			}
		}
	}

	void Update ()
	{
		if (instance != null && m_visuals != null && m_visuals.Length > 0)
		{
            // Update the rotation of the wheels depending on the distance we've travelled since last frame:
			Vector3 v3ThisForward = m_transform.forward;
			Vector3 v3VisualForward = m_visuals[0].transform.forward;

			float fExtraAngle = Mathf.Rad2Deg * (Mathf.Atan2(v3VisualForward.z, v3VisualForward.x) - Mathf.Atan2(v3ThisForward.z, v3ThisForward.x));

			// Make sure we're well set:
			if (m_prevPoint != null && m_nextPoint != null)
			{
				float fDistMoved = speed * (m_nextPoint.v3Position - m_prevPoint.v3Position).magnitude;

				foreach (TrafficVisual visual in m_visuals)
				{
					visual.UpdateWheelsRotation(fDistMoved, fExtraAngle);
				}
			}
		}
	}

	#endregion
}
