/*
 * Forwards wallet animation events to the owning buyer. Open triggers the buyer's coin-collect
 * animation, close triggers its energy/prise animation, and GetPosition returns the wallet
 * sprite's world position.
 */
using UnityEngine;

public class MarketNpcWallet : MonoBehaviour
{
#region variable
    public Animation Anim;
    public MarketNpcBuyer belongNpc;
    public UISprite walletSprite;
#endregion
#region private function
    // Use this for initialization
    void Start()
    {
        // Falls back to the Animation on the same GameObject when none is assigned in the
        // inspector.
        if (Anim == null)
        {
            Anim = GetComponent<Animation>();
        }
    }
#endregion
#region public function
    public void PlayWalletOpenAnim()
    {
        belongNpc.PlayCollectCoinAnim();
    }

    public void PlayWalletCloseAnim()
    {
        belongNpc.PlayCollectEnergy_PriseAnim();
    }

    public Vector3 GetPosition()
    {
        return this.walletSprite.transform.position;
    }
#endregion
}
