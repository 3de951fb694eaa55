/*
 * Adds or edits one product item of an own-issued invoice (NotaFiscalPropria) from the product
 * window. ConfirmarProduto reloads the invoice from the hidden key and checks quantity, price, net
 * total and the required lookups. It copies every field into a new item and, in one transaction,
 * saves the item, an insert/edit log entry and, when present, an import declaration with one
 * addition. After commit it reloads the grid, sums the weight, recalculates totals and saves only
 * the header's total fields. Stock is recalculated last. Any exception is shown as a message box,
 * not rethrown to the page.
 */
using System;
using PelnoDex.Domain.Contracts;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Servico;
using PelnoDex.Business;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using Veltatec.Domain.Contracts;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Base.Utils;
using System.Web;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Business.Enums;
using Veltatec.Data.Framework.Collections;
using Ext.Net;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Business.Cadastros.Pessoa;
using PelnoDex.Domain.Enums.NotaFiscal;
using PelnoDex.Domain.Enums.EFD;
using PelnoDex.Web.UI.Validation;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Business.Operacoes.NotaFiscal;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Util;


namespace PelnoDex.Web.Operacoes.NotaFiscal.Propria
{
    public partial class FrmNotaFiscalPropriaOperacao : WPGenerica
    {
        #region Metodos Privados

