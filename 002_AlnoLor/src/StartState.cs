/// <summary>The buyer state a restored buyer starts idle in.</summary>
public static class StartState
{
    public const BuyState Idle = BuyState.Null;
}
