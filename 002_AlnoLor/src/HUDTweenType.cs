/// <summary>
/// Which HUD elements a HUD tween moves; disperse moves the HUD out of the way of a dialog.
/// </summary>
public enum HUDTweenType
{
    disperse,
}
