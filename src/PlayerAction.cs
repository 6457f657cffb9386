/// <summary>
/// The six player actions, numbered 0 to 5 in declaration order.
/// </summary>
public enum PlayerAction
{
    ActionTackle,
    ActionGoalkeeperDef,
    ActionLongPass,
    ActionDribble,
    ActionHeadDef,
    ActionShoot
}
