/*
 * ControlPointData holds a road control point's width, wall height and pose. When a transform is
 * attached and the point is not virtual, every pose read and write goes straight to that
 * transform. Otherwise the pose lives in serialized fields: virtual points keep it as an offset in
 * the attached transform's space, and points with no transform keep it as is. ControlPointInfo
 * attaches its own transform to its data on Awake and draws the point's width in the editor.
 */
using UnityEngine;
using System;

[Serializable]
public class ControlPointData {
	[HideInInspector] public bool isVirtual = false;
	[HideInInspector] public Transform controlTransform;

	public float width = 40.0f;
	public float wallHeight = 50.0f;
	
	[SerializeField] private Vector3 		m_localPosition = Vector3.zero;
	[SerializeField] private Quaternion 	m_localRotation = Quaternion.identity;
	
	public ControlPointData(){
	}
	
	public Vector3 localPosition {
		get {
			// A real point with a transform reads the transform's own local position; otherwise
			// the serialized field is used.
			if(!isVirtual && controlTransform != null){
				return controlTransform.localPosition;
			}
			return m_localPosition;
		}
		set {
			if(!isVirtual && controlTransform != null){
				controlTransform.localPosition = value;
			}
			else{
				m_localPosition = value;
			}
		}
	}
	
	public Quaternion localRotation {
		get {
			if(!isVirtual && controlTransform != null){
				return controlTransform.localRotation;
			}
			return m_localRotation;
		}
		set {
			if(!isVirtual && controlTransform != null){
				controlTransform.localRotation = value;
			}
			else{
				m_localRotation = value;
			}
		}
	}
	
	public Vector3 position {
		get {
			// Without a transform, the stored local value is returned unchanged as the world
			// position.
			if(controlTransform == null){ return m_localPosition; }
			if(!isVirtual){
				return controlTransform.position;
			}
			// A virtual point's stored value is relative to the transform: a transform at
			// (10,0,0), unrotated and unscaled, with a stored (0,0,5) gives (10,0,5).
			return controlTransform.TransformPoint(m_localPosition);
		}
		set {
			if(controlTransform == null){ m_localPosition = value; return; }
			if(!isVirtual){
				controlTransform.position = value;
			}
			else{
				m_localPosition = controlTransform.InverseTransformPoint(value);
			}
		}
	}
	
	public Quaternion rotation {
		get {
			if(controlTransform == null){ return m_localRotation; }
			if(!isVirtual){
				return controlTransform.rotation;     
			}
			return controlTransform.rotation * m_localRotation;
		}
		set {
			if(controlTransform == null){ m_localRotation = value; return; }
			if(!isVirtual){
				controlTransform.rotation = value;
			}
			else{
				// Multiplying by the inverse here lets the getter's rotation * m_localRotation
				// give back exactly the value that was set.
				m_localRotation = Quaternion.Inverse(controlTransform.rotation) * value;
			}
		}
	}
}

[ExecuteInEditMode]
[AddComponentMenu("Crazy Cars/Road/Control Point")]
public class ControlPointInfo : MonoBehaviour {
	public ControlPointData data = new ControlPointData();
	
	void Awake() 
	{
		// ExecuteInEditMode makes Awake run in the editor as well, so the data is linked to this
		// transform there too.
		SynchronizeData();
	}

	void OnDrawGizmos() 
	{
		Gizmos.color = Color.blue;
		
		Vector3 c = transform.position;
		Vector3 rightEnd = c;
		Vector3 leftEnd = c;
		// transform.right has unit length, so a width of 40 places each line end 20 units from the
		// centre.
		Vector3 halfWidth = transform.right*data.width*0.5f;
		Gizmos.DrawSphere(c, 2.0f);
		
		rightEnd += halfWidth;
		leftEnd -= halfWidth;
		Gizmos.DrawLine(rightEnd, leftEnd);
	}
	
	public void SynchronizeData(){
		data.controlTransform = transform;
	}
}
