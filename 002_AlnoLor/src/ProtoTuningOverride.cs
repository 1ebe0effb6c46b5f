/*
 * Mirrors a ProtoTuning as strings: HandleCustomType turns its ProtoExpression into text through
 * ProtoExpressionOverride, and Override parses that text back into a new ProtoExpression's
 * rpnStream on the record with the same id.
 */
using System.Reflection;

public class ProtoTuningOverride : ProtoOverride
{
	public string id = string.Empty;
	public string expressionValue = string.Empty;
	public string stringValue = string.Empty;

    protected override void HandleCustomType(ProtoMemberEntry entry, FieldInfo fInfo)
    {
        if (entry.mValue == null)
        {
            return;
        }

        if (entry.mType == typeof(ProtoExpression))
        {
            this.expressionValue = ProtoExpressionOverride.create((ProtoExpression)entry.mValue).ToString();
        }
    }
    
    public override void Override()
    {
        ProtoTuning proto = SVProtoDatabase.GetDataByTypeAndId<ProtoTuning>(this.id);
        if (proto != null)
        {
            proto.id = this.id;
            // A fresh expression replaces the old object, so only rpnStream carries over.
            proto.expressionValue = new ProtoExpression();
            ProtoExpressionOverride expressionOverride = ProtoExpressionOverride.create(this.expressionValue);
            proto.expressionValue.rpnStream = expressionOverride.rpnStream;
            // An empty string is stored as null.
            proto.stringValue = (this.stringValue == string.Empty) ? null : this.stringValue;
        }
    }
}
