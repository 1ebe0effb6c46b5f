/*
 * Wraps an Android Java ad SDK class for promotion lists, full-screen ads and videos, banners,
 * native ads, the app wall and readiness checks. The Java class handle is created on first use
 * through getJava. Every method first returns a fixed editor answer, then checks for a missing
 * handle, before calling Java. Results that arrive later come through a new GameObject with a
 * callback component; its tick-based name is passed to Java so the reply can find it. Queries
 * answer straight away, and the editor defaults differ by method: hasAdType, canPlayToday and
 * canShowMoreGame give true, HasBannerShow gives false.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

class Push {

    AndroidJavaClass _mJava;
    /// <summary>
    /// Lazily creates the handle; in the editor Init sets nothing, so this returns null and callers
    /// fall back to their defaults.
    /// </summary>
    private AndroidJavaClass getJava() {
        if (_mJava == null)
            Init ();
        return _mJava;
    }

    internal void Init() {
        if (Application.isEditor)
            return;
        _mJava = new AndroidJavaClass("com.games.gp.sdks.ad.AdSDKApi");
    }

    /// <summary>
    /// Fetches promotion entries synchronously as JSON and passes the parsed list, or null, to the
    /// callback.
    /// </summary>
    public void GetGamePromotionData(bool isOnlyOne, int positioin, Action<List<GameShowData>> _onGotDatas) {
        
        if (Application.isEditor) {
            if(_onGotDatas!=null)
                _onGotDatas(null);
            return;
        }
        
        if (getJava() == null) {
            if(_onGotDatas!=null)
                _onGotDatas(null);
            return;
        }
        string s = getJava().CallStatic<string>("GetPushDataJson",isOnlyOne,positioin);
        if(_onGotDatas!=null)
            _onGotDatas(Parse(s));
    }

    /// <summary>
    /// An empty string or a value that is not a JSON array gives null; array items that are not
    /// objects, or that GameShowData.Parse rejects, are skipped, so the list may be shorter than
    /// the array or empty.
    /// </summary>
    private List<GameShowData> Parse(string data) {
        if ("" == data)
            return null;
        List<object> array = __Json.Deserialize(data) as List<object>;
        if (array == null)
            return null;
        
        List<GameShowData> list = new List<GameShowData> ();
        for(int i=0; i<array.Count; i++){
            Dictionary<string, object> json = array[i] as Dictionary<string, object>;
            if(json==null)
                continue;
            GameShowData _data = GameShowData.Parse (json);
            if (_data == null) {
                continue;
            }else{
                list.Add(_data);
            }
        }
        return list;
    }

    public void SendGamePromotionLog(int position, int adId) {
        if (getJava() == null)
            return;
        // The ad id is sent as a string while the position stays an integer.
        getJava().CallStatic("SendGamePromotionLog",position, adId+"");
    }

    public void CallPushEvent(GameShowData data, int position) {
        if (Application.isEditor) {
            return ;
        }
        if (getJava() == null)
            return;
        getJava().CallStatic("CallPushEvent",data.id,position);
    }

    public void SetIsVIP(bool isVIP) {
        if (Application.isEditor) {
            return ;
        }
        if (getJava() == null)
            return;
        getJava().CallStatic("SetIsVip",isVIP);
    }
    
    internal void SetQUARORIOWallTipsFormatAndBaisicMoneyNum( string tipsFormat,int basicMoney)
    {
        if (Application.isEditor) {
            return ;
        }
        if (getJava() == null)
            return;
        getJava().CallStatic("setRewardTipTemplate",tipsFormat,basicMoney);
    }

    /// <summary>
    /// In the editor it reports success, with type Ad for a position of 0 or more and Video for a
    /// negative one; on a device without a handle the callback is never called.
    /// </summary>
    internal void ShowAdAndVideo(int position ,Action<bool,PushType, AdPlayResultCode,int> _callback)
    {
        Debug.LogError ("ShowAdAndVideo>>>"+position);
        if (Application.isEditor) {
            if(_callback!=null){
                _callback(true,position>=0?PushType.Ad:PushType.Video,AdPlayResultCode.成功,0);
            }
            return ;
        }
        
        if (getJava() == null)
            return;
        string callbackName = "AdCallback_"+DateTime.Now.Ticks;
        U3DAdResultCallback resultCB = new GameObject (callbackName).AddComponent<U3DAdResultCallback> ();
        resultCB.OnResultEvt = delegate(bool result, PushType type, AdPlayResultCode reason, float time) {
            if(_callback!=null){
                // The play time is truncated to int, so 2.7 seconds arrives as 2.
                _callback(result,type,reason,(int)time);
            }
            // Removes the callback component once the result has been forwarded.
            UnityEngine.Object.DestroyObject(resultCB);
		};
        getJava().CallStatic("ShowWithCallbackName",position,resultCB.name);
    }

    /// <summary>
    /// Only the success flag reaches the caller; the ad type, reason and time are dropped.
    /// </summary>
    public void ShowBanner(int position,int bgColor, bool bottom, Action<bool> _callback) {
        if (Application.isEditor) {
            return ;
        }
        
        if (getJava() == null)
            return;
        string callbackName = "BannerCallback_"+DateTime.Now.Ticks;
        U3DAdResultCallback resultCB = new GameObject (callbackName).AddComponent<U3DAdResultCallback> ();
		resultCB.OnResultEvt = delegate(bool result, PushType type, AdPlayResultCode reason, float time) {
			if(_callback!=null){
				_callback(result);
			}
		};
        getJava().CallStatic("ShowBanner",position,bgColor,bottom,resultCB.name);
    }

    public int GetBannerHeight() {
        if (Application.isEditor) {
            return 0;
        }
        
        if (getJava() == null)
            return 0;
        return getJava().CallStatic<int>("getBannerHeight", new object[0]);
    }

    public bool hasAdType(PushType type){
        if (Application.isEditor) {
            return true;
        }
        if (getJava() == null)
            return false;
        
        return getJava().CallStatic<bool> ("hasAdType", new object[]{(int)type});
    }

    public bool canPlayToday(int pos,PushType type){
        if (Application.isEditor) {
            return true;
        }
        if (getJava() == null)
            return false;
        
        // Java reports whether the position and type have hit their limit; the result is inverted,
        // so true means another play is allowed.
        bool isLimited = getJava().CallStatic<bool> ("isLimit", new object[]{pos,(int)type});
        return !isLimited;
    }
    /// <summary>
    /// Readiness arrives asynchronously as a string, and only "1" counts as ready.
    /// </summary>
    internal void isVideoReady (Action<bool> callback)
    {
        if(Application.isEditor) {
            if(callback!=null)
                callback.Invoke(true);
            return ;
        }
        if (getJava() == null){
            if(callback!=null)
                callback.Invoke(false);
            return ;
        }
        try{
            string callbackName = "isVideoReady__"+DateTime.Now.Ticks;
            OnStringResult OSResult = new GameObject (callbackName).AddComponent<OnStringResult> ();
            OSResult.callback = delegate(string result) {
                if(callback!=null)
                    callback("1".Equals(result));
            };
            getJava().CallStatic ("isVideoReadyT",OSResult.name);
        }catch(Exception e){
            // If setting up the query throws, the video is reported as ready.
            if(callback!=null)
                callback.Invoke(true);
        }
        
    }
    /// <summary>
    /// Same pattern as isVideoReady but for a given ad position, again falling back to true when
    /// setup throws.
    /// </summary>
    internal void isAdReady (int position,Action<bool> callback)
    {
        if(Application.isEditor) {
            if(callback!=null)
                callback.Invoke(true);
            return ;
        }
        if (getJava() == null){
            if(callback!=null)
                callback.Invoke(false);
            return ;
        }
        try{
            string callbackName = "isAdReady___"+DateTime.Now.Ticks;
            OnStringResult OSResult = new GameObject (callbackName).AddComponent<OnStringResult> ();
            OSResult.callback = delegate(string result) {
                if(callback!=null)
                    callback("1".Equals(result));
            };
            getJava().CallStatic ("isAdReadyT",position,OSResult.name);
        }catch(Exception e){
            if(callback!=null)
                callback.Invoke(true);
        }
    }

    public void ShowNative(int position,int x, int y, int height,Action<bool> _callback,int bgColor=0) {
        if (Application.isEditor) {
            return ;
        }
        if (getJava() == null)
            return;
        string callbackName = "NativeCallback_"+DateTime.Now.Ticks;
        U3DAdResultCallback resultCB = new GameObject (callbackName).AddComponent<U3DAdResultCallback> ();
        resultCB.OnResultEvt = delegate(bool result, PushType type, AdPlayResultCode reason, float time) {
            if(_callback!=null){
                _callback(result);
            }
        };
        // Java takes x, y, height and bgColor before position, unlike this method's parameter
        // order.
        getJava().CallStatic("ShowNative",x,y,height,bgColor,position,resultCB.name);
    }

    public void HideNative() {
        if (Application.isEditor) {
            return ;
        }
        if (getJava() == null)
            return;
        // The false argument is passed through to Java unchanged.
        getJava().CallStatic("HideNative", false);
    }
    
    public void HideBanner() {
        if (Application.isEditor) {
            return ;
        }
        if (getJava() == null)
            return;
        getJava().CallStatic("HideBanner");
    }
    public void ResumeBanner() {
        if (Application.isEditor) {
            return ;
        }
        if (getJava() == null)
            return;
        getJava().CallStatic("ResumeBanner");
    }

    public bool HasBannerShow() {
        if (Application.isEditor) {
            return false;
        }
        if (getJava() == null)
            return false;
        return getJava().CallStatic<bool>("HasBannerShow");
    }
    
    public bool canShowMoreGame() {
        if (Application.isEditor) {
            return true;
        }
        if (getJava() == null)
            return false;
        return getJava().CallStatic<bool>("canAppWallShow");
    }
    
    public void startMoreGame() {
        if (Application.isEditor) {
            return ;
        }
        if (getJava() == null)
            return;
        getJava().CallStatic("showAppWall");
    }
    
    /// <summary>
    /// Returns an empty string in the editor, when there is no handle, or when the Java call
    /// throws.
    /// </summary>
    public string getVideoPosInfo()
    {
        if(Application.isEditor) {
            return "";
        }
        if (getJava() == null)
            return "";
        try{
            return getJava().CallStatic<string>("getVideoPosInfo");
        }catch(Exception e){
            
        }
        return "";
    }
}
