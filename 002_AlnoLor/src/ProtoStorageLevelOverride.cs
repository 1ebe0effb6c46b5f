/*
 * Keeps editable values for a ProtoStorageLevel, with its FarmStorageType stored as the enum name,
 * and writes them back into the record with the same id, parsing the type and turning upgradeCosts
 * into a pair array.
 */
using System.Reflection;

public class ProtoStorageLevelOverride : ProtoOverride
{
    public string id = string.Empty;
    public int level = 0;
    public int totalItems = 0;
    public string type = string.Empty;
    public string upgradeCosts = string.Empty;
    protected override void HandleCustomType(ProtoMemberEntry entry, FieldInfo fInfo)
    {
        if (entry.mValue == null)
        {
            return;
        }

        if (entry.mType == typeof(FarmStorageType))
        {
            this.type = entry.mValue.ToString();
        }
    }
    public override void Override()
    {
        ProtoStorageLevel proto = SVProtoDatabase.GetDataByTypeAndId<ProtoStorageLevel>(this.id);
        // An id missing from SVProtoDatabase is left alone; no record is created.
        if (proto != null)
        {
            proto.id = this.id;
            proto.level = this.level;
            proto.totalItems = this.totalItems;
            proto.type = this.CreateEnum<FarmStorageType>(this.type);
            proto.upgradeCosts = CreatePairArray(this.upgradeCosts);
        }
    }
}
