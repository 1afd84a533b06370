/*
 * Holds a point's offset, tangent and segment on a path, plus the steering event delegate.
 */
using UnityEngine;

namespace UnitySteer.Helpers
{
    public struct PathRelativePosition
    {
        public float outside;
        public Vector3 tangent;
        public int segmentIndex;
    }

    public delegate void SteeringEventHandler<T>(SteeringEvent<T> e);
}
