/*
 * Reads one market container entry from XML: market level, decoration kind, line number and
 * container id, which stays a string.
 */
using System;
using UnityEngine;

public sealed class MarketContainerConf
{
    public int marketLevel; //市场等级
    public int kind; //装饰类型
    public int line; //水平编号
    public string ContainerId; //装饰容器编号

    public static MarketContainerConf Load(XMLNode node)
    {
        return new MarketContainerConf
        {
            marketLevel = Convert.ToInt32(node.GetValue("@marketLevel")), 
            kind = Convert.ToInt32(node.GetValue("@kind")),
            line = Convert.ToInt32(node.GetValue("@line")),
            ContainerId = node.GetValue("@ContainerId")
        };
    }
}
