/*
 * Wraps the car and parking-lot HTTP endpoints. Each method posts one HttpRequestSuffix endpoint
 * through WebApi.Post, with its arguments as field-name/value pairs, and hands the reply straight
 * to the caller's callback. Nothing is cached or checked here, and every argument is sent as a
 * string.
 */
using System;

/// <summary>
/// Cars and parking lots: the garage, buying and selling cars, parking in a friend's lot and
/// collecting, unlocking and upgrading the player's own lots.
/// </summary>
public class CarApi : WebApi
{
    /// <summary>
    /// One shared instance; the class keeps no state of its own.
    /// </summary>
    public static readonly CarApi Instance = new CarApi();

    public void AddCarCountLimit(Action<int, string, string> callback)
    {
        Post(HttpRequestSuffix.Car_IncreaseGarageCapacity, callback);
    }

    public void ParkLots(string uid, Action<int, string, string> callback)
    {
        Post(HttpRequestSuffix.Car_GetParkLots, callback, "target_uid", uid);
    }

    public void Cars(Action<int, string, string> callback)
    {
        // Posts Car_GetCats with no fields besides what Post adds itself.
        Post(HttpRequestSuffix.Car_GetCats, callback);
    }

    public void ParkCar(string targetUid, string carId, string buyTime, string pos, Action<int, string, string> callback)
    {
        // Each pair is a field name followed by its value, in order; a dropped value would shift
        // every later pair onto the wrong name.
        Post(HttpRequestSuffix.Car_ParkCar, callback, "target_uid", targetUid, "carId", carId, "buyTime", buyTime, "pos", pos);
    }

    public void EndPark(string targetUid, string carId, string buyTime, string pos, string earns, Action<int, string, string> callback)
    {
        // The earns argument goes out under the field name num.
        Post(HttpRequestSuffix.Car_EndPark, callback, "target_uid", targetUid, "carId", carId, "buyTime", buyTime, "pos", pos, "num", earns);
    }

    public void BuyCar(string carId, Action<int, string, string> callback)
    {
        Post(HttpRequestSuffix.Car_BuyCar, callback, "carId", carId);
    }

    public void CellCars(string carId, string buyTime, Action<int, string, string> callback)
    {
        // Posts the sale endpoint; a car is identified by both carId and buyTime.
        Post(HttpRequestSuffix.Car_SaleCar, callback, "carId", carId, "buyTime", buyTime);
    }

    public void PleaseLeaveCar(string targetUid, string carId, string buyTime, string pos, string earns, Action<int, string, string> callback)
    {
        // Same fields as EndPark, earns again sent as num.
        Post(HttpRequestSuffix.Car_PleaseLeaveCar, callback, "target_uid", targetUid, "carId", carId, "buyTime", buyTime, "pos", pos, "num", earns);
    }

    public void UpgradeParkLot(string pos, Action<int, string, string> callback)
    {
        Post(HttpRequestSuffix.Car_UpgradeParkLot, callback, "pos", pos);
    }

    public void UnLockParkLot(string pos, Action<int, string, string> callback)
    {
        Post(HttpRequestSuffix.Car_UnLockParkLot, callback, "pos", pos);
    }
}
