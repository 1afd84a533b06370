/*
 * Syncs a car over a NetworkView. On each tick the owner writes position, velocity, rotation,
 * spin, a player Z value, the wheel heights, steering, wheel spin speed and its own Time.time. The
 * remote side keeps the 20 newest received states, newest first. FixedUpdate replays that buffer:
 * it interpolates between two states when playback time falls inside the buffer, and extrapolates
 * from the newest state otherwise. Physics blending is used only while the local player's
 * rigidbody is within 30 units. Farther away the body is made kinematic and simply placed.
 */
using UnityEngine;

public class NetworkCar : MonoBehaviour
{
	/// <summary>
	/// Capacity of m_BufferedState; slot 0 is always the newest accepted state.
	/// </summary>
	const int m_nStateWindowSize = 20;
	
	public Rigidbody m_Rigidbody;
	public Rigidbody m_playerRigidbody;
	public bool m_bUpdateRigidbody=false;
	
	/// <summary>
	/// Recomputed each FixedUpdate to a value in [-0.1, 0], then subtracted from Time.time.
	/// </summary>
	private double m_InterpolationBackTime;
	/// <summary>
	/// Seconds past the newest state during which a far, kinematic car is still moved by
	/// extrapolation.
	/// </summary>
	private double m_ExtrapolationLimit = 0.5;
	/// <summary>
	/// How far the rigidbody is pulled toward its target each step, clamped to [0.05, 1] from the
	/// squared distance to the player.
	/// </summary>
	private float m_fPhysInterp = 0.1f;
	
	/// <summary>
	/// Writes go to the outgoing value and reads come from the last received one, so the property
	/// never returns what was just set.
	/// </summary>
	float m_fPlayerZInWrite;
	float m_fPlayerZInRead = 0f;
	
	public float PlayerZ
	{set {m_fPlayerZInWrite = value;}
	 get { return m_fPlayerZInRead ;}
	}
	
	bool deltaClockComputed = false;
	float deltaClock = 0f;	
	
	/// <summary>
	/// One received snapshot: timestamp is the message's network time, and senderlocaltime is the
	/// sender's Time.time, which playback compares against.
	/// </summary>
	internal struct State
		{
		internal double timestamp;
		internal Vector3 pos;
		internal Vector3 velocity;
		internal Quaternion rot;
		internal Vector3 angularVelocity;
		internal float WheelsLocalY_FL;
		internal float WheelsLocalY_FR;
		internal float WheelsLocalY_RL;
		internal float WheelsLocalY_RR;
		internal float WheelsSteering;
		internal float WheelsRotSpeed;
		internal float senderlocaltime;
		internal float recieverlocaltime;
		}
	
	State[] m_BufferedState = new State[m_nStateWindowSize];
	int m_TimestampCount = 0;
	float m_fLastTime = 0.0f;
	Vector3 m_v3LastPos = Vector3.zero;
	
	float m_fPing = 0.0f;	
	
	Transform PivotFL;
	Transform PivotFR;
	Transform WheelFL;
	Transform WheelFR;
	Transform WheelRL;
	Transform WheelRR;
	
	lwCar_Visuals CarVisuals;
		
	private void Start()
	{
		// Lets the first packet pass the newer-than-slot-0 check in the read branch.
		m_BufferedState[0].timestamp = double.NegativeInfinity;
		
		CarVisuals = transform.parent.GetComponent<lwCar_Visuals>();
		if(CarVisuals!=null)
		{
			WheelFL = CarVisuals.MeshFL;
			WheelFR = CarVisuals.MeshFR;
			WheelRL = CarVisuals.MeshRL;
			WheelRR = CarVisuals.MeshRR;
			PivotFL = CarVisuals.PivotFL;
			PivotFR = CarVisuals.PivotFR;
		}
		else
		{
			// Without lwCar_Visuals, the wheels are found by fixed child paths, and the steering
			// pivots are the front wheels' parents.
			WheelFL = transform.parent.Find ("TM_Body_Default/Pivot_FL/Wheel_FL");
			WheelFR = transform.parent.Find ("TM_Body_Default/Pivot_FR/Wheel_FR");
			WheelRL = transform.parent.Find ("TM_Body_Default/Pivot_RL/Wheel_RL");
			WheelRR = transform.parent.Find ("TM_Body_Default/Pivot_RR/Wheel_RR");
			PivotFL = WheelFL.parent;
			PivotFR = WheelFR.parent;
		}
	}
	
