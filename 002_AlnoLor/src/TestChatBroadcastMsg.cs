/*
 * Test payload that always writes the fixed values 4, 5 and "6". Deserialize reads two Int32
 * values and a String16 into locals and keeps none of them.
 */
using LTNet;

public class TestChatBroadcastMsg : IData
{
	public TestChatBroadcastMsg()
	{

	}

	public void Serialize(DataStream writer)
	{
		writer.WriteSInt32(4);
		writer.WriteSInt32(5);
		writer.WriteString16("6");
	}

	public void Deserialize(DataStream reader)
	{
		int localId = reader.ReadInt32();
		int remoteId = reader.ReadInt32();
		string content = reader.ReadString16();
	}
}
