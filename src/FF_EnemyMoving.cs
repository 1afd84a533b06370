// Provide moving enemy AI.

using UnityEngine;

public class FF_EnemyMoving : FF_EnemyBase
{
    protected override void Start()
    {
        base.Start();
        m_type = FF_EnemyType.MOVING;
        // Moving enemies never skirt obstacles; the type is set after the base Start.
        SetSkirtObstacles(false);
    }
}
