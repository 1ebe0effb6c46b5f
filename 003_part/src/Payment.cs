/*
 * Connects the game's purchase flow to an Android Java payment class through static JNI calls, and
 * keeps local spending totals. Init must run first on a device, because it is the only place mJava
 * is assigned, and it hands the native side every charge id. Each purchase, subscription check or
 * detail query turns PayItem entries into JSON and creates a uniquely named GameObject carrying a
 * U3DPayCallback. That name goes to Java so the result can reach the component, whose success and
 * fail delegates update the PlayerPrefs totals and call the caller back. In the editor, most calls
 * skip Java and answer at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

class Payment {
    AndroidJavaClass mJava;
    /// <summary>
    /// Registers the one-time and monthly product id lists (getAllCharges false and true) with the
    /// native side; in the editor this returns early and mJava stays null.
    /// </summary>
    internal void Init() {
        if (Application.isEditor)
            return;
        Debug.LogError("Try init Payment");

        mJava = new AndroidJavaClass("com.games.gp.sdks.pay.Payment");
        string[] chargeIds = U3DPayConfig.getAllCharges (false);
        string[] chargeMonthIds = U3DPayConfig.getAllCharges (true);
        mJava.CallStatic ("setProducts", javaArrayFromCS (chargeIds), javaArrayFromCS (chargeMonthIds));
    }

    /// <summary>
    /// Builds a real java String[] through java.lang.reflect.Array, because a plain C# string[]
    /// passed here would not arrive as a typed Java String array; an empty input gives a
    /// zero-length array.
    /// </summary>
    AndroidJavaObject javaArrayFromCS(string[] values)
    {
        AndroidJavaClass arrayClass = new AndroidJavaClass("java.lang.reflect.Array");
        AndroidJavaObject arrayObject = arrayClass.CallStatic<AndroidJavaObject>("newInstance", new AndroidJavaClass("java.lang.String"), values.Length);

        for(int i=0; i<values.Length; ++i)
        {
            // For each of the values, call java.lang.reflect.Array.set (Object array, int index, Object value)
            // in order to put the value in at the corresponding position.
            arrayClass.CallStatic("set", arrayObject, i, new AndroidJavaObject("java.lang.String", values[i]));
        }
        return arrayObject;
    }

    /// <summary>
    /// Ticks plus the tag keep names distinct, so overlapping requests each get their own
    /// GameObject and the native reply reaches the right delegates.
    /// </summary>
    private U3DPayCallback createPayCallback(string tag) {
        GameObject callback = new GameObject("U3DPayCallback_"+DateTime.Now.Ticks+tag);
        return callback.AddComponent<U3DPayCallback> ();
    }

    /// <summary>
    /// Buys the charge looked up by id; in the editor it counts the gpPrice and reports success
    /// without any native call.
    /// </summary>
    public void DoCharge(int chargeId, bool isBuyItem, int itemIdFor, int consumePath, Action<bool> _callback) {
        PayItem item = U3DPayConfig.GetPayItem (chargeId);
        if (Application.isEditor) {
            TodayPay += item.gpPrice;
            TotalPay += item.gpPrice;
            if(_callback!=null)
                _callback (true);
            return;
        }

        U3DPayCallback callback = createPayCallback ("DoCharge_"+chargeId);
        // On success the totals are raised before the caller is told, so a callback reading
        // TodayPay already sees this purchase; the payment log is sent last.
        callback.OnSuccessEvt = delegate (string goodsId) {
            TodayPay += item.gpPrice;
            TotalPay += item.gpPrice;
            if(_callback!=null)
                _callback (true);
            JALDELIX.log.SendPaymentLog(isBuyItem, chargeId, itemIdFor, consumePath);
        };
        // Failure only reports false; spending totals are left unchanged.
        callback.OnFailEvt = delegate (string goodsId, string message) {
            if(_callback!=null)
                _callback (false);
        };
        string s = getPayData (item);

        Debug.LogError ("s="+s);
        if(item.isMonthly)
            mJava.CallStatic ("Buy", s, item.isMonthly, callback.name);
        else
            mJava.CallStatic ("Buy", s, item.isMonthly, callback.name);
    }

    /// <summary>
    /// Same flow as the id overload but takes an already resolved PayItem, so it skips the config
    /// lookup.
    /// </summary>
    public void DoCharge( PayItem item, bool isBuyItem, int itemIdFor, int consumePath, Action<bool> _callback) {
        if (Application.isEditor) {
            TodayPay += item.gpPrice;
            TotalPay += item.gpPrice;
            if(_callback!=null)
                _callback (true);
            return;
        }
        U3DPayCallback callback = createPayCallback ("DoCharge_"+item.chargeId);
        callback.OnSuccessEvt = delegate (string goodsId) {
            TodayPay += item.gpPrice;
            TotalPay += item.gpPrice;
            if(_callback!=null)
                _callback (true);
            JALDELIX.log.SendPaymentLog(isBuyItem, item.chargeId, itemIdFor, consumePath);
        };
        callback.OnFailEvt = delegate (string goodsId, string message) {
            if(_callback!=null)
                _callback (false);
        };
        string s = getPayData (item);
        Debug.LogError ("s="+s);
        if(item.isMonthly)
            mJava.CallStatic ("Buy", s, item.isMonthly, callback.name);
        else
            mJava.CallStatic ("Buy", s, item.isMonthly, callback.name);
    }

    /// <summary>
    /// Checks one subscription by wrapping its id in a one-element list and looking for it among
    /// the ids that come back; a null or empty result means false, which is always what happens in
    /// the editor.
    /// </summary>
    public void CheckMonthValidate(int chargeId, Action<bool> _callback) {
        List<int> ids = new List<int> ();
        ids.Add (chargeId);
        CheckMulMonthValidate (ids, delegate(List<int> _ids) {
            if(_callback==null)
                return;
            if(_ids==null||_ids.Count==0){
                _callback(false);
            }else{
                bool isValiable=false;
                for(int i=0; i<_ids.Count; i++){
                    if(_ids[i]==chargeId)
                        isValiable = true;
                }
                _callback(isValiable);
            }
        });
    }

    /// <summary>
    /// Asks the native side which of the given monthly charges are active and hands back the active
    /// ids, or null on an empty reply or failure.
    /// </summary>
    public void CheckMulMonthValidate (List<int> chargeIds, Action<List<int>> _callback)
    {
        if (Application.isEditor) {
            if(_callback!=null)
                _callback(null);
            return ;
        }

        U3DPayCallback callback = createPayCallback ("CheckMulMonthValidate_"+chargeIds.GetHashCode());
        callback.OnSuccessEvt = delegate (string goodsId) {
            if(string.IsNullOrEmpty(goodsId)){
                if(_callback!=null)
                    _callback (null);
                return;
            }
            List<int> ids = new List<int>();
            // The reply is a "|"-separated id list, for example "3|7" gives [3, 7]; int.Parse
            // throws if any piece is not a number.
            string[] strs = goodsId.Split("|"[0]);
            for(int i=0; i<strs.Length; i++){
                ids.Add(int.Parse(strs[i]));
            }
            if(_callback!=null)
                _callback (ids);
        };
        callback.OnFailEvt = delegate (string goodsId, string message) {
            if(_callback!=null)
                _callback (null);
        };
        // Sends one getPayDic entry per charge id, serialized together as a JSON array.
        List<Dictionary<string,object>> datas = new List<Dictionary<string, object>> ();
        for(int i=0; i<chargeIds.Count; i++){
            PayItem item = U3DPayConfig.GetPayItem (chargeIds [i]);
            datas.Add(getPayDic(item));
        }

        mJava.CallStatic ("CheckMulMonthValidate",__Json.Serialize(datas), callback.name);
    }

    /// <summary>
    /// Single-id wrapper over GetChargesDetail that yields null when the result is missing or has
    /// no entry for that id.
    /// </summary>
    internal void GetChargeDetail (int chargeId, Action<SkuDetails> callback)
    {
        List<int> ids = new List<int> ();
        ids.Add (chargeId);
        GetChargesDetail (ids, delegate(Dictionary<int, SkuDetails> dic) {
            if(callback==null)
                return ;
            if(dic==null || !dic.ContainsKey(chargeId)){
                callback.Invoke(null);
            }else{
                callback.Invoke(dic[chargeId]);
            }
        });
    }

    /// <summary>
    /// Synchronous query; returns an empty string when Init has not set mJava or when the Java call
    /// throws.
    /// </summary>
    internal string GetChargeDetailImmediate (string cid)
    {
        try{
            if(mJava==null)
                return "";
            return mJava.CallStatic<string> ("getChargeDetailImmediate",cid);
        }catch(Exception e){
        }
        return "";
    }
    
    /// <summary>
    /// Fetches store details for several charges; the reply is a JSON object whose values are
    /// themselves objects, each becoming a SkuDetails.
    /// </summary>
    internal void GetChargesDetail (List<int> chargeIds, Action<Dictionary<int, SkuDetails>> _callback)
    {
        
        U3DPayCallback callback = createPayCallback ("GetChargesDetail_"+chargeIds.GetHashCode());
        callback.OnSuccessEvt = delegate (string data) {
            if(_callback==null)
                return;
            if(string.IsNullOrEmpty(data)){
                if(_callback!=null)
                    _callback (null);
                return;
            }
            Dictionary<string, object> skuDic = __Json.Deserialize(data ) as Dictionary<string, object>;
            // A reply that does not parse to an object returns without calling the callback at
            // all.
            if(skuDic==null)
                return ;
            IEnumerator<string> keyItor = skuDic.Keys.GetEnumerator();
            Dictionary<int,SkuDetails> skus = new Dictionary<int, SkuDetails> ();
            if(keyItor!=null){
                while(keyItor.MoveNext()){
                    string skuJsonKey = keyItor.Current;
                    Dictionary<string, object> skuJsonDic = skuDic [skuJsonKey] as Dictionary<string, object>;
                    SkuDetails sku = new SkuDetails(skuJsonDic);
                    // Entries are keyed by the SkuDetails charge index, not by the JSON key; two
                    // entries with the same index make Dictionary.Add throw.
                    skus.Add(sku.mChargeIndex, sku);
                }
            }
            _callback(skus);
        };
        callback.OnFailEvt = delegate (string goodsId, string message) {
            if(_callback!=null)
                _callback (null);
        };
        List<Dictionary<string,object>> datas = new List<Dictionary<string, object>> ();
        for(int i=0; i<chargeIds.Count; i++){
            PayItem item = U3DPayConfig.GetPayItem (chargeIds [i]);
            datas.Add(getPayDic(item));
        }
        
        mJava.CallStatic ("GetChargesDetail",__Json.Serialize(datas), callback.name);
    }

    /// <summary>
    /// Swaps an old monthly charge for a new one; in the editor it reports success without changing
    /// the totals.
    /// </summary>
    public void upgardeChargeTo(int chargeIdNew, int chargeIdOld, int itemIdFor, int consumePath, Action<bool> _callback) {
        PayItem itemNew = U3DPayConfig.GetPayItem (chargeIdNew);
        PayItem itemOld = U3DPayConfig.GetPayItem (chargeIdOld);
        if (Application.isEditor) {
            if(_callback!=null)
                _callback (true);
            return;
        }
        U3DPayCallback callback = createPayCallback ("upgardeChargeTo_"+chargeIdNew+"_"+chargeIdOld);
        callback.OnSuccessEvt = delegate (string goodsId) {
            // Only the price difference is counted, using the active store's prices: new 9.99 and
            // old 4.99 add 5.00 to both totals.
            if(U3DPayConfig.Instance.isMIPay){
                TodayPay += itemNew.miPrice - itemOld.miPrice;
                TotalPay += itemNew.miPrice - itemOld.miPrice;
            }
            else{
                TodayPay += itemNew.gpPrice - itemOld.gpPrice;
                TotalPay += itemNew.gpPrice - itemOld.gpPrice;
            }
            if(_callback!=null)
                _callback (true);
            // Logged as an item purchase against the new charge id.
            JALDELIX.log.SendPaymentLog(true, chargeIdNew, itemIdFor, consumePath);
        };
        callback.OnFailEvt = delegate (string goodsId, string message) {
            if(_callback!=null)
                _callback (false);
        };
        string chargeNew = getPayData (itemNew);
        string chargeOld = getPayData (itemOld);
        Debug.LogError ("chargeNew="+chargeNew);
        Debug.LogError ("chargeOld="+chargeOld);
        // The native call takes the old charge before the new one, the reverse of this method's
        // parameter order.
        mJava.CallStatic ("upgradeMonthCharge", chargeOld, chargeNew, callback.name);
    }
    /// <summary>
    /// Lifetime spend stored in PlayerPrefs under an encoded key; the setter saves straight away,
    /// so each += writes to disk.
    /// </summary>
    public float TotalPay {
        get {
            return PlayerPrefs.GetFloat (__MD5Code.Encode("TotalPay_"), 0);
        }
        internal set {
            PlayerPrefs.SetFloat(__MD5Code.Encode("TotalPay_"), value);
            PlayerPrefs.Save();
        }
    }
    
    /// <summary>
    /// The key carries the current day, so a new day reads a fresh key and starts at 0 while
    /// earlier days' values stay stored.
    /// </summary>
    public float TodayPay{
        get {
            return PlayerPrefs.GetFloat (__MD5Code.Encode("TodayPay_")+GetCurrentDay(), 0);
        }
        internal set {
            PlayerPrefs.SetFloat(__MD5Code.Encode("TodayPay_")+GetCurrentDay(), value);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Adds the item's price to both totals, using miPrice when the config selects MI payment and
    /// gpPrice otherwise.
    /// </summary>
    private void onPaySuccess(PayItem item) {
        if(U3DPayConfig.Instance.isMIPay){
            TodayPay += item.miPrice;
            TotalPay += item.miPrice;
        }
        else{
            TodayPay += item.gpPrice;
            TotalPay += item.gpPrice;
        }
    }

    /// <summary>
    /// cId and price are sent as strings and month as the integer 1 or 0; code and price come from
    /// the MI or GP fields of the item, depending on the config flag.
    /// </summary>
    private Dictionary<string, object> getPayDic(PayItem item){
        Dictionary<string, object> data = new Dictionary<string, object> ();
        data.Add ("cId", ""+item.chargeId);
        data.Add ("month", item.isMonthly ? 1 : 0);
        if (U3DPayConfig.Instance.isMIPay) {
            data.Add("type","mi");
            data.Add ("code", item.miName);
            data.Add ("price", ""+item.miPrice);
            data.Add ("name", item.displayName);
        } else {
            data.Add("type","gp");
            data.Add ("code", item.gpName);
            data.Add ("price", ""+item.gpPrice);
            data.Add ("name", item.displayName);
        }
        return data;
    }

    private string getPayData(PayItem item) {
        return __Json.Serialize(getPayDic(item));
    }

    /// <summary>
    /// Unpadded Year-Month-Day text, so month 3 day 5 ends in "-3-5"; it uses local time, so the
    /// daily key changes at local midnight.
    /// </summary>
    private string GetCurrentDay() {
        DateTime date = DateTime.Now;
        return string.Format("{0}-{1}-{2}",date.Year,date.Month,date.Day);
    }
}
