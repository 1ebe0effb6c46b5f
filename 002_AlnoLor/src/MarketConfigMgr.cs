/*
 * Exposes an NPC speed multiplier through a static instance assigned in Start.
 */
using UnityEngine;

public class MarketConfigMgr : MonoBehaviour {

    public static MarketConfigMgr instance;

    /// <summary>
    /// npc速度倍数
    /// </summary>
    public float Npc_speedRate = 2f;


    private void Start() {
        instance = this;
    }

}
