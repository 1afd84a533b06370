/*
 * Declares an FF_ObstacleBase subclass that adds nothing, inheriting all its state and teardown.
 */
using UnityEngine;

public class FF_TriggerObstacle : FF_ObstacleBase
{
}
