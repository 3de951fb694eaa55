/*
 * Shows every menu from Repository.Menus as a tree, and the selected menu in a property grid
 * beside it. The constructor creates the controls, hooks selection and builds the tree once. Each
 * node's Tag holds its MenuVO, which links the tree to the grid.
 */
using Veltatec.Common.Collections;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Update.Database.Forms.Generic;
using System.Linq;
using System.Windows.Forms;

namespace PelnoDex.Update.Database.Forms.ZenteBex
{
    /// <summary>
    /// Edits the menus of the catalogue (Repository.Menus): a tree by Nivel, the selected menu in a
    /// property grid.
    /// </summary>
    public class FrmMenuEditor : FrmGeneric
    {
        private TreeView menuTreeView;
        private PropertyGrid menuProperties;
        private SplitContainer splitContainer;
        DictionaryTree<string, TreeNode> dictMenuTreeNodes;

        public FrmMenuEditor()
        {
            // Must run first, because the handler subscription and BuildMenuTree both use controls
            // created here.
            InitializeComponent();
            this.menuTreeView.AfterSelect += menuTreeView_AfterSelect;
            BuildMenuTree();
        }

        private void menuTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Every node gets a MenuVO Tag in BuildMenuTree, so the cast holds, and the grid then
            // edits that same MenuVO instance.
            this.menuProperties.SelectedObject = (MenuVO)e.Node.Tag;
        }

        /// <summary>
        /// Nivel "001.002" is the key path ["001", "002"]: sorted by Nivel, a parent comes before
        /// its children, and AfterAdd puts each child under its parent's node.
        /// </summary>
        private void BuildMenuTree()
        {
            dictMenuTreeNodes = new DictionaryTree<string, TreeNode>();
            // Subscribed before any Add, so no child misses its parent link.
            dictMenuTreeNodes.AfterAdd += (father, current) => father.Value.Nodes.Add(current.Value);
            // Sibling order follows the string order of Nivel, so "001.010" comes after "001.002".
            foreach (MenuVO item in Repository.Menus.Values.OrderBy(x => x.Nivel))
            {
                dictMenuTreeNodes.Add(item.Nivel.Split('.'), new TreeNode
                {
                    Text = item.DefaultText,
                    Tag = item,
                });
            }

            // Only the root's direct children go into the view; deeper nodes come in through them.
            menuTreeView.Nodes.AddRange(dictMenuTreeNodes.Root.Nodes.Select(x => x.Value.Value).ToArray());
        }

        private void InitializeComponent()
        {
            this.splitContainer = new SplitContainer();
            this.menuTreeView = new TreeView();
            this.menuProperties = new PropertyGrid();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.SuspendLayout();
            this.splitContainer.Dock = DockStyle.Fill;
            this.splitContainer.Name = "splitContainer";
            this.splitContainer.Panel1.Controls.Add(this.menuTreeView);
            this.splitContainer.Panel2.Controls.Add(this.menuProperties);
            this.splitContainer.SplitterDistance = 580;
            this.menuTreeView.Dock = DockStyle.Fill;
            this.menuTreeView.Name = "menuTreeView";
            this.menuProperties.Dock = DockStyle.Fill;
            this.menuProperties.Name = "menuProperties";
            this.ClientSize = new System.Drawing.Size(900, 540);
            this.Controls.Add(this.splitContainer);
            this.Name = "FrmMenuEditor";
            this.Text = "Menu Editor";
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            this.splitContainer.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
