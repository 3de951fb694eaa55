// Stand-in for Ext.NET 1.x trees: a panel of nested nodes rendered as nested lists; the checked nodes are
// posted back as their ids separated by commas.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web.UI;

namespace Ext.Net
{
    public class TreeNode
    {
        public TreeNode() { }

        public TreeNode(string nodeID)
        {
            NodeID = nodeID;
        }

        public TreeNode(string nodeID, string text, Icon icon)
        {
            NodeID = nodeID;
            Text = text;
            Icon = icon;
        }

        public string NodeID { get; set; }
        public string Text { get; set; }
        public Icon Icon { get; set; }
        public string IconCls { get; set; }
        public string IconFile { get; set; }
        public string Cls { get; set; }
        public string Href { get; set; }
        public bool Expanded { get; set; }
        public bool Hidden { get; set; }
        public bool Leaf { get; set; }
        public ThreeStateBool Checked { get; set; }
        public ComponentListeners Listeners { get; set; } = new ComponentListeners();
        public ItemsCollection<TreeNode> Nodes { get; } = new ItemsCollection<TreeNode>();
    }

    public class SubmittedNode
    {
        public SubmittedNode(string nodeID)
        {
            NodeID = nodeID;
        }

        public string NodeID { get; }
        public string Text { get; set; }
    }

    public class TreePanel : PanelBase, IPostBackDataHandler
    {
        public ItemsCollection<TreeNode> Root { get; } = new ItemsCollection<TreeNode>();
        public bool RootVisible { get; set; } = true;

        /// <summary>The nodes checked in the browser at the last post back (null before one).</summary>
        public List<SubmittedNode> CheckedNodes { get; private set; }

        public void SelectNode(string nodeID)
        {
            X.AddScript(ClientID + ".selectPath(" + JSON.Serialize(nodeID) + ");");
        }

        protected override void OnPreRender(System.EventArgs e)
        {
            base.OnPreRender(e);
            Page?.RegisterRequiresPostBack(this);
        }

        /// <summary>
        /// The tree is written as plain nested lists, with a checkbox input for each node whose
        /// Checked is set. Ext.NET's TreePanel instead renders script that builds an Ext JS tree in
        /// the browser.
        /// </summary>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            base.RenderContents(writer);
            writer.RenderBeginTag(HtmlTextWriterTag.Ul);
            foreach (TreeNode node in RootVisible ? Root : Root.SelectMany(n => n.Nodes))
            {
                RenderNode(writer, node);
            }
            writer.RenderEndTag();
        }

        private void RenderNode(HtmlTextWriter writer, TreeNode node)
        {
            if (node.Hidden)
            {
                return;
            }
            writer.RenderBeginTag(HtmlTextWriterTag.Li);
            if (node.Checked != ThreeStateBool.Undefined)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Type, "checkbox");
                writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
                writer.AddAttribute(HtmlTextWriterAttribute.Value, node.NodeID ?? "");
                if (node.Checked == ThreeStateBool.True)
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Checked, "checked");
                }
                writer.RenderBeginTag(HtmlTextWriterTag.Input);
                writer.RenderEndTag();
            }
            writer.WriteEncodedText(node.Text ?? "");
            if (node.Nodes.Count > 0)
            {
                writer.RenderBeginTag(HtmlTextWriterTag.Ul);
                foreach (TreeNode child in node.Nodes)
                {
                    RenderNode(writer, child);
                }
                writer.RenderEndTag();
            }
            writer.RenderEndTag();
        }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string value = postCollection[postDataKey];
            CheckedNodes = (value ?? "").Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries).Select(id => new SubmittedNode(id)).ToList();
            return false;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent() { }
    }
}
