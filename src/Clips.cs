using UnityEngine;

// Sound set of a car: clips indexed by CLIP, and the motor sound settings
[System.Serializable]
public class Clips
{
	public AudioClip[] clips;
	public CarSoundData data;
}
