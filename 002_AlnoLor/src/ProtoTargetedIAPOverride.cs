/*
 * Keeps a ProtoTargetedIAP's three enum fields as name strings so they can be edited, and on
 * Override parses them back into the record with the same id, if that record exists.
 */
using System.Reflection;

public class ProtoTargetedIAPOverride : ProtoOverride
{
	public string id = string.Empty;
	public string IAPType = string.Empty;
	public string category = string.Empty;
	public string tier = string.Empty;
	protected override void HandleCustomType(ProtoMemberEntry entry, FieldInfo fInfo)
    {
        if (entry.mValue == null)
        {
            return;
        }

        // Each enum member goes to its string by its declared type; null values and members of any
        // other type are ignored.
        if (entry.mType == typeof(TargetedIAPType))
        {
            this.IAPType = entry.mValue.ToString();
        }
        else if (entry.mType == typeof(PlayerPurchaseCategory))
        {
            this.category = entry.mValue.ToString();
        }
        else if (entry.mType == typeof(PlayerPurchaseTier))
        {
            this.tier = entry.mValue.ToString();
        }
    }

    public override void Override()
    {
        ProtoTargetedIAP proto = SVProtoDatabase.GetDataByTypeAndId<ProtoTargetedIAP>(this.id);
        if (proto != null)
        {
            proto.id = this.id;
            proto.IAPType = this.CreateEnum<TargetedIAPType>(this.IAPType);
            proto.category = this.CreateEnum<PlayerPurchaseCategory>(this.category);
            proto.tier = this.CreateEnum<PlayerPurchaseTier>(this.tier);
        }
    }
}
