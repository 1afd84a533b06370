/*
 * Declares FF_ResizableObstacle as an FF_BlockableObstacle subclass with no members of its own.
 */
using UnityEngine;

public class FF_ResizableObstacle : FF_BlockableObstacle {

}
