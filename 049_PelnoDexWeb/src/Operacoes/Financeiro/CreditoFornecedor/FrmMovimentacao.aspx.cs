/*
 * Drives a supplier-credit movement search screen built on the consulta grid control: it registers
 * the action menu items, the grid filters and columns, and handlers that run around each data
 * fill. On each fill, the person and date filters are read back to compute the balance up to the
 * day before the date filter. The credit and debit totals for the current criteria are then
 * written to the summary labels. Just before rows reach the store, every row gets a running
 * balance starting from saldoAnterior. The selected person id is kept in a hidden field so that
 * opening the inclusion form can pass it along.
 */
namespace PelnoDex.Web.Operacoes.Financeiro.CreditoFornecedor
{
    using Veltatec.Base.Utils;
    using Veltatec.Data.Framework.Criteria;
    using Veltatec.Data.Framework.Enum;
    using Veltatec.Data.Utils;
    using Ext.Net;
    using PelnoDex.Business.Operacoes.Financeiro.CreditoFornecedor;
    using PelnoDex.Core;
    using PelnoDex.Domain.Entities.Cadastro.Pessoa;
    using PelnoDex.Domain.Entities.Operacao.Financeiro.CreditoFornecedor;
    using PelnoDex.Domain.Entities.Operacao.Generic;
    using PelnoDex.Web.Gui.Enumeradores;
    using PelnoDex.Web.Gui.Web.Pages;
    using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
    using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
    using PelnoDex.Web.UI.Entity.Controls.Utils;
    using PelnoDex.Web.UI.Rendering;
    using PelnoDex.Web.Util;
    using System;
    using System.Collections.Generic;
    using System.Drawing;

    public partial class FrmMovimentacao : WPGenerica
    {
        /// <summary>
        /// Holds the running-balance column returned by AddColumn in ConsultaFrmLoad; it is
        /// assigned when the grid is prepared.
        /// </summary>
        private ColumnBase saldoColumn;
        /// <summary>
        /// Balance up to the day before the Data filter; written in consulta_OnFillDataComplete and
        /// read by CalcularSaldoAcumulado as the running balance's starting point, so the
        /// accumulated column starts from whatever value this holds when that method runs.
        /// </summary>
        private decimal saldoAnterior;

        #region Properties
        /// <summary>
        /// A master page do sistema.
        /// </summary>
        public PelnoDex.Web.Gui.Master.Pages.WMGenericDefault Master
        {
            // Hard cast of the base master page; a page placed under a different master type
            // throws InvalidCastException here.
            get { return (PelnoDex.Web.Gui.Master.Pages.WMGenericDefault)base.Master; }
        }

        /// <summary>
        /// Código da pessoa a ser manipulada.
        /// </summary>
        protected double? PessoaId
        {
            // Stores the id in the hidden field so it survives between requests; a null id is
            // written as the field's value as is.
            set
            {
                this.hiddenPessoa.Value = value;
            }
            get
            {
                double valor;
                // Parses with the EN_US culture so a decimal point is read the same way on any
                // server culture; an empty or non-numeric field value yields null instead of
                // throwing.
                if (!double.TryParse(Convert.ToString(this.hiddenPessoa.Value, CultureUtils.EN_US), out valor))
                    return null;

                return valor;
            }
        }
        #endregion

        #region Eventos da Tela
        /// <summary>
        /// Evento de Init da página
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            // The base Init runs first, so the consulta control exists before menu items are added
            // to it.
            base.OnInit(e);

            //Configura os botões do menu de ações
            MenuItem tsbIncluirCredito = new MenuItem();
            // Each item gets a fixed ID and a direct click handler, so the click posts back to the
            // server and runs the matching menu*_DirectClick method on this page.
            tsbIncluirCredito.ID = "menuIncluirCredito";
            tsbIncluirCredito.Text = "Incluir Crédito";
            tsbIncluirCredito.IconCls = "css-class-btnIncluir";
            tsbIncluirCredito.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(this.menuIncluirCredito_DirectClick);
            this.consulta.AddMenuItemAcoes(tsbIncluirCredito);

