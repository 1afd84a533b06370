/*
 * Shows and voices explosions of one type in one of two modes, chosen when Type is set. If the
 * type's prefab has a ParticleSystem, one copy is instantiated with emission off and very long
 * lifetimes. Each explosion then takes the slot after the live particles (when all are live,
 * the oldest one's), and Update pushes them at most once per frame. Otherwise each explosion
 * instantiates the prefab and is tracked in a list that is capped in size and spacing and pruned
 * in Update. In both modes a sound plays through the player's FX component, quieter the farther
 * the explosion is from the camera.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FF_ExplosionTypeManager : MonoBehaviour
{
	/// <summary>
	/// This is compared against a squared distance, so a new instanced explosion closer than about
	/// 1.41 units to an existing one is skipped.
	/// </summary>
	private const float MinCreationRange = 2;
	
	/// <summary>
	/// Sets both the number of particle slots and the limit on live instanced explosions.
	/// </summary>
	private int m_nMaxExplosions = 10;
	
	private List<FF_Explosion> m_explosions;
	
	private FF_ExplosionType m_explosionType;
	
	private lwCar_FX m_playerFX;
	
	private ParticleSystem m_system;
	private ParticleSystem.Particle[] m_particles;
	private int m_nNumParticle;
	private Camera m_playerCamera;
	private bool m_bMustUpdateParticles;
	
	void Start()
	{
		if ( GameContext.DEBUG_ANDROID_CRASH )
		{
			Debug.Log("FF_ExplosionTypeManager Start " + m_system );
		}
		// Type is set right after AddComponent, before Start runs, so this check already knows the
		// mode. The list exists only in instance mode and stays null in particle mode.
		if ( m_system == null )
		{
			m_explosions = new List<FF_Explosion>();
		}
		m_playerFX   = GameSingleton.Instance.gameState.playerObj.GetComponent<lwCar_FX>();
		
		m_playerCamera = GameSingleton.Instance.gameState.GetCZCamera();
		if ( GameContext.DEBUG_ANDROID_CRASH )
		{
			Debug.Log("FF_ExplosionTypeManager End Start");
		}
	}
	
	void Update()
	{
		if ( GameContext.DEBUG_ANDROID_CRASH )
		{
			Debug.Log("FF_ExplosionTypeManager Update " + m_system + " " + m_explosions + " " + m_explosionType );
		}
		if ( m_system == null )
		{
			if ( GameContext.DEBUG_ANDROID_CRASH )
			{
				Debug.Log("FF_ExplosionTypeManager m_explosions.Count " + m_explosions.Count);
			}
			// Destroyed explosions compare equal to null. RemoveAt(i--) steps back so the element
			// shifted into slot i is still checked.
			for ( int i = 0 ; i < m_explosions.Count ; i++ )
			{
				if ( m_explosions[i] == null )
				{
					m_explosions.RemoveAt( i-- );
				}
			}
		}
		else
		{
			if ( m_bMustUpdateParticles )
			{
				if ( GameContext.DEBUG_ANDROID_CRASH )
				{
					Debug.Log("FF_ExplosionTypeManager m_bMustUpdateParticles 1 " + m_nMaxExplosions);
				}
				// Several Emit calls in one frame lead to only one upload of the particles.
				m_system.SetParticles( m_particles, m_nNumParticle );
				if ( GameContext.DEBUG_ANDROID_CRASH )
				{
					Debug.Log("FF_ExplosionTypeManager m_bMustUpdateParticles 2 " + m_nMaxExplosions);
				}
				m_bMustUpdateParticles = false;
			}
		}
	}
	
	void OnDestroy()
	{
		if ( m_explosions != null )
		{
			m_explosions.Clear();
			m_explosions = null;
		}
		
		m_playerFX = null;
		
		m_playerCamera = null;
		
		m_system = null;
		
		m_particles = null;
	}
	
	public void SetExplosionAlpha( float fAlpha )
	{
		if ( m_system != null )
		{
			// Reading renderer.material gives this renderer its own material copy, so the tint
			// change stays on this system.
			Material mat = m_system.renderer.material;
			if ( mat != null && mat.HasProperty( "_TintColor" ) )
			{
				Color color = mat.GetColor( "_TintColor" );
				color.a = fAlpha;
				mat.SetColor( "_TintColor", color );
			}
		}
	}
	
	public void SetExplosionSize( float fSize )
	{
		if ( m_system != null )
		{
			m_system.startSize = fSize;
		}
	}
	
	public GameObject AddExplosion( Vector3 position, Transform parentTr )
	{
		return AddExplosion( position, parentTr, Vector3.zero );
	}
	
	public GameObject AddExplosion( Vector3 position, Transform parentTr, Vector3 v3Velocity )
	{
		GameObject go = null;
		Vector3 v3WorldPos = position;
		if ( m_system != null )
		{
			if ( parentTr != null )
			{
				// The shared system stays under this manager (a parent destroyed later would take it
				// along), so the explosion is emitted at the parent's point in world space, which
				// is also used for the sound distance.
				v3WorldPos = parentTr.TransformPoint( position );
				position = v3WorldPos;
			}
			
			Emit( position, v3Velocity );
		}
		else
		{
			bool bAddExplosion = true;
			
			// Skips the explosion when the cap is reached or when another live explosion is too
			// close.
			if ( m_explosions.Count >= m_nMaxExplosions )
			{
				bAddExplosion = false;
			}
			else
			{
				foreach ( FF_Explosion explosion in m_explosions )
				{
					if ( ( explosion.Position - position ).sqrMagnitude < FF_ExplosionTypeManager.MinCreationRange )
					{
						bAddExplosion = false;
						break;
					}
				}
			}
			
			if ( bAddExplosion )
			{
				go = GameContext.Instantiate( AssetHolder.get().GetExplosion( m_explosionType ), position );
				
				FF_Explosion explosion = go.AddComponent<FF_Explosion>();
				
				explosion.Type     = m_explosionType;
				explosion.Position = position;
				
				go.transform.parent = ( parentTr != null ) ? parentTr : this.gameObject.transform;
				if ( parentTr != null )
				{
					// A parented Detonator works in local space so the effect follows its parent.
					go.GetComponent<Detonator>().useWorldSpace = false;
				}
				
				m_explosions.Add( explosion );
			}
		}
		
		if ( m_playerFX != null )
		{
			float fDistCam = ( v3WorldPos - m_playerCamera.transform.position ).magnitude;
			// Volume falls off exponentially: 0 units gives 1, 100 units about 0.61, and 200 units
			// about 0.37.
			float fRatioWithCam = Mathf.Exp( -fDistCam * 0.005f );
			switch( m_explosionType )
			{
			case FF_ExplosionType.BULLET :
                    m_playerFX.PlayExplosion(CLIP.EXPLO_BULLET, fRatioWithCam);
				break;
			case FF_ExplosionType.MISSILE :
                    m_playerFX.PlayExplosion(CLIP.EXPLO_MISSILE, fRatioWithCam);
				break;
			case FF_ExplosionType.BOMB :
                    m_playerFX.PlayExplosion(CLIP.EXPLO_BOMB, fRatioWithCam);
				break;
			case FF_ExplosionType.ENEMY :
				
				// The result ranges from 0.4 to 1.0. For example, a ratio of 0.61 maps to about
				// 0.15, plus a random value near 0.5, giving about 0.65.
				float fRatioWithCamClamp = Mathf.InverseLerp( 0.5f, 0.8f, fRatioWithCam ) * 0.4f + UnityEngine.Random.Range( 0.4f, 0.6f );
				CLIP enemySound = CLIP.EXPLO_ENEMY1;
				
				// The integer Random.Range excludes its maximum, so the index is 0 to 3 and picks
				// one of the four enemy clips.
				int nRandIndex = UnityEngine.Random.Range( 0, 4 );
				switch ( nRandIndex )
				{
				case 0 :
					enemySound = CLIP.EXPLO_ENEMY1;
					break;
				case 1 :
					enemySound = CLIP.EXPLO_ENEMY2;
					break;
				case 2 :
					enemySound = CLIP.EXPLO_ENEMY3;
					break;
				case 3 :
					enemySound = CLIP.EXPLO_ENEMY4;
					break;
				}
                    
                    m_playerFX.PlayExplosion(enemySound, 1.0f, fRatioWithCamClamp);
					break;
			}
		}
		
		return go;
	}
	
	public FF_ExplosionType Type
	{
		get
		{
			return m_explosionType;
		}
		set
		{
			m_explosionType = value;

			switch( m_explosionType )
			{
				case FF_ExplosionType.BULLET :
				case FF_ExplosionType.BULLET_BONUS :
				case FF_ExplosionType.BULLET_ENEMY :
					// Types not listed here keep the current cap, which is 10 by default.
					if ( GameContext.MOBILE_VERSION )
					{
						m_nMaxExplosions = 15;
					}
					else
					{
						m_nMaxExplosions = 30;
					}
					break;
				case FF_ExplosionType.MISSILE :
					if ( GameContext.MOBILE_VERSION )
					{
						m_nMaxExplosions = 10;
					}
					else
					{
						m_nMaxExplosions = 20;
					}
					break;
				case FF_ExplosionType.BOMB :
					m_nMaxExplosions = 5;
					break;
				case FF_ExplosionType.ENEMY :
					m_nMaxExplosions = 5;
					break;
				case FF_ExplosionType.APPEAR :
					m_nMaxExplosions = 5;
					break;
			}
			if ( GameContext.DEBUG_ANDROID_CRASH )
			{
				Debug.Log( "m_explosionType " + m_explosionType + " m_nMaxExplosions " + m_nMaxExplosions  );
			}
			GameObject goExplosion = GameSingleton.Instance.assetHolder.GetExplosion( m_explosionType );
			
			if ( goExplosion.GetComponent<ParticleSystem>() != null )
			{
				GameObject go = GameContext.Instantiate( goExplosion );
				
				m_system = go.GetComponent<ParticleSystem>();
				
				if ( m_system != null )
				{
					// Zero emission means the system never spawns particles on its own, and the
					// 1000 s lifetime keeps hand-placed particles alive.
					m_system.emissionRate = 0.0f;
					m_system.startLifetime = 1000.0f;
					m_system.enableEmission = true;
					m_system.transform.parent = this.transform;
					
					InitParticles();
				}
			}
		}
	}
	
	void InitParticles()
	{
		m_particles = new ParticleSystem.Particle[m_nMaxExplosions];
		
		if ( GameContext.DEBUG_ANDROID_CRASH )
		{
			Debug.Log( "InitParticles m_nMaxExplosions " + m_nMaxExplosions );
		}

		for ( int i = 0 ; i < m_nMaxExplosions ; ++i )
		{
			// Every slot starts parked 1000 units below the system, so unused slots stay out of
			// view.
			m_particles[i].position = Vector3.down * 1000.0f;
			m_particles[i].lifetime = 0.0f;
			m_particles[i].startLifetime = 1000.0f;
		}
		
		m_bMustUpdateParticles = true;
	}
	
	void Emit( Vector3 v3Position, Vector3 v3Velocity )
	{
		if ( m_system != null )
		{
			// Reads the live particles first so the state the system has advanced is kept (unless
			// this frame's upload is still pending). They come back packed at the front, and their
			// count is the number of particles to upload.
			if ( !m_bMustUpdateParticles )
			{
				m_nNumParticle = m_system.GetParticles( m_particles );
			}
			
			// The new explosion takes the slot after the live ones. With every slot live, it
			// replaces the oldest one: all start with the same lifetime, so the least left.
			int nSlot = m_nNumParticle;
			if ( nSlot >= m_nMaxExplosions )
			{
				nSlot = 0;
				for ( int i = 1 ; i < m_nMaxExplosions ; ++i )
				{
					if ( m_particles[i].lifetime < m_particles[nSlot].lifetime )
					{
						nSlot = i;
					}
				}
			}
			
			m_particles[nSlot].position      = v3Position;
			m_particles[nSlot].lifetime      = m_system.duration;
			m_particles[nSlot].startLifetime = m_system.duration;
			m_particles[nSlot].velocity      = v3Velocity;
			m_particles[nSlot].size          = m_system.startSize;
			
			if ( nSlot == m_nNumParticle )
			{
				++m_nNumParticle;
			}
			
			m_bMustUpdateParticles = true;
		}
	}
}
