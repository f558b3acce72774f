/// <summary>
/// Goal type ids as ints, for AIGoalBase types and AIGoal_Think.IsNotPresent. Each is the value of
/// its E_GOALTYPE counterpart, so the two stay in step when that enum is renumbered.
/// </summary>
public static class AI_GOAL
{
    public const int FREE_EXPLORE       = (int)E_GOALTYPE.EXPLORE;
    public const int FOLLOW_PATH        = (int)E_GOALTYPE.FOLLOW_PATH;
    public const int TRAVERSE_EDGE      = (int)E_GOALTYPE.TRAVERSE_EDGE;
    public const int SEEK_POS           = (int)E_GOALTYPE.SEEK_TO_POSITION;
    public const int MOVE_TO_POSITION   = (int)E_GOALTYPE.MOVE_TO_POSITION;
    public const int WANDER             = (int)E_GOALTYPE.WANDER;
    public const int PICKUP_ITEM        = (int)E_GOALTYPE.PICKUP_ITEM;
    public const int ATTACK_TARGET      = (int)E_GOALTYPE.ATTACK_TARGET;
    public const int FOLLOW_TARGET      = (int)E_GOALTYPE.FOLLOW_TARGET;
    public const int BATTLE_FRONT       = (int)E_GOALTYPE.BATTLEFRONT_MOVED;
}
