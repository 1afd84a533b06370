/*
 * Holds the network player id used to match ghost vehicles; defaults to -1.
 */
using UnityEngine;

public class NetVehicleNumber : MonoBehaviour
{
    public int nNumPlayerId = -1;
}
