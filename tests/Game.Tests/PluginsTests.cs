/*
 * Parses a two-entry marketPaths XML with XMLParser, loads the second marketPath node through
 * MarketPrefabPathConf.Load, and checks that its id, path and level arrive typed.
 */
using Xunit;

public class PluginsTests
{
    [Fact]
    public void MarketPrefabTableLoadsThroughXmlParser()
    {
        string xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<marketPaths>\n" +
                     "  <marketPath id=\"1\" path=\"Market/Shelf_1\" level=\"1\" />\n" +
                     "  <marketPath id=\"7\" path=\"Market/Shelf_2\" level=\"3\" />\n</marketPaths>";

        // The path walks marketPaths, its first element (index 0), then every marketPath child in
        // document order.
        XMLNodeList nodeList = new XMLParser().Parse(xml).GetNodeList("marketPaths>0>marketPath");
        MarketPrefabPathConf second = MarketPrefabPathConf.Load(nodeList[1] as XMLNode);

        Assert.Equal(2, nodeList.Count);
        Assert.Equal(7, second.id);
        Assert.Equal("Market/Shelf_2", second.path);
        Assert.Equal(3, second.level);
    }
}
