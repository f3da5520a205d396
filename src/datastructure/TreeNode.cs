using System;
using System.Collections.Generic;

namespace datastructure
{
/// <summary>
/// One node of a menu tree. index is its position among its parent's children, set by AddChild.
/// </summary>
public class TreeNode
{

    public string name;

    public object[] data;

    public Action<TreeNode> onSelect;

    public Action<TreeNode> onValidate;

    public TreeNode parent;

    public List<TreeNode> children = new List<TreeNode>();

    public int index = 0;

    // A negative value means entering at the first child.
    public int defaultChildIndex = -1;

    public bool isLeaf
    {
        get { return children.Count == 0; }
    }

    public void AddChild(TreeNode child)
    {
        child.parent = this;
        child.index = children.Count;
        children.Add(child);
    }

    /// <summary>
    /// First child with that name, or null.
    /// </summary>
    public TreeNode GetChildByName(string childName)
    {
        foreach(TreeNode child in children)
        {
            if(child.name == childName) { return child; }
        }
        return null;
    }

    /// <summary>
    /// Releases the whole subtree, so the callbacks and their captured objects can be collected.
    /// </summary>
    public void Destroy()
    {
        foreach(TreeNode child in children)
        {
            child.Destroy();
        }
        children.Clear();
        parent = null;
        data = null;
        onSelect = null;
        onValidate = null;
    }

}
}
