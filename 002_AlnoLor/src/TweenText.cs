using UnityEngine;
using System;
/// <summary>
/// Tween the number shown by a label to the specified value.
/// </summary>
[RequireComponent(typeof(UIWidget))]
[AddComponentMenu("NGUI/Tween/Tween Text")]
public class TweenText : UITweener
{
    UILabel mWidget;
	/// <summary>
	/// Both default to 100 so a fresh tween holds the label steady until Begin sets real ends.
	/// </summary>
	public int from = 100;
	public int to = 100;
	/// <summary>
	/// Cached version of GetComponent<UILabel>(), just in case.
	/// </summary>

    public UILabel cachedWidget
    {
        get
        {
            // Caches the label on first use; the widget must be a UILabel holding an integer text.
            if (mWidget == null) mWidget = GetComponent<UILabel>();
            return mWidget;
        }
    }

	/// <summary>
	/// Tween's current value.
	/// </summary>

	[System.Obsolete("Use 'value' instead")]
	public int num { get { return this.value; } set { this.value = value; } }

	/// <summary>
	/// Tween's current value.
	/// </summary>

	public int value { get { return Convert.ToInt32(cachedWidget.text); } set { cachedWidget.text = value.ToString(); } }

	/// <summary>
	/// Interpolate and update the label's number.
	/// </summary>

	protected override void OnUpdate (float factor, bool isFinished) { value = Mathf.RoundToInt(from * (1f - factor) + to * factor); }

	/// <summary>
	/// Start the tweening operation.
	/// </summary>

	static public TweenText Begin (UILabel widget, float duration, int num)
	{
		TweenText comp = UITweener.Begin<TweenText>(widget.gameObject, duration);
		// Starts from whatever number the label shows now, so a restarted tween continues from its
		// midpoint.
		comp.from = Convert.ToInt32(widget.text);
		comp.to = num;

		// A zero or negative duration jumps straight to the end value and stops the tweener.
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}

	[ContextMenu("Set 'From' to current value")]
	public void SetStartToCurrentValue () { from = value; }

	[ContextMenu("Set 'To' to current value")]
	public void SetEndToCurrentValue () { to = value; }

	[ContextMenu("Assume value of 'From'")]
	void SetCurrentValueToStart () { value = from; }

	[ContextMenu("Assume value of 'To'")]
	void SetCurrentValueToEnd () { value = to; }
}
