/*
 * Once saved game data is loaded, gathers for each car index the playable car object from the
 * asset holder, its gameplay component, and the upgrade component of the matching player car in
 * the root menu.
 */
using System.Collections;
using UnityEngine;

public class Stats_Sliders : MonoBehaviour
{
    public UISlider  m_HandlingSlider;
    public UISlider  m_AccelerationSlider;
    public UISlider  m_TurboSlider;
    public RootMenu  m_RootMenu;

	
    GameContext gameContext;
   

    GameObject[] cars;
    FF_CarGameplay[] carsGp;
    lwCar_Upgrades[] carUpgr;
    int carCount = 0;

    // Use this for initialization
    IEnumerator Start () {

        gameContext = GameSingleton.Instance.context;
        // We need the save to happen
        while (!gameContext.IsSaveDataLoaded()){
            yield return new WaitForEndOfFrame();
        }

        AssetHolder ah = AssetHolder.get();
        carCount = ah.GetCarCount();

        cars = new GameObject[carCount];
        carsGp = new FF_CarGameplay[carCount];
        carUpgr = new lwCar_Upgrades[carCount];

        for (int i = 0; i < carCount; i++)
        {
            cars[i] = ah.GetPlayable_Car(i);
            carsGp[i] = cars[i].GetComponent<FF_CarGameplay>();
            // Needs m_RootMenu.m_PlayerCars to hold at least carCount entries in the asset
            // holder's order; a shorter array throws an index error.
            carUpgr[i] = m_RootMenu.m_PlayerCars[i].GetComponent<lwCar_Upgrades>();
            
        }  
    }
}
