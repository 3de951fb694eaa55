/*
 * Lets the user browse stored pages, view one in the property grid and add new ones. The
 * constructor fills the tree with one root node per entry in Repository.Paginas, sorted by Url,
 * each node's Tag holding its PageVO. Selecting a node shows that PageVO in the grid. Adding a
 * page inserts it into both the tree and the repository unless its Url is already a key.
 */
using Veltatec.Common.Collections;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Update.Database.Forms.Generic;
using System;
using System.Linq;
using System.Windows.Forms;

namespace PelnoDex.Update.Database.Forms.ZenteBex
{
    public partial class FrmPageEditor : FrmGeneric
    {
        DictionaryTree<string, TreeNode> dictMenuAcessosTreeNodes;
        public FrmPageEditor()
        {
            InitializeComponent();
            this.pageTreeView.AfterSelect += pageTreeView_AfterSelect;
            BuildMenuTree();
        }

        private void pageTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Every node added by this form carries a PageVO in Tag, so this cast holds for them.
            var selectedPage = (PageVO)this.pageTreeView.SelectedNode.Tag;

            // Exibir no PropertyGrid
            this.pageProperties.SelectedObject = selectedPage;
        }

        private void BuildMenuTree()
        {
            dictMenuAcessosTreeNodes = new DictionaryTree<string, TreeNode>();
            dictMenuAcessosTreeNodes.AfterAdd += OnAddMenuAcessosTreeNodes;
            var sorted = Repository.Paginas.Values.OrderBy(x => x.Url);
            foreach (PageVO item in sorted)
            {
                var node = new TreeNode()
                {
                    Text = item.Url,
                    Tag = item,
                };
                pageTreeView.Nodes.Add(node);
            }


        }

        private void OnAddMenuAcessosTreeNodes(DictionaryTreeNode<string, TreeNode, object> father, DictionaryTreeNode<string, TreeNode, object> current)
        {
            father.Value.Nodes.Add(current.Value);
        }

        private void btnAddNewPage_Click(object sender, EventArgs e)
        {
            // The new Id is one past the current highest, so if the highest is 41, the new page
            // gets 42.
            var pageNew = new PageVO()
            {
                Id = Repository.Paginas.Values.Max(x => x.Id) + 1,
                Url = txtNewPage.Text,
            };
            var nodeNew = new TreeNode()
            {
                Text = pageNew.Url,
                Tag = pageNew,
            };
            // Paginas is keyed by Url, so duplicates are checked by Url, not Id.
            if (Repository.Paginas.ContainsKey(pageNew.Url))
            {
                MessageBox.Show("Uma página com a mesma URL ja existe.");
            }
            else
            {
                pageTreeView.Nodes.Insert(0, nodeNew);
                Repository.Paginas.Add(pageNew.Url, pageNew);
            }
        }
    }
}
