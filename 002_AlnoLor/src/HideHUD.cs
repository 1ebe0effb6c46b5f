/*
 * Proto-action step that hides the whole HUD, with no exception, and completes at once.
 */
using UnityEngine;

public class HideHUD : SVProtoActionController
{
    public string hud;

    public HideHUD(SVProtoAction data)
        : base(data)
    {
        hud = data.param1;
    }

    public override void Start()
    {
        GameProtoActions.ToggleHUD(visible: false, exception: null);
        _isComplete = true;
    }
}
