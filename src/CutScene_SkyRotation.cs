/*
 * Awake parents each listed scene object that has no parent under a new "Root" object. LateUpdate
 * then sets the root's yaw to m_fSpeed × elapsed time, which at the default 10 is ten degrees per
 * second.
 */
using UnityEngine;


public class CutScene_SkyRotation : MonoBehaviour {

    public GameObject[] m_sceneObjectArray;

    public float m_fSpeed = 10f;

    private Transform m_rootTr;


    void Awake()
    {
        GameObject go = new GameObject("Root");
        if (go != null && m_sceneObjectArray != null && m_sceneObjectArray.Length > 0)
        {
            m_rootTr = go.transform;
            if (m_rootTr != null)
            {
                foreach (GameObject sceneObject in m_sceneObjectArray)
                {
                    // Objects that already have a parent stay where they are and do not turn with
                    // the root.
                    if (sceneObject.transform.parent == null)
                    {
                        sceneObject.transform.parent = m_rootTr;
                    }
                }
            }
        }
    }

    void LateUpdate()
    {
        // m_rootTr stays null when the array is empty or unset, so nothing rotates.
        if (m_rootTr != null)
        {
            float speed = m_fSpeed * Time.time;

            m_rootTr.localRotation = Quaternion.Euler(0, speed, 0);
        }
    }
	
}
