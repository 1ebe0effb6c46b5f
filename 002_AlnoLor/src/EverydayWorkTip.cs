/*
 * Shows an alert badge while any daily task reward is still unclaimed. It checks once at Start and
 * again on every task-done or reward-claimed event from the manager.
 */
using UnityEngine;

public class EverydayWorkTip : MonoBehaviour {

    public GameObject _alertBadge;

    void AutoUpdate()
    {
        bool canGetRwd = false;
        if (_alertBadge != null)
        {
			foreach (var v in EverydayWorkManager.instance.taskData.tasksRwdGet)
			{
				// A value of 0 counts as unclaimed; the first one found turns the badge on.
				if (v.Value == 0)
				{
					canGetRwd = true;
					break;
				}
			}
            _alertBadge.SetActive(canGetRwd);
        }
    }

    void OnDestroy()
    {
        EverydayWorkManager.instance.OnWorkItemDoneEvent -= OnTaskDone;
        EverydayWorkManager.instance.OnWorkRewardGetEvent -= OnRwdGet;
    }

    void Start () {
        EverydayWorkManager.instance.OnWorkItemDoneEvent += OnTaskDone;
        EverydayWorkManager.instance.OnWorkRewardGetEvent += OnRwdGet;
        AutoUpdate();
    }

    void OnRwdGet(int obj)
    {
        AutoUpdate();
    }

    void OnTaskDone(EverydayWorkManager.EverydayWorkType obj)
    {
        AutoUpdate();
    }
}
