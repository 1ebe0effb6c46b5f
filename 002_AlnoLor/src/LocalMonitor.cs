using UnityEngine;

/// <summary>Debug monitor of the guide: the quest the guide is on now, as the market sets it.</summary>
public class LocalMonitor : MonoBehaviour
{
    public static ProtoQuest cur_quest;
}
