// Stand-in for NGUI's widgets (UIWidget, UILabel, UISprite, UIAtlas, UIFont, UIInput, UICheckbox,
// UIButton, UISlider, UIScrollBar): they keep the state the game sets and reads and draw nothing.
// As in NGUI 2, a widget's size is its transform's localScale (a label's is its relativeSize times it).
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;

    public float alpha
    {
        get { return color.a; }
        set { Color c = color; c.a = value; color = c; }
    }

    /// <summary>Size in units of the transform's scale.</summary>
    public virtual Vector2 relativeSize { get { return Vector2.one; } }

    public virtual void MakePixelPerfect() { }
}

/// <summary>A font the labels print with; it holds no glyphs here.</summary>
public class UIFont : MonoBehaviour
{
}

public class UILabel : UIWidget
{
    [SerializeField] string mText = "";
    public UIFont font;

    public string text
    {
        get { return mText; }
        set { mText = value ?? ""; }
    }

    /// <summary>The printed size in line heights: a character is counted half a line wide.</summary>
    public override Vector2 relativeSize
    {
        get
        {
            string[] lines = mText.Split('\n');
            int longest = 0;
            foreach (string line in lines) longest = Mathf.Max(longest, line.Length);
            return new Vector2(longest * 0.5f, lines.Length);
        }
    }
}

public class UIAtlas : MonoBehaviour
{
    [System.Serializable]
    public class Sprite
    {
        public string name;
        public Rect outer;
    }

    public List<Sprite> spriteList = new List<Sprite>();

    public Sprite GetSprite(string name)
    {
        foreach (Sprite s in spriteList)
            if (s.name == name) return s;
        return null;
    }
}

public class UISprite : UIWidget
{
    public UIAtlas atlas;
    public string spriteName;
    [SerializeField] float mFillAmount = 1f;

    public float fillAmount
    {
        get { return mFillAmount; }
        set { mFillAmount = Mathf.Clamp01(value); }
    }

    public UIAtlas.Sprite GetAtlasSprite()
    {
        return atlas != null ? atlas.GetSprite(spriteName) : null;
    }

    /// <summary>Scales the sprite to its size in the atlas.</summary>
    public override void MakePixelPerfect()
    {
        UIAtlas.Sprite s = GetAtlasSprite();
        if (s == null) return;
        transform.localScale = new Vector3(s.outer.width, s.outer.height, 1f);
    }
}

public class UIInput : MonoBehaviour
{
    [SerializeField] string mText = "";

    public string text
    {
        get { return mText; }
        set { mText = value ?? ""; }
    }

    /// <summary>Typed characters, as UICamera hands them to the selected input: added at the end.</summary>
    void OnInput(string input) { mText += input; }
}

public class UICheckbox : MonoBehaviour
{
    public bool isChecked;

    void OnClick() { isChecked = !isChecked; }
}

public class UIButton : MonoBehaviour
{
}

public class UISlider : MonoBehaviour
{
    public delegate void OnValueChange(float val);

    public Transform foreground;
    public int numberOfSteps;
    public OnValueChange onValueChange;
    [SerializeField] float rawValue = 1f;

    /// <summary>The value 0..1, snapped to numberOfSteps when there are more than one; a change is reported to onValueChange.</summary>
    public float sliderValue
    {
        get
        {
            if (numberOfSteps > 1) return Mathf.Round(rawValue * (numberOfSteps - 1)) / (numberOfSteps - 1);
            return rawValue;
        }
        set
        {
            float before = sliderValue;
            rawValue = Mathf.Clamp01(value);
            if (sliderValue != before && onValueChange != null) onValueChange(sliderValue);
        }
    }
}

public class UIScrollBar : MonoBehaviour
{
    [SerializeField] float mScroll;

    public float scrollValue
    {
        get { return mScroll; }
        set { mScroll = Mathf.Clamp01(value); }
    }
}
