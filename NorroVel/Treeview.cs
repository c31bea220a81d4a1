using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using System.Web.UI;

namespace NorroVel
{
    public class Treeview : System.Web.UI.WebControls.TreeView
    {
        public event TreeNodeEventHandler NodeClicked;

        /// <summary>
        /// Set once the base class raises SelectedNodeChanged, so NodeClicked is not raised as well
        /// on that postback.
        /// </summary>
        bool _raisedSelected = false;
        
        /// <summary>
        /// Calls RaisePostBackEvent on the base class and raises NodeClicked for the posted node
        /// </summary>
        protected override void RaisePostBackEvent(string eventArgument)
        {
            // The base runs first so it can raise SelectedNodeChanged and set the flag before it
            // is checked.
            base.RaisePostBackEvent(eventArgument);
            if (!_raisedSelected && NodeClicked != null)
            {
                // Drops the first character of the postback argument and turns backslashes into
                // '/' so the remainder can be looked up with FindNode.
                string selected = eventArgument.Remove(0, 1);
                selected = selected.Replace("\\", "/");

                TreeNode activeNode = this.FindNode(selected);
                // Nothing is raised when the posted path matches no node.
                if (activeNode != null)
                {
                    NodeClicked(this, new TreeNodeEventArgs(activeNode));
                }
            }
        }
        
        protected override void OnSelectedNodeChanged(EventArgs e)
        {
            _raisedSelected = true;
            base.OnSelectedNodeChanged(e);
        }
        
        /// <summary>
        /// Selectes the node and opens the tree to the selected node specifed by the path
        /// </summary>
        /// <param name="selectedValue">The path of the node to open to</param>
        public void OpenToSelectedValue(string selectedValue)
        {
            TreeNode node = this.FindNode(selectedValue);
            // Nothing is opened when the path matches no node.
            if (node == null)
                return;
            TreeNode parentNode = node.Parent;

            // Expands every ancestor up to the root, whose Parent is null, so the node is visible.
            while (parentNode != null)
            {
                parentNode.Expand();
                parentNode = parentNode.Parent;
            }
            node.Select();
        }

        /// <summary>
        /// Opens the tree to the node specifed by the path and marks the node
        /// </summary>
        /// <param name="selectedValue">The path of the node to open to</param>
        public void OpenToPaintValue(string selectedValue, bool firstSelectedNode) 
        {
            TreeNode node = this.FindNode(selectedValue);
            if (node == null)
                return;
            TreeNode parentNode = node.Parent;

            while (parentNode != null)
            {
                parentNode.Expand();
                parentNode = parentNode.Parent;
            }
            // Marks the node with an icon and tooltip but leaves the current selection unchanged.
            node.ImageUrl = "~/Images/folder_1.gif";
            node.ToolTip = "úåöàú çéôåù";
        }


        protected override void OnTreeNodeDataBound(TreeNodeEventArgs e)
        {
            base.OnTreeNodeDataBound(e);
            // Passes false for each data-bound node via SetNodeDataBound.
            this.SetNodeDataBound(e.Node, false);
        }


        protected override TreeNode CreateNode()
        {
            // Makes the tree build BRARITIXTreeNode instances so their extra span attributes are
            // rendered.
            return new NorroVel.BRARITIXTreeNode();
        }
    }
}
