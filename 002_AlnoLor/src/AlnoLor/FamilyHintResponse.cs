/*
 * Reads a language key and looks up its text. After a 0.2 s delay it shows that text in
 * FamilyNetTip and resets the market HUD tween 2 s later.
 */
namespace AlnoLor
{
    using DalsaVan;
    using LTFamily;
    using LTNet;
    using System;

    public class FamilyHintResponse : Response
    {
        public IData content;

        public override void Deserialize(DataStream reader)
        {
            string s = reader.ReadString16();
            s = LanguageConfManager.Instance.GetLanguageStrByKey(s);
            CoroutineHelper.StartYieldWaitSecondsCallback(0.2f, new System.Action(() =>
            {
                FamilyNetTip.ShowTip(true, s);
                CoroutineHelper.StartYieldWaitSecondsCallback(2f, new System.Action(() =>
                {
                    MarketHudTween.RaiseReset(HUDTweenType.disperse, null);
                }));
            }));
            // This check runs at once, before the delayed tip appears; one fixed message text
            // hides the red-packet title.
            if ((!string.IsNullOrEmpty(s) && s.Equals("当前红包已经消失")) && (FamilyChatScript.instance != null))
            {
                FamilyChatScript.instance.redPacketTitle.SetActive(false);
            }
        }
    }
}
