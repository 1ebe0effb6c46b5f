/*
 * Test payload shaped like TestChatBroadcastMsg but writing the fixed values 1, 2 and "3".
 * Deserialize consumes two Int32 values and a String16 without storing them.
 */
using System.Net.Sockets;
using UnityEngine;
using LTNet;
using AlnoLor;

/// <summary>
/// Test chat message.
/// </summary>
public class TestChatMsg : IData
{
	public TestChatMsg()
	{
		
	}
	
	public void Serialize(DataStream writer)
	{
		writer.WriteSInt32(1);
		writer.WriteSInt32(2);
		writer.WriteString16("3");
	}
	
	public void Deserialize(DataStream reader)
	{		
		int localId = reader.ReadInt32();
		int remoteId = reader.ReadInt32();
		string content = reader.ReadString16();
	}
}
