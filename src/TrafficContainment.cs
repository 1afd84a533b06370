#region Using Directives

using System.Collections.Generic;

using UnityEngine;
using UnitySteer.Helpers;

#endregion

/// <summary>
/// A surface containment using a tuning (mapping an infinite line's x-axis) to
/// describe whether or a point lies with a boundary of width.  As long as +Z and
/// -Z lies along the >|< arrow notation below, simply treat the input path as
/// an array of points and the lane widths as its paired width value.
///
///
///     1 ===   === 2
///           *     </===
///     3 ====  ==== 4
/// </summary>
public struct TrafficContainment : ISurface
{
    #region Private Variables

    private float m_fLaneWidth;

    private IList<PathPoint> m_pathPoints;

    /// <summary>
    /// Use a float value to hold computed length of the path defined by line
    /// segments, so that we may use the custom version of Mathf.Clamp()
    /// </summary>
    private float m_fTotalPathLength;

    private Vector3 m_v3FirstPoint;

    #endregion

    #region Constructor

    public TrafficContainment
    (
        float fLaneWidth,
        IList<PathPoint> pathPoints,
        int nSegmentCount,
        Vector3 firstPoint
    )
    {
        m_fLaneWidth = fLaneWidth;
        m_pathPoints = pathPoints;
        m_fTotalPathLength = nSegmentCount;
        m_v3FirstPoint = firstPoint;
    }

    #endregion

    #region Public Methods
    
    /// <summary>
    /// Tests whether or not a point lies on a surface.  If this fails, then
    /// output values for onSurface and normal hands back a mapped/clamped input
    /// value.  Uses basic shape of an infinite line.
    /// </summary>
    public bool AnalyzePoint
    (
        Vector3 point,
        ref Vector3 onSurface,
        ref Vector3 normal
    )
    {
        return BasicShapeUtility(true, point, ref onSurface, ref normal);
    }

    /// <summary>
    /// Generate a mapped value for a point.  Used for points which is
    /// considered to be outside the boundary.
    /// </summary>
    public void MapPointToSurface
    (
        Vector3 point,
        ref Vector3 onSurface,
        ref Vector3 normal
    )
    {
        BasicShapeUtility(false, point, ref onSurface, ref normal);
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// See parent description.  Information is contained in one place to keep
    /// calculated values in one place, as the analyze function may over-ride
    /// the output mapping information if it is proved to be true.
    /// </summary>
    private bool BasicShapeUtility
    (
        bool returnMode,
        Vector3 point,
        ref Vector3 onSurface,
        ref Vector3 normal
    )
    {
        // Put the point in place and compute the exact line segment the point
        // is over.
        Vector3 v3PointOnHelixLine = point - m_v3FirstPoint;

        // Calculate a value for z-coordinate constrained in the bounds of the
        // path segment.
        float fMappedValueZ = Mathf.Clamp(v3PointOnHelixLine.z, 0.0f, m_fTotalPathLength);

        // Step 2 is to compute the half width of the corresponding road lane at
        // this point.  Here, we can drop the decimal part of the x component
        // since the point is strafed across the main lane fully one unit long.
        float fContainmentWidthRatio = 1.0f;
        int nLineFloor = (int)fMappedValueZ;

        // Worst case, assume the given input traffic height has no bounds.
        if (m_pathPoints != null)
        {
            PathPoint floorPoint = m_pathPoints[nLineFloor];
            PathPoint ceilPoint = m_pathPoints[nLineFloor + 1];
            float fStrafeOffset = fMappedValueZ - nLineFloor;
            float fWidth = (0.5f * Mathf.Lerp(floorPoint.fWidth, ceilPoint.fWidth, fStrafeOffset));
            fContainmentWidthRatio = fWidth / m_fLaneWidth;
        }

        // Use a positive number here to return the projection on the
        // right-hand-side of the line.
        float fMappedValueX = Vector3.Dot
        (
            Vector3.right,
            v3PointOnHelixLine - nLineFloor * Vector3.forward
        );

        // Check & return in regular non-plot mode
        if (returnMode == true)
        {
            if (Mathf.Abs(fMappedValueX) < fContainmentWidthRatio)
            {
                return false;
            }
        }

        // Hopefully not used but always calculated
        Vector3 v3FirstLineIntersection = fMappedValueZ * Vector3.forward + m_v3FirstPoint;
        normal = Mathf.Sign(fMappedValueX) * Vector3.left;
        onSurface = v3FirstLineIntersection - normal * fContainmentWidthRatio;
        return true;
    }

    #endregion
}