            MenuItem tsbIncluirAgrupamento = new MenuItem();
            tsbIncluirAgrupamento.ID = "menuIncluirDebito";
            tsbIncluirAgrupamento.Text = "Incluir Débito";
            tsbIncluirAgrupamento.IconCls = "css-class-btnIncluir";
            tsbIncluirAgrupamento.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(this.menuIncluirDebito_DirectClick);
            this.consulta.AddMenuItemAcoes(tsbIncluirAgrupamento);

            MenuItem tsbEditar = new MenuItem();
            tsbEditar.ID = "btnEditar";
            tsbEditar.Text = "Editar";
            tsbEditar.IconCls = "css-class-btnEditar";
            tsbEditar.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(this.menuEditar_DirectClick);
            this.consulta.AddMenuItemAcoes(tsbEditar);

            MenuItem tsbDetalhar = new MenuItem();
            tsbDetalhar.ID = "btnDetalhar";
            tsbDetalhar.Text = "Detalhar";
            tsbDetalhar.IconCls = "css-class-btnDetalhar";
            tsbDetalhar.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(this.menuDetalhar_DirectClick);
            this.consulta.AddMenuItemAcoes(tsbDetalhar);

            // Enables the upload entry in the same actions menu after the four custom items.
            this.consulta.SetMenuUpload();
        }

        /// <summary>
        /// Evento de Load da página
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                // Gives the grid the outer master of this page's master, that is, two levels up
                // from the page.
                this.consulta.Master = this.Master.Master;
                // These handlers are attached on every load, because event subscriptions on server
                // controls are not kept between requests.
                this.consulta.PrepareGrid += new PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.ConsultaEventHandler(this.ConsultaFrmLoad);

                // FillDataComplete fills the summary labels and BeforeFillStore fills the running
                // balance on the rows about to be shown.
                this.consulta.FillDataComplete += this.consulta_OnFillDataComplete;
                this.consulta.BeforeFillStore += this.consulta_BeforeFillStore;
                this.consulta.PrepareGridFilters += this.consulta_PrepareGridFilters;
                // Lets the grid ask this page for the operation behind the selected row.
                this.consulta.GetOperacaoVO = GetOperacaoVO;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        #endregion

        #region Métodos

