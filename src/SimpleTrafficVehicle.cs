using UnityEngine;

/// <summary>
/// This vehicle only has an engine and a chassis: no suspensions. It works similarly however the chassis is always kept and only the visuals is changed.
/// NOTE: The visual's root object will always match the rigidbody's position/rotation, while the chassis always matches the rigidbody's height/rotation with
/// its position lowered by the suspension travel and its rotation made similar on the X/Z axes.
/// </summary>
[AddComponentMenu("Crazy Cars/Traffic/Simple Vehicle")]
public class SimpleTrafficVehicle : TrafficVehicleBase
{
	TrafficVisual[] m_visuals = null;
		
	#region Public Overrides

	public override void SetVisible (bool bIsVisible)
	{
		if (instance != null && bIsVisible)
		{
			GameObject visual = instance.visual;

			if (visual != null)
			{
				UpdateWorldVehicle();

                // Break the joint:
                Joint joint = visual.GetComponent<Joint>();
                joint.connectedBody = null;

				// Update the active status of the visual object, lights and physics:
				visual.SetActiveRecursively(gameObject.active);

				// Position the visual directly onto this vehicle:
				Transform thisTransform = m_transform;
				Transform visTransform = visual.transform;

				visTransform.position = thisTransform.position;
				visTransform.rotation = thisTransform.rotation;
                m_visuals = visual.GetComponents<TrafficVisual>();

                bool bUsingOncomingLane = (instance.fLaneIndex >= 0);
				foreach (TrafficVisual tVisual in m_visuals)
				{
					tVisual.vehicle = this;
					tVisual.SetHeadLights(bIsVisible && instance.bubble.bIsTunnel && !bUsingOncomingLane);
					tVisual.SetTailLights(bIsVisible && instance.bubble.bIsTunnel && bUsingOncomingLane);
				}

				float fWheelOffset = 0.0f;
				Transform rearWheel = m_visuals[0].frontWheels[0];
				if (rearWheel != null)
				{
					// Make a hinge at that wheel position:
					Vector3 anchor = Vector3.zero;
					anchor.x = 0.0f;
					anchor.y = rearWheel.localPosition.y;
					anchor.z = fWheelOffset = rearWheel.localPosition.z;
					joint.anchor = anchor;
				}

				// Reposition protocol to wheel:
				visTransform.position -= fWheelOffset * visTransform.forward;

                // Link the gameObject's rigidbody to the visual:
                joint.connectedBody = base.rigidbody;

                m_bIsVisible = bIsVisible;
			}
			else
			{
                m_visuals = null;
                m_bIsVisible = false;
			}
		}
        else
        {
            m_visuals = null;
            m_bIsVisible = false;
        }

        // If hidden, don't bother to update the wheels rotation:
    }

	protected override void OnDestroy()
	{
		base.OnDestroy ();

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

    void Update()
    {
        // While visible, update the rotation of the wheels depending on the distance we've travelled since last frame:
        if (instance != null && m_visuals != null && m_visuals.Length > 0)
        {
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
