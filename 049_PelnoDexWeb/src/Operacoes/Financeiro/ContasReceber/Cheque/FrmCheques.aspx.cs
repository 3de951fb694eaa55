/*
 * Sets up the shared accounts-receivable consultation master page to list cheque installments. It
 * configures toolbar buttons, filters, grid columns and totals panels, and adds a menu action that
 * opens a cheque situation tab. OnPreInit and OnInit configure the grid and the master's buttons.
 * Page_Load assigns Master.EntityInstance and subscribes the handlers the master invokes:
 * PrepareGridFilters and PrepareGrid build filters and columns, AlterCriteriaAfterQuery narrows
 * the query by cheque situation, and FillDataComplete fills the totals. Both PrepareGrid and
 * PrepareGridFilters cast EntityInstance to ChequeParcelaReceberVW, so they depend on Page_Load
 * having set it first.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using PelnoDex.Core;
using PelnoDex.Domain;
using PelnoDex.Domain.Entities;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Cheque;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Contracts;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Master.Pages;
using PelnoDex.Web.UI;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Util;
using PelnoDex.Business;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Boleto;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Cartao;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Cheque;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Duplicata;
using PelnoDex.Business.Preferencias.Empresa.Financeiro;
using PelnoDex.Business.Preferencias.Usuario.Operacoes.Financeiro;

namespace PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Cheque {
    /// <summary>
    /// Cheque listing page; all its behavior works through the WMContaReceberConsulta master
    /// exposed by the Master property at the bottom.
    /// </summary>
    public class FrmCheques : WPGenerica {

        /// <summary>
        /// Holds the "TabId" query-string value read in Page_Load; it is null when the request has
        /// no such key.
        /// </summary>
        public string TabId { get; set; }

        /// <summary>
        /// Calls UcGridPanel.SetLockingGridView with the current HTTP context after the base
        /// PreInit. PreInit runs before any control is initialized.
        /// </summary>
        protected override void OnPreInit(EventArgs e) {
            base.OnPreInit(e);
            UcGridPanel.SetLockingGridView(Context);
        }

        /// <summary>
        /// The Editar and Detalhar buttons both lead to FrmDetalharCheques.aspx. Baixar leads to
        /// the shared receipt page one folder up rather than a cheque-specific one.
        /// </summary>
        protected override void OnInit(EventArgs e) {
            base.OnInit(e);
            this.Master.BtnEditarTitle = "Editar Cheques";
            this.Master.BtnEditarUrl = "~/Operacoes/Financeiro/ContasReceber/Cheque/FrmDetalharCheques.aspx";
            this.Master.BtnDetalharTitle = "Detalhar Cheques";
            this.Master.BtnDetalharUrl = "~/Operacoes/Financeiro/ContasReceber/Cheque/FrmDetalharCheques.aspx";
            this.Master.BtnIncluirTitle = "Incluir Cheques";
            this.Master.BtnIncluirUrl = "~/Operacoes/Financeiro/ContasReceber/Cheque/FrmInserirCheques.aspx";
            this.Master.BtnBaixarTitle = "Baixar Cheques";
            this.Master.BtnBaixarUrl = "~/Operacoes/Financeiro/ContasReceber/FrmContasReceberRecebimento.aspx";

            // The extra grid action is attached as an Ext.Net direct event, so a click posts back
            // and runs menuChequeSituacao_DirectClick on the server.
            PMenuItem cmdSituacao = new PMenuItem();
            cmdSituacao.ID = "menuChequeSituacao";
            cmdSituacao.Text = "Cheque Situação";
            cmdSituacao.IconCls = "css-class-icon-Atencao";
            cmdSituacao.DirectEvents.Click.Event += menuChequeSituacao_DirectClick;
            this.Master.GridConsulta.AddMenuItemAcoes(cmdSituacao);
        }

        /// <summary>
        /// Opens the cheque situation page in a new tab for exactly one selected grid row. No
        /// selection, or more than one, shows a message and stops before anything is opened.
        /// </summary>
        private void menuChequeSituacao_DirectClick(object sender, Ext.Net.DirectEventArgs e) {
            try {
                // Takes the first selection model of the consultation grid. If it is not a
                // RowSelectionModel, selModel is null, and the next line throws into the catch
                // below, which shows the message as an error notification.
                var selModel = this.Master.GridConsulta.GridPanel.SelectionModel[0] as Ext.Net.RowSelectionModel;
                if (selModel.SelectedRows.Count < 1) {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                if (selModel.SelectedRows.Count > 1) {
                    ControlUtils.ShowMessageBox("É necessário selecionar apenas uma linha do grid!");
                    return;
                }

                // The selected record ID is passed encrypted as PrimaryKey. The tab panel's client
                // ID goes along as TabId, so the opened page can tell which tab container holds
                // it.
                QueryStringArray queryStringArray = QueryStringArray.New(
                    QueryString.New("PrimaryKey", EncryptUtils.Encrypt(selModel.SelectedRecordID)),
                    QueryString.New("TabId", this.Master.GridConsulta.TabPanel.ClientID));

                // Builds a VO keyed by the selected record ID only to read
                // DocumentoParcelaReceber.Id for the tab title. For example, a parcel id of 57
                // gives the title "Situação - 57".
                ChequeParcelaReceberVO entity = new ChequeParcelaReceberVO();
                entity.SetPrimaryKey(selModel.SelectedRecordID);
           
                // Opens the tab inside the master's tab panel with the fixed tab id "Situacao" and
                // the FrmChequeSituacao.aspx URL carrying both query-string values.
                ControlUtils.ShowTabCadOperacao(this.Master.GridConsulta.TabPanel.ClientID,
                                                                 "Situacao",
                                                                 "Situação - " + entity.DocumentoParcelaReceber.Id,
                                                                 this.Page,
                                                                 queryStringArray.Url("~/Operacoes/Financeiro/ContasReceber/Cheque/FrmChequeSituacao.aspx", false),
                                                                 true);
            }
            catch (Exception ex) {
                // Any exception on this path, including a missing selection model, becomes a
                // notification rather than a page error.
                ControlUtils.ShowNotificationError(ex.Message);
            }
        }

        /// <summary>
        /// Runs on every request, postbacks included. The handlers must be subscribed again each
        /// time because each request gets a new page instance.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e) {
            base.Page_Load(sender, e);

            try {
                // Must be assigned before the master calls PrepareGrid or PrepareGridFilters,
                // since both cast this instance to ChequeParcelaReceberVW.
                this.Master.EntityInstance = new ChequeParcelaReceberVW();
                this.Master.PrepareGrid += PrepareGrid;
                this.Master.FillDataComplete += FillDataComplete;
                this.Master.GridConsulta.GridPanel.AlterCriteriaAfterQuery += AlterCriteriaAfterQuery;
                this.Master.PrepareGridFilters += PrepareGridFilters;
                this.Master.SetQueryStringDocTipo += SetQueryStringDocTipo;

                // Stored on every request; no code in this page reads it after this.
                TabId = Page.Request.QueryString["TabId"];

                // The labels for the three other document totals are set only on the first,
                // non-postback request. They name the Documento1..3 values that FillDataComplete
                // computes from the duplicata, boleto and card business classes.
                if (!Page.IsPostBack) {
                    this.Master.Documento1Label = "Duplicata";
                    this.Master.Documento2Label = "Boleto";
                    this.Master.Documento3Label = "Cartão";
                }
            }
            catch (Exception ex) {
                // If an early line throws, the handler subscriptions after it are skipped for this
                // request, and the message is shown as an application error.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Fills the {0} placeholder in a URL supplied by the master with 3. For example,
        /// "...?DocTipo={0}" becomes "...?DocTipo=3". A URL without placeholders comes back
        /// unchanged, and one with {1} or higher makes String.Format throw a FormatException.
        /// </summary>
        private String SetQueryStringDocTipo(String url) {
            return String.Format(url, 3);
        }

        /// <summary>
        /// Computes the totals panels from the same criteria used for the grid query, rounding each
        /// result to two decimals with MathUtils.RoundD. The seven cheque labels are overdue, to
        /// fall due, due today, interest, fine, issued and received.
        /// </summary>
        private void FillDataComplete(Veltatec.Data.Framework.Criteria.DetachedCriteria criteria) {
            var empresaLogada = PageUtils.GetEmpresaLogada(this.Page);

            Decimal taxaJuros = PreferenciaEmpresaFinanceiroBusiness.GetTaxaJurosDiaria(empresaLogada);
            Decimal taxaMulta = PreferenciaEmpresaFinanceiroBusiness.GetTaxaMulta(empresaLogada);

            this.Master.lblVencidas.SetTextValue(MathUtils.RoundD(ContaReceberChequeBusiness.GetTotalVencidas(criteria), 2));
            this.Master.lblVencer.SetTextValue(MathUtils.RoundD(ContaReceberChequeBusiness.GetTotalAVencer(criteria), 2));
            this.Master.lblVenceHoje.SetTextValue(MathUtils.RoundD(ContaReceberChequeBusiness.GetTotalVenceHoje(criteria), 2));
            this.Master.lblJuros.SetTextValue(MathUtils.RoundD(ContaReceberChequeBusiness.GetTotalJuros(criteria), 2));
            this.Master.lblMulta.SetTextValue(MathUtils.RoundD(ContaReceberChequeBusiness.GetTotalMulta(criteria), 2));
            this.Master.lblEmitidas.SetTextValue(MathUtils.RoundD(ContaReceberChequeBusiness.GetTotal(criteria), 2));
            this.Master.lblRecebido.SetTextValue(MathUtils.RoundD(ContaReceberChequeBusiness.GetTotalRecebido(criteria), 2));

            // Calls GetTotalMulta a second time with the same criteria, storing the rounded fine
            // on the master for the combined total below.
            this.Master.TotalMulta = MathUtils.RoundD(ContaReceberChequeBusiness.GetTotalMulta(criteria), 2);

            // Reads TotalVencidas, TotalVencer, TotalVenceHoje and TotalJuros from the master;
            // apart from TotalMulta, this method does not assign them. For example, 100 + 50 + 20
            // = 170 outstanding, plus interest 3.456 and fine 2, is 175.456, which rounds to
            // 175.46.
            var totalSaldoDevedor = this.Master.TotalVencidas + this.Master.TotalVencer + this.Master.TotalVenceHoje;
            this.Master.TotalComJuros = MathUtils.RoundD(totalSaldoDevedor + this.Master.TotalJuros + this.Master.TotalMulta, 2);
            // The open total shown is the same value as the total with interest and fine.
            this.Master.TotalEmAberto = this.Master.TotalComJuros;

            // For each other document type, adds overdue, to fall due, due today, interest and
            // fine for the same criteria, then rounds the sum. The empty catch swallows any
            // failure, so a throw in the boleto sum keeps the duplicata value already set and
            // leaves Documento2 and Documento3 as they were.
            try {
                var c1 = ContaReceberDuplicataBusiness.GetTotalVencidas(criteria) + ContaReceberDuplicataBusiness.GetTotalAVencer(criteria) + ContaReceberDuplicataBusiness.GetTotalVenceHoje(criteria) + ContaReceberDuplicataBusiness.GetTotalJuros(criteria) + ContaReceberDuplicataBusiness.GetTotalMulta(criteria);
                this.Master.Documento1 = MathUtils.RoundD(c1, 2);

                var c2 = ContaReceberBoletoBusiness.GetTotalVencidas(criteria) + ContaReceberBoletoBusiness.GetTotalAVencer(criteria) + ContaReceberBoletoBusiness.GetTotalVenceHoje(criteria) + ContaReceberBoletoBusiness.GetTotalJuros(criteria) + ContaReceberBoletoBusiness.GetTotalMulta(criteria);
                this.Master.Documento2 = MathUtils.RoundD(c2, 2);

                var c3 = ContaReceberCartaoBusiness.GetTotalVencidas(criteria) + ContaReceberCartaoBusiness.GetTotalAVencer(criteria) + ContaReceberCartaoBusiness.GetTotalVenceHoje(criteria) + ContaReceberCartaoBusiness.GetTotalJuros(criteria) + ContaReceberCartaoBusiness.GetTotalMulta(criteria);
                this.Master.Documento3 = MathUtils.RoundD(c3, 2);
            }
            catch {
            }
        }

        /// <summary>
        /// Registers the search filters as expression paths over the shared entity instance. The
        /// filter names "Empresa", "Cliente", FILTER_SITUACAO and FILTER_VENCIMENTO let the master
        /// and other handlers look filters up by name.
        /// </summary>
        private void PrepareGridFilters() {
            ChequeParcelaReceberVW entityInstance = (ChequeParcelaReceberVW)this.Master.EntityInstance;
            // A separate ChequeSituacaoVO is used only for the sub-filter on ChequeTipoSituacao,
            // since that field is not a path on the view entity.
            ChequeSituacaoVO chequeSituacao = new ChequeSituacaoVO();

            UsuarioVO usuarioLogado = PageUtils.GetUsuarioLogado(this.Page);
            // Whether the client filter is required depends on the logged-in company and user, as
            // the financial user preference reports it.
            Boolean isFiltroClienteObrigatorio = PreferenciaUsuarioFinanceiroBusiness.IsFiltroClienteObrigatorio(PageUtils.GetEmpresaLogada(Page), usuarioLogado);

            this.Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.DocumentoParcelaReceber.Id, "Código", true);
            this.Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.DocumentoParcelaReceber.DocumentoContratoReceber.Empresa, "Empresa", filterName: "Empresa");
            this.Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.DocumentoParcelaReceber.Situacao, "Situação", filterConfig: new FilterConfig { IsConsiderOnFilterAll = true }, filterName: this.Master.FILTER_SITUACAO);
            this.Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.Convenio, "Convênio");
            // The client filter opens a lookup page. That page is found in
            // Repository.PaginasByEntityMd5 under the MD5 of ClienteVW's full type name.
            this.Master.GridConsulta.GridPanel.AddFilterUrl(() => 
                    entityInstance.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente, "Cliente", 
                    true, 
                    filterName: "Cliente",
                    required: isFiltroClienteObrigatorio, 
                    url: Repository.PaginasByEntityMd5[EncryptUtils.EncryptMd5(typeof(ClienteVW).FullName)].Url);

            this.Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Pessoa.NomeRazao, "Nome/Razão", true);
            this.Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Regiao, "Região");
            this.Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Rota, "Rota");
            this.Master.GridConsulta.GridPanel.AddFilterExtra(() => entityInstance.DocumentoParcelaReceber.Portador, "Portador");

            this.Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.Venda.Id, "Venda");
            this.Master.GridConsulta.GridPanel.AddFilterExtra(() => entityInstance.Venda.Atendimento.Comprador, "Comprador");
            this.Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.DocumentoParcelaReceber.DocumentoContratoReceber.Id, "Contrato");
            this.Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.Emitente, "Emitente");
            this.Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.CpfCnpjEmitente, "Emiten. CNPJ/CPF");
            this.Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.DocumentoParcelaReceber.NumeroDocumento, "Nr. Doc.");
            this.Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.NumeroCheque, "Nr. Cheque");
            this.Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.Banco, "Banco");
            this.Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.Agencia, "Agência");
            this.Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.NumeroConta, "Conta");

            // Date filters use RANGE_DATE, so each takes a start and end date. Only Vencimento is
            // named, so the master can refer to it through FILTER_VENCIMENTO.
            this.Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.DocumentoParcelaReceber.DataVencimento, OperatorEnum.RANGE_DATE, "Vencimento", filterName: this.Master.FILTER_VENCIMENTO);
            this.Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.DocumentoParcelaReceber.DataEmissao, OperatorEnum.RANGE_DATE, "Emissão");
            this.Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.DocumentoParcelaReceber.DataRecebimento, OperatorEnum.RANGE_DATE, "Recebimento");
            this.Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.DocumentoParcelaReceber.DataCancelamento, OperatorEnum.RANGE_DATE, "Cancelamento");

            // The name "ChequeTipoSituacao" must match the key read with GetFilterValue in
            // AlterCriteriaAfterQuery. Otherwise that filter never changes the query.
            this.Master.GridConsulta.GridPanel.AddFilterSub(() => chequeSituacao.ChequeTipoSituacao, "Cheque Situação", false, null, "ChequeTipoSituacao", false, false, null, null, true);

            // Runs after every filter has been added, so the per-company control applies to the
            // grid's complete filter set.
            EmpresaUtils.ControleGridUsuarioPorEmpresa(this.Master.GridConsulta.GridPanel);
        }

        /// <summary>
        /// Runs after the grid query is built. When the cheque situation filter has a value, it
        /// adds a correlated subquery over ChequeSituacaoVO that selects ChequeTipoSituacao.Id for
        /// situations whose parcel document id equals the outer row's CodigoChequeSituacao.
        /// </summary>
        private void AlterCriteriaAfterQuery(Veltatec.Data.Framework.Manager.IEntityManager em, Veltatec.Data.Framework.Criteria.DetachedCriteria criteria, Veltatec.Data.Framework.SqlCommand.QueryCommand fatherQuery) {
            ChequeSituacaoVO chequeSituacaoVO = new ChequeSituacaoVO();
            var chequeParcelaReceberVW = new ChequeParcelaReceberVW();
            // The filter value is read as double?. A null, meaning the filter was left empty,
            // leaves the criteria untouched.
            var codChequeTipoSitucao = this.Master.GridConsulta.GridPanel.GetFilterValue<double?>("ChequeTipoSituacao");
            
            if (codChequeTipoSitucao != null) {
                // QueryCommand.OfSub ties the subquery to fatherQuery, so EqProperty can refer to
                // a column of the outer row.
                var subQuery = QueryCommand.OfSub(em, chequeSituacaoVO, fatherQuery)
                                            .Select(() => chequeSituacaoVO.ChequeTipoSituacao.Id);

                subQuery.Where(DetachedCriteria.New(
                                    () => subQuery.EqProperty(chequeSituacaoVO.ChequeParcelaReceber.DocumentoParcelaReceber.Id, fatherQuery, () => chequeParcelaReceberVW.DocumentoParcelaReceber.CodigoChequeSituacao)
                ));

                // Keeps only rows whose subselect result contains the chosen value. For example,
                // with the filter set to 2, a row stays only if one of its matching situation
                // records has ChequeTipoSituacao.Id 2.
                criteria.Conjunction.Add(() => RestrictionExtensions.IsValueInSubSelect(codChequeTipoSitucao, subQuery));
            }
        }

        /// <summary>
        /// Defines the grid: the default order is by due date ascending, with the title and columns
        /// below. Data comes from the REST endpoint, and rows are rendered on the client.
        /// </summary>
        private void PrepareGrid(ConsultaEventArgs args) {
            ChequeParcelaReceberVW entityInstance = (ChequeParcelaReceberVW)this.Master.EntityInstance;

            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.DocumentoParcelaReceber.DataVencimento);
            args.GridPanel.SearchConfig.Title = "Contas à Receber - Cheques";

            args.GridPanel.SearchConfig.UseClientSideRenderer = true;
            // The client-side data function is built as a JavaScript arrow function string. It
            // embeds this grid's ClientID, so getGridDataContasReceber receives the grid and the
            // paging options.
            args.GridPanel.SearchConfig.GetGridDataFn = "((options) => getGridDataContasReceber(" + args.GridPanel.ClientID + ", options))";
            args.GridPanel.SearchConfig.RestUrl = "/api/ContasReceber/GetChequesGridData";

            // The two icon columns are fixed at 25 pixels, unsortable and headerless. Each
            // ConditionalJavascriptRenderer shows its icon class for the attachment and the cheque
            // situation code.
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DocumentoParcelaReceber.PrimeiroAnexo,
                       new ColumnMetaData {
                           Sortable = false,
                           Header = "",
                           Fixed = true,
                           Width = 25,
                           Renderer = new ConditionalJavascriptRenderer(ImageJavaScriptRenderer.GetInstance("css-class-icon-Camera"))
                       }
                   );
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DocumentoParcelaReceber.CodigoChequeSituacao,
                        new ColumnMetaData {
                            Sortable = false,
                            Header = "",
                            Fixed = true,
                            Width = 25,
                            Renderer = new ConditionalJavascriptRenderer(ImageJavaScriptRenderer.GetInstance("css-class-icon-grid-Atencao"))
                        }
                   );
            // The situation id is drawn by the client-side JavaScript function situacaoRenderer,
            // which must exist on the page.
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DocumentoParcelaReceber.Situacao.Id,
                        new ColumnMetaData {
                            Sortable = true,
                            Header = "",
                            Fixed = true,
                            Width = 25,
                            Renderer = new CustomFnJavaScriptRenderer("situacaoRenderer")
                        }
                   );
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DocumentoParcelaReceber.Situacao.Descricao,
                        new ColumnMetaData {
                            Sortable = true,
                            Width = 100,
                            Header = "Situação",
                            Renderer = new TextRenderer()
                        }
                   );
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DocumentoParcelaReceber.DocumentoContratoReceber.Empresa.Id,
                        new ColumnMetaData {
                            Alignment = Ext.Net.Alignment.Left,
                            Header = "Empresa",
                            Width = 80,
                            Renderer = new IntegerRenderer()
                        }
                   );
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Id,
                        new ColumnMetaData {
                            Alignment = Ext.Net.Alignment.Left,
                            Width = 80,
                            Header = "Cliente",
                            Renderer = new IntegerRenderer()
                        }
                   );
            // The name column is right-aligned, unlike the numeric columns beside it, which are
            // aligned left.
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Pessoa.NomeRazao,
                        new ColumnMetaData {
                            Alignment = Ext.Net.Alignment.Right,
                            Header = "Nome",
                            Width = 300
                        }
                   );
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DocumentoParcelaReceber.NumeroDocumento,
                        new ColumnMetaData {
                            Header = "Nr. Doc.",
                            Width = 130,
                            Alignment = Ext.Net.Alignment.Left
                        }
                   );
            // The issuer, bank and account fields are added through AddColumnExtra, not AddColumn.
            args.GridPanel.SearchConfig.AddColumnExtra(() => entityInstance.Emitente,
                        new ColumnMetaData {
                            Alignment = Ext.Net.Alignment.Right,
                            Width = 150,
                            Header = "Emitente"
                        }
                   );
            args.GridPanel.SearchConfig.AddColumnExtra(() => entityInstance.CpfCnpjEmitente,
                        new ColumnMetaData {
                            Alignment = Ext.Net.Alignment.Right,
                            Width = 100,
                            Header = "Emite. CNPJ/CPF"
                        }
                   );
            args.GridPanel.SearchConfig.AddColumnExtra(() => entityInstance.Banco.Descricao,
                        new ColumnMetaData {
                            Header = "Banco",
                            Width = 100
                        }
                   );
            args.GridPanel.SearchConfig.AddColumnExtra(() => entityInstance.NumeroCheque,
                        new ColumnMetaData {
                            Header = "Nr. Cheque",
                            Width = 100
                        }
                   );
            args.GridPanel.SearchConfig.AddColumnExtra(() => entityInstance.Agencia,
                        new ColumnMetaData {
                            Header = "Ag.",
                            Width = 80
                        }
                   );
            args.GridPanel.SearchConfig.AddColumnExtra(() => entityInstance.NumeroConta,
                        new ColumnMetaData {
                            Header = "Nr. Conta",
                            Width = 80
                        }
                   );
            
            // Sale and buyer columns are unsortable, as are the discount and total additions
            // columns further down.
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Venda.Id,
                        new ColumnMetaData {
                            Header = "Venda",
                            Sortable = false,
                            Width = 60,
                            Renderer = new IntegerRenderer(),
                            Alignment = Ext.Net.Alignment.Left
                        }
                   );
            args.GridPanel.SearchConfig.AddColumnExtra(() => entityInstance.Venda.Atendimento.Comprador,
                        new ColumnMetaData {
                            Sortable = false, 
                            Header = "Comprador", 
                            Width = 150
                        }
                   );
            
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DocumentoParcelaReceber.DocumentoContratoReceber.Id,
                        new ColumnMetaData {
                            Header = "Contrato",
                            Width = 80,
                            Renderer = new IntegerRenderer(),
                            Alignment = Ext.Net.Alignment.Left
                        }
                   );
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DocumentoParcelaReceber.Parcela,
                        new ColumnMetaData {
                            Header = "Parcela",
                            Width = 80,
                            Renderer = new IntegerRenderer(),
                            Alignment = Ext.Net.Alignment.Left
                        }
                   );
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DocumentoParcelaReceber.DocumentoContratoReceber.QuantidadeParcelas,
                        new ColumnMetaData {
                            Header = "Qtd",
                            Width = 60,
                            Renderer = new IntegerRenderer(),
                            Alignment = Ext.Net.Alignment.Left
                        }
                   );
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DocumentoParcelaReceber.DataEmissao,
                        new ColumnMetaData {
                            Header = "Emissão",
                            Width = 100,
                            Renderer = new DateRenderer(),
                            Alignment = Ext.Net.Alignment.Left
                        }
                   );
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DocumentoParcelaReceber.DataVencimento,
                        new ColumnMetaData {
                            Header = "Vencimento",
                            Width = 100,
                            Renderer = new DateRenderer(),
                            Alignment = Ext.Net.Alignment.Left
                        }
                   );
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DocumentoParcelaReceber.DataRecebimento,
                        new ColumnMetaData {
                            Header = "Recebimento",
                            Width = 100,
                            Renderer = new DateRenderer(),
                            Alignment = Ext.Net.Alignment.Left
                        }
                   );
            // The value and received columns use DoubleRenderer. Discount and total additions have
            // no renderer set.
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DocumentoParcelaReceber.ValorCapitalTotal,
                        new ColumnMetaData {
                            Header = "Valor",
                            Width = 100,
                            Renderer = new DoubleRenderer(),
                            Alignment = Ext.Net.Alignment.Left
                        }
                   );
            args.GridPanel.SearchConfig.AddColumnExtra(() => entityInstance.DocumentoParcelaReceber.ValorTotalDesconto,
                        new ColumnMetaData {
                            Sortable = false,
                            Header = "Desconto",
                            Width = 100
                        }
                   );
            args.GridPanel.SearchConfig.AddColumnExtra(() => entityInstance.DocumentoParcelaReceber.AcrescimosTotais,
                        new ColumnMetaData {
                            Sortable = false,
                            Header = "Acréscimos Totais",
                            Width = 100
                        }
                   );
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DocumentoParcelaReceber.ValorLiquidado,
                        new ColumnMetaData {
                            Header = "Recebido",
                            Width = 100,
                            Renderer = new DoubleRenderer(),
                            Alignment = Ext.Net.Alignment.Left
                        }
                   );
            args.GridPanel.SearchConfig.AddColumnExtra(() => entityInstance.DocumentoParcelaReceber.Portador.Descricao,
                        new ColumnMetaData {
                            Sortable = true,
                            Header = "Portador",
                            Width = 150
                        }
                   );

            // These paths are added to the search's ExtraExpressions without column metadata.
            // Situacao.Id also has its own rendered column above.
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.DocumentoParcelaReceber.OperacaoGeradora.Id);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.DocumentoParcelaReceber.Situacao.Id);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.DocumentoParcelaReceber.Situacao.Liquidado);
        }

        /// <summary>
        /// Casts the base master page to WMContaReceberConsulta. If the page were placed on a
        /// different master, every access would throw an InvalidCastException.
        /// </summary>
        public WMContaReceberConsulta Master {
            get { return (WMContaReceberConsulta)base.Master; }
        }
    }
}
