using UnityEngine;

/// <summary>
/// Steers a launched non-kinematic shot toward a target transform and its offset. The target's aim
/// point is read every physics step, and the last known point is kept while the target's renderer
/// is hidden. It holds the shot's launch speed so that turning does not slow the shot.
/// FF_ShootsBase adds this component at launch, and it is destroyed again when the shot is reset or
/// hits something.
/// </summary>
public class FF_ShootsAutoGuided : MonoBehaviour {
    public Transform m_targetTransform = null;
    public Vector3 m_v3TargetOffset = Vector3.zero;

    private Transform m_transform;
    private float m_fInitialSpeed;

    private Vector3 m_v3LastTargetPosition = Vector3.zero;

    void Start () {
        m_transform = transform;
        if(m_targetTransform != null)
            m_v3LastTargetPosition = m_targetTransform.position + m_targetTransform.TransformDirection(m_v3TargetOffset);

        if(!rigidbody.isKinematic) {
            // The speed is taken only from a moving body; for a kinematic body it stays 0.
            m_fInitialSpeed = rigidbody.velocity.magnitude;
        }
    }

    void FixedUpdate()
    {
        if(m_targetTransform != null && !rigidbody.isKinematic) {
            Vector3 v3CurrPosition = m_transform.position;

            Vector3 v3TargetPosition = Vector3.zero;
            if(m_targetTransform.renderer.enabled)
                v3TargetPosition =  m_targetTransform.position + m_targetTransform.TransformDirection(m_v3TargetOffset);
            else
                v3TargetPosition = m_v3LastTargetPosition;

            Vector3 v3Direction = v3TargetPosition - v3CurrPosition;
            Vector3 v3NormDir = v3Direction.normalized;


            // can NEVER be 1 because we need to keep some speed in the shoot !! Otherwise it looks so wrong !
            float fLerpPower = 0.1f;
            // Each step turns the velocity 10% of the way toward the target direction, scaled to
            // the launch speed. This gives a curved path instead of an instant turn.
            rigidbody.velocity = Vector3.Slerp(rigidbody.velocity, v3NormDir * m_fInitialSpeed, fLerpPower);

            // rotation of target
            transform.rotation = Quaternion.LookRotation(rigidbody.velocity, Vector3.up);

            // This remembered point is what the shot keeps aiming at if the target's renderer is
            // hidden on a later step.
            m_v3LastTargetPosition = v3TargetPosition;
        }
    }
}
