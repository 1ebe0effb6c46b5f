/*
 * Holds a private helper that, when the Android "characters" bundle is not cached locally, looks
 * up a bundle record by id and asks StartLoader to load it.
 */
using UnityEngine;



public class SupermarketAssetManager : MonoBehaviour
{

    void Start()
    {
    }

    private void DownloadAssetOfCharacter()
    {
        string assetName = "characters";
        // The name checked against the local cache is "characters" plus the ".android.unity3d"
        // suffix.
        string bundleName = assetName + ".android.unity3d";
        if (!AssetBundleManager.Intance.CheckIsCachInLocal(bundleName))
        {
            Bundle bundle = BundleDataManager.getBundleById("prefabs/characters/nan-panda_ui");
            StartLoader.Instance.LoadAssetbyName(bundle.assetname, bundle.androidbundle, null, null, null);
        }

    }
    
}
