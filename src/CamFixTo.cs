/*
 * Snaps this object to Pos's position and rotation every LateUpdate, after Update-driven movement.
 */
using UnityEngine;

public class CamFixTo : MonoBehaviour 
{
    public Transform	Pos;
	void LateUpdate () 
    {
        if ( Pos )
        {
    	    transform.position = Pos.transform.position;
	        transform.rotation = Pos.transform.rotation;
        }
	}
}
