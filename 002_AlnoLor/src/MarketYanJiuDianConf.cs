/*
 * Holds one XML config entry's id and category, both built by Load from the node's attributes.
 */
using System;
/// <summary>
/// 配置表
/// MarketYanJiuDianConfList.xml
/// </summary>
public sealed class MarketYanJiuDianConf
{

    public string id;

    public YanJiuDianCategory category;



    /// <summary>
    /// 把配置表里边的数据导入到conf里边
    /// </summary>
    /// <param name="node"></param>
    /// <returns></returns>
    public static MarketYanJiuDianConf Load(XMLNode node)
    {

        // The category attribute is parsed as an integer and cast to the enum: a missing value
        // gives 0, and non-numeric text throws FormatException.
        return new MarketYanJiuDianConf
        {
           id = node.GetValue("@id"),
           category = (YanJiuDianCategory)Convert.ToInt32(node.GetValue("@category")),
        };
    }
}
