// Stand-in for the EZ GUI asset's UIPanel, EZTransition, AnimParams and EZScreenPlacement (the real asset is not available here).
// Transitions are instantaneous: BringIn shows the panel at once, Dismiss hides it at once (when deactivateAllOnDismiss).
using UnityEngine;

public class AnimParams
{
	public Vector3 vec;
}

public class EZTransition
{
	public string name = "";
	public AnimParams[] animParams = new AnimParams[] { new AnimParams() };
	public EZTransition(string n) { name = n; }
}

public class UIPanel : MonoBehaviour
{
	// The transitions in EZ GUI's order: Bring In Forward, Bring In Back, Dismiss Forward, Dismiss Back.
	public EZTransition[] transitions = new EZTransition[] { new EZTransition("Bring In Forward"), new EZTransition("Bring In Back"), new EZTransition("Dismiss Forward"), new EZTransition("Dismiss Back") };
	public bool deactivateAllOnDismiss;

	public EZTransition GetTransition(int index) { return transitions[index]; }

	public void BringIn()
	{
		if (deactivateAllOnDismiss)
			gameObject.SetActiveRecursively(true);
	}

	public void Dismiss()
	{
		if (deactivateAllOnDismiss)
			gameObject.SetActiveRecursively(false);
	}
}

// Places an object at a screen position relative to the camera; the game only reads its transform.
public class EZScreenPlacement : MonoBehaviour
{
}
