/*
 * Passes the reply stream to the park system manager, then calls any waiting tip callback with 650
 * and closes the tip.
 */
using AlnoLor;
using LTFamily;
using UnityEngine;

namespace AlnoLor
{
	public class MarketParkLotsResponse : LTNet.Response
	{
		public MarketParkLotsResponse()
		{
		}

		public override void Deserialize(LTNet.DataStream reader)
		{
			DalsaVan.Singleton<ParkSystemManager>.Instance.UpdateParksMsg(reader);
            if (FamilyNetTip.instance != null && FamilyNetTip.instance.finishCallback != null)
            {
                FamilyNetTip.instance.finishCallback(650);
            }
			// Runs even when no tip instance or callback exists.
			FamilyNetTip.Close();
		}

	}
}
