/*
 * Load arguments for registration forms that keep the page title in step with a SearchConfig.
 */
using System;
using PelnoDex.Web.UI.Entity.Controls.Grids;

namespace PelnoDex.Web.Arguments
{
    public class FrmCadastroLoadEventArgs : FrmGenericoLoadEventArgs
    {
        public override string Title
        {
            // Falls back to Configure.Title when the base title is null or empty. For example,
            // with the base title unset and Configure.Title "Vendedores", the getter returns
            // "Vendedores".
            get { return String.IsNullOrEmpty(base.Title) ? Configure.Title : base.Title; }
            set
            {
                base.Title = value;
                Configure.Title = value;
            }
        }

        public SearchConfig Configure { get; set; }

        public FrmCadastroLoadEventArgs()
        {
            // Created here so that the Title getter and setter can dereference Configure without a
            // null check.
            Configure = new SearchConfig();
        }
    }
}
