using UnityEngine;

public class Timer : MonoBehaviour
{
    public float time { get { return m_fAccumulatedTime + m_fElapsedTime; } }

	// Autostart the timer on start:
	public bool autoStart = false;

    private float m_fAccumulatedTime;
    private float m_fElapsedTime;
    private float m_fStartTime;
    private bool m_bIsPaused;
	
    //#################################################################################

    void Start()
    {
	    if (autoStart) StartTimer();
        else ResetTimer();
    }

    void Update()
    {
        // Get the new elapsed time:
        if (!m_bIsPaused)
        {
            m_fElapsedTime = GetSourceTime() - m_fStartTime;
        }
    }

    // Pause the timer:
    public void PauseTimer()
    {
        // Stop the timer, but store the accumulated time:
        m_fAccumulatedTime += m_fElapsedTime;
        m_fElapsedTime = 0.0f;
        m_bIsPaused = true;
    }

    // Reset the timer back to zero:
    public void ResetTimer()
    {
        m_fAccumulatedTime = 0.0f;
        m_fElapsedTime = 0.0f;
        m_fStartTime = 0.0f;

        // Ensure we're not running:
        m_bIsPaused = true;
    }

    // Resume the timer after being paused:
    public void ResumeTimer()
    {
        // Immediately start the time, but maintain the accumulated time:
        m_fStartTime = GetSourceTime();
        m_bIsPaused = false;
    }

    // Clear and start the timer:
    public void StartTimer()
    {
        // Immediately start the time, resetting the accumulated time:
        m_fAccumulatedTime = 0.0f;
        m_fStartTime = GetSourceTime();
        m_bIsPaused = false;
    }

    //#################################################################################

    // Gets the time from which the timer is based off of as a float:
    protected virtual float GetSourceTime() { return Time.time; }

    //#################################################################################
}
