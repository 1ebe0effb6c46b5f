/*
 * On Awake, sets up UIForwardEvents on this object (reusing one if present) to pass press, drag
 * and click on to the market background. The target is the open friend market's Bg, otherwise
 * MarketDragBg.instance, so those must exist when Awake runs.
 */
using UnityEngine;

public class DragForBG : MonoBehaviour {
    UIForwardEvents uievent;
    void Awake()
    {
        uievent = GetComponent<UIForwardEvents>();
        if (uievent == null)
        {
            uievent = this.gameObject.AddComponent<UIForwardEvents>();
        }
        uievent.onPress =  true;
        uievent.onDrag = true;
        uievent.onClick = true;
        if (MarketHud.Instance.friend_Market == null)
        {
            uievent.target =   MarketDragBg.instance.gameObject;
        }
		else
		{
			uievent.target = MarketHud.Instance.friend_Market.Bg.gameObject;
		}

        
       	
    }

	void Start () {
	
	}
	
	void Update () {
	
	}
}