	float timedelta;
	private void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info)
	{		
		float senderlocaltime;
		if (stream.isWriting)
		{
			{

				Vector3 v3Pos = m_Rigidbody.position;
			    Quaternion rot = m_Rigidbody.rotation;
				Vector3 velocity = Vector3.zero;
				Vector3 angularVelocity = m_Rigidbody.angularVelocity;
				
				float fwheelLocalY_FL = WheelFL!=null ? WheelFL.localPosition.y : 0f;
				float fwheelLocalY_FR = WheelFR!=null ? WheelFR.localPosition.y : 0f;
				float fwheelLocalY_RL = WheelRL!=null ? WheelRL.localPosition.y : 0f;
				float fwheelLocalY_RR = WheelRR!=null ? WheelRR.localPosition.y : 0f;
				
				float fwheelSteer = CarVisuals!=null ? CarVisuals.NetWheelsSteer : 0f;
				float fwheelRotSpeed = CarVisuals!=null ? CarVisuals.NetWheelsRotSpeed : 0f;
				
				float time = Time.time;
				senderlocaltime = Time.time;
				
				// Uses the rigidbody's velocity when its squared speed exceeds 1. Otherwise it
				// estimates speed from the move since the last write: 0.2 units over 0.1 s gives 2
				// units/s. The first write sends zero.
				if(m_Rigidbody.velocity.sqrMagnitude > 1f)
				{
					velocity = m_Rigidbody.velocity;
				}
				else if (m_fLastTime > 0.0f && senderlocaltime > m_fLastTime)
				{
				  velocity = (v3Pos - m_v3LastPos) / (senderlocaltime - m_fLastTime);
				}
				
				m_v3LastPos = v3Pos;
				m_fLastTime = senderlocaltime;
				
				// Field order must match the read branch exactly, because BitStream serializes by
				// position only.
				stream.Serialize(ref v3Pos);
				stream.Serialize(ref velocity);
				stream.Serialize(ref rot);
				stream.Serialize(ref angularVelocity);
				stream.Serialize(ref m_fPlayerZInWrite);
				
				stream.Serialize(ref fwheelLocalY_FL);
				stream.Serialize(ref fwheelLocalY_FR);
				stream.Serialize(ref fwheelLocalY_RL);
				stream.Serialize(ref fwheelLocalY_RR);
				stream.Serialize(ref fwheelSteer);
				stream.Serialize(ref fwheelRotSpeed);
								
				stream.Serialize(ref time);
			}
		}
		else //read
		{						
			Vector3 pos = Vector3.zero;
			Vector3 velocity = Vector3.zero;
			Quaternion rot = Quaternion.identity;
			Vector3 angularVelocity = Vector3.zero;
			float recieverlocaltime = Time.time;
			
			float fwheelLocalY_FL = 0f;
			float fwheelLocalY_FR = 0f;
			float fwheelLocalY_RL = 0f;
			float fwheelLocalY_RR = 0f;
			float fwheelSteer = 0f;
			float fwheelRotSpeed = 0f;
			
			stream.Serialize(ref pos);
			stream.Serialize(ref velocity);
			stream.Serialize(ref rot);
			stream.Serialize(ref angularVelocity);
			stream.Serialize(ref m_fPlayerZInRead);
			
			stream.Serialize(ref fwheelLocalY_FL);
			stream.Serialize(ref fwheelLocalY_FR);
			stream.Serialize(ref fwheelLocalY_RL);
			stream.Serialize(ref fwheelLocalY_RR);
			stream.Serialize(ref fwheelSteer);
			stream.Serialize(ref fwheelRotSpeed);
						
			senderlocaltime = float.NegativeInfinity;
			stream.Serialize(ref senderlocaltime);
			
			if(timedelta == 0f)
			{
				timedelta = (senderlocaltime - (float)info.timestamp);
			}
			
			// Shift buffer contents, oldest data erased, 18 becomes 19, ... , 0 becomes 1
			if(info.timestamp > m_BufferedState[0].timestamp)
			{
				// Only packets newer than slot 0 reach here. The first one fixes deltaClock, the
				// sender-minus-receiver Time.time offset that is added to playback time.
				if(!deltaClockComputed)
				{
					deltaClockComputed = true;
					deltaClock = senderlocaltime - recieverlocaltime;
				}
				
				for (int i = m_BufferedState.Length - 1; i >= 1; i--)
					m_BufferedState[i] = m_BufferedState[i-1];
								
				State state = new State();
				state.timestamp = info.timestamp;
				state.pos = pos;
				state.velocity = velocity;
				state.rot = rot;
				state.angularVelocity = angularVelocity;
				state.WheelsLocalY_FL = fwheelLocalY_FL;
				state.WheelsLocalY_FR = fwheelLocalY_FR;
				state.WheelsLocalY_RL = fwheelLocalY_RL;
				state.WheelsLocalY_RR = fwheelLocalY_RR;
				state.WheelsSteering = fwheelSteer;
				state.WheelsRotSpeed = fwheelRotSpeed;
				state.senderlocaltime = senderlocaltime;
				state.recieverlocaltime = recieverlocaltime;
				
				// Save currect received state as 0 in the buffer, safe to overwrite after shifting
				m_BufferedState[0] = state;
				
				// Increment state count but never exceed buffer size
				m_TimestampCount = Mathf.Min(m_TimestampCount + 1, m_BufferedState.Length);
				
				// Check integrity, lowest numbered state in the buffer is newest and so on
				for (int i = 0; i < m_TimestampCount-1; i++)
				{
					if (m_BufferedState[i].timestamp < m_BufferedState[i+1].timestamp)
					{
						Debug.LogError("inconsistent Network State");
					}
				}
			}
		}
		
		
	}		
	
	private void FixedUpdate()
	{	
		// Needs at least three buffered states, so slot 1 exists for extrapolation.
		if(m_bUpdateRigidbody && m_TimestampCount > 2)
		{
			//_____________________________ping update
			m_fPing = Mathf.Lerp(m_fPing, (float)(Network.time - m_BufferedState[0].timestamp), Time.deltaTime*0.2f);
			// Ping is smoothed toward the newest state's age at 0.2 per second of frame time. Back
			// time is -0.6 × ping clamped to [-0.1, 0]; for example, ping 0.1 gives -0.06, so
			// playback runs 0.06 s ahead.
			m_InterpolationBackTime = Mathf.Clamp( -m_fPing * 0.6f, -0.1f,0f );
			 
			 //____________ PhysInterp
			 float propinquity = 900;
			 // With no player rigidbody, diff equals 900, so interpolation is off and the blend is
			 // 1. Example: a player 15 units away gives diff 225 and a blend of 0.25.
			 float diff = m_playerRigidbody != null ? (m_playerRigidbody.position - m_Rigidbody.position).sqrMagnitude : propinquity;
			 bool bInterpolation = m_playerRigidbody != null && diff < propinquity;
			 m_fPhysInterp = Mathf.Clamp(diff/propinquity, 0.05f,1.0f );
			    m_Rigidbody.isKinematic=!bInterpolation;
			 //________________ /PhysInterp
			
			 double interpolationTime = Time.time - m_InterpolationBackTime + deltaClock;
			 // Playback time before the newest sender time means the buffer covers it, so the code
			 // interpolates; otherwise it extrapolates.
			 if(m_BufferedState[0].senderlocaltime > interpolationTime)			
			{
					for (int i = 0; i < m_TimestampCount; i++)
					{
						// Picks the newest slot not later than playback time, or the oldest slot
						// if none qualify. rhs is one slot newer, or the same slot when i is 0.
						if(m_BufferedState[i].senderlocaltime <= interpolationTime || i == m_TimestampCount-1)
						{
							// The state one slot newer than the best playback state
							State rhs = m_BufferedState[Mathf.Max(i-1, 0)];
							// The best playback state
							State lhs = m_BufferedState[i];
							
							// Use the time between the two slots to determine if interpolation is necessary
							double length = rhs.senderlocaltime - lhs.senderlocaltime;
							// Example: lhs at 10.0, rhs at 10.1 and playback 10.05 give t = 0.5.
							// Slots closer than 0.0001 s keep t at 0.
							float t = 0.0F;

							if (length > 0.0001) //ok 0.0001
								t = (float)((interpolationTime - m_BufferedState[i].senderlocaltime) / length);
							// if t=0 => lhs is used directly
							
							// Interpolate between the two closest values
							Vector3 pos = Vector3.Lerp(lhs.pos, rhs.pos, t);
							Quaternion rot = Quaternion.Slerp(lhs.rot, rhs.rot, t);
		
							/////////////////////////////
							Quaternion wheelSteerRot = Quaternion.AngleAxis(Mathf.LerpAngle(lhs.WheelsSteering, rhs.WheelsSteering, t), Vector3.up);
							PivotFL.localRotation = wheelSteerRot;
							PivotFR.localRotation = wheelSteerRot;
							
							Vector3 wheelLocalPos = Vector3.zero;
							wheelLocalPos = WheelFL.localPosition;
							wheelLocalPos.y = Mathf.Lerp(lhs.WheelsLocalY_FL, rhs.WheelsLocalY_FL, t);
							WheelFL.localPosition = wheelLocalPos;
							
							wheelLocalPos = WheelFR.localPosition;
							wheelLocalPos.y = Mathf.Lerp(lhs.WheelsLocalY_FR, rhs.WheelsLocalY_FR, t);
							WheelFR.localPosition = wheelLocalPos;
							
							wheelLocalPos = WheelRL.localPosition;
							wheelLocalPos.y = Mathf.Lerp(lhs.WheelsLocalY_RL, rhs.WheelsLocalY_RL, t);
							WheelRL.localPosition = wheelLocalPos;
							
							wheelLocalPos = WheelRR.localPosition;
							wheelLocalPos.y = Mathf.Lerp(lhs.WheelsLocalY_RR, rhs.WheelsLocalY_RR, t);
							WheelRR.localPosition = wheelLocalPos;
							
							float wheelRotSpeed = Mathf.Lerp(lhs.WheelsRotSpeed, rhs.WheelsRotSpeed, t);
							
							// Wheels turn by the interpolated speed times frame time each step,
							// rather than being set to an absolute angle.
							WheelFL.Rotate(wheelRotSpeed * Time.deltaTime, 0.0f, 0.0f);
							WheelFR.Rotate(wheelRotSpeed * Time.deltaTime, 0.0f, 0.0f);
							WheelRL.Rotate(wheelRotSpeed * Time.deltaTime, 0.0f, 0.0f);
							WheelRR.Rotate(wheelRotSpeed * Time.deltaTime, 0.0f, 0.0f);
							/////////////////////////////
							
							if(bInterpolation)
							{	
							  // Near the player, position moves only part way while velocities are
							  // set, so physics carries the car between steps.
							  m_Rigidbody.position = Vector3.Lerp(m_Rigidbody.position, pos, m_fPhysInterp);
							  m_Rigidbody.rotation = rot;
							  m_Rigidbody.velocity = Vector3.Lerp(lhs.velocity, rhs.velocity, t);
							  m_Rigidbody.angularVelocity = Vector3.Lerp(lhs.angularVelocity, rhs.angularVelocity, t);
						
							}
							else
							{
							 m_Rigidbody.position = pos;
							 m_Rigidbody.rotation = rot;
							}
							return;
						}
					}
			} 
			else 
			{   // gap with remote player				
					State latest = m_BufferedState[0];
					State previous = m_BufferedState[1];
					
					// Seconds of playback past the newest state. Position advances linearly:
					// velocity 20 for 0.05 s gives 1 unit.
					float timeDiff = (float)(interpolationTime - latest.senderlocaltime);           

		            Vector3 extrapolatePosition = latest.pos + latest.velocity * timeDiff;
		            Quaternion extrapolateRotation = Quaternion.Euler(latest.rot.eulerAngles + latest.angularVelocity * Mathf.Rad2Deg * timeDiff);
					
		            if(bInterpolation)
					{
					  // Near the player, velocity becomes the mean of the two newest states.
					  m_Rigidbody.position = Vector3.Lerp(m_Rigidbody.position, extrapolatePosition, m_fPhysInterp);
					  m_Rigidbody.rotation = extrapolateRotation;
					  m_Rigidbody.velocity = (latest.velocity + previous.velocity)/2f;
					  m_Rigidbody.angularVelocity = latest.angularVelocity;
					}
					else if(timeDiff < m_ExtrapolationLimit)
					{
					  // Reached only when far: the car is placed at the extrapolated pose only
					  // while within m_ExtrapolationLimit seconds, and otherwise stays where it
					  // was.
					  m_Rigidbody.position = extrapolatePosition;
					  m_Rigidbody.rotation = extrapolateRotation;
					}
										
					/////////////////////////////
					Quaternion wheelSteerRot = Quaternion.AngleAxis(latest.WheelsSteering, Vector3.up);
					// Wheel visuals take the newest state directly, with no blending.
					PivotFL.localRotation = wheelSteerRot;
					PivotFR.localRotation = wheelSteerRot;
					
					Vector3 wheelLocalPos = Vector3.zero;
					wheelLocalPos = WheelFL.localPosition;
					wheelLocalPos.y = latest.WheelsLocalY_FL;
					WheelFL.localPosition = wheelLocalPos;
					
					wheelLocalPos = WheelFR.localPosition;
					wheelLocalPos.y = latest.WheelsLocalY_FR;
					WheelFR.localPosition = wheelLocalPos;
					
					wheelLocalPos = WheelRL.localPosition;
					wheelLocalPos.y = latest.WheelsLocalY_RL;
					WheelRL.localPosition = wheelLocalPos;
					
					wheelLocalPos = WheelRR.localPosition;
					wheelLocalPos.y = latest.WheelsLocalY_RR;
					WheelRR.localPosition = wheelLocalPos;
					
					WheelFL.Rotate(latest.WheelsRotSpeed * Time.deltaTime, 0.0f, 0.0f);
					WheelFR.Rotate(latest.WheelsRotSpeed * Time.deltaTime, 0.0f, 0.0f);
					WheelRL.Rotate(latest.WheelsRotSpeed * Time.deltaTime, 0.0f, 0.0f);
					WheelRR.Rotate(latest.WheelsRotSpeed * Time.deltaTime, 0.0f, 0.0f);
					 /////////////////////////////
			}
		}		
	}
}
