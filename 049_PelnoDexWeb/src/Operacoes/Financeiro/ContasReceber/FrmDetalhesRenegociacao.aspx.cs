/*
 * Shows the details of one renegotiation operation in two grids of receivable installments. The
 * first grid lists installments generated by the operation, and the second lists installments
 * whose receipt document belongs to it. Page_Load decrypts the operation key from the query
 * string, attaches each grid's prepare and filter handlers, and sets up the back button. On the
 * first request it also loads the receipt document for that operation into Recebimento. Both
 * filter handlers read the operation and company ids from Recebimento, so they depend on that
 * record being loaded. The two column-setup handlers build the same columns and differ only in the
 * title.
 */
using System;
using System.Collections.Specialized;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using PelnoDex.Domain.Entities.Cadastro;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Recebimento;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Core;
using Veltatec.Base.Utils;

namespace PelnoDex.Web.Operacoes.Financeiro.ContasReceber
{
    public partial class FrmDetalhesRenegociacao : PelnoDex.Web.Gui.Web.Pages.WPGenerica
    {
        #region --- Propriedades

        /// <summary>
        /// Decrypted value of the Operacao query parameter; it is assigned again on every request,
        /// postbacks included.
        /// </summary>
        public string OperacaoPrimaryKey { get; set; }
        /// <summary>
        /// Decrypted name of the caller's button; it stays null when the query string has no
        /// ParentButton entry.
        /// </summary>
        public string ParentButton { get; set; }

        /// <summary>
        /// Receipt document whose operation matches OperacaoPrimaryKey; Page_Load assigns it only
        /// on the first, non-postback request.
        /// </summary>
        public DocumentoRecebimentoVO Recebimento { get; set; }

        #endregion

        #region --- Métodos

