				using UnityEngine;
				using DalsaVan;
//NPC购买的管理器
public class MarketNpcMgr:Singleton<MarketNpcMgr>
{
	
	
}
