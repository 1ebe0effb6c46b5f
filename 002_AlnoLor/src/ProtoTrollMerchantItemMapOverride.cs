/// <summary>
/// Writes the id, merchant id and two string lists into the ProtoTrollMerchantItemMap with the same
/// id, if that record exists.
/// </summary>
public class ProtoTrollMerchantItemMapOverride : ProtoOverride
{
    public string id = string.Empty;
    public string ingredients = string.Empty;
    public string merchantId = string.Empty;
    public string trollofferitems = string.Empty;
    public override void Override()
    {
        ProtoTrollMerchantItemMap proto = SVProtoDatabase.GetDataByTypeAndId<ProtoTrollMerchantItemMap>(this.id);
        if (proto != null)
        {
            proto.id = this.id;
            // ingredients and trollofferitems share the same single-string-to-array conversion.
            proto.ingredients = CreateStringArrayWithString(this.ingredients);
            proto.merchantId = this.merchantId;
            proto.trollofferitems = CreateStringArrayWithString(this.trollofferitems);
        }
    }
}
