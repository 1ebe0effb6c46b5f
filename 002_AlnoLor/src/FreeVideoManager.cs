/*
 * Holds the free-video state (the last collection date, the collection count and a video date) on
 * one scene instance and saves it in the user blob. Awake publishes the instance and registers it
 * with SVGameManager, which calls the save and restore methods. The static properties forward to
 * whichever instance ran Awake last.
 */
using UnityEngine;
using System.Collections.Generic;

public class FreeVideoManager : MonoBehaviour, IUserBlobCallbacks2{
	public static FreeVideoManager instance;
	public void Awake() {
		instance = this;
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
	}
	
	private void Start() {
	}
	
	private int lastCollectCount;
	
	private string lastCollectTime = string.Empty;
	
	private string lastVideoTime = string.Empty;
	
	
	public static string LastCollectTime {
		get { return instance.lastCollectTime; }
		set { instance.lastCollectTime = value; }
	}
	
	public static int LastCollectCount {
		get { return instance.lastCollectCount; }
		set { instance.lastCollectCount = value; }
	}
	
	public static string LastVideoTime {
		get { return instance.lastVideoTime; }
		set { instance.lastVideoTime = value; }
	}
	
	public BlobSaveDictionary GetBlobDataToSave() {
		BlobSaveDictionary blobSaveDictionary = new BlobSaveDictionary();
		blobSaveDictionary.Add("lastCollectTime", LastCollectTime);
		blobSaveDictionary.Add("lastCollectCount", LastCollectCount);
		blobSaveDictionary.Add("lastVideoTime", LastVideoTime);
		return blobSaveDictionary;
	}
	
	public void RestoreFromBlobData(Dictionary<string, object> dictionary) {
		// A null dictionary keeps the current values; missing keys fall back to empty strings and
		// zero.
		if (dictionary == null) {
			return;
		}
		lastCollectTime = dictionary.GetOrDefault("lastCollectTime", string.Empty);
		lastCollectCount = dictionary.GetOrDefault("lastCollectCount", 0);
		lastVideoTime = dictionary.GetOrDefault("lastVideoTime", string.Empty);
	}
}
