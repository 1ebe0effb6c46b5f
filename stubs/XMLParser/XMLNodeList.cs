// Stand-in for the XMLParser plug-in's list of child elements with one tag name. See XMLParser.cs.
using System.Collections;

public class XMLNodeList : ArrayList
{
}
