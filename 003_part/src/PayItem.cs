/// <summary>
/// One product of the store: its charge id, its Google Play and MI codes and prices, its shown name
/// and whether it is a monthly subscription. U3DPayConfig reads them from the pay table.
/// </summary>
public class PayItem
{
    public int chargeId;
    public string displayName;
    public string gpName;
    public float gpPrice;
    public string miName;
    public float miPrice;
    public bool isMonthly;
}
