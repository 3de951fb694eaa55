/*
 * Shows the fatura rows of a NotaFiscalPropriaVO parent in an unpersisted detail grid. GetCriteria
 * matches rows to the parent note by its four key fields. Page_Load sizes the popup window and
 * sets an empty NotaFiscalPropriaVO as the grid's father instance. LoadGrid binds the description,
 * due-date and value columns to the popup form fields. BlockEdit switches the add, edit and delete
 * buttons together, and the confirm handler calls AddGrid.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Ext.Net;
using DirectEventArgs = Ext.Net.DirectEventArgs;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Validation;

namespace PelnoDex.Web.Gui.UserControls.Operacoes.NotaFiscal.Propria
{
    public class UcNotaFiscalPropriaFatura : UcGridUnpersistentBaseControl
    {
        #region Controls
        protected PelnoDex.Web.Gui.UserControls.Generic.UcCadGridUnpersistent entityDependenciesGrid;
        protected PTextBox txtFaturaDescricao;
        protected PDateBox txtFaturaVencimento;
        protected PTextBox txtFaturaValor;
        protected PWindow windowFatura;
        protected PPanel PPanel1;
        protected Toolbar windowFaturaToolbar;
        protected PButton btnConfirmarFatura;
        protected PButton btnCancelarFatura;
        protected PDateBox txtFaturaDataInicial;
        protected PTextBox txtFaturaParcelas;
        protected PTextBox txtFaturaValorTotal;
        protected PPanel pnlErrorNotification;
        protected PHidden dependentPrimaryKey;
        #endregion

        #region AfterCreateChildControls
        /// <summary>
        /// Returns the grid inside entityDependenciesGrid, so base-class calls go through this
        /// property to that nested control.
        /// </summary>
        public override PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.UcGridUnpersistentBase EntityGridUnpersistent
        {
            get
            {
                return this.entityDependenciesGrid.EntityGridUnpersistent;
            }
        }

        /// <summary>
        /// A row matches only when all four parts agree with the parent note: Empresa.Id,
        /// Modelo.Id, Serie and Numero. fatherEntity is used as a NotaFiscalPropriaVO.
        /// </summary>
        public override DetachedCriteria GetCriteria(IEntity fatherEntity)
        {
            NotaFiscalPropriaFaturaVO entity = new NotaFiscalPropriaFaturaVO();
            DetachedCriteria criteriaNotaFiscal = EntityUtils.GetCriteria(
                () => entity.NotaFiscalPropria.Empresa.Id == ((NotaFiscalPropriaVO)fatherEntity).Empresa.Id,
                () => entity.NotaFiscalPropria.Modelo.Id == ((NotaFiscalPropriaVO)fatherEntity).Modelo.Id,
                () => entity.NotaFiscalPropria.Serie == ((NotaFiscalPropriaVO)fatherEntity).Serie,
                () => entity.NotaFiscalPropria.Numero == ((NotaFiscalPropriaVO)fatherEntity).Numero
                );

            return criteriaNotaFiscal;
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            this.entityDependenciesGrid.WinCadastro.Width = 450;
            this.entityDependenciesGrid.WinCadastro.Height = 215;
            // Each load replaces the father instance with a new, empty NotaFiscalPropriaVO.
            this.EntityGridUnpersistent.FatherEntityInstance = new NotaFiscalPropriaVO();
        }

        protected override void LoadGrid(LoadGridEventArgs args)
        {
            // GRID
            NotaFiscalPropriaFaturaVO entity = new NotaFiscalPropriaFaturaVO();
            // Ties each row's NotaFiscalPropria to the father entity.
            this.EntityGridUnpersistent.SetFatherDataColumn(() => entity.NotaFiscalPropria);
            args.Configure.Title = "Fatura";
            args.Configure.EntityInstance = entity;

            // Each column is bound to a popup control, so the values typed in the form go into
            // Descricao, Vencimento and Valor, shown through the text, date and double renderers.
            ControlUtils.AddColumn(args.Configure, () => entity.Descricao, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.RowBodyColumnMetaData() { Renderer = new PelnoDex.Web.UI.Rendering.TextRenderer() }, this.txtFaturaDescricao);
            ControlUtils.AddColumn(args.Configure, () => entity.Vencimento, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.RowBodyColumnMetaData() { Renderer = new PelnoDex.Web.UI.Rendering.DateRenderer() }, this.txtFaturaVencimento);
            ControlUtils.AddColumn(args.Configure, () => entity.Valor, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.RowBodyColumnMetaData() { Renderer = new PelnoDex.Web.UI.Rendering.DoubleRenderer() }, this.txtFaturaValor);
        }

        /// <summary>
        /// Passing true disables all three grid buttons and passing false enables them again. The
        /// buttons of windowFatura are not affected.
        /// </summary>
        public void BlockEdit(bool value)
        {
            this.entityDependenciesGrid.BtnIncluir.Disabled = value;
            this.entityDependenciesGrid.BtnEditar.Disabled = value;
            this.entityDependenciesGrid.BtnExcluir.Disabled = value;
        }

        protected void btnConfirmar_DirectClick(object sender, DirectEventArgs e)
        {
            // Passes an empty string and null to the grid's AddGrid. The start-date, parcelas and
            // total fields of windowFatura are not read here.
            this.EntityGridUnpersistent.AddGrid("", null);
        }

        protected void btnCancelar_DirectClick(object sender, DirectEventArgs e)
        {
        }
        #endregion
    }
}
