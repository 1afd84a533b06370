/*
 * Declares the delegate that wraps a GameObject as a steering IObstacle.
 */
using UnitySteer.Helpers;
using UnityEngine;

namespace UnitySteer
{
    public delegate IObstacle ObstacleFactory(GameObject go);
}
