/*
 * Shows a badge with the count from ParkSystemManager's GetCarArriveMaxTime while the parking
 * system is unlocked, and hides it otherwise. The badge is refreshed on Start, on each car data
 * change and after saved entities finish loading.
 */
using UnityEngine;

using DalsaVan;
using LitJson;

public class CarsTips : MonoBehaviour {
	public GameObject objAlert;
	public UILabel lblCount;

	void Start () {
		MarketNotifications.CarDataChange += updateMsg;
		// Checked again once the save's praise level has loaded (the parking system opens at level 8).
		SVEntityChunkManager.LoadAddedEntitiesComplete += updateMsg;

		updateMsg ();
	}

	void updateMsg(){
		if(MarketConst.ParkSysUnlock)
		{
			// A server heartbeat is sent one frame later. The badge count is read a frame after
			// that.
			CoroutineHelper.StartYieldWaitFramesCallback (1, delegate {
				CustomRequest.Instance.HeartBeat (delegate(int state, string msg, string resultStr) {
					if (state == 1) {
						int status = (int)JsonMapper.ToObject (resultStr) ["status"];
						if (status != 1)
							return;
					}
				});
			});
			
			CoroutineHelper.StartYieldWaitFramesCallback (2,delegate{
				int count = ParkSystemManager.Instance.GetCarArriveMaxTime();
				if (count > 0) {
					objAlert.SetActive (true);
					lblCount.text = count + "";
				} else
					objAlert.SetActive (false);
			});
		}
		else
		{
			objAlert.SetActive(false);
		}
	}

	/// <summary>
	/// Both events are reached through their types. Without removing the handlers here, they would
	/// keep calling updateMsg on a destroyed component.
	/// </summary>
	void OnDestroy(){
		MarketNotifications.CarDataChange -= updateMsg;
		SVEntityChunkManager.LoadAddedEntitiesComplete -= updateMsg;
	}
}
