// Stand-in for the XMLParser plug-in's node: a table of one element's attributes ("@name"), text
// ("_text") and child lists (by tag name). See XMLParser.cs.
using System.Collections;
using UnityEngine;

public class XMLNode : Hashtable
{
    /// <summary>The string at the end of the path, or null where the path leads nowhere.</summary>
    public string GetValue(string path)
    {
        return Find(path) as string;
    }

    /// <summary>
    /// The list at the end of the path, or null where the path leads nowhere; warning logs that
    /// case.
    /// </summary>
    public XMLNodeList GetNodeList(string path, bool warning = true)
    {
        XMLNodeList list = Find(path) as XMLNodeList;
        if (list == null && warning)
            Debug.LogWarning("XMLNode: no list at " + path);
        return list;
    }

    object Find(string path)
    {
        object current = this;
        foreach (string key in path.Split('>'))
        {
            int index;
            if (current is XMLNodeList && int.TryParse(key, out index))
            {
                XMLNodeList list = (XMLNodeList)current;
                current = index >= 0 && index < list.Count ? list[index] : null;
            }
            else if (current is XMLNode)
            {
                current = ((XMLNode)current)[key];
            }
            else
            {
                return null;
            }
        }
        return current;
    }
}
