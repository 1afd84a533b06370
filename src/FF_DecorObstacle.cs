using UnityEngine;

public class FF_DecorObstacle : MonoBehaviour {
	
	public FF_ObstacleType m_type;
	
	// Use this for initialization
	void Start () 
	{
		FF_ObstacleFactory.CreateObstacle(m_type, gameObject);
	
	}
}
