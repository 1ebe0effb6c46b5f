/// <summary>
/// Writes the id, three string lists and a string-to-string map into the ProtoUIManagerData with
/// the same id, converting each from its single-string form with the base helpers; missing records
/// are skipped.
/// </summary>
public class ProtoUIManagerDataOverride : ProtoOverride
{
    public string id = string.Empty;
    public string alphaSplittedAtlases = string.Empty;
    public string atlasPrefabs = string.Empty;
    public string dialogPrefabs = string.Empty;
    public string prefabNameFromComponentType = string.Empty;
    public override void Override()
    {
        ProtoUIManagerData proto = SVProtoDatabase.GetDataByTypeAndId<ProtoUIManagerData>(this.id);
        if (proto != null)
        {
            proto.id = this.id;
            proto.alphaSplittedAtlases = CreateStringArrayWithString(this.alphaSplittedAtlases);
            proto.atlasPrefabs = CreateStringArrayWithString(this.atlasPrefabs);
            proto.dialogPrefabs = CreateStringArrayWithString(this.dialogPrefabs);
            // Parsed into a dictionary with string keys and string values.
            proto.prefabNameFromComponentType = CreateDic<string, string>(this.prefabNameFromComponentType);
        }
    }
}
