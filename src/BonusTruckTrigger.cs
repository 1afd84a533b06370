/*
 * Holds one inspector-set TriggerEvent; the component has no behaviour of its own.
 */
using UnityEngine;

[AddComponentMenu("Crazy Cars/Traffic/Bonus Truck Trigger")]
public class BonusTruckTrigger : MonoBehaviour
{

	public enum TriggerEvent
	{
		Disabled,
		Enter,
		Activate,
		Test
	}

	public TriggerEvent	triggerEvent;

}
