using UnityEngine;

// What a collectible gives, per level (indexed by FF_CollectibleLevel)
public class FF_CollectiblePreset : MonoBehaviour
{
	public int[]	m_nPointValueArray		= { 100, 250, 500 };
	public float[]	m_fLifePercentArray		= { 10f, 25f, 50f };	// percent of the life
	public int[]	m_nMissileValueArray	= { 1, 3, 5 };
	public float[]	m_fShootSecondsArray	= { 5f, 10f, 15f };
}
