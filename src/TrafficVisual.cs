/*
 * Drives a traffic car's visuals: wheel spin and front-wheel steering from a speed and angle the
 * caller passes in, head and tail light toggling, and light scaling that grows with distance along
 * the path from the player's current path point. The spin angle accumulates in m_fXAngle, so
 * UpdateWheelsRotation is meant to be called every frame. StartWarning only sets a flag, and the
 * next Update consumes it to start the blinking coroutine.
 */
using UnityEngine;
using System.Collections;
using UnitySteer.Helpers;

/// <summary>
/// Traffic visual.
/// </summary>
[AddComponentMenu("Crazy Cars/Traffic/Traffic Visual")]
public class TrafficVisual : MonoBehaviour
{
    /// <summary>
    /// When null, Update skips the light scaling; otherwise its Position.z is read as a path index.
    /// </summary>
    public IVehicle vehicle;
    public Transform headLightRoot;
    public Transform tailLightRoot;
    public float headLightScaleFactor = 1.5f;
    public float tailLightScaleFactor = 1.0f;
    public Transform[] frontWheels;
    public Transform[] backWheels;
    public float radius = 0.32f;

    private bool m_bStartWarning = false;
    private float m_fXAngle;

    public void UpdateWheelsRotation(float fSpeed, float fYAngle)
    {
        // Update X-Rotation
        float fRot = (fSpeed / radius) * Time.deltaTime*Mathf.Rad2Deg;
        // Speed over radius gives radians per second, e.g. 3.2 / 0.32 = 10 rad/s; at 0.02 s that
        // is 0.2 rad, about 11.46 degrees. The modulo keeps the accumulated angle below 360 in
        // magnitude.
        m_fXAngle = (m_fXAngle + fRot) % 360;

        // Update Y-Rotation for the front wheels.
        Quaternion rotatedWheel = Quaternion.Euler(m_fXAngle, Mathf.Clamp(fYAngle, -45f, 45f), 0);
        Quaternion wheel = Quaternion.Euler(m_fXAngle, 0, 0);

        // Set local rotation on all wheel transforms.
        foreach (Transform tr in frontWheels)
            tr.localRotation = rotatedWheel;

        foreach (Transform tr in backWheels)
            tr.localRotation = wheel;
    }

    public void SetHeadLights(bool bEnabled)
    {
        if (headLightRoot != null)
        {
			headLightRoot.gameObject.SetActiveRecursively(bEnabled);
        }
    }

    public void SetTailLights(bool bEnabled)
    {
        if (tailLightRoot != null)
        {
			tailLightRoot.gameObject.SetActiveRecursively(bEnabled);
        }
    }
	
	// Update is called once per frame
	void Update ()
	{
	    if (m_bStartWarning)
	    {
			m_bStartWarning = false;
			// Each consumed flag starts a new coroutine that loops until the object is disabled or
			// destroyed.
			StartCoroutine(BlinkWarningLights());
	    }
		if (vehicle != null)
		{
            //Compute distance to player path
            var v3Pos = vehicle.Position;
            var fLongitudinalDistance = Mathf.Abs(v3Pos.z - GameSingleton.Instance.pathAdapter.currentPathPointIndex);

            //Max 3 is for the case we are on the last bubble of the current level while the traffic is still on the first bubble of the next level
            var fDiffFactor = 3 * Mathf.Clamp01(fLongitudinalDistance / 16f);

		    if (headLightRoot != null)
		    {
                // With the default factor 1.5 and the cap of 3, head lights reach a scale of 5.5
                // on x and y.
                var fScale = 1 + headLightScaleFactor * fDiffFactor;

                foreach (Transform light in headLightRoot)
                    light.localScale = new Vector3(fScale, fScale, 1);
		    }

            if (tailLightRoot != null)
            {
                var fScale = 1 + tailLightScaleFactor * fDiffFactor;

                foreach (Transform light in tailLightRoot)
                    light.localScale = new Vector3(fScale,fScale,1);
            }
        }
	}

	public void StartWarning()
	{
		m_bStartWarning = true;
	}

	IEnumerator BlinkWarningLights()
	{
        HaloFX[] haloArray = gameObject.GetComponentsInChildren<HaloFX>();

        if (haloArray != null)
        {
            float fBlinkTime = 0.3f;

            while(true)
            {
                foreach (var halo in haloArray)
                    halo.SetColor(new Color(1.0f, 0.5f, 0, 1));
                    
                yield return new WaitForSeconds(fBlinkTime);

                foreach (var halo in haloArray)
                    halo.SetColor(new Color(0, 0, 0, 0));
                        
                yield return new WaitForSeconds(fBlinkTime);                                  
			}
        }
        else
            Debug.LogError("HaloFX Array Not Found !!!");
    }

}