        protected override void Page_Load(object sender, EventArgs e)
        {
            // Base setup runs outside the try block, so exceptions it raises are not caught by the
            // handler below.
            base.Page_Load(sender, e);

            try
            {

                NameValueCollection values = Request.QueryString;
                // If this call throws, the catch block reports the message, and none of the grid
                // handlers or back-button scripts below are attached.
                OperacaoPrimaryKey = EncryptUtils.Decrypt(values["Operacao"]);


                // ASP.NET does not keep event subscriptions between requests, so both grids get
                // their handlers and hidden prefilter fields attached again on every load.
                this.gridParcelasGeradas.PrepareGrid += gridParcelasGeradas_FrmLoad;
                this.gridParcelasGeradas.HiddenPreFilters = gridParcelasGeradasHiddenPreFilters;
                this.gridParcelasGeradas.PrepareGridFilters += this.gridParcelasGeradas_PrepareGridFilters;

                this.gridParcelasRenegociadas.PrepareGrid += gridParcelasRenegociadas_FrmLoad;
                this.gridParcelasRenegociadas.HiddenPreFilters = gridParcelasRenegociadasHiddenPreFilters;
                this.gridParcelasRenegociadas.PrepareGridFilters += this.gridParcelasRenegociadas_PrepareGridFilters;

                // Chooses the back button's client script: with ParentButton it hides the parent
                // control and then clicks the named button.
                if (values["ParentButton"] != null)
                {
                    this.ParentButton = EncryptUtils.Decrypt(values["ParentButton"]);

                    // Handler is a script that is appended with +=, so the hide script runs before
                    // the button-click script added on the next line.
                    this.btnVoltar.Listeners.Click.Handler += PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.GetHideParentControl();
                    this.btnVoltar.Listeners.Click.Handler += PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.GetParentButtonClick(ParentButton);
                }
                else
                {
                    //Ao pressionar o botão Voltar irá fechar o frame. 
                    this.btnVoltar.Listeners.Click.Handler += PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.GetDestroyParentControl();
                }

                if (!IsPostBack)
                {

                    // The empty instance is needed only to write the lookup's property path as a
                    // lambda and to give NewFromKeys its entity; the query result then replaces
                    // it.
                    DocumentoRecebimentoVO recebimento = new DocumentoRecebimentoVO();
                    // Fetches the receipt document through the Operacao.Id path, with the
                    // decrypted operation key as the criteria value.
                    recebimento = Veltatec.Data.Utils.EntityUtils.GetEntityByCriteria<DocumentoRecebimentoVO>(recebimento, Veltatec.Data.Framework.Criteria.ExpressionList.New(() => recebimento.Operacao.Id), Veltatec.Data.Framework.Criteria.DetachedCriteria.NewFromKeys<DocumentoRecebimentoVO>(recebimento, OperacaoPrimaryKey));

                    this.Recebimento = recebimento;

                }
            }
            catch (Exception ex)
            {
                // Only the exception message reaches the user; the page still renders with
                // whatever setup ran before the failure.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// Limits the generated grid to installments whose generating operation (OperacaoGeradora)
        /// is this one, matching both the operation id and that operation's company id.
        /// Recebimento, with its Operacao and Empresa, must already be loaded.
        /// </summary>
        void gridParcelasGeradas_PrepareGridFilters()
        {
            // This instance serves only as the root of the property-path lambdas below.
            DocumentoParcelaReceberVO parcela = new DocumentoParcelaReceberVO();

            gridParcelasGeradas.AddPreFilter(() => parcela.OperacaoGeradora.Id, Recebimento.Operacao.Id);

            gridParcelasGeradas.AddPreFilter(() => parcela.OperacaoGeradora.Empresa.Id, Recebimento.Operacao.Empresa.Id);
        }


        /// <summary>
        /// Sets up the generated-installments grid: entity type, title, ordering by Id, and eight
        /// columns. Pagination is on with a page limit of 1000, so an operation that generated 1001
        /// installments would fill two pages.
        /// </summary>
        void gridParcelasGeradas_FrmLoad(ConsultaEventArgs args)
        {
            DocumentoParcelaReceberVO parcela = new DocumentoParcelaReceberVO();
            args.GridPanel.SetPageLimit(1000);
            args.GridPanel.SearchConfig.Title = "Parcelas Geradas";
            args.GridPanel.SearchConfig.EntityInstance = parcela;
            args.GridPanel.EntityType = parcela.GetType();
            // AutoLoad makes the store fetch its rows on its own, without waiting for a search
            // action.
            args.GridPanel.StorePrimary.AutoLoad = true;


            args.GridPanel.HasPagination = true;
            // Ordering by Id keeps the installments in a stable sequence from page to page.
            args.GridPanel.SearchConfig.Order = Veltatec.Data.Framework.SqlCommand.OrderBy.NewList(() => parcela.Id);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => parcela.Situacao.Descricao, new ColumnMetaData()
            {
                Sortable = false,
                Header = "Situação",
                Width = 85,
                Fixed = true,
                Lazy = true
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => parcela.DocumentoContratoReceber.Cliente.Pessoa.Id, new ColumnMetaData
            {
                Alignment = Ext.Net.Alignment.Right,
                Width = 65,
                Header = "Cliente",
                Fixed = true,
                Renderer = new IntegerRenderer()
            });
            // Unlike the other columns, Nome is not Fixed and sets no renderer.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => parcela.DocumentoContratoReceber.Cliente.Pessoa.NomeRazao, new ColumnMetaData
            {
                Width = 25,
                Alignment = Ext.Net.Alignment.Left,
                Header = "Nome"
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => parcela.DocumentoContratoReceber.Id, new ColumnMetaData
            {
                Sortable = false,
                Header = "Contrato",
                Width = 65,
                Fixed = true,
                Renderer = new TextRenderer()
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => parcela.Parcela, new ColumnMetaData()
            {
                Sortable = false,
                Header = "Parcela",
                Width = 65,
                Fixed = true,
                Alignment = Ext.Net.Alignment.Right,
                Renderer = new IntegerRenderer()
            });
           

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => parcela.DataRecebimento, new ColumnMetaData()
            {
                Sortable = false,
                Header = "Recebimento",
                Width = 85,
                Fixed = true,
                Alignment = Ext.Net.Alignment.Center,
                Renderer = new DateRenderer()
            });

            // Valor shows ValorCapitalTotal and Recebido shows ValorLiquidado, and both use
            // DoubleRenderer.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => parcela.ValorCapitalTotal, new ColumnMetaData()
            {
                Sortable = false,
                Header = "Valor",
                Width = 90,
                Fixed = true,
                Alignment = Ext.Net.Alignment.Right,
                Renderer = new DoubleRenderer()
            });
            

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => parcela.ValorLiquidado, new ColumnMetaData()
            {
                Sortable = false,
                Header = "Recebido",
                Fixed = true,
                Width = 90,
                Alignment = Ext.Net.Alignment.Right,
                Renderer = new DoubleRenderer()
            });
            

           
        }


