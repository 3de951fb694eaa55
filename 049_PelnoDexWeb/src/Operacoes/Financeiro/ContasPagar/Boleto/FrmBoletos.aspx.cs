/*
 * Shows accounts-payable boleto installments in a query grid that the WMContaPagarConsulta master
 * page hosts, and adds boleto-specific actions to that grid. The page mostly hands data to the
 * master. OnInit sets the toolbar button titles and target pages and subscribes to the master's
 * action hook, which adds three menu items. Page_Load sets the entity type the grid queries and
 * wires the master callbacks: columns, filters, the criteria change for the NF number, the totals
 * after each fill and the DocTipo query-string value. Each menu handler reads the grid's current
 * row selection, loads the entities it needs one query at a time, and opens another page in a new
 * tab of the grid's tab panel, passing encrypted keys in the query string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.UI;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Business.Operacoes.Financeiro.ContasPagar;
using PelnoDex.Business.Operacoes.Financeiro.ContasPagar.Boleto;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Boleto;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Operacoes.Financeiro.ContasPagar.Master.Pages;
using PelnoDex.Web.Relatorios.Operacoes.Financeiro.ContasPagar;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Util;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using ColumnMetaData = PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Rendering;

namespace PelnoDex.Web.Operacoes.Financeiro.ContasPagar.Boleto
{
    /// <summary>
    /// Has no state of its own; all grid behavior is reached through the Master property, so every
    /// handler depends on the master page being a WMContaPagarConsulta.
    /// </summary>
    public class FrmBoletos : WPGenerica
    {
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);

            // Runs in PreInit, the earliest page stage, so the grid view setting is in place
            // before OnInit and Page_Load configure the master grid.
            UcGridPanel.SetLockingGridView(Context);
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Detalhar and Editar both open FrmDetalharBoletos; only the button title differs.
            Master.BtnDetalharTitle = "Detalhar Boletos";
            Master.BtnDetalharUrl = "~/Operacoes/Financeiro/ContasPagar/Boleto/FrmDetalharBoletos.aspx";

            Master.BtnEditarTitle = "Editar Boletos";
            Master.BtnEditarUrl = "~/Operacoes/Financeiro/ContasPagar/Boleto/FrmDetalharBoletos.aspx";

            Master.BtnIncluirTitle = "Incluir Boletos";
            Master.BtnIncluirUrl = "~/Operacoes/Financeiro/ContasPagar/Boleto/FrmInserirBoletos.aspx";

            // Besides the toolbar button, menuRenegociar reads this URL to look up the PageVO of
            // the payment page, so changing it also changes where renegotiation opens.
            Master.BtnBaixarTitle = "Baixar Boletos";
            Master.BtnBaixarUrl = "~/Operacoes/Financeiro/ContasPagar/FrmContasPagarPagamento.aspx";

            // The menu items are created only when the master raises OnAddAcao, not here.
            Master.OnAddAcao += Master_OnAddAcao;
        }

        /// <summary>
        /// Adds three items to the grid's action menu. Each uses a DirectEvent click, so the
        /// handler runs on the server and reports errors through ControlUtils.
        /// </summary>
        private void Master_OnAddAcao()
        {
            PMenuItem menuImprimirRecibo = new PMenuItem()
            {
                ID = "menuImprimirRecibo",
                Text = "Imprimir Recibo",
                IconCls = "css-class-icon-print"
            };
            menuImprimirRecibo.DirectEvents.Click.Event += menuImprimirRecibo_DirectClick;
            Master.GridConsulta.AddMenuItemAcoes(menuImprimirRecibo);

            PMenuItem menuRenegociar = new PMenuItem()
            {
                ID = "menuRenegociar",
                Text = "Renegociar",
                IconCls = "css-class-icon-Pagamento"
            };
            menuRenegociar.DirectEvents.Click.Event += menuRenegociar_DirectClick;
            Master.GridConsulta.AddMenuItemAcoes(menuRenegociar);

            PMenuItem menuDetalhesRenegociacao = new PMenuItem()
            {
                ID = "menuDetalhesRenegociacao",
                Text = "Detalhes Renegociação",
                IconCls = "css-class-icon-Pagamento"
            };
            menuDetalhesRenegociacao.DirectEvents.Click.Event += menuDetalhesRenegociacao_DirectClick;
            Master.GridConsulta.AddMenuItemAcoes(menuDetalhesRenegociacao);
        }


        
        /// <summary>
        /// Opens the renegotiation details of one installment. Any rule broken inside the try block
        /// becomes an exception whose message is shown as an application error.
        /// </summary>
        private void menuDetalhesRenegociacao_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel sm = Master.GridConsulta.GridPanel.SelectionModel[0] as RowSelectionModel;
                if (sm.SelectedRows.Count != 1)
                {
                    throw new Exception("É necessário selecionar apenas uma linha do grid.");
                }

                // GetParcelasSelecionadas loads every selected row, but the count check above
                // guarantees there is exactly one.
                var parcela = GetParcelasSelecionadas().First();

                // The installment qualifies only when all three hold: it has a payment document,
                // its situation is liquidated and it is flagged as a renegotiation. Failing any
                // one of them gives the same message.
                if (parcela.DocumentoPagamento == null || !parcela.Situacao.Liquidado || !parcela.IsRenegociacao)
                {
                    throw new Exception("Essa parcela não foi renegociada.");
                }
                // The query parameter is named Operacao, but it carries the encrypted primary key
                // of the payment document, not an operation id.
                var url = $"~/Operacoes/Financeiro/ContasPagar/FrmDetalhesRenegociacao.aspx?Operacao={EncryptUtils.Encrypt(parcela.DocumentoPagamento.PrimaryKey)}";
                ControlUtils.ShowTabCadOperacao(Master.GridConsulta.TabPanel.ClientID, null, "Detalhes da Renegociação", Page, url, true);
            }
            catch(Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
            
        }

        /// <summary>
        /// Makes one database query per selected row. Only the properties listed in the
        /// ExpressionList are filled on each result, so callers must not read other fields. An
        /// empty selection returns an empty list.
        /// </summary>
        private List<DocumentoParcelaPagarVO> GetParcelasSelecionadas()
        {
            RowSelectionModel sm = Master.GridConsulta.GridPanel.SelectionModel[0] as RowSelectionModel;
            var lstParcelas = new List<DocumentoParcelaPagarVO>();
           
            foreach (SelectedRow row in sm.SelectedRows)
            {
                var primaryKey = row.RecordID;
                // This fresh instance serves only as the root for the property lambdas and the key
                // criteria; the variable is then replaced by the loaded entity.
                DocumentoParcelaPagarVO parcela = new DocumentoParcelaPagarVO();
                parcela = parcela.GetEntityByCriteria<DocumentoParcelaPagarVO>(ExpressionList.New(() => parcela.Id, 
                                                                                                  () => parcela.Situacao,
                                                                                                  () => parcela.DocumentoContratoPagar.Id,
                                                                                                  () => parcela.DocumentoPagamento.Operacao.Id,
                                                                                                  () => parcela.DocumentoPagamento.Operacao.Empresa.Id,
                                                                                                  () => parcela.IsRenegociacao),
                                                                                DetachedCriteria.NewFromKeys(parcela, primaryKey));
                lstParcelas.Add(parcela);
            }
            return lstParcelas;

        }



        /// <summary>
        /// Prints a receipt for one paid installment. Selection and the entity load go through the
        /// grid helpers, and the view type DocumentoParcelaPagarVW is used rather than the VO.
        /// </summary>
        private void menuImprimirRecibo_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                DocumentoParcelaPagarVW documentoParcelaPagar = new DocumentoParcelaPagarVW();
                
                // Exactly one row is required; zero or several selected rows raise the message.
                if(Master.GridConsulta.GetSelectedCount != 1)
                {
                    throw new Exception("É necessário selecionar uma linha do grid.");
                }
                documentoParcelaPagar = Master.GridConsulta.GetSelectedEntity<DocumentoParcelaPagarVW>(ExpressionList.New(() => documentoParcelaPagar.Id
                                                                                                                                      ,() => documentoParcelaPagar.DocumentoPagamento.Operacao.Id
                                                                                                                                      ,() => documentoParcelaPagar.DocumentoPagamento.Operacao.Empresa.Id));
                // A missing payment document means the installment has not been paid, so it has no
                // receipt to print.
                if(documentoParcelaPagar.DocumentoPagamento != null)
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
        /// Runs after OnInit. It sets the entity type and subscribes the master callbacks that
        /// build and fill the grid.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                // Must be set before the callbacks fire: PrepareGrid and PrepareGridFilters cast
                // EntityInstance back to BoletoParcelaPagarVW to build their property lambdas.
                Master.EntityInstance = new BoletoParcelaPagarVW();

                Master.PrepareGrid += PrepareGrid;
                Master.FillDataComplete += FillDataComplete;
                Master.PrepareGridFilters += PrepareGridFilters;
                Master.SetQueryStringDocTipo += SetQueryStringDocTipo;
                // This hook belongs to the grid panel, not the master, and is where the filter for
                // the supplier NF number is turned into a subquery.
                Master.GridConsulta.GridPanel.AlterCriteriaAfterQuery += AlterCriteriaAfterQuery;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }

        }

        /// <summary>
        /// Fills the {0} placeholder with the document type 2. The URL must contain {0}, and any
        /// other literal braces must be doubled, or String.Format throws. Example:
        /// "...&amp;DocTipo={0}" becomes "...&amp;DocTipo=2".
        /// </summary>
        private string SetQueryStringDocTipo(string url)
        {
            return String.Format(url, 2);
        }


        /// <summary>
        /// Each total is computed by the business layer from the same criteria the grid query used,
        /// so the summary follows the active filters.
        /// </summary>
        private void FillDataComplete(DetachedCriteria criteria)
        {
            Master.TotalVencidas = ContaPagarBoletoBusiness.GetTotalVencidas(criteria);
            Master.TotalVencer = ContaPagarBoletoBusiness.GetTotalAVencer(criteria);
            Master.TotalVenceHoje = ContaPagarBoletoBusiness.GetTotalVenceHoje(criteria);
            Master.TotalJuros = ContaPagarBoletoBusiness.GetTotalJuros(criteria);
            Master.TotalMulta = ContaPagarBoletoBusiness.GetTotalMulta(criteria);
            Master.TotalEmitidas = ContaPagarBoletoBusiness.GetTotal(criteria);
            Master.TotalRecebidas = ContaPagarBoletoBusiness.GetTotalRecebido(criteria);
            // Total adds only the three due-date groups. For example, vencidas 100 + a vencer 50 +
            // vence hoje 25 gives 175, and with juros 10 TotalComJuros is 185. Multa, emitidas and
            // recebidas are shown separately and are not added here.
            Master.Total = Master.TotalVencidas + Master.TotalVencer + Master.TotalVenceHoje;
            Master.TotalComJuros = Master.Total + Master.TotalJuros;
        }

        /// <summary>
        /// Registers the filter fields through lambdas on the boleto view. The registration call
        /// decides whether a field is a main filter (AddFilter) or an extra one (AddFilterExtra,
        /// AddFilterExtraSub).
        /// </summary>
        private void PrepareGridFilters()
        {
            var entityInstance = this.Master.EntityInstance as BoletoParcelaPagarVW;

            Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.DocumentoParcelaPagar.DocumentoContratoPagar.Empresa, "Empresa", true, null, "Empresa", false, null, true);
            Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.DocumentoParcelaPagar.Situacao, "Situação", true, null, Master.FILTER_SITUACAO, false);
            Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.DocumentoParcelaPagar.DocumentoContratoPagar.Pessoa, "Pessoa", true);
            Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.DocumentoParcelaPagar.CentroCusto, "Centro de Custo", false);
            Master.GridConsulta.GridPanel.AddFilterExtra(() => entityInstance.DocumentoParcelaPagar.Portador, "Portador", false);
            Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.DocumentoParcelaPagar.DocumentoContratoPagar.Id, "Contrato", true);
            Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.DocumentoParcelaPagar.Parcela, "Parcela", true);
            Master.GridConsulta.GridPanel.AddFilterExtra(() => entityInstance.DocumentoParcelaPagar.Referencia, "Referência", false);
            // The key "NumeroNF" is read back by name in AlterCriteriaAfterQuery; the two strings
            // must stay equal or that filter silently does nothing.
            Master.GridConsulta.GridPanel.AddFilterExtraSub(() => entityInstance.DocumentoParcelaPagar.NotaFiscalFornecedorNumero, "Numero NF.", false, null, "NumeroNF", false, false, null, true);
            // Due date, payment date and emission date are range filters. The due-date filter is
            // tied to the master's FILTER_VENCIMENTO key, as situation is to FILTER_SITUACAO.
            Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.DocumentoParcelaPagar.DataVencimento, OperatorEnum.Range, "Vencimento", false, null, Master.FILTER_VENCIMENTO, false);
            Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.DocumentoParcelaPagar.DataPagamento, OperatorEnum.Range, "Pagamento", false);
            Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.DocumentoParcelaPagar.DataEmissao, OperatorEnum.Range, "Emissão", false);
            Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.DocumentoParcelaPagar.IsRenegociacao, "Renegociação?", true);
            Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.DocumentoParcelaPagar.IsAgendada, "Agendada?", true);
            // Called after all filters are registered, on the same grid panel.
            EmpresaUtils.ControleGridUsuarioPorEmpresa(Master.GridConsulta.GridPanel);

        }

        /// <summary>
        /// Adds a condition only when the NF number filter has a value; otherwise the criteria pass
        /// through unchanged.
        /// </summary>
        private void AlterCriteriaAfterQuery(IEntityManager em, DetachedCriteria criteria, QueryCommand fatherQuery)
        {
            // Both instances only serve as roots for property lambdas when building the subquery;
            // no data is loaded into them.
            var duplicataParcela = new BoletoParcelaPagarVW();
            var notaFiscalFornecedor = new NotaFiscalFornecedorVO();

            // Numero NF Fornecedor
            var numeroNotaFornecedor = Master.GridConsulta.GridPanel.GetFilterValue<Double?>("NumeroNF");
            // A null value means the user left the NF number filter empty.
            if (numeroNotaFornecedor != null)
            {
                // Builds a subquery over supplier invoices that selects the invoice number,
                // correlated to the outer query through fatherQuery.
                var subQuery = QueryCommand.OfSub(em, notaFiscalFornecedor, fatherQuery)
                                           .Select(() => notaFiscalFornecedor.Numero)
                                           .Max(1);
                // Correlates the invoice's operation to the installment's generating operation on
                // both parts of its key, company id and operation id, so an operation of another
                // company with the same id does not match.
                subQuery.Where(DetachedCriteria.New(() => RestrictionExtensions.EqProperty(subQuery, notaFiscalFornecedor.Operacao, notaFiscalFornecedor.Operacao.Empresa.Id, fatherQuery, ExpressionProcessor.GetFullQualifiedAccessPath(() => duplicataParcela.DocumentoParcelaPagar.OperacaoGeradora.Id), duplicataParcela.DocumentoParcelaPagar.OperacaoGeradora.Empresa.Id),
                                                    () => RestrictionExtensions.EqProperty(subQuery, notaFiscalFornecedor.Operacao, notaFiscalFornecedor.Operacao.Id, fatherQuery, ExpressionProcessor.GetFullQualifiedAccessPath(() => duplicataParcela.DocumentoParcelaPagar.OperacaoGeradora.Id), duplicataParcela.DocumentoParcelaPagar.OperacaoGeradora.Id)));

                // Added to the conjunction, so it is ANDed with the other filters: a row stays
                // only if the filtered number is among those the subquery returns.
                criteria.Conjunction.Add(() => RestrictionExtensions.IsValueInSubSelect(numeroNotaFornecedor, subQuery));
            }
        }
        /// <summary>
        /// Opens the payment page in renegotiation mode for one or more selected installments.
        /// Unlike the other handlers, an empty selection shows a message box and returns instead of
        /// throwing.
        /// </summary>
        private void menuRenegociar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                var sm = Master.GridConsulta.GridPanel.SelectionModel[0] as RowSelectionModel;
                if (sm.SelectedRows.Count < 1)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                var boletos = new List<BoletoParcelaPagarVO>();

                var boletoVO = new BoletoParcelaPagarVO();
                var primaryKeys = new StringBuilder();

                foreach (var row in sm.SelectedRows)
                {
                    // The full RecordID of each row is appended with a ';' separator; the trailing
                    // separator is removed after the loop.
                    primaryKeys.Append(row.RecordID).Append(";");
                    boletos.Add(boletoVO.GetEntityByCriteria<BoletoParcelaPagarVO>(ExpressionList.New(() => boletoVO.BoletoContratoPagar.DocumentoContratoPagar.Pessoa.Id),
                                                                                   DetachedCriteria.New(() => boletoVO.DocumentoParcelaPagar.Id == (row.RecordID.Remove(row.RecordID.Length - 1)).ToDouble())));
                }

                // Loads one PessoaVO per boleto (one query each), only to compare the person ids.
                List<PessoaVO> pessoaList = new List<PessoaVO>();
                var pessoa = new PessoaVO();
                foreach (var boleto in boletos)
                {
                    pessoaList.Add(pessoa.GetEntityByCriteria<PessoaVO>(ExpressionList.New(() => pessoa.Id),
                                                      DetachedCriteria.New(() => pessoa.Id == boleto.BoletoContratoPagar.DocumentoContratoPagar.Pessoa.Id)));
                }

                // Every person is compared with the first one in the list. A single selected row
                // always passes; any differing id stops the renegotiation.
                if (pessoaList.Any(o => o.Id != pessoaList.FirstOrDefault().Id))
                {
                    ControlUtils.ShowMessageBox("Só é possível fazer a renogociação de parcelas pertencentes a mesma pessoa!");
                    return;
                }

                // Removes the trailing separator, so "a;b;" becomes "a;b".
                primaryKeys.Remove(primaryKeys.Length - 1, 1);

                PageVO page = new PageVO();
                // Finds the registered page whose Url equals the Baixar button URL, to get its Id
                // for the PageId parameter.
                page = page.GetEntityByCriteria<PageVO>(() => page.Url == Master.BtnBaixarUrl);

                // The doubled braces in {{0}} leave a literal {0} after this format call, which
                // SetQueryStringDocTipo fills next. The primary keys are encrypted while the
                // person id is sent as is, and both renegotiation flags are set to true.
                string url = String.Format("{0}?PageId={1}&TabId={2}&GridId={3}&PrimaryKeys={4}&DocTipo={{0}}&Pessoa={5}&IsRenegociacao={6}&IsRenegociada={7}", page.Url, page.Id, Master.GridConsulta.TabPanel.ClientID,
                    Master.GridConsulta.GridPanel.ClientID, EncryptUtils.Encrypt(primaryKeys.ToString()), pessoaList.FirstOrDefault().Id, true, true);

                url = SetQueryStringDocTipo(url);

                // The tab reuses the Baixar button title, since the target page is the same
                // payment page.
                ControlUtils.ShowTabCadOperacao(Master.GridConsulta.TabPanel.ClientID, null, Master.BtnBaixarTitle, Page, url, false);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Defines the grid columns in display order. AddColumn and AddColumnExtra place a column
        /// either in the main set or in the extra set. Each column is bound by a lambda to a
        /// property path on the boleto view.
        /// </summary>
        private void PrepareGrid(ConsultaEventArgs args)
        {
            var entityInstance = this.Master.EntityInstance as BoletoParcelaPagarVW;
          
            args.GridPanel.SearchConfig.Title = "Contas à Pagar - Boletos";

            // Attachment indicator: the camera icon appears when PrimeiroAnexo has any non-null
            // value; otherwise the cell stays empty.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DocumentoParcelaPagar.PrimeiroAnexo, new ColumnMetaData()
            {
                Sortable = false,
                Header = "",
                Fixed = true,
                Width = 25,
                Renderer = new ConditionalRenderer(new ImageRenderer()
                {
                    ImageClass = "css-class-icon-Camera",
                    Renderer = new EmptyRenderer()
                },
                                                    new EmptyRenderer(),
                                                    (x) => x != null)
            },
                                                   null);

            // Bound to the whole installment rather than a single field, so SituacaoRenderer can
            // draw the status icon from the full object.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DocumentoParcelaPagar, new ColumnMetaData()
            {
                Sortable = false,
                Header = "",
                Fixed = true,
                Width = 25,
                Renderer = new DelegateRenderer(PelnoDex.Web.UI.Entity.Rendering.ContaPagarDocumentoParcelaRendering.SituacaoRenderer)
            },
                                        null);
      
            //Situacao
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DocumentoParcelaPagar.Situacao.Descricao, new ColumnMetaData()
            {
                Sortable = false,
                Header = "Situação",
                Width = 100,
                Lazy = true
            },
                                   null);

            //Empresa
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DocumentoParcelaPagar.DocumentoContratoPagar.Empresa.Id, new ColumnMetaData()
            {
                Alignment = Alignment.Left,
                Header = "Empresa",
                Width = 100,
                Renderer = new IntegerRenderer()
            },
                                   null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DocumentoParcelaPagar.DocumentoContratoPagar.Pessoa.Id, new ColumnMetaData()
            {
                Alignment = Alignment.Left,
                Width = 100,
                Header = "Pessoa",
                Renderer = new IntegerRenderer()
            },
                                   null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DocumentoParcelaPagar.DocumentoContratoPagar.Pessoa.NomeRazao, new ColumnMetaData()
            {
                Width = 300,
                Alignment = Alignment.Center,
                Header = "Nome"
            },
                                   null);

            // NossoNumero is the only column read directly from the boleto view rather than
            // through DocumentoParcelaPagar.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.NossoNumero, new ColumnMetaData()
            {
                Header = "Nosso Nr.",
                Width = 150,
                Alignment = Alignment.Left
            },
                                   null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DocumentoParcelaPagar.NumeroDocumento, new ColumnMetaData()
            {
                Header = "Nr. Doc.",
                Width = 150,
                Alignment = Alignment.Left
            },
                                   null);

            ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => entityInstance.DocumentoParcelaPagar.Referencia, new ColumnMetaData()
            {
                Alignment = Alignment.Center,
                Header = "Referência",
                Width = 150,
                Renderer = new TextRenderer()
            },
                                   null);

            ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => entityInstance.DocumentoParcelaPagar.NotaFiscalFornecedorNumero, new ColumnMetaData()
            {
                Sortable = false,
                Header = "Número NF",
                Width = 150
            },
                                   null);

            ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => entityInstance.DocumentoParcelaPagar.CentroCusto.Descricao, new ColumnMetaData()
            {
                Sortable = true,
                Fixed = true,
                Header = "C.Custo",
                Width = 300
            },
                                   null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DocumentoParcelaPagar.DocumentoContratoPagar.Id, new ColumnMetaData()
            {
                Header = "Contrato",
                Width = 100,
                Renderer = new IntegerRenderer(),
                Alignment = Alignment.Left
            },
                                   null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DocumentoParcelaPagar.Parcela, new ColumnMetaData()
            {
                Header = "Parcela",
                Width = 100,
                Renderer = new IntegerRenderer(),
                Alignment = Alignment.Left
            },
                                   null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DocumentoParcelaPagar.DocumentoContratoPagar.QuantidadeParcelas, new ColumnMetaData()
            {
                Header = "Qtd",
                Width = 60,
                Renderer = new IntegerRenderer(),
                Alignment = Alignment.Left
            },
                                   null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DocumentoParcelaPagar.DataEmissao, new ColumnMetaData()
            {
                Header = "Emissão",
                Width = 100,
                Renderer = new DateRenderer(),
                Alignment = Alignment.Left
            },
                                   null);

            // IsVencida picks which of the two text renderers formats the due date; both wrap a
            // DateRenderer.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DocumentoParcelaPagar.DataVencimento, new ColumnMetaData()
            {
                Header = "Vencimento",
                Width = 100,
                Renderer = new ConditionalRenderer(new CustomTextRenderer() { TextRenderer = new DateRenderer() }, new CustomTextRenderer() { TextRenderer = new DateRenderer() },
                                                   ContaPagarDocumentoParcelaBusiness.IsVencida),
                Alignment = Alignment.Left
            },
                                   null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DocumentoParcelaPagar.DataPagamento, new ColumnMetaData()
            {
                Header = "Pagamento",
                Width = 100,
                Renderer = new DateRenderer(),
                Alignment = Alignment.Left
            },
                                   null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DocumentoParcelaPagar.ValorCapitalTotal, new ColumnMetaData()
            {
                Header = "Valor",
                Width = 100,
                Renderer = new DoubleRenderer(),
                Alignment = Alignment.Left
            },
                                   null);

            ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => entityInstance.DocumentoParcelaPagar.ValorLiquidado, new ColumnMetaData()
            {
                Header = "Pago",
                Width = 100,
                Renderer = new DoubleRenderer(),
                Alignment = Alignment.Left
            },
                                   null);

            // The check mark is drawn when the value cast to bool is true.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DocumentoParcelaPagar.IsRenegociacao, new ColumnMetaData()
            {
                Sortable = false,
                Header = "Ren.",
                Fixed = true,
                Width = 25,
                Renderer = RendererUtils.GreenCheck((x) => (bool)x)
            },
                                   null);
            ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => entityInstance.DocumentoParcelaPagar.IsAgendada, new ColumnMetaData()
            {
                Sortable = false,
                Header = "Agen.",
                Fixed = true,
                Width = 25,
                Renderer = RendererUtils.GreenCheck((x) => (bool)x)
            },
                                   null);
            // The rateio icon appears whenever PossuiRateio is non-null; the condition does not
            // test whether the value is true.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DocumentoParcelaPagar.PossuiRateio, new ColumnMetaData()
            {
                Sortable = false,
                Header = "",
                Fixed = true,
                Width = 25,
                Renderer = new ConditionalRenderer(new ImageRenderer()
                {
                    ImageClass = "css-class-icon-Rateio",
                    Renderer = new EmptyRenderer()
                }, new EmptyRenderer(),
                  (x) => x != null)
            }, null);

            ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => entityInstance.DocumentoParcelaPagar.Portador.Descricao, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Portador",
                Width = 150
            },
                                   null);
        }

        /// <summary>
        /// Hides the base Master property with a typed cast; a master page of another type throws
        /// InvalidCastException on first access.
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
