/*
 * Obstacle subtype that adds nothing of its own to FF_ObstacleBase.
 */
using UnityEngine;

public class FF_BlockableObstacle : FF_ObstacleBase
{


}
