/*
 * Obstacle subtype with no members beyond FF_ObstacleBase.
 */
using UnityEngine;

public class FF_MovableObstacle : FF_ObstacleBase {

}
