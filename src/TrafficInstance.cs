using System;

using UnityEngine;

using UnitySteer.Behaviors;
using UnitySteer.Helpers;
using UnitySteer.VehicleComponents;

/// <summary>
/// Stores information to tell traffic controllers whether or not instances of
/// vehicles can be switched at will.
/// </summary>
public class TrafficInstance
{
    [Flags]
    public enum StateFlag
    {
        None = 0,
        Usable = (1 << 0),
        InsideWindow = (1 << 1),
        Stopped = (1 << 2)

        // Edit in TrafficInstance.ToString if you need to add to this
    }

    /// <summary>
    /// Holds which lane index this traffic instance was placed at, useful since
    /// we assume lane index contiguity.
    ///
    /// NOTE: This value is always positive to ensure that the indices are
    /// loaded in strict counterclockwise order.
    /// </summary>
    public int nInitialLaneIndex = 0;

    /// <summary>
    /// Holds lane index where the instance lies on a tune line of the segment,
    /// and the input path of the bubble.
    /// </summary>
    public float fLaneIndex = 0.0f;

    /// <summary>
    /// Holds the float point index which indicates where this vehicle is along
    /// its bubble path.  Since vehicle bubbles are not loop-aware, we should
    /// not have to use modulus during updates.
    /// </summary>
    public float fBubblePathIndex = 0.0f;

    public bool m_bAreIndexInitialized = false;
    public float m_fInitLaneIndex = 0.0f;
    public float m_fInitBubblePathIndex = 0.0f;

    /// <summary>
    /// Holds a reference to the bubble that holds this traffic instance.
    /// </summary>
    public TrafficBubble bubble = null;

    /// <summary>
    /// Holds a reference to the vehicle component, as it is inside the
    /// parent's vehicle array.
    /// </summary>
    public TrafficVehicleBase vehicle = null;

    /// <summary>
    /// Holds a reference to the visual prefab, which could also contain many
    /// other traffic message receivers.
    /// </summary>
    public GameObject visual = null;

    /// <summary>
    /// Holds various flags related to the state of traffic.
    /// NOTE: These flags are casted toward int when using AND masking, so keep
    /// sizes within 32.
    /// </summary>
    public StateFlag state = StateFlag.None;

    #region Structors

    public TrafficInstance()
    {
        nameUID = "Instance_" + debugUID;
        debugUID += 1;
    }

    private static int debugUID = 0;

    #endregion

    #region Methods

    private string nameUID = string.Empty;

    public bool HasFlag(StateFlag flag)
    {
        return ((state & flag) == flag);
    }

    public void SetFlag(StateFlag flag, bool bIsOn)
    {
        if (bIsOn)
        {
            state |= flag;
        }
        else
        {
            state = (StateFlag)(((int)state) & ~((int)flag));
        }
    }

    ~TrafficInstance()
    {
        Cleanup();
    }

    public void Cleanup()
    {
        nInitialLaneIndex = 0;
        fLaneIndex = 0.0f;
        fBubblePathIndex = 0.0f;
        m_bAreIndexInitialized = false;
        m_fInitLaneIndex = 0.0f;
        m_fInitBubblePathIndex = 0.0f;
        bubble = null;
        vehicle = null;
        visual = null;
        state = StateFlag.None;
    }

    public override string ToString()
    {
        return string.Format
        (
            "[{0}] flags={5}, bubble index={1}, bubble path index={2}, vehicle={3}, visual={4}",
            nameUID,
            bubble != null ? bubble.nGlobalBubbleIndex : -1,
            fBubblePathIndex,
            vehicle,
            visual,
            state
        );
    }

    #endregion
}
