/*
 * Holds editable copies of a ProtoSound's fields, with its group kept as the enum name, and writes
 * them into SVProtoDatabase under id. Unlike the other override lookups, Override creates and
 * registers a new ProtoSound when none exists for the id.
 */
using System.Reflection;

public class ProtoSoundOverride : ProtoOverride
{
	public string id = string.Empty;
    public string group = string.Empty;
    public bool forceStinger = false;
    public string soundFiles = string.Empty;
    public bool is3D = false;
    public bool loop = false;
    public float volume = 0F;
    protected override void HandleCustomType(ProtoMemberEntry entry, FieldInfo fInfo)
    {
        if (entry.mValue == null)
        {
            return;
        }

        // Only ProtoSoundGroup members are captured, as enum names; null values and other types
        // are ignored.
        if (entry.mType == typeof(ProtoSoundGroup))
        {
            this.group = entry.mValue.ToString();
        }
    }
    public override void Override()
    {
        ProtoSound proto = SVProtoDatabase.GetDataByTypeAndId<ProtoSound>(this.id);
        if (proto == null)
        {
            proto = new ProtoSound();
            SVProtoDatabase.instance.datas[this.id] = proto;
        }
        proto.id = this.id;
        proto.forceStinger = this.forceStinger;
        proto.group = this.CreateEnum<ProtoSoundGroup>(this.group);
        proto.is3D = this.is3D;
        proto.loop = this.loop;
        proto.soundFiles = CreateStringArrayWithString(this.soundFiles);
        proto.volume = this.volume;
    }
}
