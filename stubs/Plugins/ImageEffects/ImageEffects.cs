// Stand-in for Unity Pro's standard-asset image effects (camera post-processes): components that keep their settings;
// nothing is rendered here.
using UnityEngine;

public class MotionBlur : MonoBehaviour { }

public class BloomAndLensFlares : MonoBehaviour { }

public class GlowEffect : MonoBehaviour
{
	public float glowIntensity = 1.5f;
	public Color glowTint = new Color(1f, 1f, 1f, 0f);
}

public class ContrastStretchEffect : MonoBehaviour
{
	public float limitMinimum = 0.2f;
	public float limitMaximum = 0.6f;
}
