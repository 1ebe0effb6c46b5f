/*
 * Shows an NPC's speech bubble and icon. ShowTip sets the text and sizes the background to the
 * label plus padding; ShowIcon swaps the sprite and draws it at 60% of its first-seen scale.
 */
using UnityEngine;
using DalsaVan;

public class MarketNpcBubble : MonoBehaviour {
	public UISprite bg;
	public UILabel desc;
	public UISprite sprite;
	public UISprite jiantou;
	/// <summary>
	/// Caches the icon's scale from the first ShowIcon call, so repeated calls never shrink it
	/// further.
	/// </summary>
	private Vector3? iconScale;

	public void ShowTip(string str,bool show = true){
		desc.text = str;
		Vector3 vs = bg.transform.localScale;
		// The padding is 20 across and 10 down: a 100x30 label gives a 120x40 background.
		Vector2 size = MarketTools.GetUILabelSize(desc);
		vs.x = size.x + 20;
		vs.y = size.y + 10;
		bg.transform.localScale = vs;
		desc.gameObject.SetActive (show);
		bg.gameObject.SetActive (show);
		if (jiantou != null) {
			jiantou.gameObject.SetActive(show);
		}
	}
	public void ShowIcon(string spriteName,bool show = true){
		if (iconScale == null) iconScale = sprite.transform.localScale;
		sprite.transform.localScale = iconScale.Value;
		sprite.SetSprite (spriteName, false, true);
		sprite.gameObject.SetActive (show);
		// Runs after the reset to the cached scale, so the icon always ends at 0.6 of its
		// first-seen size.
		sprite.transform.localScale = sprite.transform.localScale * 0.6f;
	}
	void Start () {
	
	}
}
