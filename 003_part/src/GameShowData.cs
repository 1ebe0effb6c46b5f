using System;
using System.Collections.Generic;

/// <summary>One game promotion of the ad SDK; Parse gives null for an entry without an id.</summary>
public class GameShowData
{
    public int id;

    public static GameShowData Parse(Dictionary<string, object> json)
    {
        if (!json.ContainsKey("id"))
            return null;
        GameShowData data = new GameShowData();
        data.id = Convert.ToInt32(json["id"]);
        return data;
    }
}
