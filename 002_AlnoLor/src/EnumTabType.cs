/// <summary>
/// The tabs of the welfare dialog, in the order of WelfareDialog.arrTabs; None leaves the choice to
/// WelfareDialog.Init.
/// </summary>
public enum EnumTabType
{
    None = -1,
    Month,
    Robot,
    GrowUp,
    FreshMan,
}
