/*
 * Builds a read-only, unpaged grid that summarizes one customer's receivables by payment kind.
 * Page_Load wires two grid events. PrepareGrid declares six columns bound to the summary entity's
 * properties. FillDataCustom supplies the rows directly: it decrypts the customer key from the
 * query string, loads that customer, and builds one criteria object restricting receivable
 * installments to the customer. That criteria object is passed to the boleto, card, check and
 * duplicata business classes, giving one row each, and a fifth "Total Geral" row sums those four.
 * The store's load listener comes from ExtHelper.WidgetSetBoldLastRow, and the grand-total row is
 * the last one in the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using System.Collections;
using PelnoDex.Web.UI.Enum;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Domain.Entities.Widget.Cliente;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Utils;
using Veltatec.Base.Utils;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Boleto;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Cartao;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Cheque;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Duplicata;

namespace PelnoDex.Web.Widget.Cliente
{
    public class Widget_ClienteContasReceber : WPGenerica
    {
        protected PelnoDex.Web.UI.Entity.Controls.PHidden HiddenPreFilters;
        protected Ext.Net.Viewport Viewport1;
        protected Ext.Net.BorderLayout layoutPrincipal;
        /// <summary>
        /// Grid whose PrepareGrid and FillDataCustom events are wired on every request in
        /// Page_Load.
        /// </summary>
        protected PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel GridPanel;

        /// <summary>
        /// Handlers are attached after the base load on each request, because event subscriptions
        /// made in an earlier request do not carry over to a new page instance.
        /// </summary>
        protected override void Page_Load( object sender, EventArgs e )
        {
            base.Page_Load( sender, e );

            GridPanel.PrepareGrid += new ConsultaEventHandler( GridConsultaPrepareGrid );
            GridPanel.FillDataCustom += new Func<IList<IEntity>>( GridPanel_FillDataCustom );
            // Plain assignment, so any load handler already set on the primary store is replaced
            // rather than added to.
            GridPanel.StorePrimary.Listeners.Load.Handler = ExtHelper.WidgetSetBoldLastRow( GridPanel.ClientID );
            // The grid always holds exactly five rows, so the toolbar is hidden, matching
            // HasPagination = false in the prepare step.
            GridPanel.PagingToolbar.Visible = false;
        }

        /// <summary>
        /// Returns five rows in a fixed order (Boleto, Cartão, Cheque, Duplicata, Total Geral), and
        /// the grid shows these in place of a query.
        /// </summary>
        private List<IEntity> GridPanel_FillDataCustom()
        {
            string primaryKey = Veltatec.Base.Utils.EncryptUtils.Decrypt( Request.QueryString[ "PrimaryKey" ] );
            var empresaLogada = PageUtils.GetEmpresaLogada( this.Page );

            var cliente = new ClienteVW();
            // GetEntityByCriteria replaces the empty instance with the stored customer, fetching
            // only the listed columns; of these, only Id is used below.
            cliente = cliente.GetEntityByCriteria( ExpressionList.New( () => cliente.Id,
                                                                       () => cliente.Pessoa.NomeRazao,
                                                                       () => cliente.Pessoa.ApelidoFantasia,
                                                                       () => cliente.Pessoa.CpfCnpj,
                                                                       () => cliente.Endereco,
                                                                       () => cliente.Fone,
                                                                       () => cliente.Email ),
                                                   DetachedCriteria.NewFromKeys< ClienteVW >( cliente, primaryKey ) );

            // The instance only anchors the property path in the lambda below; none of its values
            // are read.
            DocumentoParcelaReceberVO documentoParcela = new DocumentoParcelaReceberVO();

            DetachedCriteria criteria = new DetachedCriteria();
            criteria.Conjunction = Restrictions.Conjunction();
            // The customer filter reaches the installment through
            // DocumentoContratoReceber.Cliente, so it matches installments whose contract belongs
            // to this customer.
            criteria.Conjunction.Add( () =>
            documentoParcela.DocumentoContratoReceber.Cliente.Id == cliente.Id );
            // A criteria built with new has no entity manager, so one is created here for the
            // PelnoDexEntity type before the business classes run it.
            criteria.SetEntityManager( Veltatec.Data.EntityManagerHelper.CreateEntityManager( typeof( Domain.Contracts.PelnoDexEntity ), null ) );
            DetachedCriteria.SetPrintTableNameAsAlias( criteria, true );

            // The same criteria instance is passed to all twenty business calls below, so every
            // figure is filtered by the same customer.
            List<WidgetClienteContasReceberResumoVC> widget = new List< WidgetClienteContasReceberResumoVC >();
            WidgetClienteContasReceberResumoVC linha = new WidgetClienteContasReceberResumoVC();
            // Tipo is the text shown in the first column, not a lookup key.
            linha.Tipo = "Boleto";
            // Each business class returns five figures, one per column: overdue, due today,
            // upcoming, received and total.
            linha.Vencidas = ContaReceberBoletoBusiness.GetTotalVencidas( criteria );
            linha.VenceHoje = ContaReceberBoletoBusiness.GetTotalVenceHoje( criteria );
            linha.Avencer = ContaReceberBoletoBusiness.GetTotalAVencer( criteria );
            linha.Liquidadas = ContaReceberBoletoBusiness.GetTotalRecebido( criteria );
            linha.Total = ContaReceberBoletoBusiness.GetTotal( criteria );
            widget.Add( linha );

            linha = new WidgetClienteContasReceberResumoVC();
            linha.Tipo = "Cartão";
            linha.Vencidas = ContaReceberCartaoBusiness.GetTotalVencidas( criteria );
            linha.VenceHoje = ContaReceberCartaoBusiness.GetTotalVenceHoje( criteria );
            linha.Avencer = ContaReceberCartaoBusiness.GetTotalAVencer( criteria );
            linha.Liquidadas = ContaReceberCartaoBusiness.GetTotalRecebido( criteria );
            linha.Total = ContaReceberCartaoBusiness.GetTotal( criteria );
            widget.Add( linha );

            linha = new WidgetClienteContasReceberResumoVC();
            linha.Tipo = "Cheque";
            linha.Vencidas = ContaReceberChequeBusiness.GetTotalVencidas( criteria );
            linha.VenceHoje = ContaReceberChequeBusiness.GetTotalVenceHoje( criteria );
            linha.Avencer = ContaReceberChequeBusiness.GetTotalAVencer( criteria );
            linha.Liquidadas = ContaReceberChequeBusiness.GetTotalRecebido( criteria );
            linha.Total = ContaReceberChequeBusiness.GetTotal( criteria );
            widget.Add( linha );

            linha = new WidgetClienteContasReceberResumoVC();
            linha.Tipo = "Duplicata";
            linha.Vencidas = ContaReceberDuplicataBusiness.GetTotalVencidas( criteria );
            linha.VenceHoje = ContaReceberDuplicataBusiness.GetTotalVenceHoje( criteria );
            linha.Avencer = ContaReceberDuplicataBusiness.GetTotalAVencer( criteria );
            linha.Liquidadas = ContaReceberDuplicataBusiness.GetTotalRecebido( criteria );
            linha.Total = ContaReceberDuplicataBusiness.GetTotal( criteria );
            widget.Add( linha );

            linha = new WidgetClienteContasReceberResumoVC();
            // The grand total is built before it is added to the list, so each Sum covers only the
            // four payment rows; for example, overdue amounts of 100, 0, 50 and 25 give Vencidas =
            // 175.
            linha.Tipo = "Total Geral";
            linha.Vencidas = widget.Sum( x => x.Vencidas );
            linha.VenceHoje = widget.Sum( x => x.VenceHoje );
            linha.Avencer = widget.Sum( x => x.Avencer );
            linha.Liquidadas = widget.Sum( x => x.Liquidadas );
            linha.Total = widget.Sum( x => x.Total );
            widget.Add( linha );

            // The rows are copied into a new List<IEntity> because a
            // List<WidgetClienteContasReceberResumoVC> cannot be typed as List<IEntity>.
            return new List< IEntity >( widget );
        }

        #region Funções Monomentais
        /// <summary>
        /// Runs when the grid is prepared. It binds the grid to the summary type, turns off
        /// pagination, disables the panel and defines the columns that FillDataCustom's rows fill.
        /// </summary>
        private void GridConsultaPrepareGrid( ConsultaEventArgs args )
        {
            WidgetClienteContasReceberResumoVC entityInstance = new WidgetClienteContasReceberResumoVC();

            // EntityInstance must be the same object that the column lambdas below refer to, so
            // each column resolves to a property of the summary type.
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            args.GridPanel.StorePrimary.AutoLoad = true;
            args.GridPanel.HasPagination = false;
            args.GridPanel.Disabled = true;

            // The Tipo column is the only one that is centered and has a fixed width of 70, and
            // its text is drawn at font size 11.
            ControlUtils.AddColumn( args.GridPanel.SearchConfig, () => entityInstance.Tipo, new ColumnMetaData()
            {
                Alignment = Ext.Net.Alignment.Center,
                Header = "Tipo",
                Width = 70,
                Renderer = ( new CustomTextRenderer()
                {
                    FontSize = 11,
                    TextRenderer = ( new DoubleRenderer() )
                } ),
            }, null );

            // Overdue amounts are drawn in red, due-today in blue (next column), and upcoming and
            // received in green.
            ControlUtils.AddColumn( args.GridPanel.SearchConfig, () => entityInstance.Vencidas, new ColumnMetaData()
            {
                Alignment = Ext.Net.Alignment.Left,
                Header = "Vencidas",
                Renderer = ( new CustomTextRenderer()
                {
                    Color = System.Drawing.ColorTranslator.FromHtml( "#CC3333" ),
                    TextRenderer = ( new DoubleRenderer() )
                } ),
            }, null );

            ControlUtils.AddColumn( args.GridPanel.SearchConfig, () => entityInstance.VenceHoje, new ColumnMetaData()
            {
                Alignment = Ext.Net.Alignment.Left,
                Header = "Vence Hoje",
                Renderer = ( new CustomTextRenderer()
                {
                    Color = System.Drawing.ColorTranslator.FromHtml( "#3366CC" ),
                    TextRenderer = ( new DoubleRenderer() )
                } ),
            }, null );

            // Only A Vencer, Liquidadas and Total are marked sortable; the first three columns are
            // not.
            ControlUtils.AddColumn( args.GridPanel.SearchConfig, () => entityInstance.Avencer, new ColumnMetaData()
            {
                Alignment = Ext.Net.Alignment.Left,
                Sortable = true,
                Header = "A Vencer",
                Renderer = ( new CustomTextRenderer()
                {
                    Color = System.Drawing.ColorTranslator.FromHtml( "#2aa450" ),
                    TextRenderer = ( new DoubleRenderer() )
                } ),
            }, null );
            // Received amounts add bold weight on top of the green used for A Vencer.
            ControlUtils.AddColumn( args.GridPanel.SearchConfig, () => entityInstance.Liquidadas, new ColumnMetaData()
            {
                Alignment = Ext.Net.Alignment.Left,
                Sortable = true,
                Header = "Liquidadas",
                Renderer = ( new CustomTextRenderer()
                {
                    Color = System.Drawing.ColorTranslator.FromHtml( "#2aa450" ),
                    FontWeight = FontWeight.Bold,
                    TextRenderer = ( new DoubleRenderer() )
                } ),
            }, null );
            // The header text carries its own bold markup, and the cell renderer also bolds the
            // values.
            ControlUtils.AddColumn( args.GridPanel.SearchConfig, () => entityInstance.Total, new ColumnMetaData()
            {
                Alignment = Ext.Net.Alignment.Left,
                Sortable = true,
                Header = "<b>Total</b>",
                Renderer = ( new CustomTextRenderer()
                {
                    FontWeight = FontWeight.Bold,
                    TextRenderer = ( new DoubleRenderer() )
                } ),
            }, null );
        }

        #endregion
    }
}