        /// <summary>
        /// Limits the renegotiated grid to installments whose receipt document
        /// (DocumentoRecebimento) belongs to this operation and its company. The generated grid
        /// filters on OperacaoGeradora instead, and that difference is what separates the two
        /// lists.
        /// </summary>
        void gridParcelasRenegociadas_PrepareGridFilters()
        {
            DocumentoParcelaReceberVO parcela = new DocumentoParcelaReceberVO();
                        

            gridParcelasRenegociadas.AddPreFilter(() => parcela.DocumentoRecebimento.Operacao.Id, Recebimento.Operacao.Id);

            gridParcelasRenegociadas.AddPreFilter(() => parcela.DocumentoRecebimento.Operacao.Empresa.Id, Recebimento.Operacao.Empresa.Id);
        }

        /// <summary>
        /// Same setup and columns as gridParcelasGeradas_FrmLoad except for the title, so a column
        /// change made in one method must be repeated in the other to keep the grids alike.
        /// </summary>
        void gridParcelasRenegociadas_FrmLoad(ConsultaEventArgs args)
        {
            DocumentoParcelaReceberVO parcela = new DocumentoParcelaReceberVO();
            args.GridPanel.SetPageLimit(1000);
            args.GridPanel.SearchConfig.Title = "Parcelas Renegociadas";
            args.GridPanel.SearchConfig.EntityInstance = parcela;
            args.GridPanel.EntityType = parcela.GetType();
            args.GridPanel.StorePrimary.AutoLoad = true;


            args.GridPanel.HasPagination = true;
            args.GridPanel.SearchConfig.Order = Veltatec.Data.Framework.SqlCommand.OrderBy.NewList(() => parcela.Id);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => parcela.Situacao.Descricao, new ColumnMetaData()
            {
                Sortable = false,
                Header = "Situação",
                Width = 85,
                Fixed = true,
                Lazy = true
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => parcela.DocumentoContratoReceber.Cliente.Pessoa.Id, new ColumnMetaData
            {
                Alignment = Ext.Net.Alignment.Right,
                Width = 65,
                Header = "Cliente",
                Fixed = true,
                Renderer = new IntegerRenderer()
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => parcela.DocumentoContratoReceber.Cliente.Pessoa.NomeRazao, new ColumnMetaData
            {
                Width = 25,
                Alignment = Ext.Net.Alignment.Left,
                Header = "Nome"
            });
            
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => parcela.DocumentoContratoReceber.Id, new ColumnMetaData
            {
                Sortable = false,
                Header = "Contrato",
                Width = 65,
                Fixed = true,
                Renderer = new TextRenderer()
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => parcela.Parcela, new ColumnMetaData()
            {
                Sortable = false,
                Header = "Parcela",
                Width = 65,
                Fixed = true,
                Alignment = Ext.Net.Alignment.Right,
                Renderer = new IntegerRenderer()
            });
            
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => parcela.DataRecebimento, new ColumnMetaData()
            {
                Sortable = false,
                Header = "Recebimento",
                Width = 85,
                Fixed = true,
                Alignment = Ext.Net.Alignment.Center,
                Renderer = new DateRenderer()
            });
            
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => parcela.ValorCapitalTotal, new ColumnMetaData()
            {
                Sortable = false,
                Header = "Valor",
                Width = 90,
                Fixed = true,
                Alignment = Ext.Net.Alignment.Right,
                Renderer = new DoubleRenderer()
            });
            
           
            // Same Recebido column as in the generated grid, so amounts from both lists appear in
            // matching columns.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => parcela.ValorLiquidado, new ColumnMetaData()
            {
                Sortable = false,
                Header = "Recebido",
                Fixed = true,
                Width = 90,
                Alignment = Ext.Net.Alignment.Right,
                Renderer = new DoubleRenderer()
            });
            
           
        }
       
    }

}
