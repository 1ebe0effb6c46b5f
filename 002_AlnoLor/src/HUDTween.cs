/// <summary>
/// A HUD element that moves aside when a dialog opens; the same element as MarketHudTween, so
/// RaiseTween and RaiseReset reach the same MarketHUDTweenManager.
/// </summary>
public class HUDTween : MarketHudTween
{
}
