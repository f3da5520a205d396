using System.Xml;

/// <summary>
/// Reads an XML string into XMLNode objects. Each element is a node holding its attributes under
/// "@name", its text under "_text" and its child elements in an XMLNodeList under their tag
/// name. The returned node holds the root element the same way, so paths start with the root tag,
/// e.g. "root>0>langs>0>_text".
/// </summary>
public class XMLParser
{
    /// <summary>
    /// Parses an XML document. The header, comments and whitespace between elements are skipped.
    /// </summary>
    /// <param name="content">The XML text.</param>
    /// <returns>A node holding the root element.</returns>
    public XMLNode Parse(string content)
    {
        XmlDocument document = new XmlDocument();
        document.LoadXml(content);

        XMLNode rootNode = new XMLNode();
        AddElement(rootNode, document.DocumentElement);
        return rootNode;
    }

    /// <summary>
    /// Converts one element and its subtree, then adds it to the list of its tag in the parent.
    /// </summary>
    private void AddElement(XMLNode parent, XmlElement element)
    {
        XMLNode node = new XMLNode();

        foreach (XmlAttribute attribute in element.Attributes)
        {
            node["@" + attribute.Name] = attribute.Value;
        }

        string text = string.Empty;
        foreach (System.Xml.XmlNode child in element.ChildNodes)
        {
            if (child is XmlElement)
            {
                AddElement(node, (XmlElement)child);
            }
            else if (child is XmlText || child is XmlCDataSection)
            {
                text += child.Value;
            }
        }
        // Leading and trailing whitespace is dropped, so an indented value reads the same.
        text = text.Trim();
        if (text.Length > 0)
        {
            node["_text"] = text;
        }

        XMLNodeList list = parent[element.Name] as XMLNodeList;
        if (list == null)
        {
            list = new XMLNodeList();
            parent[element.Name] = list;
        }
        list.Push(node);
    }
}
