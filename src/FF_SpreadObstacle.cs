/*
 * Declares a memberless FF_MovableObstacle subclass, which the factory attaches to barriers, cars
 * and containers.
 */
using UnityEngine;

public class FF_SpreadObstacle : FF_MovableObstacle {

}
