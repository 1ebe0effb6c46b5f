/*
 * Adds the robot pay dialog under root once for this component. With local time this happens at
 * once; otherwise it waits for a heartbeat reply whose status is 1. The page log is sent on every
 * enable.
 */
using LitJson;
using UnityEngine;

public class WelfareRobot : MonoBehaviour
{
	public GameObject robotPayDialog;

	public GameObject root;

	private bool isInit;

	private void OnEnable()
	{
		if (!this.isInit)
		{
			// Runs on every enable until Init succeeds, so a failed heartbeat lets the next enable
			// try again.
			WelfareGiftManager.Instance.ViewRobot = true;
			SVEngineNotifications.RaiseAlertManagerUpdate();
			if (GameCenter.Instance.UseLocalTime)
			{
				this.Init();
			}
			else
			{
				CustomRequest.Instance.HeartBeat(delegate(int state, string msg, string resultStr)
				{
					if (state == 1)
					{
						int num = (int)JsonMapper.ToObject(resultStr)["status"];
						if (num != 1)
						{
							return;
						}
						this.Init();
					}
				});
			}
		}
		LogAnalyticsManager.instance.SendShowPageLog(1031, false);
	}

	private void Init()
	{
		this.isInit = true;
		NGUITools.AddChild(this.root, this.robotPayDialog);
	}

	private void Start()
	{
	}
}
