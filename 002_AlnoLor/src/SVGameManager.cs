using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>A part of the user blob: a manager that gives its members on save and gets them back on load.</summary>
public interface IUserBlobCallbacksBase
{
}

public interface IUserBlobCallbacks2 : IUserBlobCallbacksBase
{
    BlobSaveDictionary GetBlobDataToSave();
    void RestoreFromBlobData(Dictionary<string, object> membersAndValues);
}

/// <summary>Members of a blob part, by name.</summary>
public class BlobSaveDictionary : Dictionary<string, object>
{
    public bool Containskey(string key)
    {
        return ContainsKey(key);
    }
}

public class BlobSaveList : List<object>
{
}

/// <summary>
/// Holds the user blob: every registered part gives its members on save, the blob is written to local
/// storage ("MarketRecord"), and on load each part gets its members back under its class name.
/// Layout: { "entities": { "static": [ { "members": { "MarketDataManager": {...}, ... } } ] } }.
/// </summary>
public partial class SVGameManager : MonoBehaviour
{
    public const string UserBlobName = "MarketRecord";

    static SVGameManager instance;
    public static SVGameManager Instance
    {
        get
        {
            if (instance == null) instance = FindObjectOfType<SVGameManager>();
            if (instance == null)
            {
                instance = new GameObject("SVGameManager").AddComponent<SVGameManager>();
            }
            return instance;
        }
    }

    static bool visitMode;
    public static event Action<bool> VisitModeChanged;
    public static bool VisitMode
    {
        get { return visitMode; }
        set
        {
            if (visitMode == value) return;
            visitMode = value;
            if (VisitModeChanged != null) VisitModeChanged(value);
        }
    }

    readonly List<IUserBlobCallbacks2> blobComponents = new List<IUserBlobCallbacks2>();
    Dictionary<string, object> loadedMembers;

    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(this);
            return;
        }
        instance = this;
        SVEntityChunkManager.AllEntitiesLoaded = false;
        RegisterComponentForUserBlob(SVPlayer.Instance);
        RegisterComponentForUserBlob(SVQuestManager.Instance);
    }

    /// <summary>The blob is loaded once every manager of the scene has started (their configs are read).</summary>
    IEnumerator Start()
    {
        yield return null;
        LoadUserBlob();
    }

    /// <summary>Adds a part to the blob; a part that comes after the load gets its members at once.</summary>
    public void RegisterComponentForUserBlob(IUserBlobCallbacks2 component)
    {
        if (blobComponents.Contains(component)) return;
        blobComponents.Add(component);
        if (loadedMembers != null) Restore(component);
    }

    /// <summary>Reads the local user blob and hands each part its members.</summary>
    public void LoadUserBlob()
    {
        SVBlobIO blobIO = new SVBlobIO(UserBlobName, true);
        blobIO.ReadContentsFromLocalStorageImmediate();
        loadedMembers = new Dictionary<string, object>();
        if (blobIO.Contents != null)
        {
            Dictionary<string, object> blob = SVBlobIO.ParseJson(blobIO.Contents) as Dictionary<string, object>;
            List<Dictionary<string, object>> statics = LTUtil.GetList(LTUtil.GetDictionary(blob, "entities"), "static");
            if (statics != null && statics.Count > 0)
            {
                loadedMembers = LTUtil.GetDictionary(statics[0], "members") ?? loadedMembers;
            }
        }
        foreach (IUserBlobCallbacks2 component in blobComponents.ToArray())
        {
            Restore(component);
        }
        SVEngineNotifications.RaiseGameDidLoad();
        SVEntityChunkManager.RaiseLoadAddedEntitiesComplete();
    }

    void Restore(IUserBlobCallbacks2 component)
    {
        Dictionary<string, object> members = LTUtil.GetDictionary(loadedMembers, component.GetType().Name);
        if (members != null)
        {
            component.RestoreFromBlobData(members);
        }
    }

    /// <summary>Writes every part's members to the local user blob, and to the server when asked.</summary>
    public void SaveUserBlob(bool saveToServer = false, bool showState = true)
    {
        // Until the saved blob has been handed out, a save would write over the player's game.
        if (loadedMembers == null) return;
        Dictionary<string, object> members = new Dictionary<string, object>();
        foreach (IUserBlobCallbacks2 component in blobComponents)
        {
            members[component.GetType().Name] = component.GetBlobDataToSave();
        }
        Dictionary<string, object> entity = new Dictionary<string, object>();
        entity["members"] = members;
        Dictionary<string, object> entities = new Dictionary<string, object>();
        entities["static"] = new List<object> { entity };
        Dictionary<string, object> blob = new Dictionary<string, object>();
        blob["entities"] = entities;

        SVBlobIO blobIO = new SVBlobIO(UserBlobName, true);
        blobIO.Contents = SVBlobIO.ToJson(blob);
        blobIO.WriteContentsToLocalStorageImmediate();
        if (saveToServer)
        {
            SendUserBlobToServer();
        }
    }

    /// <summary>Uploads the saved blob (SVGameManager.Server.cs).</summary>
    partial void SendUserBlobToServer();

    void OnApplicationQuit()
    {
        SaveUserBlob();
    }
}

public static class SVBootstrap
{
    /// <summary>Loads the game from the user blob now in local storage.</summary>
    public static void StartLoadGlobal()
    {
        SVGameManager.Instance.LoadUserBlob();
    }
}
