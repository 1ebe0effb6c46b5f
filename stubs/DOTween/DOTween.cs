// Stand-in for the DOTween tween plug-in (DG.Tweening). Two of the game's files import its namespace
// and call nothing from it, so the namespace is all there is.
namespace DG.Tweening
{
    public static class DOTween
    {
    }
}
