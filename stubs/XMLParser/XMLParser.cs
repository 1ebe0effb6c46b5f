// Stand-in for the XMLParser plug-in, reading through System.Xml. Parse gives the document as an
// XMLNode: each element's attributes under "@name", its text under "_text", and its child elements
// under their tag name as an XMLNodeList. Paths join keys and list indexes with '>', as in
// "marketPaths>0>marketPath" or "marketPaths>0>marketPath>2>@id".
using System.Xml;

public class XMLParser
{
    public XMLNode Parse(string content)
    {
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(content.TrimStart('\uFEFF'));
        return Read(doc);
    }

    static XMLNode Read(XmlNode element)
    {
        XMLNode node = new XMLNode();
        if (element.Attributes != null)
        {
            foreach (XmlAttribute attr in element.Attributes)
                node["@" + attr.Name] = attr.Value;
        }
        string text = null;
        foreach (XmlNode child in element.ChildNodes)
        {
            if (child.NodeType == XmlNodeType.Element)
            {
                XMLNodeList list = node[child.Name] as XMLNodeList;
                if (list == null)
                {
                    list = new XMLNodeList();
                    node[child.Name] = list;
                }
                list.Add(Read(child));
            }
            else if (child.NodeType == XmlNodeType.Text || child.NodeType == XmlNodeType.CDATA)
            {
                text += child.Value;
            }
        }
        if (text != null)
            node["_text"] = text;
        return node;
    }
}
