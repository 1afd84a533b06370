/*
 * Placeholder input component: its Start and Update do nothing.
 */
using UnityEngine;

public class lwCar_Input : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }
}
