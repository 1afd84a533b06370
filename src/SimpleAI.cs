/*
 * Moves a traffic car and tracks its progress as one number, GlobalPathIndex. Each physics step
 * asks the traffic manager whether the car is inside traffic, and on entering the car registers
 * itself with AddPNJ. While inside, the base class moves the car along its bubble's path and the
 * index is rebuilt from the bubble number and the position within the bubble. Outside, the index
 * just advances by speed times the time step. Update, only while inside, turns the visual's wheels
 * from the path-scaled speed and the heading gap between this transform and the visual.
 */
using UnityEngine;

[AddComponentMenu("Crazy Cars/AI/Simple")]
public class SimpleAI : TrafficVehicleBase, IAI
{
    public AIVisual visual;

    bool m_isInsideTraffic = false;
    
    public float GlobalPathIndex { get; private set; }

    public TrafficInstance Instance
    {
        get { return instance; }
        set { instance = value; }
    }

    public void SetTrafficBubble(TrafficBubble bubble)
    {
        // The bubble is reassigned only when an instance exists and the bubble actually differs.
        TrafficInstance tinstance = Instance;

        // re-spawn action to modify the instance
        if (tinstance != null && tinstance.bubble != bubble)
        {
            tinstance.bubble = bubble;
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = (Color.green + Color.blue) * 0.5f;
        Gizmos.DrawWireSphere(m_transform.position, 1f);
    }

    public override void SetVisible(bool bIsVisible)
    {
        
    }

    protected override void FixedUpdate()
    {
        // The previous state and the new answer together decide which transition or update runs
        // this step.
        bool bInside = m_trafficManager.IsInsideTraffic(this);
        if (m_isInsideTraffic)
        {
            if (!bInside)
            {
                // Transit to "OUT"
                m_isInsideTraffic = false;
                // Leaving traffic only switches to path-index extrapolation; no removal from the
                // manager happens here.
                OutsideTrafficUpdate();
            }
            else
                InsideTrafficUpdate();
        }
        else
        {
            if (bInside)
            {
                // Transit to "IN"
                m_isInsideTraffic = true;
                m_trafficManager.AddPNJ(this);

                InsideTrafficUpdate();
            }
            else
                OutsideTrafficUpdate();
        }
    }

    void Update()
    {
        if (m_isInsideTraffic && visual != null)
        {
            // compute angle between steer Forward and Car Forward

            Vector3 steerFwd = m_transform.forward;
            Vector3 carFwd = visual.transform.forward;


            // Rad2Deg converts radians to degrees; the result is the yaw difference between the
            // visual and this transform, measured in the XZ plane and wrapped into -180..180.
            float angle = Mathf.Repeat(Mathf.Rad2Deg * (Mathf.Atan2(carFwd.z, carFwd.x) - Mathf.Atan2(steerFwd.z, steerFwd.x)) + 180f, 360f) - 180f;

            if (m_prevPoint != null && m_nextPoint != null)
            {
                // Speed on curvilinear path is speed * delta(nextPoint, prevPoint)
                // It's because th InsideTrafficUpate is called by fixed update and we need to swith Update call to Update
                float wheelSpeed = speed * (m_nextPoint.v3Position - m_prevPoint.v3Position).magnitude;
                
                // Example: a speed of 0.5 index units per second between points 20 units apart
                // gives a wheel speed of 10.
                visual.UpdateWheelsRotation(wheelSpeed, angle);
            }
        }
    }

    void InsideTrafficUpdate()
    {
        // Update position
        base.FixedUpdate();
        // Compute GlobalPathIndex
        UpdateGlobalPathIndex();

    }

    public void UpdateGlobalPathIndex()
    {
        // Compute GlobalPathIndex
        int nbMiddlePathPoint = instance.bubble.pathPoints.Count - 3;
        // Example: a bubble with 10 points has 7 middle points, so bubble 3 at in-bubble index 2.5
        // gives 3 * 7 + 2.5 = 23.5.
        GlobalPathIndex = instance.bubble.nGlobalBubbleIndex * (nbMiddlePathPoint) + instance.fBubblePathIndex;
    }

    void OutsideTrafficUpdate()
    {
        // Called from FixedUpdate, where Time.deltaTime returns the fixed time step.
        GlobalPathIndex += speed * Time.deltaTime;
    }
}
