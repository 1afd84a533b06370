/*
 * Declares an empty subclass of FF_FullRoadObstacle, adding no fields or methods.
 */
using UnityEngine;

public class FF_RoadBlockObstacle : FF_FullRoadObstacle {

}
