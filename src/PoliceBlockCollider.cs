/*
 * Keeps a rolling three-step history of a block collider's rigidbody velocity, angular velocity,
 * position and rotation, recorded every physics step. It also exposes its box collider, an
 * optional child named CoM and a cut-scene flag to other code.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
[AddComponentMenu("Crazy Cars/Traffic/Police Block Collider")]
public class PoliceBlockCollider : MonoBehaviour, ICutSceneable
{
	private Rigidbody	m_rigidbody;
	private Transform	m_transform;

    public BoxCollider boxCollider { get; private set; }
    public Transform centerOfMass { get; private set; }

    public bool bUsedInCutScene { get; set; }

    public Vector3[] v3PrevFrameVelocity { get; private set; }
    public Vector3[] v3PrevFrameAngularV { get; private set; }
    public Vector3[] v3PrevFramePosition { get; private set; }
    public Quaternion[] qPrevFrameRotation { get; private set; }

    void Awake()
    {
        boxCollider = GetComponent<BoxCollider>();
        // Null if there is no direct child named CoM.
        centerOfMass = transform.Find("CoM");
        bUsedInCutScene = false;

        v3PrevFrameVelocity = new Vector3[3];
        v3PrevFrameAngularV = new Vector3[3];
        v3PrevFramePosition = new Vector3[3];
        qPrevFrameRotation = new Quaternion[3];

        // Cached once so FixedUpdate can read them each physics step without a lookup.
        m_rigidbody = rigidbody;
        m_transform = transform;
    }

    void OnDestroy ()
    {
        boxCollider = null;
        centerOfMass = null;

        m_rigidbody = null;
        m_transform = null;
    }

    // We have to store the object information precisely
    void FixedUpdate()
    {
        // The history is shifted before sampling, so index 0 becomes the newest step and index 2
        // the oldest. The copies run from oldest to newest so that no value is overwritten before
        // it moves.
        v3PrevFrameVelocity[2] = v3PrevFrameVelocity[1];
        v3PrevFrameAngularV[2] = v3PrevFrameAngularV[1];
        v3PrevFramePosition[2] = v3PrevFramePosition[1];
        qPrevFrameRotation[2] = qPrevFrameRotation[1];

        v3PrevFrameVelocity[1] = v3PrevFrameVelocity[0];
        v3PrevFrameAngularV[1] = v3PrevFrameAngularV[0];
        v3PrevFramePosition[1] = v3PrevFramePosition[0];
        qPrevFrameRotation[1] = qPrevFrameRotation[0];

        v3PrevFrameVelocity[0] = m_rigidbody.velocity;
        v3PrevFrameAngularV[0] = m_rigidbody.angularVelocity;
        v3PrevFramePosition[0] = m_transform.position;
        qPrevFrameRotation[0] = m_transform.rotation;
    }
}
