/// <summary>
/// Four behavior states an enemy can be in, from idle through moving and attacking to driving off.
/// </summary>
public enum EnemyState
{
    IDLE,
    MOVE,
    ATTACK,
    DRIVE_OFF
}
