using UnityEngine;

/// <summary>
/// A tutorial quest's step: shows the quest's bubble text (MarketConfManager.marketQuestBubbleTexts,
/// keyed by the quest id in param1, its value a language key) and waits until the player puts goods
/// on a shelf. Then the HUD that HideHUD hid comes back and the step is done.
/// </summary>
public class GuideFirstRestock : SVProtoActionController
{
    public GuideFirstRestock(SVProtoAction data)
        : base(data)
    {
    }

    public override void Start()
    {
        GuideWait.ShowText(data);
        MarketNotifications.MarketShelfRestockEnd += OnRestocked;
    }

    void OnRestocked(MarketShelf shelf)
    {
        MarketNotifications.MarketShelfRestockEnd -= OnRestocked;
        GameProtoActions.ToggleHUD(visible: true, exception: null);
        _isComplete = true;
    }
}
