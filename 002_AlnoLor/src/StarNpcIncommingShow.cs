/*
 * Fills the panel that announces a star NPC: head and name sprites, a featured good, and which of
 * the types objects is visible. The panel then hides itself after a short delay or when disabled.
 */
using UnityEngine;
using DalsaVan;

public class StarNpcIncommingShow : MonoBehaviour
{
	public UILabel Description;
	public UISprite[] headIcon;
	public UISprite[] nameIcon;
	public UISprite itemIcon;
	public UILabel itemText;
	public GameObject[] types;

	public void Setup(MarketStarNpcConf npcConfig, int targetType, MarketGoodConf good = null)
	{
		foreach (var item in headIcon)
		{
			item.atlas = SVUIManager.Instance.GetAtlasForSpriteName(npcConfig.headIcon);
			item.SetSprite(npcConfig.headIcon);
		}
		foreach (var item in nameIcon)
		{
			if (item != null)
			{
				item.atlas = SVUIManager.Instance.GetAtlasForSpriteName(npcConfig.nameIcon);
				item.SetSprite(npcConfig.nameIcon);
			}
		}
		// When no good is passed, the NPC's preferred good is shown.
		if (good == null)
		{
			good = npcConfig.preferecesItemGood;
		}
		itemText.text = good.NameForCureentLanguage();
		itemIcon.atlas = SVUIManager.Instance.GetAtlasForSpriteName(good.IconForCurrentLanguage());
		itemIcon.SetSprite(good.IconForCurrentLanguage());

		for (int i = 0; i < types.Length; i++)
		{
			// Only the object at targetType is active; an index out of range hides all of them.
			types[i].SetActive(i == targetType);
		}
	}

    public void LevelUpShowOver()
    {
        // Invoked by method name, so renaming DelayLevelUpShowOver breaks the delay.
        Invoke("DelayLevelUpShowOver", 0.3f);
    }

    void DelayLevelUpShowOver()
    {
        gameObject.SetActive(false);
    }

    public void OnDisable()
    {
        gameObject.SetActive(false);
    }
}
