/*
 * Search screen for product subgroups. It adds nothing beyond the base page: its load subscribes
 * to no master events and sets no filters, columns, menu items or edit URL, unlike the group
 * screen.
 */
using System;
using System.Linq.Expressions;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using Veltatec.Domain;
using Veltatec.Mobile.Coletor.Domain;
using PelnoDex.Domain;
using Ext.Net;
using PelnoDex.Business;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Business.Sistema;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using ColumnMetaData = PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData;
using Image = Ext.Net.Image;



namespace PelnoDex.Web.Cadastros.Produto.Tabelas
{
    public partial class FrmCad_ProdutoSubGrupo : WPCadastro
    {
        #region Propriedades

        /// <summary>
        /// Typed access to the search master. The cast throws InvalidCastException if the page is
        /// hosted by another master type.
        /// </summary>
        public new WMCadastro Master
        {
            get { return (WMCadastro)base.Master; }
        }
        #endregion

        #region Eventos de Página
        /// <summary>
        /// Delegates to the base load with no further steps, so no grid setup is defined in this
        /// class.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
        }
        #endregion Eventos de Página
    }
}
