/*
 * Lists NotaFiscalFornecedorVO records in a paged grid ordered by Chave. It shows three columns
 * and hides the master's MenuAcoes. Page_Load attaches PrepareGridFilters, which adds filters on
 * Chave and Empresa.Id, and AfterPrepareGrid, which sets the title, order, entity type, paging and
 * columns.
 */
using System;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.Gui.Master.Pages;
using Veltatec.Data.Framework.Data;
using System.Linq.Expressions;
using PelnoDex.Domain.Entities.Cadastro;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Filtering;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Rendering;
using Ext.Net;
using System.Data.Common;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.Gui.Controls;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;

namespace PelnoDex.Web.Consultas.NotaFiscal
{
    public partial class FrmConsulta_FrmNotaFiscalFornecedor : WPCadastro
    {
        protected override void Page_Load(Object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            this.Master.CadastroConsulta.PrepareGridFilters += PrepareGridFilters;

            this.Master.CadastroConsulta.AferPrepareGrid += AfterPrepareGrid;

            // This is set on every load, so the action menu stays hidden across postbacks as well.
            this.Master.CadastroConsulta.MenuAcoes.Visible = false;
        }

        /// <summary>
        /// InitFilters is called before the two AddFilter calls. There is no try/catch here, so a
        /// failure leaves the handler before later filters are added.
        /// </summary>
        private void PrepareGridFilters()
        {
            var entityInstance = new NotaFiscalFornecedorVO();

            this.Master.CadastroConsulta.GridPanel.InitFilters(entityInstance);

            this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Chave, "Chave");

            // Filters by Empresa.Id, although no column in AfterPrepareGrid shows Empresa.
            this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Empresa.Id, "Empresa");
        }

        /// <summary>
        /// An exception at any step stops the remaining grid setup, and only its message is shown
        /// through ControlUtils.ShowApplicationError.
        /// </summary>
        private void AfterPrepareGrid(ConsultaEventArgs args)
        {
            try
            {
                NotaFiscalFornecedorVO entityInstance = new NotaFiscalFornecedorVO();

                this.Master.Master.Title = "Consulta de Nota Fornecedor";

                // Chave is both the default order and the first column.
                args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Chave);

                args.GridPanel.SearchConfig.EntityInstance = entityInstance;

                args.GridPanel.EntityType = entityInstance.GetType();

                args.GridPanel.HasPagination = true;

                // The widths are 45 for Chave, 15 for Número and 20 for Valor Nota.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Chave, new ColumnMetaData()
                {
                    Header = "Chave",
                    Width = 45,
                });

                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Numero, new ColumnMetaData()
                {
                    Header = "Número",
                    Width = 15,
                });

                // TotalNotaValor is drawn with DoubleRenderer and aligned right, so the value
                // column lines up by digit.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.TotalNotaValor, new ColumnMetaData()
                {
                    Header = "Valor Nota",
                    Width = 20,
                    Renderer = new DoubleRenderer(),
                    Alignment = Ext.Net.Alignment.Right
                });
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

    }
}
