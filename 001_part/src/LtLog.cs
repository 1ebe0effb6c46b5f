/*
 * Prefixes Unity console messages with a tag or level and the local wall-clock time, computed by
 * round-tripping through whole Unix seconds; the shared showLog flag silences every method.
 */
using System;
using System.Collections.Generic;


public class LtLog{
	public static DateTime Epoch = Convert.ToDateTime("1/1/1970 0:00:00 AM");
	public static bool showLog = true;
	/// <summary>
	/// Only these tags print; the untagged overload passes "" so its messages are allowed.
	/// </summary>
	static List<string> tags = new List<string> { "net", ""};

	public static void Info(string str){
		if (showLog) {
			Info ("" , str);
		}
	}
	public static void Info(string tag ,string str){
		if (showLog && tags.Contains(tag)) {
			str = "[" + tag + "][" + ToLocalDateTime (CurrentUnix ()) + "] " + str;
			UnityEngine.Debug.Log (str);
		}
	}
	public static void Warning(string str){
		if (showLog) {
			UnityEngine.Debug.LogWarning ("[warning][" + ToLocalDateTime (CurrentUnix ()) + "] " + str);
		}
	}

	public static void Error(string str){
		if (showLog) {
			UnityEngine.Debug.LogError ("[error][" + ToLocalDateTime (CurrentUnix ()) + "] " + str);
		}
	}

	public static DateTime ToLocalDateTime(long unixTimestamp){
		TimeSpan toNow = TimeSpan.FromSeconds(unixTimestamp);      
		return Epoch.Add(toNow).ToLocalTime();     
	}


	public static long CurrentUnix(){
		var now = DateTime.Now;
		var timeSpan = (now.ToUniversalTime()-Epoch);
		// Sums whole units only, so fractional seconds are dropped, e.g. 90.7 s gives 90.
		double totalSeconds = ((timeSpan.Days*24+timeSpan.Hours)*60+timeSpan.Minutes)*60 + timeSpan.Seconds;
		return Convert.ToInt64(totalSeconds);
	}
}
