/*
 * Holds the references for one side of the shelf upgrade comparison; MarketUpgradepanel fills them
 * in.
 */
using UnityEngine;

public class MarketUpgradeItem : MonoBehaviour
{
	public GameObject unLevelParent;
	public GameObject upLevelParent;
	public UISprite unLevelIcon;
	public UISprite upLevelIcon;
	public UILabel levelLabel;
	public UILabel restockNumLabel;
	public UILabel shelfNameLabel;


	void Start()
	{
	   
	}

}
