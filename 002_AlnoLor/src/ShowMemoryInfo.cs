using UnityEngine;

/// <summary>Debug overlay of the memory in use, added from DebugScripts; logs it once a second.</summary>
public class ShowMemoryInfo : MonoBehaviour
{
    void Start()
    {
        InvokeRepeating("LogMemory", 0f, 1f);
    }

    void LogMemory()
    {
        Debug.Log("memory: " + (System.GC.GetTotalMemory(false) / 1024) + " KB");
    }
}
