using System;
using System.Collections;

/// <summary>
/// A simple object to parse XML data into, creates a node repository.
/// </summary>
public class XMLNode : Hashtable
{
    /// <summary>
    /// Creates a new instance of the node.
    /// </summary>
    public XMLNode()
        : base()
    {
    }

    /// <summary>
    /// Gets a collection of nodes from a node.
    /// </summary>
    /// <param name="path">The node object.</param>
    /// <returns>A instance of NodeArrayList if the node indeed holds multiple nodes, else returns null.</returns>
    public XMLNodeList GetNodeList(string path)
    {
        return GetObject(path) as XMLNodeList;
    }

    /// <summary>
    /// Gets a single node from a node.
    /// </summary>
    /// <param name="path">The node object.</param>
    /// <returns>A node if the path points to one, else returns null.</returns>
    public XMLNode GetNode(string path)
    {
        return GetObject(path) as XMLNode;
    }

    /// <summary>
    /// Gets a node value.
    /// </summary>
    /// <param name="path">The path to a node.</param>
    /// <returns>A string if the node contains one, else returns null.</returns>
    public string GetValue(string path)
    {
        return GetObject(path) as string;
    }

    /// <summary>
    /// Gets a child node from a path.
    /// </summary>
    /// <param name="path">The path to the node.</param>
    /// <returns>An object if the node pointed to by path exists, otherwise null.</returns>
    private object GetObject(string path)
    {
        
        // Path segments are separated by '>'. For example, "items>2>name" reads key items, then
        // element 2 of that list, then key name.
        string[] parts = path.Split('>');
        XMLNode currentNode = this;
        XMLNodeList currentList = null;
        bool isIndex = false;
        for (int i = 0; i < parts.Length; i++)
        {
            if (isIndex)
            {
                // A segment that follows a list must be an integer index. int.Parse throws on
                // anything else, and an out-of-range index throws too.
                currentNode = (XMLNode)currentList[int.Parse(parts[i])];
                isIndex = false;
            }
            else
            {
                // A missing key gives null from Hashtable. Any value that is not a list is
                // returned at once, and later segments are ignored.
                object o = currentNode[parts[i]];
                if (o is ArrayList)
                {
                    // Lists must be stored as XMLNodeList, because a plain ArrayList fails this
                    // cast.
                    currentList = (XMLNodeList)(o as ArrayList);
                    isIndex = true;
                }
                else
                {
                    return o;
                }
            }
        }
        // A path that ends on a list key returns the whole list instead of a node.
        return (isIndex) ? currentList : (object)currentNode;
    }
}
