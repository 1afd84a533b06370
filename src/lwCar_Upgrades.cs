/*
 * Switches a car's visual parts between stock and upgraded renderers according to an equipment
 * array covering rims, motor, wings and body. Start applies the current car's equipment from the
 * game context, except in multiplayer race mode. There it applies it only when the object has an
 * lwCar_FX component or there is no game state. HideAll turns every listed renderer off.
 */
using UnityEngine;

[AddComponentMenu("Crazy Cars/Car/Upgrades")]
public class lwCar_Upgrades : MonoBehaviour
{
	public Renderer[] WheelRims_N;
	public Renderer[] WheelRims_U;
	public Renderer[] Wings_N;
	public Renderer[] Wings_U;
	public Renderer[] Body_N;
	public Renderer[] Body_U;
	public Renderer[] Motor_N;
	public Renderer[] Motor_U;
	
	void Start()
	{
		if( GameSingleton.Instance.context.raceMode != RaceMode.Multi || GetComponent<lwCar_FX>() != null || GameSingleton.Instance.gameState == null )
		{
			UpdateUpgrades();
		}
	}
	
    public void HideAll()
    {
        SetWheelRimsRenderer(false, false);
        SetWingsRenderer(false, false);
        SetBodyRenderer(false, false);
        SetMotorRenderer(false, false);
    }

	public void UpdateUpgrades()
	{
		UpdateUpgrades( GameSingleton.Instance.context.GetCurrentCarUpdateEquipment() );
	}

    /// <summary>
    /// Index 0 is rims, 1 motor, 2 wings, 3 body, so the array needs at least four entries. Each
    /// entry shows one set and hides the other, but the stock body always stays visible and the
    /// upgraded body is added over it.
    /// </summary>
    public void UpdateUpgrades(bool[] equipment)
	{
		bool bMod = equipment[0];
		SetWheelRimsRenderer( !bMod, bMod );

		bMod = equipment[2];
		SetWingsRenderer( !bMod, bMod );
		
		bMod = equipment[3];
		SetBodyRenderer( true, bMod );
		
		bMod = equipment[1];
		SetMotorRenderer( !bMod, bMod );
	}
	
	/// <summary>
	/// Null arrays and null slots are skipped, so parts left unassigned are untouched; the other
	/// three setters work the same way.
	/// </summary>
	private void SetWheelRimsRenderer(bool bNormalEnabled, bool bUpgradedEnabled)
	{
		if(WheelRims_N != null)
		{
			foreach(Renderer rend in WheelRims_N)
			{
				if(rend != null)
				{
					rend.enabled = bNormalEnabled;
				}
			}
		}
		
		if(WheelRims_U != null)
		{
			foreach(Renderer rend in WheelRims_U)
			{
				if(rend != null)
				{
					rend.enabled = bUpgradedEnabled;
				}
			}
		}
	}
	
	private void SetWingsRenderer(bool bNormalEnabled, bool bUpgradedEnabled)
	{
		if(Wings_N != null)
		{
			foreach(Renderer rend in Wings_N)
			{
				if(rend != null)
				{
					rend.enabled = bNormalEnabled;
				}
			}
		}
		
		if(Wings_U != null)
		{
			foreach(Renderer rend in Wings_U)
			{
				if(rend != null)
				{
					rend.enabled = bUpgradedEnabled;
				}
			}
		}
	}
	
	private void SetBodyRenderer(bool bNormalEnabled, bool bUpgradedEnabled)
	{
		if(Body_N != null)
		{
			foreach(Renderer rend in Body_N)
			{
				if(rend != null)
				{
					rend.enabled = bNormalEnabled;
				}
			}
		}
		
		if(Body_U != null)
		{
			foreach(Renderer rend in Body_U)
			{
				if(rend != null)
				{
					rend.enabled = bUpgradedEnabled;
				}
			}
		}
	}
	
	private void SetMotorRenderer(bool bNormalEnabled, bool bUpgradedEnabled)
	{
		if(Motor_N != null)
		{
			foreach(Renderer rend in Motor_N)
			{
				if(rend != null)
				{
					rend.enabled = bNormalEnabled;
				}
			}
		}
		
		if(Motor_U != null)
		{
			foreach(Renderer rend in Motor_U)
			{
				if(rend != null)
				{
					rend.enabled = bUpgradedEnabled;
				}
			}
		}
	}
}
