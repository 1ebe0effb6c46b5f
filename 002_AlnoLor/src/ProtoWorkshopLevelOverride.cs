/// <summary>
/// Copies discounts, limit and upgrade costs into the ProtoWorkshopLevel with the same id, turning
/// the upgradeCosts string into a pair array; an unknown id changes nothing.
/// </summary>
public class ProtoWorkshopLevelOverride : ProtoOverride
{
	public string id = string.Empty;
	public float ingredientDiscount = 0;
	public int limit = 0;
	public float timeDiscount = 0;
	public string upgradeCosts = string.Empty;

    public override void Override()
    {
        ProtoWorkshopLevel proto = SVProtoDatabase.GetDataByTypeAndId<ProtoWorkshopLevel>(this.id);
        if (proto != null)
        {
            proto.id = this.id;
            proto.ingredientDiscount = this.ingredientDiscount;
            proto.limit = this.limit;
            proto.timeDiscount = this.timeDiscount;
            proto.upgradeCosts = CreatePairArray(this.upgradeCosts);
        }
    }
}
