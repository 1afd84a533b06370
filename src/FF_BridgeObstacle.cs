/*
 * Full-road obstacle subtype with no members beyond FF_FullRoadObstacle.
 */
using UnityEngine;

public class FF_BridgeObstacle : FF_FullRoadObstacle 
{

}