        /// <summary>
        /// Returns the operation linked to the one selected movement, or null after showing the
        /// error when the selection is not exactly one row or the lookup fails.
        /// </summary>
        private OperacaoVO GetOperacaoVO()
        {
            try
            {
                OperacaoVO result;

                //Valida se selecionou apenas um registro na grid.
                if (this.consulta.GetSelectedCount != 1)
                    throw new Exception("É necessário selecionar apenas uma linha do grid!");

                //Verifica se tem informação da Primary Key.
                string id = this.consulta.GetSelectedId;
                // A null id means the selected row carries no primary key, so nothing can be
                // loaded.
                if (id == null)
                    throw new Exception("É necessário selecionar uma linha do grid!");

                CreditoFornecedorMovimentacaoVO movimentoVO = new CreditoFornecedorMovimentacaoVO();

                // Loads the movement by its primary key taken from the grid, asking for the
                // Operacao association to be fetched along with it so the next step can read it.
                movimentoVO = EntityUtils.GetEntityByCriteria(movimentoVO, ExpressionList.New(() =>
                    movimentoVO.Operacao),
                    DetachedCriteria.NewFromKeys(movimentoVO, id));

                result = movimentoVO.Operacao;

                return result;
            }
            catch (Exception ex)
            {
                // Errors are shown to the user and swallowed; callers must handle the null result.
                ControlUtils.ShowApplicationError(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Método responsável por exibir o form para incluir crédito ou debito
        /// </summary>
        /// <param name="isDebito"></param>
        private void IncluirCreditoOuDebito(Boolean isDebito)
        {
            // Builds the tab title; for example isDebito true gives "Inclusão Débito" and false
            // gives "Inclusão Crédito".
            string titulo = string.Format("Inclusão {0}", (isDebito ? "Débito" : "Crédito"));

            // The same inclusion page serves both credits and debits; the IsDebito query parameter
            // tells it which one to create.
            var page = Core.Repository.Paginas["~/Operacoes/Financeiro/CreditoFornecedor/FrmInclusaoCredito.aspx"];

            // Opens the form in a new tab of this grid's tab panel. GridId is the grid's client id
            // followed directly by the tab panel's client id, so ids "gp" and "tp" give
            // GridId=gptp. PessoaId is the value last read from the Pessoa filter.
            ControlUtils.ShowTabCadOperacao(this.consulta.TabPanel.ClientID, null, titulo, this.Page,
                "{0}?IsDebito={1}&PageId={2}&TabId={3}&GridId={4}{3}&PessoaId={5}".FormatWith
                (page.Url, isDebito, page.Id, this.consulta.TabPanel.ClientID, this.consulta.GridPanel.ClientID,
                    this.PessoaId), true);
        }

        /// <summary>
        /// Método responsável por exibir os forms de editar ou detalhar
        /// </summary>
        /// <param name="tipoOperacao"></param>
        private void EditarOuDetalhar(OperacaoTipoEnum tipoOperacao)
        {
            // Only the first selection model of the grid is read; if it is not a row model, it is
            // treated as no selection.
            RowSelectionModel grid = this.consulta.GridPanel.SelectionModel[0] as RowSelectionModel;

            // A SelectedIndex below zero means no row is selected, so a message is shown and no
            // tab is opened.
            if ((grid == null) || (grid.SelectedIndex < 0))
            {
                ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
            }
            else
            {
                // Any operation other than Editar gets the title "Detalhar".
                string tipoOperacaoTitulo = tipoOperacao == OperacaoTipoEnum.Editar ? "Editar" : "Detalhar";

                var page = Core.Repository.Paginas["~/Operacoes/Financeiro/CreditoFornecedor/FrmDetalharMovimentacao.aspx"];


                // Editing and detailing share one page; the Operacao parameter carries the enum
                // value, and EntityPrimaryKey is the id of the selected row.
                ControlUtils.ShowTabCadOperacao(this.consulta.TabPanel.ClientID, null, tipoOperacaoTitulo, this.Page,
                  "{0}?TabId={1}&GridId={2}&EntityPrimaryKey={3}&Operacao={4}".FormatWith(page.Url,
                  this.consulta.TabPanel.ClientID, this.consulta.GridPanel.ClientID,
                  this.consulta.GetSelectedId, tipoOperacao), true);
            }
        }

        /// <summary>
        /// Each menu handler wraps its action so that any exception appears as an application error
        /// and does not fail the request.
        /// </summary>
        protected void menuIncluirCredito_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                IncluirCreditoOuDebito(false);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        protected void menuIncluirDebito_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                IncluirCreditoOuDebito(true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        protected void menuEditar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                EditarOuDetalhar(OperacaoTipoEnum.Editar);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        protected void menuDetalhar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                EditarOuDetalhar(OperacaoTipoEnum.Detalhar);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }


        /// <summary>
        /// Preenche os labels de créditos, débitos e saldo
        /// </summary>
        /// <param name="criteria"></param>
        private void consulta_OnFillDataComplete(DetachedCriteria criteria)
        {
            // Reads the Pessoa filter and writes it to the hidden field, so a later inclusion uses
            // the person searched here; an empty filter clears it to null.
            this.PessoaId = consulta.GridPanel.GetFilterValue<double?>("Pessoa");

            PessoaVO pessoa = null;
            if (this.PessoaId.HasValue)
            {
                // Builds a person holding only its id and marks it loaded, enough to serve as a
                // reference in the balance query without fetching the record.
                pessoa = new PessoaVO();
                pessoa.SetEntityId(this.PessoaId);
                pessoa.MakeLoaded();
            }

            //Calcula o Saldo Anterior
            DateTime? data = consulta.GridPanel.GetFilterValue<DateTime?>("Data");
            try
            {
                // The previous balance is only computed when both a person and a date filter are
                // set; otherwise saldoAnterior keeps the value it already holds.
                if ((pessoa != null) && (data != null))
                {
                    // Asks for the balance as of the day before the filter's date; for a Data
                    // filter of the 10th, this includes movements up to the 9th.
                    this.saldoAnterior = CreditoFornecedorBusiness.GetSaldo(new DetachedCriteria(), pessoa, data.Value.AddDays(-1));
                }
            }
            catch (Exception ex)
            {
                // On failure, the previous balance is reset to zero before the error is shown, so
                // the labels and running balance still get a number.
                this.saldoAnterior = 0;
                ControlUtils.ShowApplicationError(ex.Message);
            }

            // Both totals use the grid's current search criteria, so they cover the same rows that
            // the grid shows.
            decimal totalCredito = CreditoFornecedorBusiness.GetTotalCredito(criteria);
            decimal totalDebito = CreditoFornecedorBusiness.GetTotalDebito(criteria);

            // Period balance is credits minus debits. Example: credit 150 and debit 200 give -50;
            // with a previous balance of 30, the final balance is -20.
            decimal saldoPeriodo = totalCredito - totalDebito;

            // All five labels use the same number format.
            this.lblCredito.Text = totalCredito.FormatNumber(2, 0, true);
            this.lblDebito.Text = totalDebito.FormatNumber(2, 0, true);
            this.lblSaldoAnterior.Text = this.saldoAnterior.FormatNumber(2, 0, true);
            this.lblSaldoPeriodo.Text = saldoPeriodo.FormatNumber(2, 0, true);
            this.lblSaldo.Text = (this.saldoAnterior + saldoPeriodo).FormatNumber(2, 0, true);

            // The sign is read back from the formatted label text using Brazilian number parsing,
            // not from the decimal itself.
            if (this.lblSaldoPeriodo.Text.ToDecimalPTBR() < 0)
            {
                // The opposite class is removed before the new one is added, so repeated fills
                // never leave a label with both red and blue classes; negatives are red, zero and
                // positives are blue.
                this.lblSaldoPeriodo.RemoveClass("css-class-TextBlue12pxBold");
                this.lblSaldoPeriodo.AddClass("css-class-TextRed12pxBold");
            }
            else
            {
                this.lblSaldoPeriodo.RemoveClass("css-class-TextRed12pxBold");
                this.lblSaldoPeriodo.AddClass("css-class-TextBlue12pxBold");
            }

            // Same colouring rule applied to the previous-balance label, again parsed back from
            // its text.
            if (this.lblSaldoAnterior.Text.ToDecimalPTBR() < 0)
            {
                this.lblSaldoAnterior.RemoveClass("css-class-TextBlue12pxBold");
                this.lblSaldoAnterior.AddClass("css-class-TextRed12pxBold");
            }
            else
            {
                this.lblSaldoAnterior.RemoveClass("css-class-TextRed12pxBold");
                this.lblSaldoAnterior.AddClass("css-class-TextBlue12pxBold");
            }

            // The final balance is coloured from the decimal sum directly; in the example above,
            // -20 turns the label red.
            if ((this.saldoAnterior + saldoPeriodo) < 0)
            {
                this.lblSaldo.RemoveClass("css-class-TextBlue12pxBold");
                this.lblSaldo.AddClass("css-class-TextRed12pxBold");
            }
            else
            {
                this.lblSaldo.RemoveClass("css-class-TextRed12pxBold");
                this.lblSaldo.AddClass("css-class-TextBlue12pxBold");
            }

        }

        /// <summary>
        /// The names "Pessoa" and "Data" given here are the keys consulta_OnFillDataComplete reads
        /// with GetFilterValue, so renaming them breaks the balance calculation.
        /// </summary>
        private void consulta_PrepareGridFilters()
        {
            var entityInstance = new CreditoFornecedorMovimentacaoVW();

            // Filters are built against the movement view entity, the same type the grid lists and
            // CalcularSaldoAcumulado casts each row to.
            this.consulta.GridPanel.InitFilters(entityInstance, false, false, false);            

            this.consulta.GridPanel.AddFilter(() => entityInstance.Operacao.Empresa, "Empresa", true, null, "Empresa", false, null, true);
            this.consulta.GridPanel.AddFilter(() => entityInstance.Pessoa, "Pessoa", true, null, "Pessoa");
            this.consulta.GridPanel.AddFilter(() => entityInstance.Pessoa.NomeRazao, "Nome/Razão");
            this.consulta.GridPanel.AddFilter(() => entityInstance.CentroCusto, "Centro de Custo");
            this.consulta.GridPanel.AddFilter(() => entityInstance.Observacao, "Observação");
            // The date filter uses a Between operator and starts with today's date as its default
            // value.
            this.consulta.GridPanel.AddFilter(() => entityInstance.Data, OperatorEnum.Between, "Data", false, new object[] { DateTime.Now.Date }, "Data");
            
            // Applies the company restriction for the current user to the grid after all filters
            // exist.
            EmpresaUtils.ControleGridUsuarioPorEmpresa(this.consulta.GridPanel);
        }

        /// <summary>
        /// Evento disparado ao preparar o grid.
        /// </summary>
        /// <param name="args">Argumentos do evento.</param>
        private void ConsultaFrmLoad(ConsultaEventArgs args)
        {
            // Columns are bound through lambdas on this instance, which act only as property paths
            // for the grid configuration.
            CreditoFornecedorMovimentacaoVW entityInstance = new CreditoFornecedorMovimentacaoVW();

            args.GridPanel.SearchConfig.Title = "Movimentação de Créditos - Fornecedor";

            args.GridPanel.SearchConfig.EntityInstance = entityInstance;

            // The store does not load on opening, so no query runs until the user searches.
            args.GridPanel.StorePrimary.AutoLoad = false;
            // Without pagination, every matching row arrives in one list, so the running balance
            // spans the whole result and not one page.
            args.GridPanel.HasPagination = false;

            // Rows are ordered by Id, and this is the order in which CalcularSaldoAcumulado adds
            // up the running balance.
            args.GridPanel.SearchConfig.Order = Veltatec.Data.Framework.SqlCommand.OrderBy.NewList(() => entityInstance.Id);

            //Icone de anexo
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PrimeiroAnexo,
                new ColumnMetaData
                {
                    Sortable = false,
                    Header = "",
                    Fixed = true,
                    Width = 25,
                    Renderer = new ConditionalRenderer(
                        new ImageRenderer
                        {
                            ImageClass = "css-class-icon-Camera",
                            Renderer = new EmptyRenderer()
                        },

                        new EmptyRenderer(),

                        (x) => (x != null))
                },
                null);

            //Icone de débito / crédito
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance,
                new ColumnMetaData
                {
                    Sortable = false,
                    Header = "",
                    Fixed = true,
                    Width = 25,
                    Renderer = new ConditionalRenderer(
                        new ImageRenderer
                        {
                            ImageClass = "css-class-icon-RedCircle",
                            Renderer = new EmptyRenderer()
                        },

                        new ImageRenderer
                        {
                            ImageClass = "css-class-icon-BlueCircle",
                            Renderer = new EmptyRenderer()
                        },


                        CreditoFornecedorBusiness.IsDebitoByEntity)
                },
                null);

            // Integer codes for the movement, company and person use fixed narrow columns.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id,
                new ColumnMetaData
                {
                    Sortable = true,
                    Header = "Código",
                    Fixed = true,
                    Width = 70,
                    Renderer = new IntegerRenderer()
                },
                null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Operacao.Empresa.Id,
                new ColumnMetaData
                {
                    Alignment = Ext.Net.Alignment.Right,
                    Header = "Empresa",
                    Fixed = true,
                    Width = 70,
                    Renderer = new IntegerRenderer()
                },
                null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Pessoa.Id,
                new ColumnMetaData
                {
                    Sortable = true,
                    Header = "Pessoa",
                    Fixed = true,
                    Width = 70,
                    Renderer = new IntegerRenderer()
                },
                null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Pessoa.NomeRazao,
                new ColumnMetaData
                {
                    Sortable = true,
                    Header = "Nome/Razão",
                    Width = 100,
                    Renderer = new TextRenderer()
                },
                null);


            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Data,
                new ColumnMetaData
                {
                    Sortable = true,
                    Header = "Data",
                    Fixed = true,
                    Width = 90,
                    Renderer = new DateRenderer()
                },
                null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Hora,
                new ColumnMetaData
                {
                    Sortable = true,
                    Header = "Hora",
                    Fixed = true,
                    Width = 70,
                    Renderer = new TimeRenderer()
                },
                null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Observacao,
                new ColumnMetaData
                {
                    Header = "Observação",
                    Width = 60,
                    Renderer = new TextRenderer()
                },
                null);


            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.CentroCusto.Descricao,
                new ColumnMetaData
                {
                    Sortable = true,
                    Header = "Centro de Custo",
                    Width = 30,
                },
                null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.NumeroDocumento,
                new ColumnMetaData
                {
                    Sortable = true,
                    Header = "Nr. Documento",
                    Width = 30
                },
                null);


            // Debit amounts are shown in red and credit amounts in blue, both using the double
            // renderer.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Debito,
                new ColumnMetaData
                {
                    Alignment = Alignment.Right,
                    Header = "Débito",
                    Width = 20,
                    Renderer = new CustomTextRenderer
                    {
                        Color = ColorTranslator.FromHtml("#CC3333"),
                        TextRenderer = new DoubleRenderer()
                    }
                },
                null);


            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Credito,
                new ColumnMetaData
                {
                    Alignment = Alignment.Right,
                    Width = 20,
                    Header = "Crédito",
                    Renderer = new CustomTextRenderer
                    {
                        Color = ColorTranslator.FromHtml("#3366CC"),
                        TextRenderer = new DoubleRenderer()
                    }
                },
                null);


            // The running balance filled in by CalcularSaldoAcumulado is not sortable, since
            // sorting would break its order-based meaning; its colour is chosen per value by
            // CreditoFornecedorBusiness.IsDebito.
            this.saldoColumn = ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.SaldoAcumulado,
                new ColumnMetaData
                {
                    Alignment = Alignment.Right,
                    Sortable = false,
                    Width = 20,
                    Header = "Saldo",
                    Renderer = new ConditionalRenderer
                    (
                        new CustomTextRenderer { Color = ColorTranslator.FromHtml("#3366CC"), TextRenderer = new DoubleRenderer() },
                        new CustomTextRenderer { Color = ColorTranslator.FromHtml("#CC3333"), TextRenderer = new DoubleRenderer() },
                        CreditoFornecedorBusiness.IsDebito
                    )
                },
                null);

            // The per-row signed amount that CalcularSaldoAcumulado adds up; it is bound to the
            // grid but kept hidden.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Saldo,
                new ColumnMetaData
                {
                    Alignment = Alignment.Right,
                    Width = 20,
                    Header = "Saldo",
                    Hidden = true,
                    Renderer = new DoubleRenderer()
                },
                null);

            // Shows the apportionment icon when PossuiRateio is not null and nothing otherwise,
            // the same pattern as the attachment column.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PossuiRateio,
                new ColumnMetaData
                {
                    Sortable = false,
                    Header = "",
                    Fixed = true,
                    Width = 25,
                    Renderer = new ConditionalRenderer(
                        new ImageRenderer
                        {
                            ImageClass = "css-class-icon-Rateio",
                            Renderer = new EmptyRenderer()
                        },

                        new EmptyRenderer(),

                        (x) => (x != null))
                },
                null);

            // The browser title matches the search title set above.
            this.Master.Title = args.GridPanel.SearchConfig.Title;

        }

        /// <summary>
        /// Método responsável por calcular o saldo acumulado dos registros do grid
        /// </summary>
        /// <param name="movimentacaoList"></param>
        private void consulta_BeforeFillStore(IList<Veltatec.Domain.Contracts.Contracts.IEntity> movimentacaoList)
        {
            // Runs just before the rows are placed in the store, so the accumulated values are
            // already set when the grid renders them.
            this.CalcularSaldoAcumulado(movimentacaoList);
        }

        /// <summary>
        /// Writes a running balance into each row in list order, starting from saldoAnterior; an
        /// empty list is left untouched.
        /// </summary>
        private void CalcularSaldoAcumulado(IList<Veltatec.Domain.Contracts.Contracts.IEntity> movimentacaoList)
        {
            //Calcula o saldo acumulado
            if (movimentacaoList.Count > 0)
            {
                decimal saldoAcumulado = saldoAnterior;
                // Each entity is cast to CreditoFornecedorMovimentacaoVW, so a list holding any
                // other entity type throws InvalidCastException.
                foreach (CreditoFornecedorMovimentacaoVW movimentacao in movimentacaoList)
                {
                    // Example: with a previous balance of 100 and row balances of 50 and -30, the
                    // rows get 150 and then 120.
                    saldoAcumulado += movimentacao.Saldo;

                    movimentacao.SaldoAcumulado = saldoAcumulado;
                }
            }
        }
        #endregion
    }
}
