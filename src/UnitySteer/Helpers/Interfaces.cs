/*
 * Contracts the steering code works against. Obstacles describe their shape as a sphere or a
 * capsule, and a radar lists the obstacles and vehicles it has found. A vehicle combines a
 * detectable shape with speed, limits, and seek or approach queries. Steering behaviours expose a
 * force, a weight and an arrival event tied to a vehicle and a Tick, while a surface maps points
 * onto itself. Every member is a requirement on the implementing classes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UnitySteer.Helpers
{
    /// <summary>
    /// An obstacle is anything in the steering world that might be avoided, be they 
    /// stationary or moving.
    /// </summary>
    public interface IObstacle
    {
        /// <summary>
        /// Component already exposes a public gameObject property, so any MonoBehaviour
        /// implementing this interface satisfies the member without extra code; the gameObject
        /// members of IVehicle and the sprite interfaces work the same way.
        /// </summary>
        GameObject gameObject { get; }
    }
    /// <summary>
    /// An obstacle with spherical properties that assist in support well the 
    /// IObstacleAvoidance steering code.
    /// 
    /// Basing an "obstacle" object on this interface will ensure it is controlled by the 
    /// steering code.
    /// </summary>
    public interface ISphericalObstacle : IObstacle
    {
        /// <summary>
        /// ICapsuleObstacle inherits these two members, so a capsule can be used wherever an
        /// ISphericalObstacle is expected.
        /// </summary>
        float radius { get;}
        Vector3 center { get; }
    }

    /// <summary>
    /// An obstacle with capsule properties (spherical obstacle + length)
    /// </summary>
    public interface ICapsuleObstacle : IObstacle, ISphericalObstacle
    {
        float length { get; }
    }
    /// <summary>
    /// A simple set of extended capabilities for selecting and searching for objects.
    /// Specifically focused on searching for items by distance.
    /// </summary>
    public interface IRadar
    {
        /// <summary>
        /// Only getters are declared for the two lists, so the list references can't be replaced
        /// through this interface, but IList still allows callers to add and remove items.
        /// </summary>
        IList<IObstacle> Obstacles { get; }
        /// <summary>
        /// Settable, so the code that wraps GameObjects as IObstacle can be swapped at run time by
        /// assigning another ObstacleFactory.
        /// </summary>
        ObstacleFactory ObstacleFactory { get; set; }
        IList<IVehicle> Vehicles { get; }
        /// <summary>
        /// LayerMask is a bitmask over Unity's 32 layers, and a layer is included when its bit is
        /// set: layers 0 and 3 together give 1 + 8 = 9.
        /// </summary>
        LayerMask ObstacleLayer { get; set; }
        LayerMask LayersChecked { get; set; }
        bool DetectDisabledVehicles { get; set; }
    }

    /// <summary>
    /// Provides properties that will aid in collision detection systems.
    /// </summary>
    public interface IDetectableObject
    {
        Vector3 Position { get;  }
        /// <summary>
        /// Center is the only settable member of this interface; Position and all the size values
        /// are read-only.
        /// </summary>
        Vector3 Center { get; set; }
        float Radius { get; }
        float Length { get; }
        Vector3 ScaledCenter { get; }
        float ScaledRadius { get; }
        /// <summary>
        /// Squared sizes can be compared with Vector3.sqrMagnitude without taking a square root: a
        /// radius of 3 squares to 9, and a point 2.5 units away has a squared distance of 6.25,
        /// which is inside.
        /// </summary>
        float SquaredRadius { get; }
        float ScaledLength { get; }
        float SquaredLength { get; }
        Vector3 PredictFuturePosition(float predictionTime);
    }

    /// <summary>
    /// A steerable vehicle that has the capabilities to seek and 
    /// be guided by specific steering "kits".
    /// </summary>
    public interface IVehicle : IDetectableObject
    {
        /// <summary>
        /// Should always be true.  If a vehicle is unable to move, then it shouldn't be a vehicle, but 
        /// just a Monobehaviour script.
        /// </summary>
        bool CanMove { get; }

        /// <summary>
        /// The force this vehicle can exert while steering.  A higher MaxForce yields sharper turns.
        /// </summary>
        float MaxForce { get; }

        /// <summary>
        /// The maximum speed this vehicle is allowed to move forward.
        /// </summary>
        float MaxSpeed { get; }

        /// <summary>
        /// Detects related objects by distance in the steering world.
        /// </summary>
        IRadar Radar { get; }

        /// <summary>
        /// Distance at which steering "arrival" should take place.  
        /// 
        /// Seek accuracy uses this amount to determine when arrival should occur (much
        /// like flocking a herd of sheep -- a little more room provides for less turning and
        /// stopping and more a pleasing, more fluid movement).
        /// </summary>
        float ArrivalRadius { get; }

        /// <summary>
        /// Returns the forward movement speed of this vehicle.
        /// </summary>
        float Speed { get; }

        /// <summary>
        /// Returns the full-body (forward, yaw, right) movement speed of this vehicle.
        /// </summary>
        Vector3 Velocity { get; }

        GameObject gameObject { get; }
        Vector3 right { get; }
        Vector3 up { get; }
        Vector3 forward { get; }

        /// <summary>
        /// Determines if the "other" vehicle passed in is within a 180 degree  range.
        /// 
        /// Great for herding, flocking or schooling simulations.
        /// </summary>
        /// <param name="other"></param>
        /// <param name="minDistance">The minimum distance from the target.</param>
        /// <param name="maxDistance">The maximum distance from the target.</param>
        /// <param name="cosMaxAngle">The maximum angle the target can be and still be "in neighborhood."</param>
        /// <returns></returns>
        bool IsInNeighborhood(IVehicle other, float minDistance, float maxDistance, float cosMaxAngle);
        /// <summary>
        /// Returns a steering vector for seeking out a specific target.
        /// 
        /// ConsiderVelocity true indicates that the vehicle should
        /// use predictive seek, where your vehicle will try and meet
        /// up with the target along a linear velocity vector.
        /// 
        /// Normal seeking will simply head at the "target" with no
        /// mind for where the target has been or will be.  Normal seeking
        /// is also far more jerky -- if that's an effect that you are 
        /// trying to achieve in your AI.
        /// </summary>
        /// <param name="target"></param>
        /// <param name="considerVelocity"></param>
        /// <returns>Vector3</returns>
        Vector3 GetSeekVector(Vector3 target, bool considerVelocity);
        /// <summary>
        /// Simplified method for normal seeking.
        /// 
        /// Normal seeking will simply head at the "target" with no
        /// mind for where the target has been or will be.  Normal seeking
        /// is also far more jerky -- if that's an effect that you are 
        /// trying to achieve in your AI.
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        Vector3 GetSeekVector(Vector3 target);
        /// <summary>
        /// Determines a seek vector target based on a target speed.  Useful for follow
        /// scripts with a piecewise AI implementation.
        /// </summary>
        /// <param name="targetSpeed"></param>
        /// <returns>Vector3</returns>
        Vector3 GetTargetSpeedVector(float targetSpeed);

        /// <summary>
        /// Predicts the nearest approach time for UnityVehicle against "other".
        /// 
        /// This means the two objects will be at their closest to one another in
        /// a linear velocity scenario.  Often called "time to closest approach."
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        float PredictNearestApproachTime(IVehicle other);

        /// <summary>
        /// Computes the nearest approach time for this vehicle against "other".
        /// </summary>
        /// <param name="other"></param>
        /// <param name="time"></param>
        /// <param name="ourPosition"></param>
        /// <param name="hisPosition"></param>
        /// <returns></returns>
        float ComputeNearestApproachPositions(IVehicle other, float time, out Vector3 ourPosition, out Vector3 hisPosition);
        /// <summary>
        /// This overload takes the speed and forward direction to assume for this vehicle as
        /// arguments. As with the shorter overload, both out positions must be assigned by every
        /// implementation before it returns.
        /// </summary>
        float ComputeNearestApproachPositions(IVehicle other, float time, out Vector3 ourPosition, out Vector3 hisPosition,
            float ourSpeed, Vector3 ourForward);
    }

    /// <summary>
    /// Provides a public ISteering property for steering based on surface informatio -- 
    /// used in terrain-based steering such as banked flying.
    /// </summary>
    public interface ISteering {
        /// <summary>
        /// Force being exerted on the surface in Cartesian X, Y, and Z.
        /// </summary>
        Vector3 Force { get; }
        /// <summary>
        /// Event for arrival -- sends out an Arrival Event for a seeking vehicle.
        /// </summary>
        SteeringEventHandler<IVehicle> OnArrival { get; set; }
        /// <summary>
        /// Read-only, so callers can check whether arrival was reported but can't reset the flag
        /// through this interface.
        /// </summary>
        bool ReportedArrival { get; }
        /// <summary>
        /// Returns the force being applied to the surface after being weighed.
        /// </summary>
        Vector3 WeighedForce { get; }
        Tick Tick { get; }
        IVehicle Vehicle { get; }
        /// <summary>
        /// Weight is the one settable number here, and WeighedForce is documented as Force after
        /// weighing, so Weight is the factor between the two.
        /// </summary>
        float Weight { get; set; }

    }

    /// <summary>
    /// Allows for maping surface recognition and hining.
    /// 
    /// Useful in flying, boating and other vehicle modeling.
    /// </summary>
    public interface ISurface
    {
        /// <summary>
        /// Both positions are passed by ref, so the caller must assign the variables before
        /// calling. AnalyzePoint also returns a bool, while MapPointToSurface returns nothing.
        /// </summary>
        bool AnalyzePoint(Vector3 point, ref Vector3 onSurface, ref Vector3 normal);
        void MapPointToSurface(Vector3 point, ref Vector3 onSurface, ref Vector3 normal);
    }

    /// <summary>
    /// Provides an interface that sends movement onward to all value scripts.
    /// </summary>
    public interface ITick {
        /// <summary>
        /// ISteering declares an identical Tick property but doesn't inherit ITick, so a steering
        /// counts as an ITick only if its class also lists ITick.
        /// </summary>
        Tick Tick { get; }
    }
}
