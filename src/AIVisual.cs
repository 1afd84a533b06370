/*
 * Manages an opponent's visible model and its floating life bar, on top of TrafficVisual's wheel
 * arrays. Init puts the visual prefab under this object, moves it to the visual layer, and finds
 * up to two front and two back wheel transforms by fixed child paths. It also sets the joint
 * anchor from the front-left wheel, deletes child trail renderers and hides the slider.
 * UpdateLifeSliderValue shows the bar and records the time. UpdateLifeSliderPosition, called with
 * the car's world position, keeps the bar above the car, fades it out over one second and then
 * hides it. The bar is shown or hidden by switching the slider's layer between "GUI" and "Ignore
 * Raycast".
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(Joint))]
public class AIVisual : TrafficVisual 
{
    public GameObject visualPrefab;
    public string layerNameForVisual = "AI";

    public UISlider m_lifeSlider; //life bar displayed in hud, need to be set in all enemy prefabs
    public GameObject m_destroyedGo;
    public float m_fLifeSliderHeight = 2.0f;

    /// <summary>
    /// Stays 0 until the first damage update, so UpdateLifeSliderPosition leaves the bar alone
    /// before any hit.
    /// </summary>
    float m_fLifeSliderLastUpdateTime;
    /// <summary>
    /// The last world position passed in, reused to place the destroyed animation.
    /// </summary>
    Vector3 m_v3LastVisualPosition = Vector3.zero;
    TrailRenderer[] trails = new TrailRenderer[0];

    public void Init()
    {
        if (visualPrefab != null)
        {
            Transform visualPrefabTransform = visualPrefab.transform;
            visualPrefabTransform.parent = transform;
            visualPrefabTransform.localPosition = Vector3.zero;
            visualPrefabTransform.localRotation = Quaternion.identity;

            lwUtils.SetLayerRecursively(visualPrefab.transform, LayerMask.NameToLayer(layerNameForVisual));

            Joint joint = GetComponent<Joint>();

            // Wheels whose paths are missing are skipped, so each array can hold fewer than two
            // entries.
            List<Transform> tmpFrontWheelList = new List<Transform>(2);
            Transform frontWheelL = visualPrefabTransform.Find("Pivot_FL/avG");
            if (frontWheelL)
                tmpFrontWheelList.Add(frontWheelL);

            Transform frontWheelR = visualPrefabTransform.Find("Pivot_FR/avD");
            if (frontWheelR)
                tmpFrontWheelList.Add(frontWheelR);

            List<Transform> tmpBackWheelList = new List<Transform>(2);
            Transform backWheelL = visualPrefabTransform.Find("Pivot_RL/arG");
            if (backWheelL)
                tmpBackWheelList.Add(backWheelL);

            Transform backWheelR = visualPrefabTransform.Find("Pivot_RR/arD");
            if (backWheelR)
                tmpBackWheelList.Add(backWheelR);

            // The anchor's x stays 0, and y and z come from the front-left wheel's local position.
            if (frontWheelL)
            {
                Vector3 anchor = Vector3.zero;
                anchor.y = frontWheelL.transform.localPosition.y;
                anchor.z = frontWheelL.transform.localPosition.z;
                joint.anchor = anchor;
            }

            if (tmpFrontWheelList != null)
                frontWheels = tmpFrontWheelList.ToArray();
            if (tmpBackWheelList != null)
                backWheels = tmpBackWheelList.ToArray();

            trails = GetComponentsInChildren<TrailRenderer>();
            //Deleting the trails otherwise we need to disable and enable every time instead of just deleting
            foreach (TrailRenderer t in trails)
                Destroy(t.gameObject);
            trails = new TrailRenderer[0];

            if (m_lifeSlider != null)
            {
                // The bar is moved 20 units forward in local space and kept hidden until the first
                // damage update.
                m_lifeSlider.transform.localPosition = Vector3.forward * 20.0f;
                m_lifeSlider.Value = 1.0f;
                SetLifeSliderVisible(false);
            }
        }
    }

    public void DestoyInstance()
    {
        if (visualPrefab != null)
        {
            // Puts the model back on layer 0, lets the rigidbody react to physics and drops the
            // prefab reference, so a repeat call skips this block.
            lwUtils.SetLayerRecursively(visualPrefab.transform, 0);
            rigidbody.isKinematic = false;
            visualPrefab = null;
        }

        // The bar is made visible again and moved back to the local origin.
        SetLifeSliderVisible(true);
        m_lifeSlider.transform.localPosition = Vector3.zero;
    }

    public void ToggleSuctionTrails(bool bShow)
    {
        if (bShow)
        {
            foreach (TrailRenderer t in trails)
                t.enabled = true;
        }
        else
        {
            foreach (TrailRenderer t in trails)
                t.enabled = false;
        }
    }

    IEnumerator SuctionTrails()
    {
        yield return null;
    }

    /// <param name="fValue">value between 0-1</param>
    public void UpdateLifeSliderValue(float fValue)
    {
        if (m_lifeSlider != null)
        {
            // Each value change shows the bar again and restarts its one-second display window.
            SetLifeSliderVisible(true);
            m_lifeSlider.Value = fValue;
            m_fLifeSliderLastUpdateTime = Time.time;
        }
    }

    public void ShowDestroyedAnim()
    {
        if (m_destroyedGo != null)
        {
            FF_Hud hud = GameSingleton.Instance.gameState.hud;
            if (hud != null)
                hud.ApplyWorldTargetToScreenPos(m_v3LastVisualPosition, m_destroyedGo.transform, 100 * Time.deltaTime);

            m_destroyedGo.AddComponent<FF_EnemyDestroyedAnim>();
        }
    }

    public void UpdateLifeSliderPosition(Vector3 v3WorldPos)
    {
        m_v3LastVisualPosition = v3WorldPos;

        // Runs only after at least one value update.
        if (m_lifeSlider != null && m_fLifeSliderLastUpdateTime > 0.0f)
        {
            const float fDuration = 1.0f;
            float fElapsed = Time.time - m_fLifeSliderLastUpdateTime;
            if (fElapsed < fDuration)
            {
                FF_Hud hud = GameSingleton.Instance.gameState.hud;
                if (hud != null)
                    hud.ApplyWorldTargetToScreenPos(v3WorldPos + Vector3.up * m_fLifeSliderHeight, m_lifeSlider.transform, 100 * Time.deltaTime);

                Color sliderColor = Color.white;
                // Alpha is 2 * (1 - elapsed), clamped: full until 0.5 s, 0.5 at 0.75 s, 0 at 1 s.
                sliderColor.a = Mathf.Clamp01(2.0f * (fDuration - fElapsed));
                m_lifeSlider.SetColor(sliderColor);
            }
            else if (IsLifeSliderVisible()) //disable hud worldtoscreenpos if lastupdatetime exceeds 1.0
                SetLifeSliderVisible(false);
        }
    }

    void SetLifeSliderVisible(bool bVisible)
    {
        // Visibility is changed by layer only, and the whole slider hierarchy is switched
        // together.
        lwUtils.SetLayerRecursively(m_lifeSlider.transform, LayerMask.NameToLayer(bVisible ? "GUI" : "Ignore Raycast"));
    }

    bool IsLifeSliderVisible()
    {
        // The slider's root layer is taken as the bar's visibility state.
        return m_lifeSlider.gameObject.layer == LayerMask.NameToLayer("GUI");
    }
}
