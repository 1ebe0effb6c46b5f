using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// Base of the game server's web APIs that CustomRequest calls: posts the route with the
/// player's form (CustomRequest.SendRequest) and calls back with (state, msg, resultStr): state
/// is the answer's "status" (1 is success), or HttpState.FAIL when no answer came.
/// </summary>
public abstract class WebApi
{
    protected static void Post(string urlSuffix, Action<int, string, string> callback, params string[] fields)
    {
        Dictionary<string, string> param = new Dictionary<string, string>();
        for (int i = 0; i + 1 < fields.Length; i += 2)
        {
            if (fields[i + 1] != null)
            {
                param[fields[i]] = fields[i + 1];
            }
        }
        CustomRequest.Instance.SendRequest(urlSuffix, delegate(string text)
        {
            JsonData answer = JsonMapper.ToObject(text);
            string msg = answer.ContainsKey("msg") ? answer["msg"].ToString() : string.Empty;
            if (callback != null)
            {
                callback((int)answer["status"], msg, text);
            }
        }, param, delegate
        {
            if (callback != null)
            {
                callback((int)CustomRequest.HttpState.FAIL, "ConnectFail", null);
            }
        });
    }
}
