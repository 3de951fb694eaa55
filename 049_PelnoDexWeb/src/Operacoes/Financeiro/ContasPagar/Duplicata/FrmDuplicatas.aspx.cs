/*
 * Drives a server-side list of payable duplicate instalments on a shared consultation master page,
 * which runs the grid and exposes action buttons, filters, totals and query hooks. OnInit sets the
 * master's button captions and target pages and subscribes to its action-menu hook, which adds the
 * receipt, renegotiate and renegotiation-detail items to the grid. Page_Load sets the master's
 * entity to a DuplicataParcelaPagarVW and attaches the grid preparation, filter, totals, DocTipo
 * and criteria callbacks. The column and filter callbacks cast that entity back to
 * DuplicataParcelaPagarVW. The menu handlers read the selected grid rows, load the matching
 * records and open a new tab with an encrypted query string.
 */
using Veltatec.Base.Utils;
using Veltatec.Business;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Business.Operacoes.Financeiro.ContasPagar;
using PelnoDex.Business.Operacoes.Financeiro.ContasPagar.Duplicata;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Duplicata;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Operacoes.Financeiro.ContasPagar.Master.Pages;
using PelnoDex.Web.Relatorios.Operacoes.Financeiro.ContasPagar;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Rendering;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace PelnoDex.Web.Operacoes.Financeiro.ContasPagar.Duplicata
{
    /// <summary>
    /// Page class whose handlers all work through the typed Master property, so it must run under a
    /// WMContaPagarConsulta master.
    /// </summary>
    public class FrmDuplicatas : WPGenerica
    {
        protected override void OnPreInit(EventArgs e)
        {
            // The base pre-init runs first, then the grid's locking view is set on the request
            // Context during PreInit, before OnInit configures the master and its grid.
            base.OnPreInit(e);
            PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel.SetLockingGridView(Context);
        }

        protected override void OnInit(EventArgs e)
        {
            // The base init runs before any master property is set, so the master exists when the
            // buttons are configured.
            base.OnInit(e);
            Master.BtnIncluirTitle = "Incluir Duplicatas";
            Master.BtnIncluirUrl = "~/Operacoes/Financeiro/ContasPagar/Duplicata/FrmInserirDuplicatas.aspx";
            Master.BtnDetalharTitle = "Detalhar Duplicatas";
            // Detalhar and Editar point to the same detail page; only their captions differ.
            Master.BtnDetalharUrl = "~/Operacoes/Financeiro/ContasPagar/Duplicata/FrmDetalharDuplicatas.aspx";
            Master.BtnEditarTitle = "Editar Duplicatas";
            Master.BtnEditarUrl = "~/Operacoes/Financeiro/ContasPagar/Duplicata/FrmDetalharDuplicatas.aspx";
            Master.BtnBaixarTitle = "Baixar Duplicatas";
            // menuRenegociar also uses BtnBaixarUrl as a lookup key for the PageVO whose Id goes
            // into the renegotiation URL, so a change here also changes that lookup.
            Master.BtnBaixarUrl = "~/Operacoes/Financeiro/ContasPagar/FrmContasPagarPagamento.aspx";
            // The three extra grid actions are added only when the master raises OnAddAcao, not
            // during OnInit.
            Master.OnAddAcao += Master_OnAddAcao;
        }


        /// <summary>
        /// Builds the three extra items of the grid's action menu, each wired to a server-side
        /// Ext.Net DirectEvent click. The items are added in a fixed order: print receipt,
        /// renegotiate, renegotiation details. Each ID is fixed, so two items here must not share
        /// one.
        /// </summary>
        private void Master_OnAddAcao()
        {
            var menuImprimirRecibo = new PMenuItem
            {
                ID = "menuImprimirRecibo",
                Text = "Imprimir Recibo",
                IconCls = "css-class-icon-print"
            };
            menuImprimirRecibo.DirectEvents.Click.Event += menuImprimirRecibo_DirectClick;
            Master.GridConsulta.AddMenuItemAcoes(menuImprimirRecibo);

            var menuRenegociar = new PMenuItem
            {
                ID = "menuRenegociar",
                Text = "Renegociar",
                IconCls = "css-class-icon-Pagamento"
            };
            menuRenegociar.DirectEvents.Click.Event += menuRenegociar_DirectClick;
            
            Master.GridConsulta.AddMenuItemAcoes(menuRenegociar);

            var menuDetalhesRenegociacao = new PMenuItem
            {
                ID = "menuDetalhesRenegociacao",
                Text = "Detalhes Renegociação",
                IconCls = "css-class-icon-Pagamento"
            };
            menuDetalhesRenegociacao.DirectEvents.Click.Event += menuDetalhesRenegociacao_DirectClick;
            Master.GridConsulta.AddMenuItemAcoes(menuDetalhesRenegociacao);
        }

        /// <summary>
        /// Opens a tab with the details of the renegotiation that settled the selected instalment.
        /// Any rule violation is thrown as an Exception, and the catch shows its message to the
        /// user through ShowApplicationError.
        /// </summary>
        private void menuDetalhesRenegociacao_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel sm = Master.GridConsulta.GridPanel.SelectionModel[0] as RowSelectionModel;
                // Exactly one row is required, so GetParcelasSelecionadas returns a single item
                // and First cannot fail on an empty list.
                if (sm.SelectedRows.Count != 1)
                {
                    throw new Exception("É necessário selecionar apenas uma linha do grid.");
                }

                var parcela = GetParcelasSelecionadas().First();
                // The instalment qualifies only if it has a payment document, its situation is
                // liquidated and it is flagged as a renegotiation. Failing any one of the three
                // gives the same message.
                if (parcela.DocumentoPagamento == null || !parcela.Situacao.Liquidado || !parcela.IsRenegociacao)
                {
                    throw new Exception("Essa parcela não foi renegociada.");
                }
                // The payment document's primary key is encrypted before it goes into the Operacao
                // query parameter of the details page.
                string url = $"~/Operacoes/Financeiro/ContasPagar/FrmDetalhesRenegociacao.aspx?Operacao={EncryptUtils.Encrypt(parcela.DocumentoPagamento.PrimaryKey)}";
                ControlUtils.ShowTabCadOperacao(Master.GridConsulta.TabPanel.ClientID, null, "Detalhes da Renegociação", Page, url, true);
            }
            catch (Exception ex)
            {

                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Loads one DocumentoParcelaPagarVO per selected grid row, in selection order, using the
        /// row's RecordID as the entity key. Only the listed properties are fetched: id, situation,
        /// contract id, payment operation id and its company id, and the renegotiation flag.
        /// Callers must not rely on any other property. With no selected rows it returns an empty
        /// list.
        /// </summary>
        private List<DocumentoParcelaPagarVO> GetParcelasSelecionadas()
        {
            RowSelectionModel sm = Master.GridConsulta.GridPanel.SelectionModel[0] as RowSelectionModel;
            List<DocumentoParcelaPagarVO> keyList = new List<DocumentoParcelaPagarVO>();
            string key;
            foreach (SelectedRow row in sm.SelectedRows)
            {
                // RecordID is used as a string key; if it is not a string, key becomes null and is
                // still passed to NewFromKeys.
                key = row.RecordID as string;
                DocumentoParcelaPagarVO parcela = new DocumentoParcelaPagarVO();
                // A fresh template object is created for each row and then replaced by the loaded
                // entity, so each list element is a separate instance.
                parcela = EntityUtils.GetEntityByCriteria(parcela, ExpressionList.New(() => parcela.Id,
                    () => parcela.Situacao, () => parcela.DocumentoContratoPagar.Id, () => parcela.DocumentoPagamento.Operacao.Id,
                    () => parcela.DocumentoPagamento.Operacao.Empresa.Id, () => parcela.IsRenegociacao),
                    DetachedCriteria.NewFromKeys(parcela, key));
                keyList.Add(parcela);
            }

            return keyList;
        }

        /// <summary>
        /// Prints the payment receipt for a single selected instalment in a new tab, and only when
        /// the instalment has a payment document.
        /// </summary>
        private void menuImprimirRecibo_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                DocumentoParcelaPagarVW documentoParcelaPagar = new DocumentoParcelaPagarVW();
                // GetSelectedCount is checked before GetSelectedEntity, so the entity lookup
                // always runs against exactly one row.
                if (Master.GridConsulta.GetSelectedCount != 1)
                {
                    throw new Exception("É necessário selecionar uma linha do grid.");
                }

                // Only the id and the payment operation and company ids are fetched, and these are
                // what the receipt printer receives.
                documentoParcelaPagar = Master.GridConsulta.GetSelectedEntity<DocumentoParcelaPagarVW>(ExpressionList.New(
                   () => documentoParcelaPagar.Id, () => documentoParcelaPagar.DocumentoPagamento.Operacao.Id,
                   () => documentoParcelaPagar.DocumentoPagamento.Operacao.Empresa.Id));

                // A null DocumentoPagamento is the only sign of "not paid" checked here; Situacao
                // is not consulted.
                if (documentoParcelaPagar.DocumentoPagamento != null)
                {
                    ContasPagarReportUtils.PrintContasPagarReciboUnicoTab(Page, Master.GridConsulta.TabPanel.ClientID, documentoParcelaPagar);
                }
                else
                {
                    throw new Exception("Esta parcela não foi paga.");
                }
            }
            catch (Exception ex)
            {

                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Opens the payment page in renegotiation mode for one or more selected instalments, all
        /// of which must belong to the same person. Unlike the other handlers, an empty selection
        /// or mixed persons only show a message box and return; they are not reported as errors.
        /// </summary>
        private void menuRenegociar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel sm = Master.GridConsulta.GridPanel.SelectionModel[0] as RowSelectionModel;

                if (sm.SelectedRows.Count < 1)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                // The one duplicataVO instance serves only as the query template and in the
                // lambda; each loop pass adds the newly loaded entity to duplicataList.
                List<DuplicataParcelaPagarVO> duplicataList = new List<DuplicataParcelaPagarVO>();
                DuplicataParcelaPagarVO duplicataVO = new DuplicataParcelaPagarVO();

                StringBuilder primaryKeys = new StringBuilder();

                foreach (SelectedRow row in sm.SelectedRows)
                {
                    // The full RecordID of every row is collected, ';'-terminated, to be passed
                    // encrypted to the payment page; for rows "A" and "B" the builder holds
                    // "A;B;".
                    primaryKeys.Append(row.RecordID).Append(";");
                    // The instalment id is taken from RecordID with its final character dropped,
                    // converted to double and matched against DocumentoParcelaPagar.Id. Only the
                    // person id of the duplicate's contract is fetched.
                    duplicataList.Add(EntityUtils.GetEntityByCriteria(duplicataVO, ExpressionList.New(() => duplicataVO.DuplicataContratoPagar.DocumentoContratoPagar.Pessoa.Id),
                        DetachedCriteria.New(() => duplicataVO.DocumentoParcelaPagar.Id ==
                        ConvertibleUtils.ToDouble(row.RecordID.Remove(row.RecordID.Length - 1)))));
                }

                List<PessoaVO> pessoaList = new List<PessoaVO>();
                PessoaVO pessoa = new PessoaVO();

                foreach (var duplicata in duplicataList)
                {
                    // A second query per duplicate loads the PessoaVO by the person id just found,
                    // fetching only its Id.
                    pessoaList.Add(EntityUtils.GetEntityByCriteria(pessoa, ExpressionList.New(() => pessoa.Id),
                        DetachedCriteria.New(() => pessoa.Id == duplicata.DuplicataContratoPagar.DocumentoContratoPagar.Pessoa.Id)));
                }

                // Every person id is compared with the first one; any difference aborts. For
                // person ids 7, 7, 9 the third fails the check and no tab opens.
                if (pessoaList.Any(o => o.Id != pessoaList.FirstOrDefault().Id))
                {
                    ControlUtils.ShowMessageBox("Só é possível fazer a renogociação de parcelas pertencentes a mesma pessoa!");
                    return;
                }

                // Drops the trailing ';', turning "A;B;" into "A;B". The builder is non-empty here
                // because at least one row was required.
                primaryKeys.Remove(primaryKeys.Length - 1, 1);

                PageVO page = new PageVO();
                // Finds the registered page whose Url equals the master's Baixar URL; its Url and
                // Id start the query string.
                page = EntityUtils.GetEntityByCriteria(page, () => page.Url == Master.BtnBaixarUrl);

                // The doubled braces make the first Format emit a literal "{0}" for DocTipo, which
                // SetQueryStringDocTipo later fills. The two true values are formatted as "True",
                // and the person id comes from the first entry of pessoaList, which the check
                // above made equal to all the others.
                string url = string.Format("{0}?PageId={1}&TabId={2}&GridId={3}&PrimaryKeys={4}&DocTipo={{0}}&Pessoa={5}&IsRenegociacao={6}&IsRenegociada={7}",
                    page.Url,
                    page.Id,
                    Master.GridConsulta.TabPanel.ClientID,
                    Master.GridConsulta.GridPanel.ClientID,
                    EncryptUtils.Encrypt(primaryKeys.ToString()),
                    pessoaList.FirstOrDefault().Id,
                    true, // Se está sendo usado para renegociação.
                    true); // Se já foi renegociada.

                // Fills the DocTipo placeholder, so "...&DocTipo={0}&Pessoa=7..." becomes
                // "...&DocTipo=1&Pessoa=7...".
                url = SetQueryStringDocTipo(url);

                // The tab is opened under the Baixar title, with false as the last argument,
                // whereas the details handler passes true.
                ControlUtils.ShowTabCadOperacao(Master.GridConsulta.TabPanel.ClientID, null, Master.BtnBaixarTitle, Page, url, false);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }
        /// <summary>
        /// Runs on every request. It hands the master the entity instance and the callbacks the
        /// master uses to build the grid, filters, totals and queries.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                // PrepareGrid and PrepareGridFilters both cast EntityInstance back to
                // DuplicataParcelaPagarVW, so this assignment fixes the type those casts expect.
                Master.EntityInstance = new DuplicataParcelaPagarVW();
                Master.PrepareGrid += PrepareGrid;
                Master.FillDataComplete += FillDataComplete;
                Master.PrepareGridFilters += PrepareGridFilters;
                // The same method is handed to the master, so DocTipo 1 fills the master's URLs in
                // the same way as the renegotiation URL built here.
                Master.SetQueryStringDocTipo += SetQueryStringDocTipo;
                // Hooks the grid query so the NF-number filter can add its subquery to the
                // criteria.
                Master.GridConsulta.GridPanel.AlterCriteriaAfterQuery += AlterCriteriaAfterQuery;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Replaces the {0} placeholder with 1. The URL must have no placeholder above {0}, or
        /// string.Format throws FormatException.
        /// </summary>
        private string SetQueryStringDocTipo(string url)
        {
            return string.Format(url, 1);
        }

        /// <summary>
        /// Called with the criteria of the grid's current query, so every total covers the same
        /// filtered set of instalments.
        /// </summary>
        private void FillDataComplete(DetachedCriteria criteria)
        {
            Master.TotalVencidas = ContaPagarDuplicataBusiness.GetTotalVencidas(criteria);

            Master.TotalVencer = ContaPagarDuplicataBusiness.GetTotalAVencer(criteria);

            Master.TotalVenceHoje = ContaPagarDuplicataBusiness.GetTotalVenceHoje(criteria);

            Master.TotalJuros = ContaPagarDuplicataBusiness.GetTotalJuros(criteria);

            Master.TotalMulta = ContaPagarDuplicataBusiness.GetTotalMulta(criteria);

            Master.TotalEmitidas = ContaPagarDuplicataBusiness.GetTotal(criteria);

            Master.TotalRecebidas = ContaPagarDuplicataBusiness.GetTotalRecebido(criteria);

            // Total sums the overdue, not-yet-due and due-today amounts; emitted, received and
            // penalty totals are not part of it. For example 100 + 50 + 25 gives 175.
            Master.Total = Master.TotalVencidas + Master.TotalVencer + Master.TotalVenceHoje;

            // Only interest is added, not the penalty total; with interest 10 the earlier example
            // gives 185.
            Master.TotalComJuros = Master.Total + Master.TotalJuros;
        }

        /// <summary>
        /// Adds the NF-number filter as a correlated subquery, because the fornecedor invoice
        /// number is matched through the instalment's generating operation. The filter name
        /// "NumeroNF" must match the name given to that filter in PrepareGridFilters.
        /// </summary>
        private void AlterCriteriaAfterQuery(IEntityManager em, DetachedCriteria criteria, QueryCommand fatherQuery)
        {
            DuplicataParcelaPagarVW duplicataParcela = new DuplicataParcelaPagarVW();
            NotaFiscalFornecedorVO notaFiscalFornecedor = new NotaFiscalFornecedorVO();
            var numeroNotaFornecedor = Master.GridConsulta.GridPanel.GetFilterValue<double?>("NumeroNF");
            // Without a value in the NF filter the criteria are left unchanged.
            if (numeroNotaFornecedor != null )
            {
                // The subquery selects the highest invoice number among the fornecedor invoices of
                // the correlated operation.
                var subQuery = QueryCommand.OfSub(em, notaFiscalFornecedor, fatherQuery).
                    Select(() => notaFiscalFornecedor.Numero).  Max();

                // Both conditions tie the invoice's operation to the instalment's generating
                // operation in the outer query, one on the company id and one on the operation id.
                subQuery.Where(DetachedCriteria.New(
                    () => RestrictionExtensions.EqProperty(subQuery, notaFiscalFornecedor.Operacao, notaFiscalFornecedor.Operacao.Empresa.Id, fatherQuery,
                        ExpressionProcessor.GetFullQualifiedAccessPath(() => duplicataParcela.DocumentoParcelaPagar.OperacaoGeradora.Id),
                        duplicataParcela.DocumentoParcelaPagar.OperacaoGeradora.Empresa.Id),
                    () => RestrictionExtensions.EqProperty(subQuery, notaFiscalFornecedor.Operacao, notaFiscalFornecedor.Operacao.Id, fatherQuery,
                        ExpressionProcessor.GetFullQualifiedAccessPath(() => duplicataParcela.DocumentoParcelaPagar.OperacaoGeradora.Id),
                        duplicataParcela.DocumentoParcelaPagar.OperacaoGeradora.Id)));

                // An instalment passes only when the typed number equals that maximum. If an
                // operation has invoices 10 and 12, filtering by 12 matches and filtering by 10
                // does not.
                criteria.Conjunction.Add(() => RestrictionExtensions.IsValueInSubSelect(numeroNotaFornecedor, subQuery));
            }
        }

        /// <summary>
        /// Registers the grid's filters over paths of the master's entity instance. The Empresa,
        /// Situação and Vencimento calls pass extra positional arguments and the master's
        /// filter-name constants. Portador, Referência and the NF number are added through the
        /// Extra methods.
        /// </summary>
        private void PrepareGridFilters()
        {
            DuplicataParcelaPagarVW contaPagarDocumentoParcela = (DuplicataParcelaPagarVW)Master.EntityInstance;
            Master.GridConsulta.GridPanel.AddFilter(
                () => contaPagarDocumentoParcela.DocumentoParcelaPagar.DocumentoContratoPagar.Empresa,
                "Empresa",
                true,
                null,
                "Empresa",
                false,
                null,
                true);

            Master.GridConsulta.GridPanel.AddFilter(
                () => contaPagarDocumentoParcela.DocumentoParcelaPagar.Situacao,
                "Situação",
                true,
                null,
                Master.FILTER_SITUACAO);

            Master.GridConsulta.GridPanel.AddFilter(
                () => contaPagarDocumentoParcela.DocumentoParcelaPagar.DocumentoContratoPagar.Pessoa,
                "Pessoa",
                true);

            Master.GridConsulta.GridPanel.AddFilter(
                () => contaPagarDocumentoParcela.DocumentoParcelaPagar.CentroCusto,
                "Centro de Custo");

            Master.GridConsulta.GridPanel.AddFilterExtra(
                () => contaPagarDocumentoParcela.DocumentoParcelaPagar.Portador,
                "Portador");

            Master.GridConsulta.GridPanel.AddFilter(
                () => contaPagarDocumentoParcela.DocumentoParcelaPagar.DocumentoContratoPagar.Id,
                "Contrato",
                true);

            Master.GridConsulta.GridPanel.AddFilter(
                () => contaPagarDocumentoParcela.DocumentoParcelaPagar.Parcela,
                "Parcela",
                true);

            Master.GridConsulta.GridPanel.AddFilterExtra(
                () => contaPagarDocumentoParcela.DocumentoParcelaPagar.Referencia,
                "Referência");

            // The "NumeroNF" name passed here is the key AlterCriteriaAfterQuery reads with
            // GetFilterValue, so both must stay identical.
            Master.GridConsulta.GridPanel.AddFilterExtraSub(
                () => contaPagarDocumentoParcela.DocumentoParcelaPagar.NotaFiscalFornecedorNumero,
                "Numero NF.",
                false,
                null,
                "NumeroNF",
                false,
                false,
                null,
                true);

            // Dates are filtered with a Between operator. Vencimento also uses the master's
            // FILTER_VENCIMENTO name, like Situação uses FILTER_SITUACAO.
            Master.GridConsulta.GridPanel.AddFilter(
                () => contaPagarDocumentoParcela.DocumentoParcelaPagar.DataVencimento, Veltatec.Data.Framework.Enum.OperatorEnum.Between,
                "Vencimento",
                false,
                null,
                Master.FILTER_VENCIMENTO,
                false);

            Master.GridConsulta.GridPanel.AddFilter(
                () => contaPagarDocumentoParcela.DocumentoParcelaPagar.DataPagamento,
                Veltatec.Data.Framework.Enum.OperatorEnum.Between,
                "Pagamento");

            Master.GridConsulta.GridPanel.AddFilter(
                () => contaPagarDocumentoParcela.DocumentoParcelaPagar.DataEmissao,
                Veltatec.Data.Framework.Enum.OperatorEnum.Between,
                "Emissão");

            Master.GridConsulta.GridPanel.AddFilter(
                () => contaPagarDocumentoParcela.DocumentoParcelaPagar.IsRenegociacao,
                "Renegociação?",
                true);

            Master.GridConsulta.GridPanel.AddFilter(
                () => contaPagarDocumentoParcela.DocumentoParcelaPagar.IsAgendada,
                "Agendada?",
                true);

            // Runs after every filter, the Empresa filter included, has been registered on the
            // grid panel.
            EmpresaUtils.ControleGridUsuarioPorEmpresa(Master.GridConsulta.GridPanel);
        }

        /// <summary>
        /// Defines the grid's title and columns, in display order, from paths of the master's
        /// entity instance. Some columns are added through AddColumnExtra instead of AddColumn.
        /// Several icon columns are fixed at 25 pixels with no header.
        /// </summary>
        private void PrepareGrid(ConsultaEventArgs args)
        {
            DuplicataParcelaPagarVW contaPagarDocumentoParcela = (DuplicataParcelaPagarVW)Master.EntityInstance;

            args.GridPanel.SearchConfig.Title = "Contas à Pagar - Duplicatas";

            // The camera icon shows whenever PrimeiroAnexo is non-null; otherwise the cell is
            // empty.
            args.GridPanel.SearchConfig.AddColumn(
                () => contaPagarDocumentoParcela.DocumentoParcelaPagar.PrimeiroAnexo,
                new ColumnMetaData
                {
                    Sortable = false,
                    Header = string.Empty,
                    Fixed = true,
                    Width = 25,
                    Renderer = new ConditionalRenderer(new ImageRenderer { ImageClass = "css-class-icon-Camera", Renderer = new EmptyRenderer() }, new EmptyRenderer(), x => x != null)
                });

            // The whole DocumentoParcelaPagar object is bound so the situation renderer can work
            // from more than one of its properties.
            args.GridPanel.SearchConfig.AddColumn(
                () => contaPagarDocumentoParcela.DocumentoParcelaPagar,
                new ColumnMetaData
                {
                    Sortable = false,
                    Header = string.Empty,
                    Fixed = true,
                    Width = 25,
                    Renderer = new DelegateRenderer(
                            ContaPagarDocumentoParcelaRendering.SituacaoRenderer
                        )
                });

            args.GridPanel.SearchConfig.AddColumn(
                () => contaPagarDocumentoParcela.DocumentoParcelaPagar.Situacao.Descricao,
                new ColumnMetaData
                {
                    Sortable = false,
                    Header = "Situação",
                    Width = 100,
                    Lazy = true
                });

            args.GridPanel.SearchConfig.AddColumn(
                () => contaPagarDocumentoParcela.DocumentoParcelaPagar.DocumentoContratoPagar.Empresa.Id,
                new ColumnMetaData
                {
                    Alignment = Alignment.Center,
                    Header = "Empresa",
                    Width = 100,
                    Renderer = new IntegerRenderer()
                });

            args.GridPanel.SearchConfig.AddColumn(
                () => contaPagarDocumentoParcela.DocumentoParcelaPagar.DocumentoContratoPagar.Pessoa.Id,
                new ColumnMetaData
                {
                    Alignment = Alignment.Center,
                    Width = 100,
                    Header = "Pessoa",
                    Renderer = new IntegerRenderer()
                });

            args.GridPanel.SearchConfig.AddColumn(
                () => contaPagarDocumentoParcela.DocumentoParcelaPagar.DocumentoContratoPagar.Pessoa.NomeRazao,
                new ColumnMetaData
                {
                    Width = 300,
                    Alignment = Alignment.Left,
                    Header = "Nome"
                });

            args.GridPanel.SearchConfig.AddColumnExtra(
                () => contaPagarDocumentoParcela.DocumentoParcelaPagar.Referencia,
                new ColumnMetaData
                {
                    Alignment = Alignment.Left,
                    Header = "Referência",
                    Width = 150,
                    Renderer = new TextRenderer()
                });

            args.GridPanel.SearchConfig.AddColumnExtra(
                () => contaPagarDocumentoParcela.DocumentoParcelaPagar.NotaFiscalFornecedorNumero,
                new ColumnMetaData
                {
                    Sortable = false,
                    Header = "Número NF",
                    Width = 150
                });

            args.GridPanel.SearchConfig.AddColumn(
                () => contaPagarDocumentoParcela.DocumentoParcelaPagar.NumeroDocumento,
                new ColumnMetaData
                {
                    Header = "Nr. Doc.",
                    Width = 130,
                    Alignment = Alignment.Center
                });

            args.GridPanel.SearchConfig.AddColumnExtra(
                () => contaPagarDocumentoParcela.DocumentoParcelaPagar.CentroCusto.Descricao,
                new ColumnMetaData
                {
                    Sortable = true,
                    Header = "C.Custo",
                    Width = 150
                });

            args.GridPanel.SearchConfig.AddColumn(
                () => contaPagarDocumentoParcela.DocumentoParcelaPagar.DocumentoContratoPagar.Id,
                new ColumnMetaData
                {
                    Header = "Contrato",
                    Width = 100,
                    Renderer = new IntegerRenderer(),
                    Alignment = Alignment.Center
                });

            args.GridPanel.SearchConfig.AddColumn(
                () => contaPagarDocumentoParcela.DocumentoParcelaPagar.Parcela,
                new ColumnMetaData
                {
                    Header = "Parcela",
                    Width = 100,
                    Renderer = new IntegerRenderer(),
                    Alignment = Alignment.Center
                });

            args.GridPanel.SearchConfig.AddColumn(
                () => contaPagarDocumentoParcela.DocumentoParcelaPagar.DocumentoContratoPagar.QuantidadeParcelas,
                new ColumnMetaData
                {
                    Header = "Qtd",
                    Width = 60,
                    Renderer = new IntegerRenderer(),
                    Alignment = Alignment.Center
                });

            args.GridPanel.SearchConfig.AddColumn(
                () => contaPagarDocumentoParcela.DocumentoParcelaPagar.DataEmissao,
                new ColumnMetaData
                {
                    Header = "Emissão",
                    Width = 100,
                    Renderer = new DateRenderer(),
                    Alignment = Alignment.Center
                });

            args.GridPanel.SearchConfig.AddColumn(
                () => contaPagarDocumentoParcela.DocumentoParcelaPagar.DataVencimento,
                new ColumnMetaData
                {
                    Header = "Vencimento",
                    Width = 100,
                    Renderer = new ConditionalRenderer(
                        new CustomTextRenderer { TextRenderer = new DateRenderer() },
                        new CustomTextRenderer { TextRenderer = new DateRenderer() },
                        ContaPagarDocumentoParcelaBusiness.IsVencida
                    ),
                    Alignment = Alignment.Center
                });

            args.GridPanel.SearchConfig.AddColumn(
                () => contaPagarDocumentoParcela.DocumentoParcelaPagar.DataPagamento,
                new ColumnMetaData
                {
                    Header = "Pagamento",
                    Width = 100,
                    Renderer = new DateRenderer(),
                    Alignment = Alignment.Center
                });

            args.GridPanel.SearchConfig.AddColumn(
                () => contaPagarDocumentoParcela.DocumentoParcelaPagar.ValorCapitalTotal,
                new ColumnMetaData
                {
                    Header = "Valor",
                    Width = 100,
                    Renderer = new DoubleRenderer(),
                    Alignment = Alignment.Center
                });

            args.GridPanel.SearchConfig.AddColumnExtra(
                () => contaPagarDocumentoParcela.DocumentoParcelaPagar.ValorLiquidado,
                new ColumnMetaData
                {
                    Header = "Pago",
                    Width = 100,
                    Renderer = new DoubleRenderer(),
                    Alignment = Alignment.Center
                });

            args.GridPanel.SearchConfig.AddColumn(
                () => contaPagarDocumentoParcela.DocumentoParcelaPagar.IsRenegociacao,
                new ColumnMetaData
                {
                    Sortable = false,
                    Header = "Ren.",
                    Fixed = true,
                    Width = 40,
                    Renderer = RendererUtils.GreenCheck(x => (bool)x)
                });

            args.GridPanel.SearchConfig.AddColumnExtra(
                () => contaPagarDocumentoParcela.DocumentoParcelaPagar.IsAgendada,
                new ColumnMetaData
                {
                    Sortable = false,
                    Header = "Agen.",
                    Fixed = true,
                    Width = 40,
                    Renderer = RendererUtils.GreenCheck(x => (bool)x)
                });

            args.GridPanel.SearchConfig.AddColumn(
                () => contaPagarDocumentoParcela.DocumentoParcelaPagar.PossuiRateio,
                new ColumnMetaData
                {
                    Sortable = false,
                    Header = string.Empty,
                    Fixed = true,
                    Width = 25,
                    Renderer = new ConditionalRenderer(new ImageRenderer { ImageClass = "css-class-icon-Rateio", Renderer = new EmptyRenderer() }, new EmptyRenderer(), x => x != null)
                });

            args.GridPanel.SearchConfig.AddColumnExtra(
                () => contaPagarDocumentoParcela.DocumentoParcelaPagar.Portador.Descricao,
                new ColumnMetaData
                {
                    Sortable = true,
                    Header = "Portador",
                    Width = 150
                });
        }

        /// <summary>
        /// Hides the base Master with a typed one; each access casts again, and any other master
        /// type would throw InvalidCastException.
        /// </summary>
        public new WMContaPagarConsulta Master
        {
            get
            {
                return (WMContaPagarConsulta)base.Master;
            }
        }
    }
}
