/*
 * Tracks a cursor over a tree of TreeNode objects and moves it up, down, and around in a loop
 * between siblings, firing callbacks on each move unless the move is silent. Selection fires the
 * tree-wide onAnySelect before the node's own onSelect. Down on a leaf validates the leaf instead,
 * calling the node's onValidate before onAnyValidate. currentNodeIndex holds the current node's
 * position among its siblings, and Left and Right step from it.
 */
using System;

namespace datastructure
{
public class TreeStructure
{

    public TreeNode root;

    public Action<TreeNode> onAnyValidate;

    public Action<TreeNode> onAnySelect;

    public TreeNode currentNode;

    public int currentNodeIndex = -1;


    public TreeStructure()
    {
        root = new TreeNode();
        root.name = "root";
        currentNode = root;
        currentNodeIndex = 0;
    }

    /// <summary>
    /// Fires only the root's own onSelect, not onAnySelect.
    /// </summary>
    public void init()
    {
        if(root.onSelect != null) { root.onSelect(root); }
    }

    /// <summary>
    /// Copies node.index as the cursor position, so later Left and Right moves depend on that index
    /// matching the node's place among its siblings.
    /// </summary>
    public void Goto(TreeNode node, bool silent = false)
    {
        currentNodeIndex = node.index;
        currentNode = node;

        if(silent) { return; }

        if(onAnySelect != null) { onAnySelect(currentNode); }
        if(currentNode.onSelect != null) { currentNode.onSelect(currentNode); }
    }

    public void Down(bool silent = false)
    {
        if(!currentNode.isLeaf)
        {
            int index = 0;
            // Enters defaultChildIndex when it is above -1, otherwise the first child;
            // currentNodeIndex is set to the chosen position.
            if(currentNode.defaultChildIndex > -1) { index = currentNode.defaultChildIndex; }
            currentNode = currentNode.children[currentNodeIndex = index];

            if(silent) { return; }

            if(onAnySelect != null) { onAnySelect(currentNode); }
            if(currentNode.onSelect != null) { currentNode.onSelect(currentNode); }
        }
        else
        {
            if(silent) { return; }

            if(currentNode.onValidate != null) { currentNode.onValidate(currentNode); }
            if(onAnyValidate != null) { onAnyValidate(currentNode); }
        }
    }

    public void Up(bool silent = false)
    {
        // Does nothing at the root.
        if(currentNode.parent == null) { return; }

        currentNode = currentNode.parent;
        currentNodeIndex = currentNode.index;

        if(silent) { return; }

        if(onAnySelect != null) { onAnySelect(currentNode); }
        if(currentNode.onSelect != null) { currentNode.onSelect(currentNode); }

    }

    public void Left(bool silent = false)
    {
        if(currentNode.parent == null) { return; }
        if(currentNode.parent.children.Count == 1) { return; }

        // Wraps around: with three siblings, moving left from index 0 goes to index 2.
        int index  = currentNodeIndex - 1;
        int length = currentNode.parent.children.Count - 1;

        if(index < 0) { index = length; }


        currentNode = currentNode.parent.children[index];
        currentNodeIndex = currentNode.index;

        if(silent) { return; }

        if(onAnySelect != null) { onAnySelect(currentNode); }
        if(currentNode.onSelect != null) { currentNode.onSelect(currentNode); }
    }

    public void Right(bool silent = false)
    {
        if(currentNode.parent == null) { return; }
        if(currentNode.parent.children.Count == 1) { return; }

        int index  = currentNodeIndex + 1;
        int length = currentNode.parent.children.Count - 1;

        // Moving past the last sibling wraps to 0, so with three siblings index 2 goes to 0.
        if(index > length) { index = 0; }

        currentNode = currentNode.parent.children[index];
        currentNodeIndex = currentNode.index;

        if(silent) { return; }

        if(onAnySelect != null) { onAnySelect(currentNode); }
        if(currentNode.onSelect != null) { currentNode.onSelect(currentNode); }
    }

    /// <summary>
    /// This and HasLeft are true whenever the node has any sibling, because moves wrap around.
    /// </summary>
    public bool HasRight()
    {
        if(currentNode.parent == null) { return false; }
        if(currentNode.parent.children.Count == 1) { return false; }

        return true;
    }

    public bool HasLeft()
    {
        if(currentNode.parent == null) { return false; }
        if(currentNode.parent.children.Count == 1) { return false; }

        return true;
    }

    /// <summary>
    /// Hands teardown to the root node.
    /// </summary>
    public void Destroy()
    {
        root.Destroy();
    }

}
}
