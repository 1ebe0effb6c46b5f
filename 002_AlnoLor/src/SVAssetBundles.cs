using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>Where an asset is shipped: its asset name and the Android bundle file that holds it.</summary>
public class Bundle
{
    public string assetname;
    public string androidbundle;
}

/// <summary>The bundle of an asset: its last path part names the bundle file.</summary>
public static class BundleDataManager
{
    public static Bundle getBundleById(string id)
    {
        return new Bundle { assetname = id, androidbundle = Path.GetFileName(id).ToLowerInvariant() + ".android.unity3d" };
    }
}

/// <summary>A bundle that is loaded.</summary>
public class LoadedAssetbundle
{
    public AssetBundle m_AssetBundle;

    public LoadedAssetbundle(AssetBundle assetBundle)
    {
        m_AssetBundle = assetBundle;
    }
}

/// <summary>The loaded bundles by file name, and the bundle files kept under persistentDataPath/Android.</summary>
public class AssetBundleManager
{
    static AssetBundleManager instance;
    public static AssetBundleManager Intance
    {
        get
        {
            if (instance == null) instance = new AssetBundleManager();
            return instance;
        }
    }

    public Dictionary<string, LoadedAssetbundle> m_LoadedAssetBundles = new Dictionary<string, LoadedAssetbundle>();

    public bool CheckIsCachInLocal(string bundleName)
    {
        return m_LoadedAssetBundles.ContainsKey(bundleName) || File.Exists(Path.Combine(Application.persistentDataPath, "Android", bundleName));
    }

    public LoadedAssetbundle GetBunldeInMemory(string bundleName)
    {
        LoadedAssetbundle bundle;
        m_LoadedAssetBundles.TryGetValue(bundleName, out bundle);
        return bundle;
    }
}

/// <summary>Loads a bundled asset; here the assets ship as Resources views.</summary>
public class StartLoader
{
    static StartLoader instance;
    public static StartLoader Instance
    {
        get
        {
            if (instance == null) instance = new StartLoader();
            return instance;
        }
    }

    public void LoadAssetFromLocal(string assetName, string bundleName, Action<float> progress, Action<GameObject> complete, Action<string> error)
    {
        GameObject asset = Resources.Load<GameObject>(assetName);
        if (asset == null)
        {
            if (error != null) error("no asset " + assetName + " in " + bundleName);
            return;
        }
        if (progress != null) progress(1f);
        if (complete != null) complete(asset);
    }

    public void LoadAssetbyName(string assetName, string bundleName, Action<float> progress, Action<GameObject> complete, Action<string> error)
    {
        LoadAssetFromLocal(assetName, bundleName, progress, complete, error);
    }
}
