using UnityEngine;

public class NetTimer : Timer
{
    // Gets the time from which the timer is based off of as a float:
    protected override float GetSourceTime() { return (float) Network.time; }
}
