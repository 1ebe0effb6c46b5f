/// <summary>The game state for moving things around: the placement state derives from it.</summary>
public class MoveState : SVGameState
{
}

/// <summary>The employees working at one shop.</summary>
public class ShopEmployee
{
}
