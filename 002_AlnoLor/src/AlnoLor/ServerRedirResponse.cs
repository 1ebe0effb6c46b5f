/*
 * Reads a redirect target after the base response fields: an Int32 port, then a String8 host. Both
 * are exposed through the getters, which return null and 0 until Deserialize runs.
 */
using LTNet;
using AlnoLor;

namespace AlnoLor
{
	public class ServerRedirResponse : LTNet.Response
	{
		private string mRedirHost;
		private int mRedirPort;
		
		public ServerRedirResponse()
		{
		}

		public string GetRedirHost()
		{
			return mRedirHost;
		}
		
		public int GetRedirPort()
		{
			return mRedirPort;
		}

		public override void Deserialize (LTNet.DataStream reader) 
		{
			base.Deserialize(reader);
			
			mRedirPort = reader.ReadInt32();
			mRedirHost = reader.ReadString8();
		}
	}
}
