/*
 * Manages a list of fixed cameras cycled by Next, plus three mirror cameras that start switched
 * off. The current index is -1 when no fixed camera is selected. Start picks the startup camera if
 * that index exists. Update keeps the selected camera's enabled flag matching showFixedCams every
 * frame, so toggling that flag needs no other call.
 */
using UnityEngine;

///<summary>
/// This script controls all the cameras
///</summary>
[AddComponentMenu("Crazy Cars/Car/Cameras")]
public class lwCar_Cameras : MonoBehaviour
{
    //optional: this is the transform that the camera shoulf look at
    //	if nothing is set, the camera follows the main cars transform position
    //	and always looks at the front of the car
    public Transform CameraLookAtPoint;

    //parameters for chase camera
    public float viewDistance = 10f;
    public float viewHeight = 3.5f;
    public float viewDamping = 3.0f;
    public float viewMinHeight = 0.0f;

    //parameters for interior camera
    public float viewMinDistance = 3.8f;
    public Transform DriverFront;

    public Camera MirrorLeft;
    public Camera MirrorRight;
    public Camera MirrorRear;

    public bool showFixedCams;
    public Camera[] FixedCameras;
    public int startupFixedCam;

    /// <summary>
    /// Index into FixedCameras, or a negative value when no camera is selected.
    /// </summary>
    private int m_currentFixedCam;

    void Start()
    {
        m_currentFixedCam = startupFixedCam;
        // A startup index past the end selects no camera, so later lookups stay inside the array.
        if (m_currentFixedCam >= FixedCameras.Length)
        {
            m_currentFixedCam = -1;
        }

        //disable fixed cameras initialy
        for (int i = 0; i < FixedCameras.Length; ++i)
        {
            FixedCameras[i].enabled = false;
        }

        if (MirrorLeft) MirrorLeft.enabled = false;
        if (MirrorRight) MirrorRight.enabled = false;
        if (MirrorRear) MirrorRear.enabled = false;
    }

    public void Next()
    {
        if (FixedCameras.Length == 0)
        {
            return;
        }

        if (m_currentFixedCam >= 0)
        {
            // Disables the current camera and advances; with three cameras the cycle is 0, 1, 2,
            // none, 0.
            FixedCameras[m_currentFixedCam++].enabled = false;
            if( m_currentFixedCam < FixedCameras.Length )
                FixedCameras[m_currentFixedCam].enabled = showFixedCams;
            else
                m_currentFixedCam = -1;
        }
        else
        {
            // From no selection the cycle restarts at the first camera.
            m_currentFixedCam = 0;
            FixedCameras[m_currentFixedCam].enabled = showFixedCams;
        }
    }

    void Update()
    {
        if (m_currentFixedCam >= 0)
        {
            if (showFixedCams && FixedCameras[m_currentFixedCam].enabled == false)
                FixedCameras[m_currentFixedCam].enabled = true;
            if (!showFixedCams && FixedCameras[m_currentFixedCam].enabled == true)
                FixedCameras[m_currentFixedCam].enabled = false;
        }
    }
}
