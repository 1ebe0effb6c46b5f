/// <summary>
/// Holds editable copies of a ProtoWorkshop's fields and writes them into the record with the same
/// id in SVProtoDatabase. Scalars and plain strings are copied unchanged; only purchaseCosts and
/// upgradeCosts are converted, from strings into pair arrays through the base helper.
/// </summary>
public class ProtoWorkshopOverride : ProtoOverride
{
	/// <summary>
	/// Selects the record to overwrite and is also written back unchanged.
	/// </summary>
	public string id = string.Empty;
	public int blobLoadLimit = 0;
	public int buildAmount = 0;
	public string buildItem = string.Empty;
	public int constructionAccelerationCashCost = 0;
	public string constructionLoot = string.Empty;
	public int constructionSteps = 0;
	public int constructionTimeSeconds = 0;
	public string description = string.Empty;
	public int groupLimit = 0;
	public string groupName = string.Empty;
	public string icon = string.Empty;
	public int levelUnlock = 0;
	public int marketCategory = 0;
	public string marketIcon = string.Empty;
	public int marketPriority = 0;
    public int maxInstances = 0;
	public string name = string.Empty;
	public string prefab = string.Empty;
	public string purchaseCosts = string.Empty;
	public int sellPrice = 0;
    public bool showInMarket = false;
	public string spawnName = string.Empty;
    public bool suppressAvailabilityAlert = false;
	public string upgradeCosts = string.Empty;

    public override void Override()
    {
        // When the database holds no workshop with this id, nothing is applied and no record is
        // created.
        ProtoWorkshop proto = SVProtoDatabase.GetDataByTypeAndId<ProtoWorkshop>(this.id);
        if (proto != null)
        {
			proto.id = this.id;
			proto.blobLoadLimit = this.blobLoadLimit;
			proto.buildAmount = this.buildAmount;
			proto.buildItem = this.buildItem;
			proto.constructionAccelerationCashCost = this.constructionAccelerationCashCost;
			// constructionLoot stays a plain string, unlike the cost fields.
			proto.constructionLoot = this.constructionLoot;
			proto.constructionSteps = this.constructionSteps;
			proto.constructionTimeSeconds = this.constructionTimeSeconds;
			proto.description = this.description;
            proto.groupLimit = this.groupLimit;
			proto.groupName = this.groupName;
			proto.icon = this.icon;
			proto.levelUnlock = this.levelUnlock;
			proto.marketCategory = this.marketCategory;
			proto.marketIcon = this.marketIcon;
			proto.marketPriority = this.marketPriority;
            proto.maxInstances = this.maxInstances;
			proto.name = this.name;
			proto.prefab = this.prefab;
			// Both cost fields go through the same string-to-pair conversion, so both must be in
			// the form CreatePairArray accepts.
			proto.purchaseCosts = CreatePairArray(this.purchaseCosts);
			proto.sellPrice = this.sellPrice;
            proto.showInMarket = this.showInMarket;
			proto.spawnName = this.spawnName;
            proto.suppressAvailabilityAlert = this.suppressAvailabilityAlert;
			proto.upgradeCosts = CreatePairArray(this.upgradeCosts);
        }
    }
}
