/*
 * Wheel visuals of a car: the front pivots turn with the steering and the wheel meshes spin with
 * the speed. The steer angle and spin speed are kept for the network, which sends them to the
 * ghost of this car. The flying car disables it while the wheels are folded.
 */
using UnityEngine;

public class lwCar_Visuals : MonoBehaviour
{
	public Transform MeshFL, MeshFR, MeshRL, MeshRR;
	public Transform PivotFL, PivotFR, PivotRL, PivotRR;
	public float m_fMaxSteerAngle = 30.0f;
	public float m_fWheelRadius = 0.35f;

	public float NetWheelsSteer = 0.0f;
	public float NetWheelsRotSpeed = 0.0f;

	lwCar_Control m_control = null;
	FF_CarGameplay m_car = null;

	void Start()
	{
		m_control = GetComponent<lwCar_Control>();
		m_car = GetComponent<FF_CarGameplay>();
	}

	void Update()
	{
		NetWheelsSteer = ( m_control != null ) ? m_control.SteerAxis * m_fMaxSteerAngle : 0.0f;
		// degrees per second of a wheel rolling at the car's speed
		NetWheelsRotSpeed = ( m_car != null ) ? m_car.speed / m_fWheelRadius * Mathf.Rad2Deg : 0.0f;

		SteerPivot( PivotFL );
		SteerPivot( PivotFR );
		float fAngle = NetWheelsRotSpeed * Time.deltaTime;
		SpinWheel( MeshFL, fAngle );
		SpinWheel( MeshFR, fAngle );
		SpinWheel( MeshRL, fAngle );
		SpinWheel( MeshRR, fAngle );
	}

	void SteerPivot( Transform pivot )
	{
		if ( pivot != null )
			pivot.localRotation = Quaternion.Euler( 0.0f, NetWheelsSteer, 0.0f );
	}

	void SpinWheel( Transform wheel, float fAngle )
	{
		if ( wheel != null )
			wheel.Rotate( fAngle, 0.0f, 0.0f );
	}
}
