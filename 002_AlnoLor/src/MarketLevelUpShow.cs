/*
 * Popup content for truck effects. LevelUp shows the current prise level's icon, description and
 * small level; ShouQuan shows the given text. LevelUpShowOver hides the object 0.3 seconds later.
 */
using UnityEngine;
using DalsaVan;

public class MarketLevelUpShow : MonoBehaviour {

	public UISprite levelIcon;
	public UILabel labelLevel;
	public UILabel levelNum;
	public GameObject[] arrLevel;

	public GameObject levelUpContent;
	public GameObject ShouQuanContent;
	public UILabel labelShouquan;

    public void SetUp(TrucksEffectType type, string desc)
    {
        switch(type)
        {
            case TrucksEffectType.LevelUp:
                levelUpContent.SetActive(true);
			    ShouQuanContent.SetActive(false);

				int prise = SuperMarketMgr.Instance.mPrise;

                // The level is derived from the current prise, then its config is looked up. With
                // no config, the level views keep their old values.
                int priseLevel = MarketConfManager.instance.GetPriseLevel(prise);
                MarketPriseLevelConf itm = MarketConfManager.instance.GetMarketPriseLevelConfByPriseLevel(priseLevel);
                if (itm != null)
                {
				levelIcon.spriteName = itm.icon;
				labelLevel.text = itm.levelDesc;
				levelNum.text = itm.smallLevel.ToString();

				for (int i = 0; i < arrLevel.Length; i++) 
				{
					arrLevel[i].GetComponent<UISprite>().spriteName = itm.icon;
					// Only the first smallLevel marks show: with smallLevel 3 and five marks,
					// indexes 0 to 2 show and 3 to 4 hide.
					arrLevel[i].SetActive(i < itm.smallLevel ? true : false);
				}

                }

                break;
            case TrucksEffectType.ShouQuan:
                levelUpContent.SetActive(false);
			ShouQuanContent.SetActive(true);

                labelShouquan.text = desc;

                break;
        }
    }

    public void LevelUpShowOver()
    {
        base.Invoke("DelayLevelUpShowOver", 0.3f);
    }

    private void DelayLevelUpShowOver()
    {
        base.gameObject.SetActive(false);
    }
}
