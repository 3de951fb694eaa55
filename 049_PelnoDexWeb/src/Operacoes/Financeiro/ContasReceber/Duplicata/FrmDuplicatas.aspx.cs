/*
 * Implements the code-behind for a listing of receivable duplicata instalments that runs inside
 * the WMContaReceberConsulta master page. OnInit sets the master's button titles and URLs and adds
 * two action-menu items, "Renegociar" and "Detalhes Renegociação". Page_Load then sets the
 * master's EntityInstance and subscribes four handlers to master events: PrepareGrid for columns,
 * PrepareGridFilters for filters, FillDataComplete for totals and SetQueryStringDocTipo for URL
 * completion. Both menu handlers read the grid's current row selection, load the matching records
 * by their record IDs and open a new tab whose query string carries encrypted keys. Validation
 * failures and exceptions end up in ControlUtils message or error boxes instead of leaving the
 * handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.UI;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using Veltatec.Mobile.Web;
using Ext.Net;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Boleto;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Cartao;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Cheque;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Duplicata;
using PelnoDex.Business.Preferencias.Usuario.Operacoes.Financeiro;
using PelnoDex.Core;
using PelnoDex.Domain;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Cartao;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Cheque;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Duplicata;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Master.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Util;

namespace PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Duplicata
{
    public partial class FrmDuplicatas : WPGenerica
    {
        /// <summary>
        /// Set in Page_Load from the "TabId" query-string value on every request, so it is null
        /// when the request has no such parameter.
        /// </summary>
        public string TabId { get; set; }
        
        #region Methods

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);

            // Runs in PreInit after the base call, the earliest page stage, so it comes before
            // OnInit below touches Master.GridConsulta.
            UcGridPanel.SetLockingGridView(Context);
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Editing and detailing point to the same detail page. BtnBaixarUrl is also read by
            // menuRenegociar_DirectClick to find the receiving page's PageVO, so changing it
            // changes where renegotiation opens.
            Master.BtnEditarTitle = "Editar Duplicatas";
            Master.BtnEditarUrl = "~/Operacoes/Financeiro/ContasReceber/Duplicata/FrmDetalharDuplicatas.aspx";

            Master.BtnDetalharTitle = "Detalhar Duplicatas";
            Master.BtnDetalharUrl = "~/Operacoes/Financeiro/ContasReceber/Duplicata/FrmDetalharDuplicatas.aspx";

            Master.BtnIncluirTitle = "Incluir Duplicatas";
            Master.BtnIncluirUrl = "~/Operacoes/Financeiro/ContasReceber/Duplicata/FrmInserirDuplicatas.aspx";

            Master.BtnBaixarTitle = "Baixar Duplicatas";
            Master.BtnBaixarUrl = "~/Operacoes/Financeiro/ContasReceber/FrmContasReceberRecebimento.aspx";

            // The menu items are created and added on every request, postbacks included, so their
            // direct-event handlers exist when Ext.Net dispatches a click back to the server.
            PMenuItem menuRenegociar = new PMenuItem()
            {
                ID = "menuRenegociar",
                Text = "Renegociar",
                IconCls = "css-class-icon-Pagamento"
            };
            menuRenegociar.DirectEvents.Click.Event += menuRenegociar_DirectClick;
            Master.GridConsulta.AddMenuItemAcoes(menuRenegociar);

            PMenuItem menuDetalheRenegociacao = new PMenuItem()
            {
                ID = "menuDetalhesRenegociacao",
                Text = "Detalhes Renegociação",
                IconCls = "css-class-icon-Pagamento"
            };

            menuDetalheRenegociacao.DirectEvents.Click.Event += menuDetalhesRenegociacao_DirectClick;
            this.Master.GridConsulta.AddMenuItemAcoes(menuDetalheRenegociacao);

            // The preference check runs only on the first request, and only there are the two
            // items hidden; postbacks do not evaluate it again in this method.
            if (!IsPostBack)
            {
                var usuario = PageUtils.GetUsuarioLogado(this.Page);

                if (!PreferenciaUsuarioFinanceiroBusiness.IsDocumentoRecebimento(PageUtils.GetEmpresaLogada(Page), usuario))
                {
                    menuRenegociar.Visible = false;
                    menuDetalheRenegociacao.Visible = false;
                }
            }
        }

        /// <summary>
        /// Opens the renegotiation details for exactly one selected instalment. It loads the
        /// instalment through GetParcelasSelecionadas and opens a tab keyed by the encrypted
        /// primary key of its DocumentoRecebimento. The exceptions thrown for invalid selections
        /// are caught below and shown as application errors.
        /// </summary>
        private void menuDetalhesRenegociacao_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel sm = this.Master.GridConsulta.GridPanel.SelectionModel.Primary as RowSelectionModel;

                // Both an empty selection and a selection of two or more rows fail here, so
                // First() below always has exactly one element to take.
                if (sm.SelectedRows.Count != 1)
                {
                    throw new Exception("É necessário selecionar apenas uma linha do grid.");
                }

                DocumentoParcelaReceberVO parcela = this.GetParcelasSelecionadas().First();

                // DocumentoRecebimento is tested first, and the || short-circuits, so the later
                // conditions are never evaluated for an instalment that has no receiving document.
                // All three conditions must hold: the document is present, the instalment is
                // liquidated and it is flagged as a renegotiation.
                if (parcela.DocumentoRecebimento == null
                    || !parcela.Situacao.Liquidado
                    || !parcela.IsRenegociacao)
                {
                    throw new Exception("Essa parcela não foi renegociada.");
                }

                // Only the encrypted primary key goes into the Operacao parameter, so the raw key
                // does not appear in the URL.
                string qs = string.Format(
                    "~/Operacoes/Financeiro/ContasReceber/FrmDetalhesRenegociacao.aspx?Operacao={0}",
                    EncryptUtils.Encrypt(parcela.DocumentoRecebimento.PrimaryKey));

                ControlUtils.ShowTabCadOperacao(
                    this.Master.GridConsulta.TabPanel.ClientID,
                    null,
                    "Detalhes da Renegociação",
                    this.Page,
                    qs);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Issues one GetEntityByCriteria query per selected row and returns the results in
        /// selection order. Each query loads only the listed properties; other properties of the
        /// returned objects are not requested by this call. The row's RecordID is passed unchanged
        /// to DetachedCriteria.NewFromKeys as the key.
        /// </summary>
        private List<DocumentoParcelaReceberVO> GetParcelasSelecionadas()
        {
            RowSelectionModel rsm = this.Master.GridConsulta.GridPanel.SelectionModel.Primary as RowSelectionModel;
            var list = new List<DocumentoParcelaReceberVO>();

            foreach (var row in rsm.SelectedRows)
            {
                var recordID = row.RecordID;

                var parcela = new DocumentoParcelaReceberVO();
                // A fresh instance serves as the template that the lambdas refer to, and the
                // loaded entity then replaces it in the variable.
                parcela = EntityUtils.GetEntityByCriteria(parcela,
                    ExpressionList.New(() => parcela.Id,
                                           () => parcela.Situacao,
                                           () => parcela.Situacao.Liquidado,
                                           () => parcela.DocumentoContratoReceber.Id,
                                           () => parcela.DocumentoRecebimento.Operacao.Id,
                                           () => parcela.DocumentoRecebimento.Operacao.Empresa.Id,
                                           () => parcela.IsRenegociacao),
                    DetachedCriteria.NewFromKeys(parcela, recordID));

                list.Add(parcela);
            }

            return list;
        }

        /// <summary>
        /// Opens the receiving page in renegotiation mode for one or more selected instalments. All
        /// of them must belong to the same client. It first builds a semicolon-separated list of
        /// record IDs, then loads each instalment's client and compares them. Next it looks up the
        /// receiving page's PageVO by BtnBaixarUrl to obtain its Id, and finally assembles the
        /// query string and fills in the DocTipo placeholder.
        /// </summary>
        private void menuRenegociar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel sm = this.Master.GridConsulta.GridPanel.SelectionModel.Primary as RowSelectionModel;

                // An empty selection stops here with a message box and no exception, so the rest
                // of the method can assume at least one row.
                if (sm.SelectedRows.Count < 1)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                List<DuplicataParcelaReceberVO> parcelas = new List<DuplicataParcelaReceberVO>();
                DuplicataParcelaReceberVO duplicataVO = new DuplicataParcelaReceberVO();
                StringBuilder sbDocumentoParcelaReceberId = new StringBuilder();
                foreach (SelectedRow row in sm.SelectedRows)
                {
                    // Each ID is followed by ';', so rows "12" and "15" give "12;15;"; the
                    // trailing separator is removed further down.
                    sbDocumentoParcelaReceberId.Append(row.RecordID).Append(";");
                    parcelas.Add(EntityUtils.GetEntityByCriteria(duplicataVO,
                                                       ExpressionList.New(
                                                           () => duplicataVO.DuplicataContratoReceber.DocumentoContratoReceber.Cliente.Pessoa.Id),
                                                       DetachedCriteria.New(() => duplicataVO.DocumentoParcelaReceber.Id == row.RecordID.Remove(row.RecordID.Length - 1).ToDouble())));
                }

                List<ClienteVO> clienteList = new List<ClienteVO>();
                ClienteVO cliente = new ClienteVO();

                // One further query per instalment loads the ClienteVO whose Id equals the client
                // id on that instalment, so clienteList has the same length and order as parcelas.
                foreach (DuplicataParcelaReceberVO duplicata in parcelas)
                {
                    clienteList.Add(EntityUtils.GetEntityByCriteria(cliente,
                                                          ExpressionList.New(() => cliente.Id),
                                                      DetachedCriteria.New(() => cliente.Id == duplicata.DuplicataContratoReceber.DocumentoContratoReceber.Cliente.Id)));
                }

                // Each client Id is compared with the first one. For Ids 7, 7, 9 the third
                // differs, so a message box is shown and no tab opens. The list is not empty here
                // because at least one row was selected.
                if (clienteList.Any(o => o.Id != clienteList.FirstOrDefault().Id))
                {
                    ControlUtils.ShowMessageBox("Só é possível fazer a renogociação de parcelas pertencentes ao mesmo Cliente!");
                    return;
                }

                // The length is at least 1 here because the early return guarantees that one ID
                // and ';' were appended, so "12;15;" becomes "12;15".
                sbDocumentoParcelaReceberId.Remove(sbDocumentoParcelaReceberId.Length - 1, 1);

                PageVO page = new PageVO();
                // The PageVO is found by an exact match on its Url, and its Id becomes the PageId
                // parameter.
                page = EntityUtils.GetEntityByCriteria(page, () => page.Url == this.Master.BtnBaixarUrl);

                // The doubled braces in {{0}} come out as a literal {0} after this Format call,
                // which SetQueryStringDocTipo fills in next. The two true arguments render as
                // "True", giving for example
                // "...&DocTipo={0}&Cliente=7&IsRenegociacao=True&IsRenegociada=True".
                string url = string.Format("{0}?PageId={1}&TabId={2}&GridId={3}&PrimaryKeys={4}&DocTipo={{0}}&Cliente={5}&IsRenegociacao={6}&IsRenegociada={7}",
                    page.Url,
                    page.Id,
                    this.Master.GridConsulta.TabPanel.ClientID,
                    this.Master.GridConsulta.GridPanel.ClientID,
                    EncryptUtils.Encrypt(sbDocumentoParcelaReceberId.ToString()),
                    clienteList.FirstOrDefault().Id,
                    true,
                    true);

                // Calling this a second time replaces {0} with 1, so the URL ends up with
                // DocTipo=1.
                url = this.SetQueryStringDocTipo(url);

                // The tab is titled with the master's BtnBaixarTitle, "Baixar Duplicatas", and
                // opens under the consultation grid's tab panel.
                ControlUtils.ShowTabCadOperacao(
                    this.Master.GridConsulta.TabPanel.ClientID,
                    null,
                    this.Master.BtnBaixarTitle,
                    this.Page,
                    url,
                    false);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Runs on every request, and the master subscriptions are made again each time, so the
        /// master can call back into this page during its grid build, filter setup, data fill and
        /// URL completion. The new DuplicataParcelaReceberVW set as EntityInstance is the root
        /// object that PrepareGrid and PrepareGridFilters cast back and build their property
        /// expressions from.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                this.Master.EntityInstance = new DuplicataParcelaReceberVW();
                this.Master.PrepareGrid += PrepareGrid;
                this.Master.FillDataComplete += FillDataComplete;
                this.Master.PrepareGridFilters += this.PrepareGridFilters;
                this.Master.SetQueryStringDocTipo += this.SetQueryStringDocTipo;

                this.TabId = Request.QueryString["TabId"];

                if (!this.IsPostBack)
                {
                    // These labels match the order in which FillDataComplete assigns Documento1 to
                    // boletos, Documento2 to cheques and Documento3 to cards.
                    this.Master.Documento1Label = "Boleto";
                    this.Master.Documento2Label = "Cheque";
                    this.Master.Documento3Label = "Cartão";
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Hides the base Master property with one typed as WMContaReceberConsulta. The cast throws
        /// InvalidCastException if the page is hosted by a different master.
        /// </summary>
        public new WMContaReceberConsulta Master
        {
            get { return (WMContaReceberConsulta)base.Master; }
        }

        /// <summary>
        /// Replaces the {0} placeholder with 1, for example "...DocTipo={0}&amp;..." becomes
        /// "...DocTipo=1&amp;...". The master calls it through its SetQueryStringDocTipo event, and
        /// menuRenegociar_DirectClick calls it directly.
        /// </summary>
        private string SetQueryStringDocTipo(string url)
        {
            return string.Format(url, 1);
        }

        /// <summary>
        /// Called by the master with the criteria of the completed data fill, so every total
        /// reflects the current grid filters. Nothing is computed unless the user's financial
        /// preference enables totals for receivables. Each value is rounded to 2 decimals.
        /// </summary>
        private void FillDataComplete(DetachedCriteria criteria)
        {
            var usuario = PageUtils.GetUsuarioLogado(this.Page);

            if (PreferenciaUsuarioFinanceiroBusiness.IsMostrarTotaisContasReceber(PageUtils.GetEmpresaLogada(Page), usuario))
            {
                this.Master.TotalVencidas = ContaReceberDuplicataBusiness.GetTotalVencidas(criteria).RoundD(2);
                this.Master.TotalVencer = ContaReceberDuplicataBusiness.GetTotalAVencer(criteria).RoundD(2);
                this.Master.TotalVenceHoje = ContaReceberDuplicataBusiness.GetTotalVenceHoje(criteria).RoundD(2);
                this.Master.TotalJuros = ContaReceberDuplicataBusiness.GetTotalJuros(criteria).RoundD(2);
                this.Master.TotalMulta = ContaReceberDuplicataBusiness.GetTotalMulta(criteria).RoundD(2);
                this.Master.TotalEmitidas = ContaReceberDuplicataBusiness.GetTotal(criteria).RoundD(2);
                this.Master.TotalRecebidas = ContaReceberDuplicataBusiness.GetTotalRecebido(criteria).RoundD(2);

                // Only overdue, not-yet-due and due-today amounts make up the base; issued and
                // received totals are not added in. For example 100 + 50 + 10 = 160, and with
                // interest of 5 and a fine of 2 TotalComJuros becomes 167.
                decimal totalSemJuros = this.Master.TotalVencidas + this.Master.TotalVencer + this.Master.TotalVenceHoje;

                this.Master.TotalComJuros = (totalSemJuros + this.Master.TotalJuros + this.Master.TotalMulta).RoundD(2);
                // The open total is taken to be the same figure as the total with interest and
                // fine.
                this.Master.TotalEmAberto = this.Master.TotalComJuros;

                // The boleto, cheque and card totals are computed from the same criteria, each as
                // the sum of overdue, not yet due, due today, interest and fine. An exception in
                // any of these queries is discarded. Values assigned before it keep their new
                // value and later ones are not assigned, while the duplicata totals above stay as
                // set.
                try
                {
                    var boletoTotal = ContaReceberBoletoBusiness.GetTotalVencidas(criteria) +
                        ContaReceberBoletoBusiness.GetTotalAVencer(criteria) +
                        ContaReceberBoletoBusiness.GetTotalVenceHoje(criteria) +
                        ContaReceberBoletoBusiness.GetTotalJuros(criteria) +
                        ContaReceberBoletoBusiness.GetTotalMulta(criteria);

                    this.Master.Documento1 = boletoTotal.RoundD(2);

                    var chequeTotal = ContaReceberChequeBusiness.GetTotalVencidas(criteria) +
                        ContaReceberChequeBusiness.GetTotalAVencer(criteria) +
                        ContaReceberChequeBusiness.GetTotalVenceHoje(criteria) +
                        ContaReceberChequeBusiness.GetTotalJuros(criteria) +
                        ContaReceberChequeBusiness.GetTotalMulta(criteria);

                    this.Master.Documento2 = chequeTotal.RoundD(2);

                    var cartaoTotal = ContaReceberCartaoBusiness.GetTotalVencidas(criteria) +
                        ContaReceberCartaoBusiness.GetTotalAVencer(criteria) +
                        ContaReceberCartaoBusiness.GetTotalVenceHoje(criteria) +
                        ContaReceberCartaoBusiness.GetTotalJuros(criteria) +
                        ContaReceberCartaoBusiness.GetTotalMulta(criteria);

                    this.Master.Documento3 = cartaoTotal.RoundD(2);
                }
                catch { }
            }
        }

        /// <summary>
        /// Registers the search filters, each one bound to a property path on the master's entity
        /// instance. The Cliente and Convênio filters are kept in variables because the
        /// mandatory-client preference at the end passes both to SearchConfig.AddFilterAtLeastOne
        /// under their FilterKey.
        /// </summary>
        private void PrepareGridFilters()
        {
            var entityInstance = (DuplicataParcelaReceberVW)this.Master.EntityInstance;
            var usuario = PageUtils.GetUsuarioLogado(this.Page);

            this.Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.DocumentoParcelaReceber.Id, "Código");

            this.Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.DocumentoParcelaReceber.DocumentoContratoReceber.Empresa, "Empresa", false, null,
                "Empresa", false, null, true);

            this.Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.DocumentoParcelaReceber.Situacao, "Situação", false, null,
                this.Master.FILTER_SITUACAO, false, new FilterConfig() { IsConsiderOnFilterAll = true });

            Filter filterConvenio = this.Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.Convenio, "Convênio");

            // The client filter's lookup page URL comes from Repository.PaginasByEntityMd5, keyed
            // by the MD5 of ClienteVW's full type name.
            Filter filterCliente = this.Master.GridConsulta.GridPanel.AddFilterUrl(() => entityInstance.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente, "Cliente", true, null,
                "Cliente", false, Repository.PaginasByEntityMd5[EncryptUtils.EncryptMd5(typeof(ClienteVW).FullName)].Url);

            this.Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Pessoa.NomeRazao, "Nome/Razão", true);
            this.Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Regiao, "Região");
            this.Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Rota, "Rota");
            this.Master.GridConsulta.GridPanel.AddFilterExtra(() => entityInstance.DocumentoParcelaReceber.Portador, "Portador");

            this.Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.Venda.Id, "Venda");
            this.Master.GridConsulta.GridPanel.AddFilterExtra(() => entityInstance.Venda.Atendimento.Comprador, "Comprador");

            this.Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.DocumentoParcelaReceber.DocumentoContratoReceber.Id, "Contrato");

            this.Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.DocumentoParcelaReceber.NumeroDocumento, "Nr. Doc.");
            this.Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.DocumentoParcelaReceber.Referencia, "Referência");

            this.Master.GridConsulta.GridPanel.AddFilterExtra(() => entityInstance.DocumentoParcelaReceber.IsSPC, "SPC?");
            this.Master.GridConsulta.GridPanel.AddFilterExtra(() => entityInstance.DocumentoParcelaReceber.DataInclusaoSPC, OperatorEnum.Date, "Data SPC");

            // The due-date filter is linked to the master's FILTER_VENCIMENTO, just as the
            // situation filter above uses FILTER_SITUACAO.
            this.Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.DocumentoParcelaReceber.DataVencimento, OperatorEnum.Date, "Vencimento", false, null,
                this.Master.FILTER_VENCIMENTO);
            this.Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.DocumentoParcelaReceber.DataEmissao, OperatorEnum.Date, "Emissão");
            this.Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.DocumentoParcelaReceber.DataRecebimento, OperatorEnum.Date, "Recebimento");
            this.Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.DocumentoParcelaReceber.DataCancelamento, OperatorEnum.Date, "Cancelamento");
            this.Master.GridConsulta.GridPanel.AddFilterExtra(() => entityInstance.DocumentoParcelaReceber.DataPrevisao, OperatorEnum.Date, "Previsão");

            this.Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.DocumentoParcelaReceber.IsRenegociacao, "Renegociação?");

            EmpresaUtils.ControleGridUsuarioPorEmpresa(this.Master.GridConsulta.GridPanel);

            // The preference is read from the logged-in company and user on each call, so the rule
            // follows the current settings instead of a cached value.
            bool filtrarClienteObrigatorio = PreferenciaUsuarioFinanceiroBusiness.IsFiltroClienteObrigatorio(PageUtils.GetEmpresaLogada(Page), usuario);
            if (filtrarClienteObrigatorio)
            {
                this.Master.GridConsulta.GridPanel.SearchConfig.AddFilterAtLeastOne(filterCliente.FilterKey, filterCliente);
                this.Master.GridConsulta.GridPanel.SearchConfig.AddFilterAtLeastOne(filterConvenio.FilterKey, filterConvenio);
            }
        }

        /// <summary>
        /// Configures the consultation grid. It does not auto-load, it paginates and it sorts by
        /// instalment due date. Rows are fetched from the REST endpoint and drawn with a
        /// client-side renderer. The columns are declared in display order against the entity
        /// instance's property paths, and some are added through AddColumnExtra instead of
        /// AddColumn.
        /// </summary>
        private void PrepareGrid(ConsultaEventArgs args)
        {
            var entityInstance = (DuplicataParcelaReceberVW)this.Master.EntityInstance;

            args.GridPanel.SearchConfig.Title = "Contas à Receber - Duplicatas";

            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.HasPagination = true;

            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.DocumentoParcelaReceber.DataVencimento);

            args.GridPanel.SearchConfig.UseClientSideRenderer = true;
            // The string is JavaScript with the grid's ClientID interpolated as an identifier; a
            // ClientID of "GridPanel1" yields "((options) => getGridDataContasReceber(GridPanel1,
            // options))".
            args.GridPanel.SearchConfig.GetGridDataFn = $"((options) => getGridDataContasReceber({args.GridPanel.ClientID}, options))";
            args.GridPanel.SearchConfig.RestUrl = "/api/ContasReceber/GetDuplicatasGridData";

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DocumentoParcelaReceber.PrimeiroAnexo, new ColumnMetaData()
            {
                Sortable = false,
                Header = "",
                Fixed = true,
                Width = 25,
                Renderer = new ConditionalJavascriptRenderer(ImageJavaScriptRenderer.GetInstance("css-class-icon-Camera"))
            });

            // The situation Id column has no header and is drawn by the client-side function
            // situacaoRenderer, while the description column next to it shows the same situation
            // as text.
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DocumentoParcelaReceber.Situacao.Id, new ColumnMetaData()
            {
                Sortable = true,
                Header = "",
                Fixed = true,
                Width = 25,
                Renderer = new CustomFnJavaScriptRenderer("situacaoRenderer")
            });

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DocumentoParcelaReceber.Situacao.Descricao, new ColumnMetaData()
            {
                Sortable = true,
                Width = 100,
                Header = "Situação",
                Renderer = new TextRenderer()
            });

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DocumentoParcelaReceber.IsSPC, new ColumnMetaData()
            {
                Fixed = true,
                Sortable = false,
                Width = 50,
                Header = "SPC?",
                Renderer = new ConditionalJavascriptRenderer(ImageJavaScriptRenderer.GetInstance("css-class-icon-GreenCheck"))
            });

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DocumentoParcelaReceber.DocumentoContratoReceber.Empresa.Id, new ColumnMetaData()
            {
                Alignment = Alignment.Right,
                Header = "Empresa",
                Width = 100,
                Renderer = new IntegerRenderer()
            });

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Id, new ColumnMetaData()
            {
                Alignment = Alignment.Right,
                Width = 100,
                Header = "Cliente",
                Renderer = new IntegerRenderer()
            });

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Pessoa.NomeRazao, new ColumnMetaData()
            {
                Fixed = true,
                Width = 300,
                Alignment = Alignment.Left,
                Header = "Nome"
            });

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DocumentoParcelaReceber.ValorCapitalTotal, new ColumnMetaData()
            {
                Header = "Valor",
                Width = 100,
                Renderer = new DoubleRenderer(),
                Alignment = Alignment.Right,
            });

            args.GridPanel.SearchConfig.AddColumnExtra(() => entityInstance.DocumentoParcelaReceber.ValorTotalDesconto, new ColumnMetaData()
            {
                Sortable = false,
                Header = "Desconto",
                Width = 100,
                Alignment = Alignment.Right,
            });

            args.GridPanel.SearchConfig.AddColumnExtra(() => entityInstance.DocumentoParcelaReceber.AcrescimosTotais, new ColumnMetaData()
            {
                Sortable = false,
                Header = "Acréscimos",
                Width = 100,
                Alignment = Alignment.Right,
            });

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DocumentoParcelaReceber.ValorLiquidado, new ColumnMetaData()
            {
                Header = "Recebido",
                Width = 100,
                Renderer = new DoubleRenderer(),
                Alignment = Alignment.Right,
            });

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DocumentoParcelaReceber.NumeroDocumento, new ColumnMetaData()
            {
                Width = 130,
                Header = "Nr. Doc.",
                Alignment = Alignment.Right,
            });

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Venda.Id, new ColumnMetaData()
            {
                Header = "Venda",
                Sortable = false,
                Width = 60,
                Renderer = new IntegerRenderer(),
                Alignment = Alignment.Right,
            });

            args.GridPanel.SearchConfig.AddColumnExtra(() => entityInstance.Venda.Atendimento.Comprador, new ColumnMetaData()
            {
                Sortable = false,
                Header = "Comprador",
                Width = 150,
            });

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DocumentoParcelaReceber.DocumentoContratoReceber.Id, new ColumnMetaData()
            {
                Header = "Contrato",
                Width = 100,
                Renderer = new IntegerRenderer(),
                Alignment = Alignment.Right,
            });

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DocumentoParcelaReceber.Parcela, new ColumnMetaData()
            {
                Header = "Parcela",
                Width = 100,
                Renderer = new IntegerRenderer(),
                Alignment = Alignment.Right,
            });

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DocumentoParcelaReceber.DocumentoContratoReceber.QuantidadeParcelas, new ColumnMetaData()
            {
                Header = "Qtd",
                Width = 60,
                Renderer = new IntegerRenderer(),
                Alignment = Alignment.Right,
            });

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DocumentoParcelaReceber.Referencia, new ColumnMetaData()
            {
                Header = "Referência",
                Width = 100,
                Alignment = Alignment.Right,
            });

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DocumentoParcelaReceber.DataEmissao, new ColumnMetaData()
            {
                Header = "Emissão",
                Width = 100,
                Renderer = new DateRenderer(),
                Alignment = Alignment.Right,
            });

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DocumentoParcelaReceber.DataVencimento, new ColumnMetaData()
            {
                Fixed = true,
                Header = "Vencimento",
                Width = 100,
                Renderer = new DateRenderer(),
                Alignment = Alignment.Right,
            });

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DocumentoParcelaReceber.DataRecebimento, new ColumnMetaData()
            {
                Header = "Recebimento",
                Width = 100,
                Renderer = new DateRenderer(),
                Alignment = Alignment.Right,
            });

            args.GridPanel.SearchConfig.AddColumnExtra(() => entityInstance.DocumentoParcelaReceber.DataPrevisao, new ColumnMetaData()
            {
                Header = "Previsão",
                Width = 100,
                Renderer = new DateRenderer(),
                Alignment = Alignment.Right,
            });

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DocumentoParcelaReceber.IsRenegociacao, new ColumnMetaData()
            {
                Sortable = false,
                Header = "Ren.",
                Width = 40,
                Renderer = new ConditionalJavascriptRenderer(ImageJavaScriptRenderer.GetInstance("css-class-icon-GreenCheck"))
            });

            args.GridPanel.SearchConfig.AddColumnExtra(() => entityInstance.DocumentoParcelaReceber.Portador.Descricao, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Portador",
                Width = 150,
            });

            // These expressions are requested alongside the columns. DataVencimento and
            // Situacao.Id also have columns of their own, while OperacaoGeradora.Id and
            // Situacao.Liquidado appear only here.
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.DocumentoParcelaReceber.DataVencimento);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.DocumentoParcelaReceber.OperacaoGeradora.Id);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.DocumentoParcelaReceber.Situacao.Id);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.DocumentoParcelaReceber.Situacao.Liquidado);
        }

        #endregion
    }
}
