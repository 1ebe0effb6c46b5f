/*
 * Pulses a placeholder sprite with a squash-and-stretch effect until it is clicked. A click
 * registers the linked shelf with the market and starts a fade. When the sprite is fully
 * transparent, the shelf is shown with a particle effect and the placeholder hides itself. In
 * visit mode, the shelf is shown at once and clicks do nothing.
 */
using UnityEngine;

public class MarketConstructLiwu : MonoBehaviour {

    public MarketShelf constructHuojia;

    public float MaxScaleRate = 1.15f;

    public float MinScaleRate = 0.85f;

    public float PerframeChangeScale = 1f;

    bool IsExtrusion = true;

    /// <summary>
    /// Only x and y are ever written, so z stays zero in every applied scale.
    /// </summary>
    Vector3 ChangeLocalscale = Vector3.zero;

    Vector3 InitialLocalscale;
    bool Isclick;
    private void Awake()
    {
        InitialLocalscale = transform.localScale;
        if (MarketHud.isVisitMode)
        {
            constructHuojia.gameObject.SetActive(true);
            gameObject.SetActive(false);
        }
    }
    void Update()
    {
        TweenTransformScale();
    }
    void TweenTransformScale()
    {
        // The steps are per frame, not per second. With x at 1 and a step of 0.05, x goes 0.95,
        // 0.90, 0.85, then flips and grows toward 1.15.
        if (IsExtrusion)
        {
            ChangeLocalscale.x = transform.localScale.x - PerframeChangeScale;
            ChangeLocalscale.y = transform.localScale.y + PerframeChangeScale;
            transform.localScale = ChangeLocalscale;
            // The limit is the resting scale times the configured rate.
            if (transform.localScale.x <= InitialLocalscale.x * MinScaleRate)
            {
                IsExtrusion = false;
            }
        } else
        {
            ChangeLocalscale.x = transform.localScale.x + PerframeChangeScale;
            ChangeLocalscale.y = transform.localScale.y - PerframeChangeScale;
            transform.localScale = ChangeLocalscale;
            if (transform.localScale.x >= InitialLocalscale.x * MaxScaleRate)
            {
                IsExtrusion = true;
            }
        }
       // The fade runs alongside the pulse. Alpha drops by 10 per second, so a full fade takes
       // about 0.1 s.
       if (Isclick)
        {
            transform.GetComponent<UISprite>().alpha -= 10*Time.deltaTime;
            if (transform.GetComponent<UISprite>().alpha <= 0)             
            {
                constructHuojia.gameObject.SetActive(true);
                // Play returns the spawned object, so its layer and local position are set
                // afterwards.
                GameObject g = SVParticleEffectManager.Instance.Play(constructHuojia.shanXingPos, MarketHud.Instance.upgradeSpeedEffect, Vector3.zero);
                g.layer = LayerMask.NameToLayer("UI");
                g.transform.localPosition = new Vector3(0, 0, -1000);
                transform.GetComponent<UISprite>().alpha = 0;
                Isclick = false;
                gameObject.SetActive(false); 
               
            }
            
        }
       
    }
    public void Onclickliwu()
    {
        if (MarketHud.isVisitMode)
            return;
        // Snaps back to the resting scale so the fade starts from it.
        transform.localScale = InitialLocalscale;
        SuperMarket.Instance.shelfList.Add(constructHuojia);
        Isclick = true;
    }
}
