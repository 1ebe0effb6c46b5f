// Stand-in for the SimpleJson plug-in. WeightForProbabilityHelper.cs and MarketNpcTestBuyer.cs import its
// namespace and call nothing in it; this type only makes the namespace exist. The game's JSON
// reading and writing is MiniJSON's (stubs/MiniJSON).
namespace SimpleJson
{
    internal static class SimpleJson
    {
    }
}
