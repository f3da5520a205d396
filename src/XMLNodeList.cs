using System.Collections;

/// <summary>
/// Represents a node list.
/// </summary>
public class XMLNodeList : ArrayList
{
    /// <summary>
    /// Creates a new instance of the container.
    /// </summary>
    public XMLNodeList()
        : base()
    {
    }

    /// <summary>
    /// Pops a node from the collection top.
    /// </summary>
    /// <returns>The node that is taken from the collection.</returns>
    public XMLNode Pop()
    {
        XMLNode node = null;
        // Throws if the list is empty, so callers must check Count first.
        node = (XMLNode)this[Count - 1];
        Remove(node);
        return node;
    }

    /// <summary>
    /// Pushes an item into the collection.
    /// </summary>
    /// <param name="item">The item.</param>
    /// <returns>The position in the container.</returns>
    public int Push(XMLNode item)
    {
        Add(item);
        // Returns the new Count as a 1-based position: the first push into an empty list returns
        // 1.
        return Count;
    }
}
