#region Using Directives

using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using UnitySteer.Behaviors;
using UnitySteer.Helpers;
using UnitySteer.VehicleComponents;

#endregion

/// <summary>
/// The most simple unit of traffic information which represents traffic
/// over a path segment.
/// </summary>
public class TrafficBubble
{
    public Vector3 v3Position = Vector3.zero;

    /// <summary>
    /// Global index for this bubble.
    /// </summary>
    public int nGlobalBubbleIndex = 0;

    /// <summary>
    /// A bubble defines a number of traffic instances along its segment's tune
    /// line.  Traffic instances might be regular vehicles or they might be road
    /// side objects like barriers or others.  Since we are working with lane
    /// offsets from path points, traffic instances within a bubble are not
    /// limited to being on tune lines.
    ///
    /// Bubbles are free to be owned by traffic squares or path segments but
    /// other than initialization time, bubbles are just a data container and
    /// never get updated.  The one exception to this rule is that traffic
    /// squares will generate new bubbles whenever the player is closing in on
    /// the square and entering a race mode.  When the race mode ends, the
    /// traffic square may nullify its bubble list, allowing the bubbles to
    /// be free from memory through garbage collection automatically.
    /// </summary>
    public IList<PathPoint> pathPoints = null;

    /// <summary>
    /// A bubble (also known as a segment's traffic lane) contain a horizontal
    /// array of vertical traffic emitters who are indexed by their lane number.
    /// The count for the first index is determined by the global constant
    /// traffic lane count for each traffic level.  There are no fixed counts for
    /// the second index (e.g. not fixed on 1 instance per lane) because the
    /// actual list of instances across the whole array are precompiled to be
    /// even numbers.  Note that unused lane indices should be null.
    ///
    /// Caution:  Traffic instances will NOT be accessed by reverse iterators,
    /// the usage generator is only able to find vehicles by forward iteration
    /// so please keep track of insertions at compile time.
    /// </summary>
    public TrafficInstance[][] trafficInstanceArrays = null;

    /// <summary>
    /// Number of lanes that are present in the path segment, usually this
    /// number should be the same across the entire map (with the exception of
    /// some cases like tunnels and construction zones).  This number is
    /// represented in terms of the number of explicitly defined scene objects
    /// present and not scene objects that are entirely optional.  Regarding
    /// lane combining, we still only define this as the maximum number of lane
    /// objects in a scene, and any necessary potential vacancy is to be
    /// determined by lane objects that are scaled parallel to a road's width.
    /// </summary>
    public int nAvailableLaneCount = 1;

    /// <summary>
    /// If this segment allows for switching to emergency vehicles, then this
    /// number represents the single lane index where emergency vehicles are to
    /// be found.
    /// </summary>
    public int nBonusTruckLaneIndex = -1;

    /// <summary>
    /// Always true at bubble initialization, this flag will be set to false
    /// when the very last bubble in the circuit is constructed that is before
    /// the race finish line.  The end race time check should begin whenever the
    /// player comes across a bubble which returns false for this flag.
    /// </summary>
    public bool bIsBubbleBeforeRaceEnd = true;

    /// <summary>
    /// Special flag to tell the controllers to use lane rules since this bubble
    /// lies within a tunnel.
    /// </summary>
    public bool bIsTunnel = false;

    /// <summary>
    /// This bubble is an obstacle which can be avoided and pursued by mobile
    /// objects.  This obstacle is not added to the global list of obstacles
    /// (the UnityEngine.Find()'ed in OnEnable) and thus will rarely get
    /// updated.
    /// </summary>
    public ISphericalObstacle obstacle = null;

    public void Cleanup()
    {
        v3Position = Vector3.zero;
        nGlobalBubbleIndex = 0;
        pathPoints = null;
        nAvailableLaneCount = 1;
        nBonusTruckLaneIndex = -1;
        bIsTunnel = false;
        obstacle = null;

        if (trafficInstanceArrays != null)
        {
            for (int i = 0; i < trafficInstanceArrays.Length; ++i)
            {
                TrafficInstance[] laneArray = trafficInstanceArrays [i];
                if (laneArray != null)
                {
                    for (int j = 0; j < laneArray.Length; ++j)
                    {
                        TrafficInstance ti = laneArray [j];
                        if (ti != null)
                        {
                            ti.Cleanup ();
                        }
                    }
                }
                trafficInstanceArrays [i] = null;
            }
        }
        trafficInstanceArrays = null;
    }
}