        /// <summary>
        /// The hidden item key decides the mode: an empty key inserts a new item and clears the
        /// window for the next one, while a filled key overwrites that item and closes the window.
        /// Validation failures throw before any database work starts, so they save nothing.
        /// </summary>
        private void ConfirmarProduto()
        {
            try
            {
                // A fresh instance keyed only from the hidden field replaces whatever
                // NotaFiscalPropria held, so every later step, including CalcularTotais and the
                // header save, works on this invoice.
                NotaFiscalPropria = new NotaFiscalPropriaVO();
                NotaFiscalPropria.SetPrimaryKey(hiddenNotaPrimaryKey.StatelessValue.FormatString());

                LoadNotaFiscal();
                // The invoice purpose is read once and used twice: it skips the price checks
                // below, and it changes how ValorTotalBruto is derived further down.
                var notaFinalidadeEnum = cmbFinalidadeNota.GetValue<FinalidadeNFeEnum>();
                // Adjustment invoices skip these checks, so they may carry zero quantity or zero
                // price.
                if (notaFinalidadeEnum != FinalidadeNFeEnum.Ajuste)
                {
                    //Valida os campos de preco e quantidade do produto selecionado
                    if (txtProdutoQuantidade.GetDecimalValue() == decimal.Zero)
                    {
                        // The checks run in order, so with both quantity and price at zero only
                        // the quantity message appears. A negative value is not rejected here.
                        throw new Exception("A quantidade deve ser maior que zero.");
                    }
                    else if (txtProdutoPreco.GetDecimalValue() == decimal.Zero)
                    {
                        throw new Exception("O preço do produto deve ser maior que zero.");
                    }
                    else
                    {
                        // The gross price is rounded to 2 places before comparing, so a tiny
                        // rounding difference can't block a net value equal to the displayed
                        // gross.
                        decimal precoBruto = Veltatec.Base.Utils.MathUtils.Round(GetPrecoBruto(), 2);
                        decimal precoLiquido = txtProdutoPrecoTotalLiquido.GetDecimalValue();
                        // Example: gross 100.00 and net 100.01 fails. The net field is reset to
                        // 100.00 and selected for editing, and the method returns without throwing
                        // or saving anything.
                        if (precoLiquido > precoBruto)
                        {
                            ValidationNotification notification = new ValidationNotification();
                            notification.Message = "O valor total liquido não pode ser maior que o valor bruto.";
                            notification.ShowMassage = true;
                            ControlUtils.ShowNotificationError(notification);
                            txtProdutoPrecoTotalLiquido.SetTextValue(precoBruto);
                            txtProdutoPrecoTotalLiquido.SelectText();
                            // This early return happens before the outer try's catch has anything
                            // to handle, so the notification is the only feedback shown.
                            return;
                        }
                    }
                }


                var destinatario = new PessoaVO();
                // Only Id and NomeRazao are requested from the lookup. A null result means nothing
                // valid is selected, and each lookup below follows the same load-then-null-check
                // pattern.
                destinatario = txtDestinatario.GetEntity<PessoaVO>(ExpressionList.New<PessoaVO>
                               (
                                   () => destinatario.Id,
                                   () => destinatario.NomeRazao
                               ));

                if (destinatario == null)
                {
                    throw new Exception("É necessário selecionar um destinatário para incluir produtos.");
                }

                var cfop = new EfdCfopVO();
                cfop = txtProdutoCfop.GetEntity<EfdCfopVO>(ExpressionList.New<EfdCfopVO>
                                      (
                                           () => cfop.Id,
                                           () => cfop.Descricao,
                                           () => cfop.IsEntrada,
                                           () => cfop.IsDevolucao
                                      ));
                if (cfop == null)
                {
                    throw new Exception("Selecione um CFOP.");
                }

                var ncm = new EfdNcmVO();
                ncm = txtProdutoNCM.GetEntity<EfdNcmVO>(ExpressionList.New<EfdNcmVO>
                                   (
                                        () => ncm.Id,
                                        () => ncm.Descricao,
                                        () => ncm.Cest.Id
                                   ));
                if (ncm == null)
                {
                    throw new Exception("Selecione um NCM.");
                }

                var cstIcms = new EfdCstIcmsVO();
                cstIcms = txtProdutoCstIcms.GetEntity<EfdCstIcmsVO>(ExpressionList.New<EfdCstIcmsVO>
                               (
                                    () => cstIcms.Id,
                                    () => cstIcms.Descricao
                               ));
                if (cstIcms == null)
                {
                    throw new Exception("Selecione um CST ICMS.");
                }

                var cstIpi = new EfdCstIpiVO();
                cstIpi = txtProdutoCstIpi.GetEntity<EfdCstIpiVO>(ExpressionList.New<EfdCstIpiVO>
                                  (
                                       () => cstIpi.Id,
                                       () => cstIpi.Descricao
                                  ));
                if (cstIpi == null)
                {
                    throw new Exception("Selecione um CST IPI.");
                }

                var cstPis = new EfdCstPisVO();
                cstPis = txtProdutoCstPis.GetEntity<EfdCstPisVO>(ExpressionList.New<EfdCstPisVO>
                                  (
                                       () => cstPis.Id,
                                       () => cstPis.Descricao
                                  ));
                if (cstPis == null)
                {
                    throw new Exception("Selecione um CST PIS.");
                }

                var cstCofins = new EfdCstCofinsVO();
                cstCofins = txtProdutoCstCofins.GetEntity<EfdCstCofinsVO>(ExpressionList.New<EfdCstCofinsVO>
                                     (
                                          () => cstCofins.Id,
                                          () => cstCofins.Descricao
                                     ));
                if (cstCofins == null)
                {
                    throw new Exception("Selecione um CST COFINS.");
                }

                var produtoConsulta = new ProdutoConsultaVW();
                // Unlike the other lookups this one does not search, so it only resolves the
                // product already chosen in the field. The expression list fixes which packaging,
                // unit, tax-rule and product fields are available below; reading an unlisted field
                // later may not give a loaded value.
                produtoConsulta = txtProdutoConsulta.GetEntityWithoutSearch<ProdutoConsultaVW>(ExpressionList.New<ProdutoConsultaVW>
                   (
                       () => produtoConsulta.PrecoVenda,
                       () => produtoConsulta.PrecoCusto,
                       () => produtoConsulta.PrecoCompra,

                       () => produtoConsulta.ProdutoEmbalagem.Id,
                       () => produtoConsulta.ProdutoEmbalagem.Ean,
                       () => produtoConsulta.ProdutoEmbalagem.Descricao,
                       () => produtoConsulta.ProdutoEmbalagem.ProdutoUnidade.Id,
                       () => produtoConsulta.ProdutoEmbalagem.ProdutoUnidade.Sigla,
                       () => produtoConsulta.ProdutoEmbalagem.RegraTributaria.Id,
                       () => produtoConsulta.ProdutoEmbalagem.RegraTributaria.IdRegraTributariaDevolucao,
                       () => produtoConsulta.ProdutoEmbalagem.RegraTributaria.RegraTributariaNaoContribuinte.Id,
                       () => produtoConsulta.ProdutoEmbalagem.RegraTributaria.RegraTributariaSimplesNacional.Id,
                       () => produtoConsulta.ProdutoEmbalagem.RegraTributariaModuloCalreLia.Id,
                       () => produtoConsulta.ProdutoEmbalagem.Produto.Id,
                       () => produtoConsulta.ProdutoEmbalagem.Produto.Descricao,
                       () => produtoConsulta.ProdutoEmbalagem.Produto.NCM.Id,
                       () => produtoConsulta.ProdutoEmbalagem.Produto.NCM.Descricao,
                       () => produtoConsulta.ProdutoEmbalagem.Produto.Cest.Id,
                       () => produtoConsulta.ProdutoEmbalagem.Produto.Cest.Descricao,
                       () => produtoConsulta.ProdutoEmbalagem.Produto.Origem,
                       () => produtoConsulta.ProdutoEmbalagem.Produto.Peso,
                       () => produtoConsulta.ProdutoEmbalagem.Produto.InformacoesAdicionais,
                       () => produtoConsulta.ProdutoEmbalagem.QtdeEmbalagem
                   ));

                // A null product is reported as invalid or lacking price formation because the
                // lookup covers both cases.
                if (produtoConsulta == null)
                {
                    throw new Exception("Produto inválido ou sem formação de preço.");
                }
                else if (produtoConsulta.ProdutoEmbalagem.RegraTributaria == null)
                {
                    // The item cannot be built without the packaging's tax rule, because it is the
                    // input to GetRegraTributariaCorreta.
                    throw new Exception("Produto sem regra tributária.");
                }


                // The logged-in company drives the additional-information and ledger-account
                // lookups. The tax rule instead uses the invoice's own Empresa.
                var empresa = PageUtils.GetEmpresaLogada(this.Page);
                var novoItem = new NotaFiscalPropriaItemVO();

                // The manager is disposed at the end of the block even when the rollback path
                // rethrows.
                using (var manager = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        bool isEditando = false;
                        // Everything saved up to CommitTransaction, meaning the item, the log, the
                        // declaration and the addition, is committed together or rolled back
                        // together.
                        manager.BeginTransaction();
                        novoItem.NotaFiscalPropria = NotaFiscalPropria;
                        var embalagemVO = produtoConsulta.ProdutoEmbalagem;
                        var produto = embalagemVO.Produto;
                        // The rule applied to the item is chosen from the company, the packaging,
                        // the CFOP and the recipient, not taken directly from the packaging.
                        var regraTributaria = TributacaoBusiness.GetRegraTributariaCorreta(NotaFiscalPropria.Empresa, embalagemVO, cfop, NotaFiscalPropria.DestinatarioPessoa);
                        var informacoesAdicionais = ProdutoBusiness.GetProdutoInformacoesAdicionais(manager, empresa, embalagemVO);
                        novoItem.ContaContabil = TributacaoBusiness.GetContaContabil(manager, empresa, cfop);
                        novoItem.ProdutoEmbalagem = embalagemVO;
                        novoItem.RegraTributaria = regraTributaria;
                        novoItem.Cfop = cfop;
                        novoItem.Descricao = embalagemVO.Descricao;
                        novoItem.CodigoProduto = embalagemVO.Id.FormatString();
                        novoItem.Unidade = embalagemVO.ProdutoUnidade.Sigla;
                        novoItem.Ean = embalagemVO.Ean;
                        novoItem.Ncm = ncm;
                        // The CEST comes from the product when it has one, otherwise from the
                        // selected NCM's CEST.
                        novoItem.Cest = produto.Cest ?? ncm.Cest;
                        novoItem.Origem = produto.Origem;
                        novoItem.PedidoItem = txtProdutoPedidoItem.GetDoubleNullValue();
                        novoItem.Observacao = informacoesAdicionais;
                        novoItem.Quantidade = txtProdutoQuantidade.GetDecimalValue();
                        novoItem.ValorUnitarioBruto = txtProdutoPreco.GetDecimalValue();
                        // Discount and net total are rounded to 2 places. Quantity and unit price
                        // are stored as typed.
                        novoItem.DescontoValor = MathUtils.Round(txtProdutoDescontoValor.GetDecimalValue(), 2);
                        novoItem.ValorTotalLiquido = MathUtils.Round(txtProdutoPrecoTotalLiquido.GetDecimalValue(), 2);
                        // Weight is quantity times product weight times units per package.
                        // Example: 2 packages of 12 units at 0.5 each gives 12.
                        novoItem.Peso = novoItem.Quantidade * produto.Peso * embalagemVO.QtdeEmbalagem;
                        if (notaFinalidadeEnum != FinalidadeNFeEnum.Ajuste)
                        {
                            // Example: 3 units at 10.333 give 30.999, stored as 31.00.
                            novoItem.ValorTotalBruto = MathUtils.Round(novoItem.ValorUnitarioBruto * novoItem.Quantidade, 2);
                        }
                        else
                        {
                            // For adjustments gross is rebuilt from net plus discount. Example:
                            // net 50.00 and discount 5.00 give gross 55.00.
                            novoItem.ValorTotalBruto = novoItem.ValorTotalLiquido + novoItem.DescontoValor;
                        }
                        novoItem.FreteValor = MathUtils.Round(txtProdutoFreteValor.GetDecimalValue(), 2);
                        novoItem.SeguroValor = MathUtils.Round(txtProdutoSeguroValor.GetDecimalValue(), 2);
                        novoItem.OutrasDespesas = MathUtils.Round(txtProdutoOutrasDespesasValor.GetDecimalValue(), 2);
                        if (novoItem.Quantidade > decimal.Zero)
                        {
                            // Unit net price is kept to 10 places. Example: net 31.00 over
                            // quantity 3 gives 10.3333333333. Quantity can only be zero or
                            // negative here for adjustment invoices, which then get 0 instead of a
                            // division by zero.
                            novoItem.ValorUnitarioLiquido = MathUtils.Round(novoItem.ValorTotalLiquido / novoItem.Quantidade, 10);
                        }
                        else
                        {
                            novoItem.ValorUnitarioLiquido = decimal.Zero;
                        }
                        novoItem.CstIcms = cstIcms;
                        // Tax fields are copied as the window shows them. No tax amount is
                        // recalculated in this method.
                        novoItem.IcmsPercentual = txtProdutoIcmsPercentual.GetDecimalValue();
                        novoItem.ReducaoIcmsPercentual = txtProdutoReducaoIcmsPercentual.GetDecimalValue();
                        novoItem.BaseCalculoIcms = txtProdutoBaseCalculoIcms.GetDecimalValue();
                        novoItem.IcmsValor = txtProdutoIcmsValor.GetDecimalValue();
                        novoItem.FcpPercentual = txtProdutoFcpPercentual.GetDecimalValue();
                        novoItem.FcpValor = txtProdutoFcpValor.GetDecimalValue();
                        novoItem.IcmsCreditoPercentual = txtProdutoIcmsCreditoPercentual.GetDecimalValue();
                        novoItem.BaseCalculoIcmsCredito = txtProdutoBaseCalculoIcmsCredito.GetDecimalValue();
                        novoItem.IcmsCreditoValor = txtProdutoIcmsCreditoValor.GetDecimalValue();
                        novoItem.ModalidadeSt = cmbModalidadeSt.GetValue<ModalidadeSt>();
                        novoItem.MvaPercentual = txtProdutoMvaPercentual.GetDecimalValue();
                        novoItem.PautaValor = txtProdutoPautaValor.GetDecimalValue();
                        novoItem.IcmsStPercentual = txtProdutoIcmsStPercentual.GetDecimalValue();
                        novoItem.ReducaoIcmsStPercentual = txtProdutoReducaoIcmsStPercentual.GetDecimalValue();
                        novoItem.IcmsStCreditoPercentual = txtProdutoIcmsStCreditoPercentual.GetDecimalValue();
                        novoItem.BaseCalculoIcmsSt = txtProdutoBaseCalculoIcmsSt.GetDecimalValue();
                        novoItem.IcmsStValor = txtProdutoIcmsStValor.GetDecimalValue();
                        novoItem.FcpStPercentual = txtProdutoFcpStPercentual.GetDecimalValue();
                        novoItem.FcpStValor = txtProdutoFcpStValor.GetDecimalValue();
                        novoItem.CstIpi = cstIpi;
                        novoItem.BaseCalculoIpi = txtProdutoBaseCalculoIpi.GetDecimalValue();
                        novoItem.IpiPercentual = txtProdutoIpiPercentual.GetDecimalValue();
                        novoItem.IpiValor = txtProdutoIpiValor.GetDecimalValue();
                        novoItem.CstPis = cstPis;
                        novoItem.BaseCalculoPis = txtProdutoBaseCalculoPis.GetDecimalValue();
                        novoItem.PisPercentual = txtProdutoPisPercentual.GetDecimalValue();
                        novoItem.PisValor = txtProdutoPisValor.GetDecimalValue();
                        novoItem.CstCofins = cstCofins;
                        novoItem.BaseCalculoCofins = txtProdutoBaseCalculoCofins.GetDecimalValue();
                        novoItem.CofinsPercentual = txtProdutoCofinsPercentual.GetDecimalValue();
                        novoItem.CofinsValor = txtProdutoCofinsValor.GetDecimalValue();
                        // The item is built in memory, and this flag is set before SetPrimaryKey
                        // and MakeLoaded may turn it into an edit of an existing row.
                        novoItem.Persisted = true;

                        var keyNota = hiddenItemPrimaryKey.StatelessValue.FormatString();

                        // An empty or null key leaves the item keyless, so it is saved as a new
                        // row.
                        if (!string.IsNullOrEmpty(keyNota))
                        {
                            novoItem.SetPrimaryKey(keyNota);
                            novoItem.MakeLoaded();
                            isEditando = true;
                        }

                        // Each confirmation writes one log row tied to the item, holding the
                        // invoice state, the user and whether it was an insert or an edit.
                        var log = new NotaFiscalPropriaItemLogVO();
                        log.NotaFiscalPropriaItem = novoItem;
                        log.EstadoNFe = (int)novoItem.NotaFiscalPropria.Estado;
                        log.Data = DateTime.Now;
                        log.Usuario = PageUtils.GetUsuarioLogado(Page);
                        log.Observacao = isEditando ? "Editando" : "Inserindo";
                        // The item is saved before the log and the declaration because both
                        // reference it.
                        manager.Save(novoItem);
                        manager.Save(log);

                        #region Declaração de Importacao
                        // The import declaration block runs only when ContemDi is set. It is saved
                        // in the same transaction as the item.
                        if (ContemDi)
                        {
                            var key = hiddenItemDiPrimaryKey.StatelessValue.FormatString();
                            var di = new NotaFiscalPropriaDeclaracaoImportacaoVO();

                            // When editing an existing declaration, its additions are removed
                            // first, so the single addition below replaces them rather than adding
                            // to them.
                            if (!String.IsNullOrEmpty(key))
                            {
                                di.SetPrimaryKey(key);
                                di.NotaFiscalPropriaItem = novoItem;
                                di.MakeLoaded();
                                RemoverDiAdicoes(manager, di);
                            }

                            di = di ?? new NotaFiscalPropriaDeclaracaoImportacaoVO();
                            var tipoViaTransporte = cmbDiTipoViaTransporte.GetValue<TipoViaTransporteDI>();
                            var formaImportacao = cmbDiFormaImportacao.GetValue<TipoIntermedioDI>();

                            di.NotaFiscalPropriaItem = novoItem;
                            di.NumeroDocumento = txtDiNumeroDocumento.Text;
                            // Blank registration or clearance dates fall back to the current time
                            // instead of staying null.
                            di.DataRegistro = txtDiDataRegistro.GetDateTime() ?? DateTime.Now;
                            di.LocalDesembaraco = txtDiLocalDesembaraco.Text;
                            di.UfDesembaraco = GetCmbDiUfDesembaraco();
                            di.DataDesembaraco = txtDiDataDesembaraco.GetDateTime() ?? DateTime.Now;
                            di.TipoViaTransporte = tipoViaTransporte;
                            di.ValorAfrmn = txtDiValorAfrmm.GetDecimalValue();
                            di.FormaImportacao = formaImportacao;
                            di.CnpjAdquirente = this.GetTxtDiCnpjAdquirente();
                            di.UfAdquirente = GetCmdDiUfAdquirente();
                            di.CodigoExportador = txtDiCodigoExportador.Text;
                            manager.Save(di);

                            // An addition is saved only when both number and sequence are filled.
                            // Non-numeric text makes Convert.ToInt32 throw, and the whole
                            // transaction is rolled back.
                            if (txtAdiNumero.Text.Trim().Length > 0 && txtAdiSequenciaItem.Text.Trim().Length > 0)
                            {
                                var adicao = new NotaFiscalPropriaDeclaracaoImportacaoAdicaoVO();
                                adicao.NotaFiscalPropriaDeclaracaoImportacao = di;
                                adicao.NumeroAdicao = Convert.ToInt32(txtAdiNumero.Text);
                                adicao.NumeroSequencia = Convert.ToInt32(txtAdiSequenciaItem.Text);
                                adicao.CodigoFabricante = txtAdiCodigoFabricante.Text;
                                adicao.ValorDescontoAdicao = txtAdiDescontoItem.GetDecimalValue();
                                adicao.NumeroDrawback = GetTxtAdiNumeroDrawback();
                                manager.Save(adicao);
                            }

                            // Both declaration buttons are disabled after a declaration is saved
                            // with the item.
                            btnInserirDi.Disabled = true;
                            btnRemoverDi.Disabled = true;
                        }
                        #endregion

                        // The hidden keys are cleared only after a successful commit. On failure
                        // they keep their values, so a retry edits the same item.
                        manager.CommitTransaction();
                        hiddenItemPrimaryKey.SetValueCall(null);
                        hiddenItemDiPrimaryKey.SetValueCall(null);
                        hiddenContemDi.SetValueCall(null);

                        // The grid reloads from storage, so it reflects the committed item.
                        gridProdutos.Reload();
                        // The total weight is recomputed over all of the invoice's items through
                        // this manager, and the same value is used for both gross and net weight.
                        decimal totalPeso = NotaFiscalPropriaBusiness.GetPesoTotal(NotaFiscalPropria, manager);
                        NotaFiscalPropria.TransportadoraPesoBruto = totalPeso;
                        NotaFiscalPropria.TransportadoraPesoLiquido = totalPeso;
                        txtTransportadoraPesoLiquido.SetTextValue(NotaFiscalPropria.TransportadoraPesoBruto);
                        txtTransportadoraPesoBruto.SetTextValue(NotaFiscalPropria.TransportadoraPesoLiquido);

                        // CalcularTotais fills the header totals in memory. The following call
                        // persists only the listed fields and leaves the rest of the invoice row
                        // untouched.
                        CalcularTotais(NotaFiscalPropria);
                        EntityUtils.SaveSingleOperation(NotaFiscalPropria
                            , () => NotaFiscalPropria.TransportadoraPesoBruto
                            , () => NotaFiscalPropria.TransportadoraPesoLiquido
                            , () => NotaFiscalPropria.BaseCalculoIcmsValor
                            , () => NotaFiscalPropria.IcmsValor
                            , () => NotaFiscalPropria.BaseCalculoIcmsStValor
                            , () => NotaFiscalPropria.IcmsStValor
                            , () => NotaFiscalPropria.BaseCalculoIpiValor
                            , () => NotaFiscalPropria.IpiValor
                            , () => NotaFiscalPropria.BaseCalculoPisValor
                            , () => NotaFiscalPropria.PisValor
                            , () => NotaFiscalPropria.BaseCalculoCofinsValor
                            , () => NotaFiscalPropria.CofinsValor
                            , () => NotaFiscalPropria.TotalProdutosValor
                            , () => NotaFiscalPropria.FreteValor
                            , () => NotaFiscalPropria.SeguroValor
                            , () => NotaFiscalPropria.DescontoValor
                            , () => NotaFiscalPropria.OutrasDespesasValor
                            , () => NotaFiscalPropria.FcpValor
                            , () => NotaFiscalPropria.FcpStValor
                            , () => NotaFiscalPropria.TotalNotaValor);

                        // An edit closes the window. An insert keeps it open and cleared so the
                        // next product can be entered.
                        if (isEditando)
                        {
                            windowProduto.Hide();
                        }
                        else
                        {
                            hiddenItemPrimaryKey.SetValueCall(null);
                            hiddenItemDiPrimaryKey.SetValueCall(null);
                            hiddenContemDi.SetValueCall(null);
                            // The product window, the ICMS credit window and the import
                            // declaration window are all cleared, so nothing from the previous
                            // item carries over.
                            ControlUtils.LimpaTodosOsCamposNoContainer(windowProduto);
                            ControlUtils.LimpaTodosOsCamposNoContainer(windowProdutoIcmsCredito);
                            LimpaTodosOsCamposNoWindowDeclaracaoImportacao();

                            // Após inserir um novo item: retorna o foco para o campo de consulta de produto.
                            txtProdutoConsulta.Focus();
                        }
                    }
                    catch
                    {
                        // Any failure inside the transaction is rolled back and rethrown to the
                        // outer catch, which shows its message.
                        manager.RollbackTransaction();
                        throw;
                    }
                }

                // Stock is recalculated outside the transaction and only for the item just saved.
                // If it throws, the item is already committed and only the message is shown.
                NotaFiscalPropriaBusiness.CalcularEstoqueNotaPropria(NotaFiscalPropria, new NotaFiscalPropriaItemVO[] { novoItem });
            }
            catch (Exception ex)
            {
                // Validation messages and persistence errors reach the user the same way, as the
                // exception text in a message box.
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }
        #endregion
    }
}
