using LitJson;
using UnityEngine;

/// <summary>
/// 空闲车辆: a car of the player's garage in the park-here list; tapping it parks the car in the
/// chosen lot of the market being visited.
/// </summary>
public class MarketCarIdleItem : MonoBehaviour
{
    public UISprite icon;
    public UILabel lblLevel;

    MarketCarsIdlePanel parent;
    Car car;
    Park park;

    public void SetUp(MarketCarsIdlePanel parent, Car car, Park park)
    {
        this.parent = parent;
        this.car = car;
        this.park = park;
        CarConf conf = MarketConfManager.instance.marketCars.Find(v => v.id == car.id && v.level == car.level);
        if (icon != null && conf != null) icon.spriteName = conf.image;
        if (lblLevel != null) lblLevel.text = car.level.ToString();
    }

    void OnClick()
    {
        string owner = MarketHud.isVisitMode ? ParkSystemManager.Instance.FriendUid.ToString() : SocialNet.UserID.ToString();
        CustomRequest.Instance.ParkCar(owner, car.id.ToString(), car.buyTime.ToString(), park.id.ToString(), (int state, string msg, string resultStr) =>
        {
            if (state != 1) return;
            if ((int)JsonMapper.ToObject(resultStr)["status"] != 1) return;
            // The garage as the server now holds it: this car parked, since when and where.
            ParkSystemManager.DisposeGetCars(state, msg, resultStr);
            MarketNotifications.RaiseParkDataChange(ParkSystemManager.Instance.FriendUid);
            parent.Close(true);
        });
    }
}
