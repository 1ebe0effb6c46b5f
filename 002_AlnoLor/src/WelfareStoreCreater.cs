/*
 * Rebuilds the store panel whenever the object is enabled: it clears root, instantiates
 * storePrefab under it, initialises the panel with type, and logs a page view for the Gem and Cash
 * types.
 */
using System;
using UnityEngine;

public class WelfareStoreCreater : MonoBehaviour
{
	public GameObject root;

	public GameObject storePrefab;

	public storeType type;

	public void OnEnable()
	{
		this.clearChild();
		GameObject gameObject = NGUITools.AddChild(this.root, this.storePrefab);
		WelfareStorePanel component = gameObject.GetComponent<WelfareStorePanel>();
		component.Init(this.type);
		if (this.type == storeType.Gem)
		{
			LogAnalyticsManager.instance.SendShowPageLog(2014, true);
		}
		else if (this.type == storeType.Cash)
		{
			LogAnalyticsManager.instance.SendShowPageLog(2015, true);
		}
	}

	private void clearChild()
	{
		// Destroy is deferred until the end of the frame, so childCount stays the same while the
		// loop walks every index.
		if (this.root.transform.childCount > 0)
		{
			for (int i = 0; i < this.root.transform.childCount; i++)
			{
				UnityEngine.Object.Destroy(this.root.transform.GetChild(i).gameObject);
			}
		}
	}
}
