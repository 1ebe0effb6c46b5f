/// <summary>
/// Copies id, loot table id and prefab into the ProtoTreasureChest with the same id; nothing
/// happens when the database has no record for that id.
/// </summary>
public class ProtoTreasureChestOverride : ProtoOverride
{
    public string id = string.Empty;
    public string lootTableId = string.Empty;
    public string prefab = string.Empty;
    public override void Override()
    {
        ProtoTreasureChest proto = SVProtoDatabase.GetDataByTypeAndId<ProtoTreasureChest>(this.id);
        if (proto != null)
        {
            proto.id = this.id;
            proto.lootTableId = this.lootTableId;
            proto.prefab = this.prefab;
        }
    }
}
