// Stand-in for the Pathfinding plug-in. BuyerMoveState.cs imports its namespace and calls nothing
// in it: the test shopper finds and follows its waypoints itself (BuyerMoveState.SelectNode/Move).
// This type only makes the namespace exist.
namespace Pathfinding
{
    internal static class Pathfinding
    {
    }
}
