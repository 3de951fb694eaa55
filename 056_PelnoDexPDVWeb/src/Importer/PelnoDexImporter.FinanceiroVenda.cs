/*
 * Turns the payments of one PDV sale into receivable and cash records in the Sistema Gestor. The
 * method runs one pass per sale payment. Each pass first saves an AtendimentoFaturamento header.
 * It then branches on the payment's meio de pagamento: cash, prazo (duplicata), card or TEF,
 * cheque, boleto, vale, crédito or Pix. Each branch creates the matching receipt operation,
 * register or bank movements, and receivable contracts with their installments. The header is then
 * finished with a partial save, and any change (troco) is written as a second, negative
 * faturamento. Every step goes through the same IEntityManager, and any missing configuration or
 * data stops the import with an InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.Business.Arguments;
using PelnoDex.Business.Operacoes.Financeiro;
using PelnoDex.Business.Operacoes.Financeiro.ContaBancaria;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Boleto;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Cartao;
using PelnoDex.Business.Operacoes.Financeiro.Credito;
using PelnoDex.Business.Operacoes.Financeiro.Registradora;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Business.Preferencias.Empresa.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Boleto;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Cartao;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Cheque;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Duplicata;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Vale;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Web.IntegratorBusiness;
using VendaPdvVO = PelnoDex.PDV.Domain.Entities.Operacao.Venda.VendaVO;
using VendaElretecVO = PelnoDex.Domain.Entities.Operacao.Atendimento.VendaVO;

namespace PelnoDex.PDV.Web.Importer
{
    public partial class PelnoDexImporter : Importer
    {
        /// <summary>
        /// The four HashSet parameters hold the rows of the whole sale, not of one payment. Helpers
        /// such as GetVendaPagamentoParcelas, GetVendaPagamentoCartao and
        /// GetVendaPagamentoChequeParcela pick out the rows that belong to the payment being
        /// handled. clienteElretec is the sale's client. A payment may name another client, which
        /// is then loaded for that payment only.
        /// </summary>
        private void GerarFinanceiroVendaElretec(
            IEntityManager em,
            VendaPdvVO vendaPdv,
            HashSet<VendaPagamentoVO> vendaPagamentoPdvCollection,
            HashSet<VendaPagamentoParcelaVO> vendaPagamentoParcelaPdvCollection,
            HashSet<VendaPagamentoCartaoVO> vendaPagamentoCartaoPdvCollection,
            HashSet<VendaPagamentoChequeParcelaVO> vendaPagamentoChequeParcelaPdvCollection,
            EmpresaVW empresa,
            AtendimentoVO atendimentoElretec,
            VendaElretecVO vendaElretec,
            RegistradoraAberturaVO registradoraAberturaElretec,
            ClienteVW clienteElretec,
            UsuarioVO usuarioElretec
            )
        {
            // The integrator lookups below take double ids, so the company id is converted once
            // and reused by all of them.
            var empresaId = (double)empresa.Id.Value;

            // Holds the company's payment-form setting that carries an acréscimo. It stays null
            // when the sale has no acréscimo or no used form has a positive percentage, and then
            // every payment gets zero acréscimo in the non-cash path.
            FinanceiroFormaPagamentoEmpresaVO faPagamentoEmpacrescimo = null;

            // The lookup runs only for a positive acréscimo value. A zero or negative value skips
            // it entirely.
            if (vendaPdv.AcrescimoPagamentoValor > 0)
            {
                // Restricts the lookup to forms actually used in this sale. For example, payments
                // on forms 3, 3 and 7 give the array [3, 7].
                var formasPagamentoId = vendaPagamentoPdvCollection.Select(vp => (double)vp.FormaPagamento.Id.Value).Distinct().ToArray();

                // This instance only serves as the target of the lambdas in ExpressionList.New,
                // which name the two fields the lookup should fill.
                FinanceiroFormaPagamentoEmpresaVO financeiroFormaPagamentoEmpresaVO = new FinanceiroFormaPagamentoEmpresaVO();

                // Fetches, for this company and these forms, only the form id and
                // AcrescimoPercentual. Those are the two fields read later.
                var fpcacs = PelnoDexIntegratorBusiness.GetAllFinanceiroFormaPagamentoEmpresaList(
                em,
                 empresaId,
                 formasPagamentoId,
                 ExpressionList.New(
                    () => financeiroFormaPagamentoEmpresaVO.FinanceiroFormaPagamento.Id,
                    () => financeiroFormaPagamentoEmpresaVO.AcrescimoPercentual
                 )
             );

                // Takes the first returned setting with a positive percentage. If several used
                // forms carry an acréscimo, only this one receives the sale's
                // AcrescimoPagamentoValor below.
                faPagamentoEmpacrescimo = fpcacs.FirstOrDefault(f => f.AcrescimoPercentual > 0);
            }

            // Each payment gets its own faturamento, receipt operation and documents. Nothing
            // built in one pass is shared with the next, except rows found again by the
            // find-or-create lookups on the operation.
            foreach (VendaPagamentoVO vendaPagamentoPdvTmp in vendaPagamentoPdvCollection)
            {
                var meioPagamentoPdv = vendaPagamentoPdvTmp.FormaPagamento.MeioPagamento;
                var formaPagamentoPdv = vendaPagamentoPdvTmp.FormaPagamento;

                // Installments of this payment only. Their count becomes QtdParcelas, and the
                // first one supplies the contract dates.
                var vendaPagamentoParcelaPdvList = GetVendaPagamentoParcelas(vendaPagamentoParcelaPdvCollection, vendaPagamentoPdvTmp);

                // An empty list is rejected before anything is saved for this payment. The code
                // below calls First() on the list and divides the total by its count.
                if (vendaPagamentoParcelaPdvList.Count == 0)
                {
                    throw new InvalidOperationException(string.Format("Forma de Pagamento '{0}' não contém dados sobre o parcelamento.", formaPagamentoPdv.DefaultText));
                }

                // The PDV form id is used directly as the id of the Sistema Gestor form.
                FinanceiroFormaPagamentoVO formaPagamentoElretec = GetFormaPagamento(em, (double)formaPagamentoPdv.Id.Value);

                FinanceiroCentroCustoVO centroCustoFormaPagamentoElretec = formaPagamentoElretec.CentroCusto;

                // Every branch passes this cost center into its movements or installments, so it
                // is checked before any record for the payment is created.
                if (centroCustoFormaPagamentoElretec == null)
                {
                    throw new InvalidOperationException(string.Format("É necessário informar um centro de custo para a forma de pagamento '{0}' no Sistema Gestor.", formaPagamentoElretec.DefaultText));
                }

                // The default is the sale's client. It is replaced only when the payment names a
                // client with a different id, and that client is then used for contracts, credit
                // and Pix movements.
                ClienteVW clienteElretecLocal = clienteElretec;

                if (vendaPagamentoPdvTmp.Cliente != null && vendaPagamentoPdvTmp.Cliente.Id != clienteElretec.Id)
                {
                    clienteElretecLocal = GetCliente(em, vendaPagamentoPdvTmp.Cliente);
                }

                // valorFatura starts as the payment's applied value. Non-cash branches may raise
                // it to ValorPago at the check further down.
                var valorFatura = vendaPagamentoPdvTmp.Valor;
                // Cash uses Valor. Every other meio uses ValorIntegral.
                var valorPago = meioPagamentoPdv.Dinheiro ? vendaPagamentoPdvTmp.Valor : vendaPagamentoPdvTmp.ValorIntegral;

                // Change applies only when the payment has a change meio and ValorIntegral exceeds
                // Valor. For example, Valor 42.30 with ValorIntegral 50.00 gives trocoDevolver
                // true and, further down, a trocoValor of 7.70.
                var trocoDevolver = vendaPagamentoPdvTmp.MeioPagamentoTroco != null && vendaPagamentoPdvTmp.ValorIntegral > vendaPagamentoPdvTmp.Valor;

                if (trocoDevolver)
                {
                    // With change, ValorPago is the larger ValorIntegral even for cash. In the
                    // example above ValorPago becomes 50.00 while ValorFatura stays 42.30.
                    valorPago = vendaPagamentoPdvTmp.ValorIntegral;
                }

                // The header is saved before any branch so that installments and the register
                // document can reference it. Fields filled in later (Tipo, card data, acréscimo,
                // bank account) are written by the partial save after the branches.
                var atendimentoFaturamentoElretec = new AtendimentoFaturamentoVO();

                atendimentoFaturamentoElretec.Atendimento = atendimentoElretec;
                atendimentoFaturamentoElretec.FormaPagamento = formaPagamentoElretec;
                // One faturamento installment per PDV installment in the branches that loop. The
                // cash, vale, crédito and Pix branches still write a single faturamento
                // installment.
                atendimentoFaturamentoElretec.QtdParcelas = vendaPagamentoParcelaPdvList.Count;
                atendimentoFaturamentoElretec.ValorFatura = valorFatura;
                atendimentoFaturamentoElretec.ValorPago = valorPago;
                atendimentoFaturamentoElretec.ValorPagoProduto = valorPago;
                // The same flag is set again before the final partial save, which lists IsGerado
                // explicitly.
                atendimentoFaturamentoElretec.IsGerado = true;
                atendimentoFaturamentoElretec.IsConfirmado = true;

                // Full save of the header.
                em.Save(atendimentoFaturamentoElretec);

                // Each branch fills this text. The vale branch sets it only when the payment has
                // an IdOrigemControle, so otherwise the register document and the change text get
                // no description.
                var observacoes = string.Empty;

                // Reference text for the register movements, made from the COO number with no
                // decimals. NumCOO 1234 gives "COO1234".
                var vendaIds = string.Format("COO{0:0}", vendaPdv.NumCOO);

                // Prefix placed at the start of every observation text built below.
                var tipoVenda = GetVendaTipo(vendaPdv);

                // Cash skips the register document. It goes straight to a cash movement in the
                // open register and a single faturamento installment.
                if (meioPagamentoPdv.Dinheiro)
                {
                    // Shape of the text: "<tipo> (<venda id> - <valor líquido do atendimento>)
                    // Vista <valor da fatura>", with both amounts formatted as currency with 2
                    // decimals.
                    observacoes = string.Format("{0} ({1:0} - {2}) Vista {3}", tipoVenda, vendaElretec.Id, FormaterUtils.FormatCurrency(atendimentoElretec.ValorTotalLiquido, 2), FormaterUtils.FormatCurrency(valorFatura, 2));

                    // The cash receipt operation is typed VendaPDV / RegistradoraEspecie and,
                    // unlike the non-cash one, gets no installment count or interval.
                    var operacaoRecebimento = OperacaoRecebimentoBusiness.GerarOperacaoRecebimento(vendaElretec.Operacao, formaPagamentoElretec, valorFatura, TipoOperacaoFinanceiraEnum.VendaPDV, TipoOperacaoFinanceiraEnum.RegistradoraEspecie);

                    operacaoRecebimento.Persisted = true;

                    em.Save(operacaoRecebimento);

                    // Books valorFatura (the applied Valor) as cash in the open register. The
                    // client passed here is the one of the sale's atendimento, not
                    // clienteElretecLocal. Change is recorded separately in the troco section.
                    RegistradoraMovimentacaoEspecieVO registradoraMovimentacaoEspecie = RegistradoraBusiness.InserirMovimentacaoEspecie(
                        em,
                        empresa,
                        usuarioElretec,
                        vendaElretec.Operacao,
                        vendaElretec.Atendimento.Cliente.Pessoa,
                        registradoraAberturaElretec,
                        valorFatura,
                        decimal.Zero,
                        centroCustoFormaPagamentoElretec,
                        observacoes,
                        vendaIds,
                        true,
                        vendaPdv.DataHora
                        );

                    // The movement is tied to the receipt operation and the sale, and is dated
                    // with the PDV sale date and time rather than the moment of import.
                    registradoraMovimentacaoEspecie.OperacaoRecebimento = operacaoRecebimento;
                    registradoraMovimentacaoEspecie.Data = vendaPdv.DataHora.Date;
                    registradoraMovimentacaoEspecie.Hora = vendaPdv.DataHora.TimeOfDay;
                    registradoraMovimentacaoEspecie.Venda = vendaElretec.Id;

                    // Only the four fields set above are written back. Other fields of the
                    // movement keep what the insert call stored.
                    em.Save(registradoraMovimentacaoEspecie, () => registradoraMovimentacaoEspecie.OperacaoRecebimento, () => registradoraMovimentacaoEspecie.Data, () => registradoraMovimentacaoEspecie.Hora, () => registradoraMovimentacaoEspecie.Venda);

                    // Set in memory only. It reaches the database through the partial save of the
                    // header after the branches.
                    atendimentoFaturamentoElretec.Tipo = FaturamentoTipoEnum.Dinheiro;

                    // Cash is a single installment whose emission and due date are both the sale
                    // date.
                    var faturamentoParcela = new AtendimentoFaturamentoParcelaVO();

                    faturamentoParcela.Valor = atendimentoFaturamentoElretec.ValorFatura;
                    faturamentoParcela.ValorProduto = atendimentoFaturamentoElretec.ValorPagoProduto;
                    faturamentoParcela.AtendimentoFaturamento = atendimentoFaturamentoElretec;
                    faturamentoParcela.Emissao = vendaPdv.DataHora.Date;
                    faturamentoParcela.Vencimento = vendaPdv.DataHora.Date;
                    faturamentoParcela.Tipo = atendimentoFaturamentoElretec.Tipo;

                    // The cash path ends here. It never touches the acréscimo fields, so they keep
                    // whatever the header had when created.
                    em.Save(faturamentoParcela);
                }
                else
                {
                    // For these meios the documents use ValorPago, which for any non-cash payment
                    // is ValorIntegral. Boleto, crédito, Pix and a TEF payment without the Cartao
                    // flag keep Valor. For example, a card with Valor 100 and ValorIntegral 105
                    // records 105.
                    if (meioPagamentoPdv.Vale || meioPagamentoPdv.Cheque || meioPagamentoPdv.Prazo || meioPagamentoPdv.Cartao)
                    {
                        valorFatura = atendimentoFaturamentoElretec.ValorPago;
                    }

                    // The acréscimo goes only to the payment whose form matches the setting found
                    // before the loop. Two payments on that same form would both receive the full
                    // AcrescimoPagamentoValor.
                    if (faPagamentoEmpacrescimo != null && faPagamentoEmpacrescimo.FinanceiroFormaPagamento?.Id == formaPagamentoElretec.Id)
                    {
                        atendimentoFaturamentoElretec.AcrescimoValor = vendaPdv.AcrescimoPagamentoValor;
                        atendimentoFaturamentoElretec.AcrescimoPercentual = faPagamentoEmpacrescimo.AcrescimoPercentual;
                    }
                    else
                    {
                        // Non-matching payments are explicitly zeroed, so the partial save writes
                        // zero rather than leaving the fields unset.
                        atendimentoFaturamentoElretec.AcrescimoValor = decimal.Zero;
                        atendimentoFaturamentoElretec.AcrescimoPercentual = decimal.Zero;
                    }

                    // When the form does not use a maximum number of installments, both the count
                    // and the day interval are passed as 0 to the receipt operation.
                    var faturamentoQtdParcelas = formaPagamentoElretec.UsaMaxParcelas ? vendaPagamentoParcelaPdvList.Count : 0;

                    var faturamentoDiasParcelas = formaPagamentoElretec.UsaMaxParcelas ? formaPagamentoElretec.DiasEntreParcelas : 0;

                    // Duplicata is the fallback for prazo and for a TEF-only payment. The chain
                    // below is tested in order, so a payment flagged both Cartao and Cheque is
                    // typed as card.
                    var faturamentoRegistradoraMovimentacaoDocumentoDetalheTipoOperacaoFinanceiraEnum = TipoOperacaoFinanceiraEnum.InclusaoDuplicataReceber;

                    if (meioPagamentoPdv.Cartao)
                    {
                        faturamentoRegistradoraMovimentacaoDocumentoDetalheTipoOperacaoFinanceiraEnum = TipoOperacaoFinanceiraEnum.InclusaoCartaoReceber;
                    }
                    else if (meioPagamentoPdv.Cheque)
                    {
                        faturamentoRegistradoraMovimentacaoDocumentoDetalheTipoOperacaoFinanceiraEnum = TipoOperacaoFinanceiraEnum.InclusaoChequeReceber;
                    }
                    else if (meioPagamentoPdv.Boleto)
                    {
                        faturamentoRegistradoraMovimentacaoDocumentoDetalheTipoOperacaoFinanceiraEnum = TipoOperacaoFinanceiraEnum.InclusaoBoletoReceber;
                    }
                    else if (meioPagamentoPdv.Credito)
                    {
                        faturamentoRegistradoraMovimentacaoDocumentoDetalheTipoOperacaoFinanceiraEnum = TipoOperacaoFinanceiraEnum.Credito;
                    }
                    else if (meioPagamentoPdv.Vale)
                    {
                        faturamentoRegistradoraMovimentacaoDocumentoDetalheTipoOperacaoFinanceiraEnum = TipoOperacaoFinanceiraEnum.Vale;
                    }
                    else if (meioPagamentoPdv.Pix)
                    {
                        faturamentoRegistradoraMovimentacaoDocumentoDetalheTipoOperacaoFinanceiraEnum = TipoOperacaoFinanceiraEnum.ContaBancariaEspecie;
                    }

                    // Receipt operation for the non-cash paths. It carries the inclusion type
                    // chosen above and the installment count and interval computed from the form.
                    var operacaoRecebimento = OperacaoRecebimentoBusiness.GerarOperacaoRecebimento(vendaElretec.Operacao, formaPagamentoElretec, valorFatura, TipoOperacaoFinanceiraEnum.VendaPDV, faturamentoRegistradoraMovimentacaoDocumentoDetalheTipoOperacaoFinanceiraEnum, faturamentoQtdParcelas, faturamentoDiasParcelas);

                    operacaoRecebimento.Persisted = true;

                    em.Save(operacaoRecebimento);

                    // Bundle consumed by GerarRegistradoraMovimentacaoDocumento. Cliente is the
                    // payment's client, which may differ from the sale's.
                    AtendimentoFaturamentoArgs faturamentoArgs = new AtendimentoFaturamentoArgs()
                    {
                        Usuario = usuarioElretec,
                        Venda = vendaElretec,
                        Operacao = vendaElretec.Operacao,
                        OperacaoRecebimento = operacaoRecebimento,
                        CentroCusto = centroCustoFormaPagamentoElretec,
                        AtendimentoFaturamento = atendimentoFaturamentoElretec,
                        RegistradoraAbertura = registradoraAberturaElretec,
                        Cliente = clienteElretecLocal
                    };

                    // The register document is always created with the Duplicata type. Each branch
                    // overwrites Tipo and Observacao before the partial save at the end of this
                    // block.
                    var registradoraMovimentacaoDocumento = RegistradoraBusiness.GerarRegistradoraMovimentacaoDocumento(faturamentoArgs, valorFatura, decimal.Zero, vendaIds, "", FaturamentoTipoEnum.Duplicata);

                    // The generated document is redated with the PDV sale moment so the register
                    // shows when the sale happened.
                    registradoraMovimentacaoDocumento.DataHora = vendaPdv.DataHora;
                    registradoraMovimentacaoDocumento.Data = vendaPdv.DataHora.Date;
                    registradoraMovimentacaoDocumento.Hora = vendaPdv.DataHora.TimeOfDay;

                    // Full save now gives the document its number. The installments below copy
                    // that number into Referencia, and the vale, crédito and Pix movements pass it
                    // as their reference.
                    em.Save(registradoraMovimentacaoDocumento);

                    // Guaranteed to exist by the empty-list check above. It supplies the emission
                    // and due date of the contract header.
                    var vendaPagamentoParcelaElretec = vendaPagamentoParcelaPdvList.First();

                    // Prazo payments become duplicatas. One receivable installment is created per
                    // PDV installment.
                    if (meioPagamentoPdv.Prazo)
                    {
                        atendimentoFaturamentoElretec.Tipo = FaturamentoTipoEnum.Duplicata;

                        // The installment count in the text comes from the register document's
                        // QtdParcelas, not from the PDV list.
                        observacoes = string.Format("{0} ({1:0} - {2}) Prazo {3} - {4}X", tipoVenda, vendaElretec.Id, FormaterUtils.FormatCurrency(atendimentoElretec.ValorTotalLiquido, 2), FormaterUtils.FormatCurrency(valorFatura, 2), registradoraMovimentacaoDocumento.QtdParcelas);

                        var duplicataInclusaoElretec = new DuplicataReceberOperacaoInclusaoVO();

                        // Finds the duplicata inclusion row of this operation and company, and
                        // creates it only when absent. A second prazo payment in the same sale
                        // therefore reuses the row the first one saved.
                        duplicataInclusaoElretec = EntityUtils.GetEntityByCriteria(em, duplicataInclusaoElretec, DetachedCriteria.New(
                                () => duplicataInclusaoElretec.Operacao.Id == vendaElretec.Operacao.Id,
                                () => duplicataInclusaoElretec.Operacao.Empresa.Id == vendaElretec.Operacao.Empresa.Id
                        ));

                        // GetEntityByCriteria returned no row, so a new one linked to the sale's
                        // operation is built and saved.
                        if (duplicataInclusaoElretec == null)
                        {
                            duplicataInclusaoElretec = new DuplicataReceberOperacaoInclusaoVO()
                            {
                                Operacao = vendaElretec.Operacao
                            };

                            duplicataInclusaoElretec.Persisted = true;

                            em.Save(duplicataInclusaoElretec);
                        }

                        // The situation is built from a fixed id and marked loaded instead of
                        // being queried. The same instance is assigned to the contract and to
                        // every installment of this branch.
                        var documentoSituacao = new DocumentoSituacaoVO();

                        documentoSituacao.SetEntityId(1);
                        documentoSituacao.MakeLoaded();

                        // Emission and due date of the first PDV installment. Their date and time
                        // parts are split into separate fields below.
                        var dataEmissao = vendaPagamentoParcelaElretec.Emissao;
                        var vencimentoData = vendaPagamentoParcelaElretec.Vencimento;

                        // ValorTotal is the full valorFatura. ValorPorParcela is derived by
                        // GetValorParcela from that total and the installment count, for example
                        // 300.00 over 3 installments.
                        var documentoContratoReceber = new DocumentoContratoReceberVO()
                        {
                            OperacaoRecebimento = operacaoRecebimento,
                            Cliente = clienteElretecLocal,
                            DataEmissao = dataEmissao.Date,
                            HoraEmissao = dataEmissao.TimeOfDay,
                            DataVencimento = vencimentoData.Date,
                            HoraVencimento = vencimentoData.TimeOfDay,
                            Empresa = empresa,
                            QuantidadeParcelas = vendaPagamentoParcelaPdvList.Count,
                            ValorTotal = valorFatura,
                            ValorPorParcela = Veltatec.Business.Operacoes.Financeiro.ContasReceber.ContaReceberDocumentoParcelaBusiness.GetValorParcela(valorFatura, vendaPagamentoParcelaPdvList.Count),
                            Observacao = observacoes,
                            Situacao = documentoSituacao
                        };


                        // The generic contract is saved before the duplicata contract, which
                        // references it.
                        documentoContratoReceber.Persisted = true;

                        em.Save(documentoContratoReceber);

                        // Duplicata-specific contract row. Each installment below gets a
                        // DuplicataParcelaReceberVO pointing to it.
                        var duplicataContratoReceber = new DuplicataContratoReceberVO()
                        {
                            DocumentoContratoReceber = documentoContratoReceber
                        };

                        duplicataContratoReceber.Persisted = true;

                        em.Save(duplicataContratoReceber);

                        // Each installment creates three rows in this order: the faturamento
                        // installment, the generic receivable installment, and the duplicata
                        // installment that links it to the duplicata contract.
                        foreach (VendaPagamentoParcelaVO vendaPagamentoParcelaPdv in vendaPagamentoParcelaPdvList)
                        {
                            var faturamentoParcela = new AtendimentoFaturamentoParcelaVO();

                            // The installment uses the PDV installment's own value, not
                            // ValorPorParcela, so any rounding split done by the PDV is kept.
                            faturamentoParcela.Valor = vendaPagamentoParcelaPdv.Valor;
                            faturamentoParcela.ValorProduto = vendaPagamentoParcelaPdv.Valor;
                            faturamentoParcela.AtendimentoFaturamento = atendimentoFaturamentoElretec;
                            faturamentoParcela.Emissao = vendaPagamentoParcelaPdv.Emissao.Date;
                            faturamentoParcela.Vencimento = vendaPagamentoParcelaPdv.Vencimento.Date;
                            faturamentoParcela.Tipo = atendimentoFaturamentoElretec.Tipo;

                            em.Save(faturamentoParcela);

                            // Generic receivable installment. It links the contract, the receipt
                            // operation and the register document.
                            var documentoParcelaReceber = new DocumentoParcelaReceberVO();

                            documentoParcelaReceber.Situacao = documentoSituacao;
                            documentoParcelaReceber.DataEmissao = vendaPagamentoParcelaPdv.Emissao.Date;
                            // Emission time comes from the GetHoraEmissao helper, while due time
                            // is taken straight from the PDV installment.
                            documentoParcelaReceber.HoraEmissao = GetHoraEmissao(vendaPagamentoParcelaPdv);
                            documentoParcelaReceber.DataVencimento = vendaPagamentoParcelaPdv.Vencimento.Date;
                            documentoParcelaReceber.HoraVencimento = vendaPagamentoParcelaPdv.Vencimento.TimeOfDay;
                            documentoParcelaReceber.Parcela = vendaPagamentoParcelaPdv.Parcela;
                            documentoParcelaReceber.ValorLiquidado = decimal.Zero;
                            // A new installment is fully open: nothing liquidated, and both
                            // capital and remaining balance equal the installment value.
                            documentoParcelaReceber.ValorCapitalTotal = vendaPagamentoParcelaPdv.Valor;
                            documentoParcelaReceber.ValorRestante = vendaPagamentoParcelaPdv.Valor;
                            documentoParcelaReceber.OperacaoRecebimento = operacaoRecebimento;
                            documentoParcelaReceber.OperacaoGeradora = operacaoRecebimento.Operacao;
                            documentoParcelaReceber.CentroCusto = centroCustoFormaPagamentoElretec;
                            documentoParcelaReceber.DocumentoContratoReceber = documentoContratoReceber;
                            documentoParcelaReceber.Tipo = DocumentoTipoEnum.Duplicata;
                            // The company's daily interest rate is fetched again for every
                            // installment.
                            documentoParcelaReceber.PercentualJurosDiario = PreferenciaEmpresaFinanceiroBusiness.GetTaxaJurosDiaria(em, empresa);
                            documentoParcelaReceber.Persisted = true;
                            // The branch text plus the installment number, for example "... - 3X
                            // Parcela 2".
                            documentoParcelaReceber.Observacoes = observacoes + " Parcela " + documentoParcelaReceber.Parcela.ToString();
                            // Receives the installment assembled so far, so it stays after the
                            // assignments above.
                            documentoParcelaReceber.NumeroDocumento = ContaReceberDocumentoParcelaBusiness.GerarNumeroDocumento(documentoParcelaReceber);
                            // Points back to the register document number obtained by the earlier
                            // full save.
                            documentoParcelaReceber.Referencia = registradoraMovimentacaoDocumento.NumeroDocumento;
                            documentoParcelaReceber.RegistradoraMovimentacaoDocumento = registradoraMovimentacaoDocumento;
                            // Portador is resolved per installment from the PDV form and that
                            // installment.
                            documentoParcelaReceber.Portador = GetPortador(em, formaPagamentoPdv, vendaPagamentoParcelaPdv);

                            // Runs on the installment before it is saved, so whatever it assigns
                            // is included in the save.
                            FinanceiroBusiness.AtribuirRegistroFinanceiro(em, empresa, documentoParcelaReceber);

                            em.Save(documentoParcelaReceber);

                            // Links the generic installment to the duplicata contract saved before
                            // the loop.
                            var duplicataParcelaReceber = new DuplicataParcelaReceberVO();

                            duplicataParcelaReceber.DocumentoParcelaReceber = documentoParcelaReceber;
                            duplicataParcelaReceber.DuplicataContratoReceber = duplicataContratoReceber;
                            duplicataParcelaReceber.Persisted = true;

                            em.Save(duplicataParcelaReceber);
                        }

                        // Replaces the Duplicata type and empty text the document was generated
                        // with. Both are written by the partial save after the branches.
                        registradoraMovimentacaoDocumento.Tipo = atendimentoFaturamentoElretec.Tipo;
                        registradoraMovimentacaoDocumento.Observacao = observacoes;
                    }
                    else if (meioPagamentoPdv.Cartao || meioPagamentoPdv.TEF)
                    {
                        atendimentoFaturamentoElretec.Tipo = FaturamentoTipoEnum.Cartao;

                        // Card details may be missing. In that case isTef is false and the
                        // authorization, network and brand values stay null.
                        var vendaPagamentoCartaoPdv = GetVendaPagamentoCartao(vendaPagamentoCartaoPdvCollection, vendaPagamentoPdvTmp);

                        // Null-conditional with false as fallback, so a payment without card data
                        // is treated as POS.
                        var isTef = vendaPagamentoCartaoPdv?.IsTef ?? false;

                        atendimentoFaturamentoElretec.IsTEF = isTef;
                        // The credit flag comes from the payment form, not from the card record.
                        atendimentoFaturamentoElretec.IsCredito = vendaPagamentoPdvTmp.FormaPagamento?.IsCartaoCredito ?? false;

                        if (isTef)
                        {
                            observacoes = string.Format("{0} ({1:0} - {2}) TEF {3}", tipoVenda, vendaElretec.Id, FormaterUtils.FormatCurrency(atendimentoElretec.ValorTotalLiquido, 2), FormaterUtils.FormatCurrency(valorFatura, 2));
                        }
                        else
                        {
                            observacoes = string.Format("{0} ({1:0} - {2}) POS {3}", tipoVenda, vendaElretec.Id, FormaterUtils.FormatCurrency(atendimentoElretec.ValorTotalLiquido, 2), FormaterUtils.FormatCurrency(valorFatura, 2));
                        }

                        // Only credit cards append the installment count, for example " - 3X".
                        // Debit keeps the plain TEF or POS text.
                        if (atendimentoFaturamentoElretec.IsCredito)
                        {
                            observacoes += string.Format(" - {0}X", registradoraMovimentacaoDocumento.QtdParcelas);
                        }

                        // Same find-or-create of the inclusion row as in the duplicata branch,
                        // here for card receivables.
                        var cartaoInclusaoElretec = new CartaoReceberOperacaoInclusaoVO();

                        cartaoInclusaoElretec = EntityUtils.GetEntityByCriteria(em, cartaoInclusaoElretec, DetachedCriteria.New(
                                () => cartaoInclusaoElretec.Operacao.Id == vendaElretec.Operacao.Id,
                                () => cartaoInclusaoElretec.Operacao.Empresa.Id == vendaElretec.Operacao.Empresa.Id
                        ));

                        if (cartaoInclusaoElretec == null)
                        {
                            cartaoInclusaoElretec = new CartaoReceberOperacaoInclusaoVO()
                            {
                                Operacao = vendaElretec.Operacao
                            };

                            cartaoInclusaoElretec.Persisted = true;

                            em.Save(cartaoInclusaoElretec);
                        }

                        // Fixed-id situation shared by the card contract and its installments, as
                        // in the duplicata branch.
                        var documentoSituacao = new DocumentoSituacaoVO();

                        documentoSituacao.SetEntityId(1);
                        documentoSituacao.MakeLoaded();

                        var dataEmissao = vendaPagamentoParcelaElretec.Emissao;
                        var vencimentoData = vendaPagamentoParcelaElretec.Vencimento;

                        var documentoContratoReceber = new DocumentoContratoReceberVO()
                        {
                            OperacaoRecebimento = operacaoRecebimento,
                            Cliente = clienteElretecLocal,
                            DataEmissao = dataEmissao.Date,
                            HoraEmissao = dataEmissao.TimeOfDay,
                            DataVencimento = vencimentoData.Date,
                            HoraVencimento = vencimentoData.TimeOfDay,
                            Empresa = empresa,
                            QuantidadeParcelas = vendaPagamentoParcelaPdvList.Count,
                            ValorTotal = valorFatura,
                            ValorPorParcela = Veltatec.Business.Operacoes.Financeiro.ContasReceber.ContaReceberDocumentoParcelaBusiness.GetValorParcela(valorFatura, vendaPagamentoParcelaPdvList.Count),
                            Observacao = observacoes,
                            Situacao = documentoSituacao
                        };


                        documentoContratoReceber.Persisted = true;

                        em.Save(documentoContratoReceber);

                        // These stay null unless card data exists for the payment, and are copied
                        // both to the card contract and to the header.
                        string cartaoNumAutorizacao = null;
                        string cartaoDocumento = null;

                        FinanceiroRedeCartaoVO redeCartaoElretec = null;
                        FinanceiroBandeiraCartaoVO bandeiraCartaoElretec = null;

                        // Network and brand are resolved through helpers that receive both the PDV
                        // reference and its text field.
                        if (vendaPagamentoCartaoPdv != null)
                        {
                            cartaoNumAutorizacao = vendaPagamentoCartaoPdv.NrAutorizacao;
                            cartaoDocumento = vendaPagamentoCartaoPdv.NrDoc;

                            redeCartaoElretec = GetRedeCartao(em, vendaPagamentoCartaoPdv.RedeCartao, vendaPagamentoCartaoPdv.Rede);
                            bandeiraCartaoElretec = GetBandeiraCartao(em, vendaPagamentoCartaoPdv.BandeiraCartao, vendaPagamentoCartaoPdv.Administradora);
                        }

                        // Card contract carrying the authorization and document numbers. These may
                        // be null when no card data was found.
                        var cartaoContratoReceber = new CartaoContratoReceberVO()
                        {
                            DocumentoContratoReceber = documentoContratoReceber,
                            NumeroAutorizacao = cartaoNumAutorizacao,
                            NumeroDoc = cartaoDocumento
                        };

                        cartaoContratoReceber.Persisted = true;

                        em.Save(cartaoContratoReceber);

                        // Set in memory. These four fields are among those written by the final
                        // partial save of the header.
                        atendimentoFaturamentoElretec.NumeroAutorizacao = cartaoNumAutorizacao;
                        atendimentoFaturamentoElretec.NumeroDoc = cartaoDocumento;
                        atendimentoFaturamentoElretec.RedeCartao = redeCartaoElretec;
                        atendimentoFaturamentoElretec.BandeiraCartao = bandeiraCartaoElretec;

                        // Each installment creates a faturamento installment, a generic receivable
                        // installment typed Cartao, and a card installment.
                        foreach (VendaPagamentoParcelaVO vendaPagamentoParcelaPdv in vendaPagamentoParcelaPdvList)
                        {
                            var faturamentoParcela = new AtendimentoFaturamentoParcelaVO();

                            faturamentoParcela.Valor = vendaPagamentoParcelaPdv.Valor;
                            faturamentoParcela.ValorProduto = vendaPagamentoParcelaPdv.Valor;
                            faturamentoParcela.AtendimentoFaturamento = atendimentoFaturamentoElretec;
                            faturamentoParcela.Emissao = vendaPagamentoParcelaPdv.Emissao.Date;
                            faturamentoParcela.Vencimento = vendaPagamentoParcelaPdv.Vencimento.Date;
                            faturamentoParcela.Tipo = atendimentoFaturamentoElretec.Tipo;

                            em.Save(faturamentoParcela);

                            var documentoParcelaReceber = new DocumentoParcelaReceberVO();

                            documentoParcelaReceber.Situacao = documentoSituacao;
                            documentoParcelaReceber.DataEmissao = vendaPagamentoParcelaPdv.Emissao.Date;
                            documentoParcelaReceber.HoraEmissao = GetHoraEmissao(vendaPagamentoParcelaPdv);
                            documentoParcelaReceber.DataVencimento = vendaPagamentoParcelaPdv.Vencimento.Date;
                            documentoParcelaReceber.HoraVencimento = vendaPagamentoParcelaPdv.Vencimento.TimeOfDay;
                            documentoParcelaReceber.Parcela = vendaPagamentoParcelaPdv.Parcela;
                            documentoParcelaReceber.ValorLiquidado = decimal.Zero;
                            documentoParcelaReceber.ValorCapitalTotal = vendaPagamentoParcelaPdv.Valor;
                            documentoParcelaReceber.ValorRestante = vendaPagamentoParcelaPdv.Valor;
                            documentoParcelaReceber.OperacaoRecebimento = operacaoRecebimento;
                            documentoParcelaReceber.OperacaoGeradora = operacaoRecebimento.Operacao;
                            documentoParcelaReceber.CentroCusto = centroCustoFormaPagamentoElretec;
                            documentoParcelaReceber.DocumentoContratoReceber = documentoContratoReceber;
                            documentoParcelaReceber.Tipo = DocumentoTipoEnum.Cartao;
                            documentoParcelaReceber.PercentualJurosDiario = PreferenciaEmpresaFinanceiroBusiness.GetTaxaJurosDiaria(em, empresa);
                            documentoParcelaReceber.Persisted = true;
                            documentoParcelaReceber.Observacoes = observacoes + " Parcela " + documentoParcelaReceber.Parcela.ToString();
                            documentoParcelaReceber.NumeroDocumento = ContaReceberDocumentoParcelaBusiness.GerarNumeroDocumento(documentoParcelaReceber);
                            documentoParcelaReceber.Referencia = registradoraMovimentacaoDocumento.NumeroDocumento;
                            documentoParcelaReceber.RegistradoraMovimentacaoDocumento = registradoraMovimentacaoDocumento;
                            documentoParcelaReceber.Portador = GetPortador(em, formaPagamentoPdv, vendaPagamentoParcelaPdv);

                            FinanceiroBusiness.AtribuirRegistroFinanceiro(em, empresa, documentoParcelaReceber);

                            em.Save(documentoParcelaReceber);

                            // The card installment copies TEF, network, brand and credit flags
                            // from the header set above. The header values must be assigned before
                            // this loop.
                            var cartaoParcelaReceber = new CartaoParcelaReceberVO();

                            cartaoParcelaReceber.DocumentoParcelaReceber = documentoParcelaReceber;
                            cartaoParcelaReceber.CartaoContratoReceber = cartaoContratoReceber;
                            cartaoParcelaReceber.IsTEF = atendimentoFaturamentoElretec.IsTEF;
                            cartaoParcelaReceber.RedeCartao = atendimentoFaturamentoElretec.RedeCartao;
                            cartaoParcelaReceber.BandeiraCartao = atendimentoFaturamentoElretec.BandeiraCartao;
                            cartaoParcelaReceber.IsCredito = atendimentoFaturamentoElretec.IsCredito;
                            // The card fee is looked up for every installment using the network,
                            // brand, form and credit flag. Null network or brand are passed
                            // through as they are.
                            cartaoParcelaReceber.TaxaCartao = ContaReceberCartaoBusiness.GetTaxaCartao(em, empresa, atendimentoFaturamentoElretec.RedeCartao, atendimentoFaturamentoElretec.BandeiraCartao, atendimentoFaturamentoElretec.FormaPagamento, atendimentoFaturamentoElretec.IsCredito);
                            cartaoParcelaReceber.Persisted = true;

                            em.Save(cartaoParcelaReceber);
                        }

                        // Same final assignment as the other branches, so the partial save records
                        // the card type and text.
                        registradoraMovimentacaoDocumento.Tipo = atendimentoFaturamentoElretec.Tipo;
                        registradoraMovimentacaoDocumento.Observacao = observacoes;
                    }
                    else if (meioPagamentoPdv.Cheque)
                    {
                        atendimentoFaturamentoElretec.Tipo = FaturamentoTipoEnum.Cheque;

                        // Same text shape as the duplicata branch, with the count taken from the
                        // register document.
                        observacoes = string.Format("{0} ({1:0} - {2}) Cheque {3} - {4}X", tipoVenda, vendaElretec.Id, FormaterUtils.FormatCurrency(atendimentoElretec.ValorTotalLiquido, 2), FormaterUtils.FormatCurrency(valorFatura, 2), registradoraMovimentacaoDocumento.QtdParcelas);

                        var inclusaoChequeElretec = new ChequeReceberOperacaoInclusaoVO();

                        inclusaoChequeElretec = EntityUtils.GetEntityByCriteria(em, inclusaoChequeElretec, DetachedCriteria.New(
                                () => inclusaoChequeElretec.Operacao.Id == vendaElretec.Operacao.Id,
                                () => inclusaoChequeElretec.Operacao.Empresa.Id == vendaElretec.Operacao.Empresa.Id
                        ));

                        if (inclusaoChequeElretec == null)
                        {
                            inclusaoChequeElretec = new ChequeReceberOperacaoInclusaoVO()
                            {
                                Operacao = vendaElretec.Operacao
                            };

                            inclusaoChequeElretec.Persisted = true;

                            em.Save(inclusaoChequeElretec);
                        }

                        var documentoSituacao = new DocumentoSituacaoVO();

                        documentoSituacao.SetEntityId(1);
                        documentoSituacao.MakeLoaded();

                        var dataEmissao = vendaPagamentoParcelaElretec.Emissao;
                        var vencimentoData = vendaPagamentoParcelaElretec.Vencimento;

                        var documentoContratoReceber = new DocumentoContratoReceberVO()
                        {
                            OperacaoRecebimento = operacaoRecebimento,
                            Cliente = clienteElretecLocal,
                            DataEmissao = dataEmissao.Date,
                            HoraEmissao = dataEmissao.TimeOfDay,
                            DataVencimento = vencimentoData.Date,
                            HoraVencimento = vencimentoData.TimeOfDay,
                            Empresa = empresa,
                            QuantidadeParcelas = vendaPagamentoParcelaPdvList.Count,
                            ValorTotal = valorFatura,
                            ValorPorParcela = Veltatec.Business.Operacoes.Financeiro.ContasReceber.ContaReceberDocumentoParcelaBusiness.GetValorParcela(valorFatura, vendaPagamentoParcelaPdvList.Count),
                            Observacao = observacoes,
                            Situacao = documentoSituacao
                        };


                        documentoContratoReceber.Persisted = true;

                        em.Save(documentoContratoReceber);

                        // Cheque contract row linked to the generic contract saved just before.
                        var chequeContratoReceber = new ChequeContratoReceberVO()
                        {
                            DocumentoContratoReceber = documentoContratoReceber
                        };

                        chequeContratoReceber.Persisted = true;

                        em.Save(chequeContratoReceber);

                        // Installments are handled one at a time, so a missing cheque for a later
                        // installment is found only after earlier ones were saved.
                        foreach (VendaPagamentoParcelaVO vendaPagamentoParcelaPdv in vendaPagamentoParcelaPdvList)
                        {
                            var faturamentoParcela = new AtendimentoFaturamentoParcelaVO();

                            faturamentoParcela.Valor = vendaPagamentoParcelaPdv.Valor;
                            faturamentoParcela.ValorProduto = vendaPagamentoParcelaPdv.Valor;
                            faturamentoParcela.AtendimentoFaturamento = atendimentoFaturamentoElretec;
                            faturamentoParcela.Emissao = vendaPagamentoParcelaPdv.Emissao.Date;
                            faturamentoParcela.Vencimento = vendaPagamentoParcelaPdv.Vencimento.Date;
                            faturamentoParcela.Tipo = atendimentoFaturamentoElretec.Tipo;

                            em.Save(faturamentoParcela);

                            var documentoParcelaReceber = new DocumentoParcelaReceberVO();

                            documentoParcelaReceber.Situacao = documentoSituacao;
                            documentoParcelaReceber.DataEmissao = vendaPagamentoParcelaPdv.Emissao.Date;
                            documentoParcelaReceber.HoraEmissao = GetHoraEmissao(vendaPagamentoParcelaPdv);
                            documentoParcelaReceber.DataVencimento = vendaPagamentoParcelaPdv.Vencimento.Date;
                            documentoParcelaReceber.HoraVencimento = vendaPagamentoParcelaPdv.Vencimento.TimeOfDay;
                            documentoParcelaReceber.Parcela = vendaPagamentoParcelaPdv.Parcela;
                            documentoParcelaReceber.ValorLiquidado = decimal.Zero;
                            documentoParcelaReceber.ValorCapitalTotal = vendaPagamentoParcelaPdv.Valor;
                            documentoParcelaReceber.ValorRestante = vendaPagamentoParcelaPdv.Valor;
                            documentoParcelaReceber.OperacaoRecebimento = operacaoRecebimento;
                            documentoParcelaReceber.OperacaoGeradora = operacaoRecebimento.Operacao;
                            documentoParcelaReceber.CentroCusto = centroCustoFormaPagamentoElretec;
                            documentoParcelaReceber.DocumentoContratoReceber = documentoContratoReceber;
                            documentoParcelaReceber.Tipo = DocumentoTipoEnum.Cheque;
                            documentoParcelaReceber.PercentualJurosDiario = PreferenciaEmpresaFinanceiroBusiness.GetTaxaJurosDiaria(em, empresa);
                            documentoParcelaReceber.Persisted = true;
                            documentoParcelaReceber.Observacoes = observacoes + " Parcela " + documentoParcelaReceber.Parcela.ToString();
                            documentoParcelaReceber.NumeroDocumento = ContaReceberDocumentoParcelaBusiness.GerarNumeroDocumento(documentoParcelaReceber);
                            documentoParcelaReceber.Referencia = registradoraMovimentacaoDocumento.NumeroDocumento;
                            documentoParcelaReceber.RegistradoraMovimentacaoDocumento = registradoraMovimentacaoDocumento;
                            documentoParcelaReceber.Portador = GetPortador(em, formaPagamentoPdv, vendaPagamentoParcelaPdv);

                            FinanceiroBusiness.AtribuirRegistroFinanceiro(em, empresa, documentoParcelaReceber);

                            em.Save(documentoParcelaReceber);

                            // The cheque is matched to the installment by payment and installment
                            // number.
                            var vendaPagamentoChequeParcelaPdv = GetVendaPagamentoChequeParcela(vendaPagamentoChequeParcelaPdvCollection, vendaPagamentoPdvTmp, vendaPagamentoParcelaPdv.Parcela);

                            // Thrown after this installment's faturamento and receivable rows were
                            // already saved through em.
                            if (vendaPagamentoChequeParcelaPdv == null)
                            {
                                throw new InvalidOperationException(string.Format("Forma de Pagamento '{0}' não contém dados sobre o parcelamento de cheque(s).", formaPagamentoPdv.DefaultText));
                            }

                            var chequeParcelaReceber = new ChequeParcelaReceberVO();

                            chequeParcelaReceber.DocumentoParcelaReceber = documentoParcelaReceber;
                            chequeParcelaReceber.ChequeContratoReceber = chequeContratoReceber;

                            chequeParcelaReceber.Persisted = true;

                            // Bank and account data are copied from the PDV cheque, including the
                            // holder's CPF/CNPJ, name and phone.
                            chequeParcelaReceber.Agencia = vendaPagamentoChequeParcelaPdv.Agencia;
                            chequeParcelaReceber.Banco = new FinanceiroBancoVO();
                            // The bank is referenced by the PDV bank's id and marked loaded,
                            // without querying it.
                            chequeParcelaReceber.Banco.SetEntityId(vendaPagamentoChequeParcelaPdv.Banco.Id);
                            chequeParcelaReceber.Banco.MakeLoaded();
                            chequeParcelaReceber.ChequeContratoReceber = chequeContratoReceber;
                            chequeParcelaReceber.CpfCnpjEmitente = vendaPagamentoChequeParcelaPdv.TitularCpfCnpj;
                            chequeParcelaReceber.Emitente = vendaPagamentoChequeParcelaPdv.TitularNome;
                            chequeParcelaReceber.Fone = vendaPagamentoChequeParcelaPdv.TitularFone;
                            chequeParcelaReceber.NumeroConta = vendaPagamentoChequeParcelaPdv.NumeroConta;
                            chequeParcelaReceber.NumeroCheque = vendaPagamentoChequeParcelaPdv.NumeroCheque;

                            chequeParcelaReceber.Persisted = true;

                            em.Save(chequeParcelaReceber);
                        }

                        registradoraMovimentacaoDocumento.Tipo = atendimentoFaturamentoElretec.Tipo;
                        registradoraMovimentacaoDocumento.Observacao = observacoes;
                    }
                    else if (meioPagamentoPdv.Boleto)
                    {
                        atendimentoFaturamentoElretec.Tipo = FaturamentoTipoEnum.Boleto;

                        // Read once and assigned to every boleto installment of this payment.
                        var cedentePadrao = PreferenciaEmpresaFinanceiroBusiness.GetCedentePadrao(em, empresa);

                        if (cedentePadrao == null)
                        {
                            throw new InvalidOperationException("Cendente de Boleto Bacário padrão não informado no Sistema Gestor.");
                        }

                        // Same text shape as prazo and cheque, with the word Boleto.
                        observacoes = string.Format("{0} ({1:0} - {2}) Boleto {3} - {4}X", tipoVenda, vendaElretec.Id, FormaterUtils.FormatCurrency(atendimentoElretec.ValorTotalLiquido, 2), FormaterUtils.FormatCurrency(valorFatura, 2), registradoraMovimentacaoDocumento.QtdParcelas);

                        var boletoInclusaoElretec = new BoletoReceberOperacaoInclusaoVO();

                        boletoInclusaoElretec = EntityUtils.GetEntityByCriteria(em, boletoInclusaoElretec, DetachedCriteria.New(
                                () => boletoInclusaoElretec.Operacao.Id == vendaElretec.Operacao.Id,
                                () => boletoInclusaoElretec.Operacao.Empresa.Id == vendaElretec.Operacao.Empresa.Id
                        ));

                        if (boletoInclusaoElretec == null)
                        {
                            boletoInclusaoElretec = new BoletoReceberOperacaoInclusaoVO()
                            {
                                Operacao = vendaElretec.Operacao
                            };

                            boletoInclusaoElretec.Persisted = true;

                            em.Save(boletoInclusaoElretec);
                        }

                        var documentoSituacao = new DocumentoSituacaoVO();

                        documentoSituacao.SetEntityId(1);
                        documentoSituacao.MakeLoaded();

                        var dataEmissao = vendaPagamentoParcelaElretec.Emissao;
                        var vencimentoData = vendaPagamentoParcelaElretec.Vencimento;

                        var documentoContratoReceber = new DocumentoContratoReceberVO()
                        {
                            OperacaoRecebimento = operacaoRecebimento,
                            Cliente = clienteElretecLocal,
                            DataEmissao = dataEmissao.Date,
                            HoraEmissao = dataEmissao.TimeOfDay,
                            DataVencimento = vencimentoData.Date,
                            HoraVencimento = vencimentoData.TimeOfDay,
                            Empresa = empresa,
                            QuantidadeParcelas = vendaPagamentoParcelaPdvList.Count,
                            ValorTotal = valorFatura,
                            ValorPorParcela = Veltatec.Business.Operacoes.Financeiro.ContasReceber.ContaReceberDocumentoParcelaBusiness.GetValorParcela(valorFatura, vendaPagamentoParcelaPdvList.Count),
                            Observacao = observacoes,
                            Situacao = documentoSituacao
                        };


                        documentoContratoReceber.Persisted = true;

                        em.Save(documentoContratoReceber);

                        // Boleto contract row. Each installment's BoletoParcelaReceberVO points to
                        // it.
                        var boletoContratoReceber = new BoletoContratoReceberVO()
                        {
                            DocumentoContratoReceber = documentoContratoReceber
                        };

                        boletoContratoReceber.Persisted = true;

                        em.Save(boletoContratoReceber);

                        foreach (VendaPagamentoParcelaVO vendaPagamentoParcelaPdv in vendaPagamentoParcelaPdvList)
                        {
                            var faturamentoParcela = new AtendimentoFaturamentoParcelaVO();

                            faturamentoParcela.Valor = vendaPagamentoParcelaPdv.Valor;
                            faturamentoParcela.ValorProduto = vendaPagamentoParcelaPdv.Valor;
                            faturamentoParcela.AtendimentoFaturamento = atendimentoFaturamentoElretec;
                            faturamentoParcela.Emissao = vendaPagamentoParcelaPdv.Emissao.Date;
                            faturamentoParcela.Vencimento = vendaPagamentoParcelaPdv.Vencimento.Date;
                            faturamentoParcela.Tipo = atendimentoFaturamentoElretec.Tipo;

                            em.Save(faturamentoParcela);

                            var documentoParcelaReceber = new DocumentoParcelaReceberVO();

                            documentoParcelaReceber.Situacao = documentoSituacao;
                            documentoParcelaReceber.DataEmissao = vendaPagamentoParcelaPdv.Emissao.Date;
                            documentoParcelaReceber.HoraEmissao = GetHoraEmissao(vendaPagamentoParcelaPdv);
                            documentoParcelaReceber.DataVencimento = vendaPagamentoParcelaPdv.Vencimento.Date;
                            documentoParcelaReceber.HoraVencimento = vendaPagamentoParcelaPdv.Vencimento.TimeOfDay;
                            documentoParcelaReceber.Parcela = vendaPagamentoParcelaPdv.Parcela;
                            documentoParcelaReceber.ValorLiquidado = decimal.Zero;
                            documentoParcelaReceber.ValorCapitalTotal = vendaPagamentoParcelaPdv.Valor;
                            documentoParcelaReceber.ValorRestante = vendaPagamentoParcelaPdv.Valor;
                            documentoParcelaReceber.OperacaoRecebimento = operacaoRecebimento;
                            documentoParcelaReceber.OperacaoGeradora = operacaoRecebimento.Operacao;
                            documentoParcelaReceber.CentroCusto = centroCustoFormaPagamentoElretec;
                            documentoParcelaReceber.DocumentoContratoReceber = documentoContratoReceber;
                            documentoParcelaReceber.Tipo = DocumentoTipoEnum.Boleto;
                            documentoParcelaReceber.PercentualJurosDiario = PreferenciaEmpresaFinanceiroBusiness.GetTaxaJurosDiaria(em, empresa);
                            documentoParcelaReceber.Persisted = true;
                            documentoParcelaReceber.Observacoes = observacoes + " Parcela " + documentoParcelaReceber.Parcela.ToString();
                            documentoParcelaReceber.NumeroDocumento = ContaReceberDocumentoParcelaBusiness.GerarNumeroDocumento(documentoParcelaReceber);
                            documentoParcelaReceber.Referencia = registradoraMovimentacaoDocumento.NumeroDocumento;
                            documentoParcelaReceber.RegistradoraMovimentacaoDocumento = registradoraMovimentacaoDocumento;
                            documentoParcelaReceber.Portador = GetPortador(em, formaPagamentoPdv, vendaPagamentoParcelaPdv);

                            FinanceiroBusiness.AtribuirRegistroFinanceiro(em, empresa, documentoParcelaReceber);

                            em.Save(documentoParcelaReceber);

                            // Each boleto installment links the generic installment, the boleto
                            // contract and the default cedente.
                            var boletoParcelaReceber = new BoletoParcelaReceberVO();

                            boletoParcelaReceber.DocumentoParcelaReceber = documentoParcelaReceber;
                            boletoParcelaReceber.BoletoContratoReceber = boletoContratoReceber;
                            boletoParcelaReceber.Cedente = cedentePadrao;

                            boletoParcelaReceber.Persisted = true;

                            // GerarBoleto is called with the boleto installment before it is
                            // saved, so what it fills in is included in the save below.
                            ContaReceberBoletoBusiness.GerarBoleto(em, boletoParcelaReceber);

                            em.Save(boletoParcelaReceber);
                        }

                        registradoraMovimentacaoDocumento.Tipo = atendimentoFaturamentoElretec.Tipo;
                        registradoraMovimentacaoDocumento.Observacao = observacoes;
                    }
                    else if (meioPagamentoPdv.Vale)
                    {
                        // Without a control id no debit is made and observacoes stays empty.
                        if (!string.IsNullOrEmpty(vendaPagamentoPdvTmp.IdOrigemControle))
                        {
                            var valeCreditoElretec = new ValeCreditoVO();

                            // Finds the vale by company and control id, loading only its id and
                            // company.
                            valeCreditoElretec = GetValeCreditoByControle(em, empresaId, vendaPagamentoPdvTmp.IdOrigemControle, ExpressionList.New(
                                        () => valeCreditoElretec.Id,
                                        () => valeCreditoElretec.Empresa.Id
                                        ));

                            observacoes = string.Format("{0} ({1:0} - {2}) Vale {3}", tipoVenda, vendaElretec.Id, FormaterUtils.FormatCurrency(atendimentoElretec.ValorTotalLiquido, 2), FormaterUtils.FormatCurrency(valorFatura, 2));

                            // The debit is made against the company's default consumer client, not
                            // against the payment's client.
                            var clienteConsumidor = GetClienteConsumidor(em, empresaId);

                            // The debit amount is the payment's Valor, while the header and
                            // installment use ValorPago. With troco, or whenever ValorIntegral
                            // differs from Valor, the two amounts differ.
                            var movimentacao = CreditoBusiness.InserirDebito(
                                em,
                                empresa,
                                usuarioElretec,
                                vendaElretec.Operacao,
                                clienteConsumidor.Pessoa,
                                vendaPagamentoPdvTmp.Valor,
                                centroCustoFormaPagamentoElretec,
                                observacoes,
                                registradoraMovimentacaoDocumento.NumeroDocumento,
                                true,
                                vendaPdv.DataHora,
                                valeCreditoElretec
                                );

                            movimentacao.OperacaoRecebimento = operacaoRecebimento;
                            movimentacao.RegistradoraMovimentacaoDocumento = registradoraMovimentacaoDocumento;

                            em.Save(movimentacao, () => movimentacao.OperacaoRecebimento, () => movimentacao.RegistradoraMovimentacaoDocumento);
                        }

                        // Set after the optional debit, so it applies whether or not a control id
                        // was present.
                        atendimentoFaturamentoElretec.Tipo = FaturamentoTipoEnum.Vale;

                        var faturamentoParcela = new AtendimentoFaturamentoParcelaVO();

                        // A single installment for the whole ValorPago, due on the sale date.
                        faturamentoParcela.Valor = atendimentoFaturamentoElretec.ValorPago;
                        faturamentoParcela.ValorProduto = atendimentoFaturamentoElretec.ValorPagoProduto;
                        faturamentoParcela.AtendimentoFaturamento = atendimentoFaturamentoElretec;
                        faturamentoParcela.Emissao = vendaPdv.DataHora.Date;
                        faturamentoParcela.Vencimento = vendaPdv.DataHora.Date;
                        faturamentoParcela.Tipo = atendimentoFaturamentoElretec.Tipo;

                        em.Save(faturamentoParcela);

                        registradoraMovimentacaoDocumento.Tipo = atendimentoFaturamentoElretec.Tipo;
                        registradoraMovimentacaoDocumento.Observacao = observacoes;
                    }
                    else if (meioPagamentoPdv.Credito)
                    {
                        // Balance of the payment's client. An empty DetachedCriteria is passed as
                        // the filter.
                        var valorSaldo = CreditoBusiness.GetSaldo(em, new DetachedCriteria(), clienteElretecLocal.Pessoa);

                        // For example, a balance of 80.00 against a valorFatura of 100.00 stops
                        // the import. An equal balance passes.
                        if (valorSaldo < valorFatura)
                        {
                            throw new InvalidOperationException(string.Format("Cliente '{0}' ({1}) com crédito ({2}) insuficiente.", clienteElretecLocal.Id, clienteElretecLocal.DefaultText, valorSaldo));
                        }

                        atendimentoFaturamentoElretec.Tipo = FaturamentoTipoEnum.Credito;

                        var faturamentoParcela = new AtendimentoFaturamentoParcelaVO();

                        // A single installment for ValorPago, due on the sale date.
                        faturamentoParcela.Valor = atendimentoFaturamentoElretec.ValorPago;
                        faturamentoParcela.ValorProduto = atendimentoFaturamentoElretec.ValorPagoProduto;
                        faturamentoParcela.AtendimentoFaturamento = atendimentoFaturamentoElretec;
                        faturamentoParcela.Emissao = vendaPdv.DataHora.Date;
                        faturamentoParcela.Vencimento = vendaPdv.DataHora.Date;
                        faturamentoParcela.Tipo = atendimentoFaturamentoElretec.Tipo;

                        em.Save(faturamentoParcela);

                        observacoes = string.Format("{0} ({1:0} - {2}) Crédito {3}", tipoVenda, vendaElretec.Id, FormaterUtils.FormatCurrency(atendimentoElretec.ValorTotalLiquido, 2), FormaterUtils.FormatCurrency(valorFatura, 2));

                        // Debits valorFatura from the payment's client and references the register
                        // document number.
                        var movimentacao = CreditoBusiness.InserirDebito(
                        em,
                        empresa,
                        usuarioElretec,
                        vendaElretec.Operacao,
                        clienteElretecLocal.Pessoa,
                        valorFatura,
                        centroCustoFormaPagamentoElretec,
                        observacoes,
                        registradoraMovimentacaoDocumento.NumeroDocumento,
                        true,
                        vendaPdv.DataHora
                        );

                        movimentacao.OperacaoRecebimento = operacaoRecebimento;
                        movimentacao.RegistradoraMovimentacaoDocumento = registradoraMovimentacaoDocumento;

                        em.Save(movimentacao, () => movimentacao.OperacaoRecebimento, () => movimentacao.RegistradoraMovimentacaoDocumento);

                        registradoraMovimentacaoDocumento.Tipo = atendimentoFaturamentoElretec.Tipo;
                        registradoraMovimentacaoDocumento.Observacao = observacoes;
                    }
                    else if (meioPagamentoPdv.Pix)
                    {
                        // Null when the payment has no account. The null id is then passed to
                        // GetContaBancariaPix as is.
                        var contaBancariaId = vendaPagamentoPdvTmp.ContaBancaria?.Id;

                        // The account found here is stored on the header and receives the bank
                        // movement below.
                        var contaBancariaPix = GetContaBancariaPix(em, empresaId, contaBancariaId);

                        atendimentoFaturamentoElretec.Tipo = FaturamentoTipoEnum.Pix;
                        atendimentoFaturamentoElretec.ContaBancaria = contaBancariaPix;
                        atendimentoFaturamentoElretec.DescricaoPagador = vendaPagamentoPdvTmp.DescricaoPagador;

                        var faturamentoParcela = new AtendimentoFaturamentoParcelaVO();

                        faturamentoParcela.Valor = atendimentoFaturamentoElretec.ValorFatura;
                        faturamentoParcela.ValorProduto = atendimentoFaturamentoElretec.ValorPagoProduto;
                        faturamentoParcela.AtendimentoFaturamento = atendimentoFaturamentoElretec;
                        faturamentoParcela.Emissao = vendaPdv.DataHora.Date;
                        faturamentoParcela.Vencimento = vendaPdv.DataHora.Date;
                        faturamentoParcela.Tipo = atendimentoFaturamentoElretec.Tipo;

                        em.Save(faturamentoParcela);

                        // An empty formatted payer adds nothing to the text. Otherwise it is
                        // wrapped as " (ABC) ".
                        var pagador = FormaterUtils.FormatString(vendaPagamentoPdvTmp.DescricaoPagador);

                        // Only a non-empty payer gets the parentheses. An empty one leaves pagador
                        // as the formatted empty value.
                        if (!string.IsNullOrEmpty(pagador))
                        {
                            pagador = " (" + pagador + ") ";
                        }

                        // With a payer the text reads "... Pix (ABC)  <valor>", with two spaces
                        // before the amount. Without one it reads "... Pix <valor>".
                        observacoes = string.Format("{0} ({1:0} - {2}) Pix{3} {4}", tipoVenda, vendaElretec.Id, FormaterUtils.FormatCurrency(atendimentoElretec.ValorTotalLiquido, 2), pagador, FormaterUtils.FormatCurrency(valorFatura, 2));

                        // The bank movement uses valorFatura, which for Pix is the payment's
                        // Valor, and the payment's client.
                        var movimentacao = ContaBancariaBusiness.InserirMovimentacaoEspecie(
                        em,
                        empresa,
                        usuarioElretec,
                        vendaElretec.Operacao,
                        clienteElretecLocal.Pessoa,
                        contaBancariaPix,
                        valorFatura,
                        centroCustoFormaPagamentoElretec,
                        observacoes,
                        registradoraMovimentacaoDocumento.NumeroDocumento,
                        true,
                        vendaPdv.DataHora
                        );

                        movimentacao.OperacaoRecebimento = operacaoRecebimento;

                        em.Save(movimentacao, () => movimentacao.OperacaoRecebimento);

                        registradoraMovimentacaoDocumento.Tipo = atendimentoFaturamentoElretec.Tipo;
                        registradoraMovimentacaoDocumento.Observacao = observacoes;
                    }
                    else
                    {
                        throw new InvalidOperationException($"Meio de pagamento '{meioPagamentoPdv.Descricao}' inválido no Sistema Gestor.");
                    }

                    // Every non-cash path ends here after its branch has set Tipo and Observacao
                    // on the document.
                    registradoraMovimentacaoDocumento.Persisted = true;

                    // Observacao is passed through FormatValues before the partial save, so the
                    // stored text is the formatted one.
                    EntityUtils.FormatValues(registradoraMovimentacaoDocumento, e => e.Observacao);

                    // Writes only type, text and Persisted. The rest of the document keeps what
                    // the earlier full save stored.
                    em.Save(registradoraMovimentacaoDocumento, () => registradoraMovimentacaoDocumento.Tipo, () => registradoraMovimentacaoDocumento.Observacao, () => registradoraMovimentacaoDocumento.Persisted);
                }

                // Shared by the cash and non-cash paths: both end with this partial update of the
                // header.
                atendimentoFaturamentoElretec.IsGerado = true;

                // Lists every header field the branches may set. A new field assigned in a branch
                // must also be added here, or it is never stored.
                em.Save(atendimentoFaturamentoElretec,
                    () => atendimentoFaturamentoElretec.Tipo,
                    () => atendimentoFaturamentoElretec.NumeroAutorizacao,
                    () => atendimentoFaturamentoElretec.NumeroDoc,
                    () => atendimentoFaturamentoElretec.RedeCartao,
                    () => atendimentoFaturamentoElretec.BandeiraCartao,
                    () => atendimentoFaturamentoElretec.IsCredito,
                    () => atendimentoFaturamentoElretec.IsTEF,
                    () => atendimentoFaturamentoElretec.IsGerado,
                    () => atendimentoFaturamentoElretec.ValorPago,
                    () => atendimentoFaturamentoElretec.AcrescimoValor,
                    () => atendimentoFaturamentoElretec.AcrescimoPercentual,
                    () => atendimentoFaturamentoElretec.ContaBancaria,
                    () => atendimentoFaturamentoElretec.DescricaoPagador);

                // Change becomes a separate faturamento with negative values on the same
                // atendimento and form. Its handling depends on the change meio, not on the
                // payment meio.
                if (trocoDevolver)
                {
                    // ValorIntegral minus Valor. With 50.00 and 42.30 this gives 7.70.
                    var trocoValor = vendaPagamentoPdvTmp.ValorIntegral - vendaPagamentoPdvTmp.Valor;

                    var atendimentoFaturamentoTroco = new AtendimentoFaturamentoVO();

                    atendimentoFaturamentoTroco.Atendimento = atendimentoFaturamentoElretec.Atendimento;
                    atendimentoFaturamentoTroco.FormaPagamento = atendimentoFaturamentoElretec.FormaPagamento;
                    atendimentoFaturamentoTroco.QtdParcelas = 1;
                    // Paid amounts are negative and the invoice amount is zero. In the example
                    // ValorPago and ValorPagoProduto are -7.70.
                    atendimentoFaturamentoTroco.ValorPago = trocoValor * -1;
                    atendimentoFaturamentoTroco.ValorFatura = decimal.Zero;
                    atendimentoFaturamentoTroco.ValorPagoProduto = trocoValor * -1;
                    atendimentoFaturamentoTroco.IsConfirmado = true;
                    atendimentoFaturamentoTroco.IsGerado = true;

                    // Built now but saved last, after the change faturamento it references has
                    // been saved and its Tipo is known.
                    var faturamentoParcela = new AtendimentoFaturamentoParcelaVO();

                    faturamentoParcela.AtendimentoFaturamento = atendimentoFaturamentoTroco;
                    faturamentoParcela.Valor = atendimentoFaturamentoTroco.ValorPago;
                    faturamentoParcela.ValorProduto = atendimentoFaturamentoTroco.ValorPagoProduto;
                    faturamentoParcela.Emissao = vendaPdv.DataHora.Date;
                    faturamentoParcela.Vencimento = vendaPdv.DataHora.Date;

                    // The change text reuses the payment's text. It is just "Troco " when that
                    // text was left empty.
                    string observacoesTroco = "Troco " + observacoes;

                    // Non-null here, because trocoDevolver required it.
                    var meioPagamentoTroco = vendaPagamentoPdvTmp.MeioPagamentoTroco;

                    // Cash change is taken out of the open register as a negative cash movement
                    // tied to the sale id.
                    if (meioPagamentoTroco.Dinheiro)
                    {
                        // The movement amount is -trocoValor, for example -7.70, with the COO
                        // reference and the change text.
                        RegistradoraBusiness.InserirMovimentacaoEspecie(
                        em,
                        empresa,
                        usuarioElretec,
                        vendaElretec.Operacao,
                        clienteElretecLocal.Pessoa,
                        registradoraAberturaElretec,
                        trocoValor * -1,
                        decimal.Zero,
                        centroCustoFormaPagamentoElretec,
                        observacoesTroco,
                        vendaIds,
                        true,
                        vendaPdv.DataHora,
                        false,
                        vendaElretec.Id
                        );

                        // When a default cash form exists it replaces the payment's form on the
                        // change faturamento. Otherwise the copied form stays.
                        var formaPagamentoTroco = PelnoDexIntegratorBusiness.GetFormaPagamentoDinheiroPadrao(em, null);

                        if (formaPagamentoTroco != null)
                        {
                            atendimentoFaturamentoTroco.FormaPagamento = formaPagamentoTroco;
                        }

                        atendimentoFaturamentoTroco.Tipo = FaturamentoTipoEnum.Dinheiro;
                    }
                    else if (meioPagamentoTroco.Credito)
                    {
                        // The default consumer client cannot hold credit, so its id is compared
                        // with the payment's client first.
                        var clienteConsumidorPadraoId = GetClienteConsumidorId(em, empresa);

                        if (clienteElretecLocal.Id == clienteConsumidorPadraoId)
                        {
                            throw new InvalidOperationException("Não é permitido incluir crédito para o cliente consumidor padrão do Sistema Gestor.");
                        }

                        // The credit amount is the positive trocoValor, for example 7.70.
                        CreditoBusiness.InserirCredito(
                            em,
                            empresa,
                            usuarioElretec,
                            vendaElretec.Operacao,
                            clienteElretecLocal.Pessoa,
                            trocoValor,
                            centroCustoFormaPagamentoElretec,
                            observacoesTroco,
                            vendaIds,
                            true,
                            vendaPdv.DataHora
                            );

                        // Same fallback rule as cash: the default crédito form is used only when
                        // one is found.
                        var formaPagamentoTroco = PelnoDexIntegratorBusiness.GetFormaPagamentoCreditoPadrao(em, null);

                        if (formaPagamentoTroco != null)
                        {
                            atendimentoFaturamentoTroco.FormaPagamento = formaPagamentoTroco;
                        }

                        atendimentoFaturamentoTroco.Tipo = FaturamentoTipoEnum.Credito;
                    }
                    else if (meioPagamentoTroco.Vale)
                    {
                        // Without a control id no vale is created, but the change faturamento is
                        // still saved.
                        if (!string.IsNullOrEmpty(vendaPagamentoPdvTmp.IdOrigemControle))
                        {
                            // The first character of the control id is the origin type. The
                            // non-empty check above keeps Substring in range.
                            string origemIdTipoText = vendaPagamentoPdvTmp.IdOrigemControle.Substring(0, 1);

                            TipoValeOrigemEnum? tipoValeOrigemEnum = null;

                            var testaTipoValeOrigem = false;

                            // testaTipoValeOrigem ends up true when the first character matches no
                            // TipoValeOrigemEnum value.
                            if (!EnumUtils.TryGetEnumByValue(origemIdTipoText, ref tipoValeOrigemEnum))
                            {
                                testaTipoValeOrigem = true;
                            }

                            // Only a control id whose origin parses to Venda creates a vale. Any
                            // other origin leaves the vale untouched.
                            if (!testaTipoValeOrigem && tipoValeOrigemEnum == TipoValeOrigemEnum.Venda)
                            {
                                var valeCreditoElretec = new ValeCreditoVO();

                                var id = vendaPagamentoPdvTmp.IdOrigemControle;

                                // Looks up the vale by company and the full control id, loading
                                // only its id.
                                valeCreditoElretec = PelnoDexIntegratorBusiness.GetValeCreditoVOByControle(em, empresaId, id, ExpressionList.New(
                                        () => valeCreditoElretec.Id
                                        ));

                                // An existing vale with this control id is left as it is, and no
                                // credit is added for it.
                                if (valeCreditoElretec == null)
                                {
                                    // The new vale and its credit are recorded under the PDV
                                    // operator, not under usuarioElretec.
                                    var usuarioVendedor = PelnoDexIntegratorBusiness.NewUsuarioLoaded(vendaPdv.Operador);

                                    // The main client comes from the sale's client, not from the
                                    // payment's client. The consumer default client receives the
                                    // credit.
                                    var clientePrincipalElretec = GetCliente(em, vendaPdv.Cliente).Pessoa;
                                    var clienteConsumidorPadraoElretec = GetClienteConsumidor(em, empresaId).Pessoa;

                                    // The payment's Valor is passed to GerarValeCredito together
                                    // with trocoValor.
                                    var valeValor = vendaPagamentoPdvTmp.Valor;

                                    // Creates the vale for trocoValor under the control id. The
                                    // sale is then set as VendaGeradora and stored with a partial
                                    // save.
                                    valeCreditoElretec = CreditoBusiness.GerarValeCredito(em, empresa, usuarioVendedor, vendaElretec.Operacao, clientePrincipalElretec, clienteConsumidorPadraoElretec, trocoValor, id, TipoOperacaoFinanceiraEnum.VendaPDV, valeValor, true, true, null);
                                    valeCreditoElretec.VendaGeradora = vendaElretec;

                                    em.Save(valeCreditoElretec, () => valeCreditoElretec.VendaGeradora);

                                    // Credits trocoValor to the default consumer client, bound to
                                    // the new vale. It uses the payment's text rather than the
                                    // "Troco" text.
                                    CreditoBusiness.InserirCredito(
                                        em,
                                        empresa,
                                        usuarioVendedor,
                                        vendaElretec.Operacao,
                                        clienteConsumidorPadraoElretec,
                                        trocoValor,
                                        centroCustoFormaPagamentoElretec,
                                        observacoes,
                                        vendaIds,
                                        true,
                                        vendaPdv.DataHora,
                                        valeCreditoElretec
                                        );
                                }
                            }
                        }

                        // Same fallback rule: the default vale form replaces the copied one only
                        // when found.
                        var formaPagamentoTroco = PelnoDexIntegratorBusiness.GetFormaPagamentoValePadrao(em, null);

                        if (formaPagamentoTroco != null)
                        {
                            atendimentoFaturamentoTroco.FormaPagamento = formaPagamentoTroco;
                        }

                        atendimentoFaturamentoTroco.Tipo = FaturamentoTipoEnum.Vale;
                    }
                    else
                    {
                        throw new InvalidOperationException($"Meio de pagamento '{meioPagamentoTroco.DefaultText}' de troco inválido.");
                    }

                    // The change faturamento is saved before its installment, which references it.
                    em.Save(atendimentoFaturamentoTroco);

                    // The installment takes the type chosen by the change branch, and is the last
                    // record saved for this payment.
                    faturamentoParcela.Tipo = atendimentoFaturamentoTroco.Tipo;

                    em.Save(faturamentoParcela);
                }
            }
        }
    }
}
