using UnityEngine;

// The game's sound effects, indexed by SFX
public class SoundBox : MonoBehaviour
{
	public AudioClip[] acSFX;
}
