/*
 * Shows the state's name, shows the running mark from PreRuning up to but not including
 * DoneSuccess, and shows the done mark from DoneSuccess on, relying on the enum's declared order.
 */
using UnityEngine;

/// <summary>明星任务条: shows a celebrity task's state (waiting, coming, visiting, done).</summary>
public class StarNpcTaskPanelItem : MonoBehaviour
{
    public UILabel lblState;
    public GameObject running;
    public GameObject done;

    public void UpdateState(StarNpcTaskState state)
    {
        if (lblState != null) lblState.text = state.ToString();
        if (running != null) running.SetActive(state >= StarNpcTaskState.PreRuning && state < StarNpcTaskState.DoneSuccess);
        if (done != null) done.SetActive(state >= StarNpcTaskState.DoneSuccess);
    }
}
