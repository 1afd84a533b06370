/*
 * Plays a traffic car's horn after a random delay of up to one second at a pitch between 0.9 and
 * 1.1, unless a crash has stopped it meanwhile.
 */
using UnityEngine;
using System.Collections;

public class TrafficSFX : MonoBehaviour {

	public AudioSource		m_audioSource;
	
	private bool			m_bIsInCrash	= false;

	// Use this for initialization
	void Start () {
		if (m_audioSource == null)
		{
			m_audioSource	= GetComponent< AudioSource >();
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	IEnumerator TriggerKlaxon( float fWaitTime, float fPitch )
	{
		yield return new WaitForSeconds( fWaitTime );
		if( m_audioSource != null &&
			m_bIsInCrash == false &&
			m_audioSource.isPlaying == false )
		{
			m_audioSource.pitch	= fPitch;
			m_audioSource.Play();
		}
	}

	public void	PlayKlaxon()
	{
		StartCoroutine( TriggerKlaxon( Random.Range( 0, 1.0f ), Random.Range( 0.9f, 1.1f ) ) );
		// Runs after the coroutine is scheduled, so a StopKlaxon during the delay still suppresses
		// this horn.
		m_bIsInCrash	= false;
	}

	public void	StopKlaxon()
	{
		if( m_audioSource != null )
		{
			m_audioSource.Stop();
			m_bIsInCrash	= true;
		}
	}
}
