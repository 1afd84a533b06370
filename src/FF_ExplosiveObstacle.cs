/*
 * Builds one shared mine material from the mine prefab and toggles it between grey and red. Each
 * instance puts that material on its renderers if it is a mine type, and hooks a collider callback
 * on every non-LOD child. A player hit goes through ShootElement, and Explode runs when the base
 * call returns false. Explode damages vehicles nearby, slows and pushes the player when close, and
 * spawns an explosion effect. It then removes the obstacle or gives it a burned look, depending on
 * its type. CreateMineMaterial must run before instances start, because InitMaterials reads the
 * shared material.
 */
using UnityEngine;
using System.Collections;

public class FF_ExplosiveObstacle : FF_TriggerObstacle
{
	private const float COLOR_CHANGE_DELAY = 0.15f;
	
	private static Material s_mineMat;
	
	/// <summary>
	/// Copies the prefab's last shared material so later color changes reach only objects given
	/// this copy, not the prefab asset.
	/// </summary>
	public static void CreateMineMaterial()
	{
		GameObject mineObj = AssetHolder.get().GetObstacle((int)FF_ObstacleType.MINE);
		
		if( mineObj != null )
		{
			Material[] sharedMats = mineObj.renderer.sharedMaterials;
			if(sharedMats != null && sharedMats.Length > 0)
			{
				s_mineMat = new Material(sharedMats[sharedMats.Length - 1]);
				s_mineMat.name = "MineMatGenerated";
			}
			
			if(GameContext.LOW_PLATFORM || GameContext.MOBILE_VERSION ) 
				s_mineMat.shader = Shader.Find("Unlit/Colored Emission");
		}
	}
	
	public static Material GetMineMaterial()
	{
		return s_mineMat;
	}
	
	public static void UpdateMineMaterial()
	{
		// Toggles at most once per COLOR_CHANGE_DELAY seconds. The red channel picks the next
		// color: grey (0.5) turns red, and red turns grey.
		if(s_mineMat != null && Time.time > s_fLastColorChangeTime + COLOR_CHANGE_DELAY)
		{
			if(s_mineMat.color.r > 0.5f)
			{
				s_mineMat.color = new Color(0.5f,0.5f,0.5f);
			}
			else
			{
				s_mineMat.color = new Color(1f, 0f, 0f);
			}
			
			s_fLastColorChangeTime = Time.time;
		}
	}
	
	protected virtual void Start()
	{
		StartCoroutine( InitMaterials() );
	}
	
	private static float s_fLastColorChangeTime = -1f;
	
	/// <summary>
	/// Yields after each renderer, spreading the work over frames. A child's collisions reach
	/// OnPlayerCollide only after that child's turn.
	/// </summary>
	IEnumerator InitMaterials()
	{
		Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
		
		if(renderers != null)
		{
			int nRendererCount = renderers.Length;
			bool bMineType = (m_type == FF_ObstacleType.MINE ||m_type == FF_ObstacleType.BOSSMINE);
			Material mineMat = GetMineMaterial();
			for(int i = 0; i < nRendererCount; ++i)
			{
				if(bMineType)
				{
					Material[] mats = renderers[i].materials;
					// Only the last material slot is swapped, matching the slot copied in
					// CreateMineMaterial.
					mats[mats.Length - 1] = mineMat;
					renderers[i].materials = mats;
				}
				GameObject go = renderers[i].gameObject;
				if( !go.name.Contains("LOD") )
				{
					FF_ObstacleCollider collider = go.AddComponent<FF_ObstacleCollider>();
					if(collider != null)
					{
						collider.m_enterColliderCbk = new FF_ObstacleCollider.EnterColliderDelegate(OnPlayerCollide);
					}
				}
				
				yield return null;
			}
		}
	}
			
	protected virtual void OnPlayerCollide(GameObject obj, Collider other)
	{
		if(m_type != FF_ObstacleType.BARRELS && m_type != FF_ObstacleType.TANKTRUCK)
		{
			// Tests the collider's layer bit against the player mask; for example, layer 9 gives 1
			// << 9 = 512.
			bool bPlayer = (1 << other.gameObject.layer & (int)GameSingleton.Instance.config.playerLayerMask) > 0;
			if(bPlayer)
				ShootElement(obj);
		}
	}
	
	protected virtual void Explode(GameObject obj)
	{
		Vector3 explodePos = obj.transform.position;
		FF_CarGameplay player = GameSingleton.Instance.gameState.playerObj.GetComponent<FF_CarGameplay>();
		if( player != null )
		{
			if(m_type == FF_ObstacleType.HIGHWAY_BB_FULL || m_type == FF_ObstacleType.HIGHWAY_BB_SIDE)
			{
				explodePos = player.transform.position + player.transform.forward;
			}
			
			FF_ExplosionManager explosionMan = GameSingleton.Instance.explosionManager;
			if(explosionMan != null)
			{				
				explosionMan.DamageAllVehiclesInRange(null, explodePos, m_preset);
			}
			
			// A squared distance under 100 means the player is within 10 units of the blast.
			if( (player.transform.position - explodePos).sqrMagnitude < 100f )
			{
				player.MultiplySpeed(m_preset.m_fSlowFactor);
				float force = 200000f;
				switch(m_type)
				{
				case FF_ObstacleType.MINE:
					break;
				case FF_ObstacleType.BARRELS:
					force *= 2.5f;
					break;
				default: break;
				}
				
				player.rigidbody.AddExplosionForce(force, explodePos, 0f, 2f);
			}
			
			if(explosionMan != null)
			{
				explosionMan.AddExplosion(FF_ExplosionType.MISSILE, explodePos);
			}
		}
		
		if(m_type == FF_ObstacleType.MINE || 
		   m_type == FF_ObstacleType.BOSSMINE ||
		   m_type == FF_ObstacleType.BARRELS)
		{
			DestroyObstacle(obj);
		}
		
		if(m_type == FF_ObstacleType.TANKTRUCK)
		{
			Material burnedMat = AssetHolder.get().GetTankTruckBurnedMat();
			obj.renderer.material = burnedMat;
		}
	}
	
	public override bool ShootElement(GameObject obj)
	{
		bool bRet = base.ShootElement(obj);
		
		if(!bRet)
		{
			Explode(obj);
		}
		
		return bRet;
	}
}
