using UnityEngine;

/// <summary>停车详情: who parked in a lot, which car, and what the lot has earned from it.</summary>
public class MarketCarInParkDetails : MonoBehaviour
{
    public UILabel lblOwner;
    public UILabel lblEarnings;
    public UISprite carIcon;

    public void SetUp(Park park, ParkOwner owner)
    {
        if (park == null) return;
        if (lblOwner != null) lblOwner.text = park.carUserName;
        // What the lot has earned its owner so far (the share the car's owner pays at the end).
        if (park.car != null) park.earnings = park.GetParkEarn((int)(SVTime.ServerTimeUnix() - park.car.parkTimeStart));
        if (lblEarnings != null) lblEarnings.text = park.earnings.ToString();
        if (carIcon != null && park.car != null)
        {
            CarConf conf = MarketConfManager.instance.marketCars.Find(v => v.id == park.car.id && v.level == park.car.level);
            if (conf != null) carIcon.spriteName = conf.image;
        }
    }

    void OnClose()
    {
        SVUIManager.Instance.CloseDialog(gameObject);
    }
}
