/*
 * Blockable obstacle subtype that adds no members of its own.
 */
using UnityEngine;

public class FF_FullRoadObstacle : FF_BlockableObstacle {


}
