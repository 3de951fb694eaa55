/*
 * Posts the financial records for a Pix payment or a change voucher during checkout, returns fixed
 * report definitions, checks and lists a sale's receivable boletos and duplicatas, sends SMS
 * notices, chooses the CFOP for invoicing a sale, and cancels a sale inside a transaction. The two
 * financial methods take the caller's entity manager and an args object, and they save each record
 * as soon as it is built, so they rely on whatever transaction the caller holds. The convenience
 * overloads that take no entity manager open their own, delegate to the overload that takes one,
 * and roll back and rethrow on failure. The SMS methods silently drop any error raised while
 * sending.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.Business.Arguments;
using PelnoDex.Business.Cadastros.Cliente;
using PelnoDex.Business.Cadastros.Financeiro;
using PelnoDex.Business.Cadastros.Pessoa;
using PelnoDex.Business.Cadastros.Sistema;
using PelnoDex.Business.Enums;
using PelnoDex.Business.Operacoes.Financeiro.ContaBancaria;
using PelnoDex.Business.Operacoes.Financeiro.Credito;
using PelnoDex.Business.Operacoes.Financeiro.Registradora;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.Business.Preferencias.Sistema.Servico;
using PelnoDex.Business.Utils;
using PelnoDex.Core;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContaBancaria;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Boleto;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Duplicata;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Credito;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Vale;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Domain.Entities.Sistema.Relatorio;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Domain.Enums.Financeiro;
using System;
using System.Collections.Generic;

namespace PelnoDex.Business.Operacoes.Atendimento
{
    public static partial class VendaBusiness
    {

        #region - Gerar Financeiro Pix -

        /// <summary>
        /// Gerar o financeiro quando a modalidade de pagamento é pix.
        /// </summary>
        /// <param name="em"></param>
        /// <param name="args"></param>
        public static void GerarFinanceiroPix(IEntityManager em, AtendimentoFaturamentoArgs args)
        {
            string observacao = string.Format("Venda no Pix No.: {0}", args.Venda.Id);
            // A null cost centre is rejected before anything is saved, so a failed check leaves no
            // partial receipt behind.
            FinanceiroCentroCustoVO financeiroCentroCustoVO = args.CentroCusto;

            if (args.CentroCusto == null)
                throw new Exception("Centro de custo inválido para esta forma de pagamento.");

            FinanceiroContaBancariaVO financeiroContaBancariaVO = args.ContaBancariaPix;
            // The receipt operation carries the signed ValorPago, so a negative (change) amount is
            // recorded as negative here.
            OperacaoRecebimentoVO operacaoRecebimentoVO = OperacaoRecebimentoBusiness.GerarOperacaoRecebimento(args.Venda.Operacao, args.AtendimentoFaturamento.FormaPagamento, args.AtendimentoFaturamento.ValorPago, args.TipoOrigem, TipoOperacaoFinanceiraEnum.Pix);
            operacaoRecebimentoVO.QuantidadeParcelas = args.AtendimentoFaturamento.QtdParcelas;
            operacaoRecebimentoVO.Persisted = true;

            em.Save(operacaoRecebimentoVO);

            // This is stored on args before args is passed to the register-document builders
            // below. It is also how the caller gets the receipt operation back.
            args.OperacaoRecebimento = operacaoRecebimentoVO;

            RegistradoraMovimentacaoDocumentoVO registradoraMovimentacaoDocumentoVO;
            // A negative paid value means Pix change going out. For example, ValorPago = -12.50
            // yields valorPixTroco = 12.50, which is passed as the second amount with 0.00 as the
            // first. The description keeps the signed -12.50.
            if (args.AtendimentoFaturamento.ValorPago < 0)
            {
                decimal valorPixTroco = args.AtendimentoFaturamento.ValorPago * -1;
                registradoraMovimentacaoDocumentoVO = RegistradoraBusiness.GerarRegistradoraMovimentacaoDocumento(args, 0.00M, valorPixTroco, string.Format("VE{0:0}", args.Venda.Id), string.Format("Venda [{0}] Pix R${1:0.00}", args.Venda.Id, args.AtendimentoFaturamento.ValorPago), FaturamentoTipoEnum.Pix);
            }
            else
            {
                // When the value is zero or positive, the overload without explicit amounts is
                // used, so the amounts come from args.
                registradoraMovimentacaoDocumentoVO = RegistradoraBusiness.GerarRegistradoraMovimentacaoDocumento(args, string.Format("VE{0:0}", args.Venda.Id), string.Format("Venda [{0}] Pix R${1:0.00}", args.Venda.Id, args.AtendimentoFaturamento.ValorPago), FaturamentoTipoEnum.Pix);
            }

            em.Save(registradoraMovimentacaoDocumentoVO);

            // The bank cash movement receives the signed ValorPago, the centre checked above, and
            // the sale id formatted as an integer for its document number.
            ContaBancariaMovimentacaoEspecieVO movimentacao = ContaBancariaBusiness.InserirMovimentacaoEspecie(em, args.Empresa, args.Usuario, args.Venda.Operacao, args.Venda.Atendimento.Cliente.Pessoa, financeiroContaBancariaVO, args.AtendimentoFaturamento.ValorPago, financeiroCentroCustoVO, observacao, FormaterUtils.FormatInteger(args.Venda.Id), true);

            movimentacao.OperacaoRecebimento = operacaoRecebimentoVO;

            // Only the link to the receipt operation is passed to this save, because the movement
            // itself was produced by InserirMovimentacaoEspecie.
            em.Save(movimentacao, () => movimentacao.OperacaoRecebimento);
        }

        #endregion

        #region - Gerar Financeiro Vale Troco -
        /// <summary>
        /// Turns the change from a sale into a store-credit voucher. It creates the voucher, takes
        /// the cash out of the register opened for change, records a credit movement tied to both,
        /// and stamps the voucher code on the faturamento. It needs an open register in
        /// args.RegistradoraAberturaTroco and throws before saving anything if there is none.
        /// </summary>
        public static void GerarFinanceiroValeTroco(IEntityManager em, AtendimentoFaturamentoArgs args)
        {
            if (args.RegistradoraAberturaTroco == null)
                throw new Exception("Não há nenhuma registradora aberta para o troco.");

            EmpresaVO empresa = args.Venda.Operacao.Empresa;
            PessoaVO pessoa = args.Cliente.Pessoa;
            UsuarioVO usuario = args.Usuario;
            VendaVO venda = args.Venda;
            decimal totalValorVale = args.AtendimentoFaturamento.ValorPago;


            // The voucher is always for the absolute amount: a ValorPago of -30.00 or of 30.00
            // both give 30.00.
            totalValorVale = (totalValorVale > 0) ? totalValorVale : totalValorVale * -1;

            string descricaoTrocoVenda = string.Format("Troco da Venda[{0:0}] - {1:dd/MM/yyyy}", venda.Id, venda.Data);
            string documentoOrigemTroco = string.Format("VE{0:0}", args.Venda.Id);

            // Gerar o vale da troca da venda.
            string valeGerado = string.Format("{0}{1:00}{2:0000000000}", TipoValeOrigemEnum.TrocoPDV.ToInteger(), empresa.Id, args.Venda.Operacao.Id);
            // The sale's net total is passed alongside the voucher amount. The voucher is then
            // linked back to the sale that generated it.
            ValeCreditoVO valeCredito = CreditoBusiness.GerarValeCredito(em, empresa, usuario, venda.Operacao, pessoa, pessoa, totalValorVale, valeGerado, TipoOperacaoFinanceiraEnum.Vale, venda.Atendimento.ValorTotalLiquido);
            valeCredito.VendaGeradora = venda;
            valeCredito.Persisted = true;
            em.Save(valeCredito, () => valeCredito.VendaGeradora, () => valeCredito.Persisted);

            // Gerar a movimentação da registradora do SAIDA DE VALOR PARA GERAR O VALE.
            RegistradoraMovimentacaoDocumentoVO registradoraMovimentacaoDocumentoVO = RegistradoraBusiness.GerarRegistradoraMovimentacaoDocumento(args.RegistradoraAberturaTroco, (OperacaoRecebimentoVO)null, venda.Operacao, valeCredito.Usuario, valeCredito.ValorVale * -1, FaturamentoTipoEnum.Dinheiro, documentoOrigemTroco, descricaoTrocoVenda, (PessoaVO)null, 1);
            registradoraMovimentacaoDocumentoVO.CentroCusto = args.CentroCusto;
            em.Save(registradoraMovimentacaoDocumentoVO);

            // Gerar Credito de Troco.
            CreditoMovimentacaoVO movimentacao = CreditoBusiness.InserirCredito(em, empresa, usuario, valeCredito.OperacaoOrigem, pessoa, totalValorVale, args.CentroCusto, descricaoTrocoVenda, null, true, null, valeCredito);
            // This link is set after InserirCredito returns, so it needs its own save, limited to
            // that property.
            movimentacao.RegistradoraMovimentacaoDocumento = registradoraMovimentacaoDocumentoVO;
            em.Save(movimentacao, () => movimentacao.RegistradoraMovimentacaoDocumento);

            // Setar campo de controle no faturamento.
            args.AtendimentoFaturamento.MakeLoaded();
            args.AtendimentoFaturamento.ValeControle = valeGerado;
            em.Save(args.AtendimentoFaturamento, () => args.AtendimentoFaturamento.ValeControle);
        }
        #endregion

        #region - Relatórios -

        /// <summary>
        /// Each report getter returns one fixed entry from Repository.RelatoriosById by its numeric
        /// key. They do no lookup beyond that indexer.
        /// </summary>
        public static RelatorioVO GetRelatorioPedidoVenda()
        {
            RelatorioVO relatorioVO = Repository.RelatoriosById[65];
            return relatorioVO;
        }
        public static RelatorioVO GetRelatorioTermoCompromissoRetirada()
        {

            RelatorioVO relatorioVO = Repository.RelatoriosById[211];
            return relatorioVO;
        }

        /// <summary>
        /// Retorna o relatório padrão para entrega.
        /// </summary>
        /// <returns></returns>
        public static RelatorioVO GetRelatorioEntrega()
        {

            RelatorioVO relatorioVO = Repository.RelatoriosById[204];
            return relatorioVO;
        }

        /// <summary>
        /// Retorna o relatório padrão de duplicatas.
        /// </summary>
        /// <returns></returns>
        public static RelatorioVO GetRelatorioDuplicatas()
        {

            RelatorioVO relatorioVO = Repository.RelatoriosById[243];

            return relatorioVO;
        }

        public static RelatorioVO GetRelatorioVale()
        {
            RelatorioVO relatorioVO = Repository.RelatoriosById[245];
            return relatorioVO;
        }


        public static RelatorioVO GetRelatorioValeTroco()
        {
            RelatorioVO relatorioVO = Repository.RelatoriosById[246];
            return relatorioVO;
        }

        /// <summary>
        /// Opens a dedicated entity manager, which the using block disposes. Any exception triggers
        /// a rollback and is rethrown unchanged.
        /// </summary>
        public static bool HasBoleto(VendaVO venda, DocumentoSituacaoEnum situacao)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {

                try
                {
                    return HasBoleto(em, venda, situacao);
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Matches boleto parcels whose receivable document was generated by the sale's operation,
        /// belongs to the same company, and has the given situation. Only the document id is
        /// fetched, because the answer depends only on whether at least one row comes back.
        /// </summary>
        public static bool HasBoleto(IEntityManager em, VendaVO venda, DocumentoSituacaoEnum situacao)
        {
            var boletoVO = new BoletoParcelaReceberVO();

            var result = em.GetAll(boletoVO, ExpressionList.New(() => boletoVO.DocumentoParcelaReceber.Id),
                            DetachedCriteria.New(() => boletoVO.DocumentoParcelaReceber.OperacaoGeradora.Id == venda.Operacao.Id,
                                                        () => boletoVO.DocumentoParcelaReceber.OperacaoGeradora.Empresa.Id == venda.Operacao.Empresa.Id,
                                                        () => boletoVO.DocumentoParcelaReceber.Situacao.Id == (double)situacao.ToInteger()));

            return result.Count > 0;
        }

        /// <summary>
        /// Same wrapper pattern as HasBoleto: the call runs on a new entity manager, with rollback
        /// and rethrow on error.
        /// </summary>
        public static IList<BoletoParcelaReceberVO> GetBoletos(VendaVO venda, DocumentoSituacaoEnum situacao, ICollection<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {

                try
                {
                    return GetBoletos(em, venda, situacao, expressions);
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }
    
        public static IList<BoletoParcelaReceberVO> GetBoletos(IEntityManager em, VendaVO venda, DocumentoSituacaoEnum situacao, ICollection<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            var boletoVO = new BoletoParcelaReceberVO();

            // When the caller gives a null or empty projection list, it is replaced with one that
            // loads the whole boleto entity. Callers that want only some fields must pass at least
            // one expression.
            if(expressions == null || expressions.Count == 0)
            {
                expressions = ExpressionList.New(() => boletoVO);
            }

            // The filters are the same as in HasBoleto, but this returns the matching parcels as a
            // list instead of a yes/no answer.
            var result = em.GetAllList(boletoVO, expressions,
                            DetachedCriteria.New(() => boletoVO.DocumentoParcelaReceber.OperacaoGeradora.Id == venda.Operacao.Id,
                                                        () => boletoVO.DocumentoParcelaReceber.OperacaoGeradora.Empresa.Id == venda.Operacao.Empresa.Id,
                                                        () => boletoVO.DocumentoParcelaReceber.Situacao.Id == (double)situacao.ToInteger()));
            
            return result;
        }
    
    /// <summary>
    /// Runs HasDuplicata on a new entity manager, rolling back and rethrowing if it fails.
    /// </summary>
    public static bool HasDuplicata(VendaVO venda, DocumentoSituacaoEnum situacao)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {

                try
                {
                    return HasDuplicata(em, venda, situacao);
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Does the same check as HasBoleto but over duplicata parcels: the same operation, company
        /// and situation filters, and only the document id projected.
        /// </summary>
        public static bool HasDuplicata(IEntityManager em, VendaVO venda, DocumentoSituacaoEnum situacao)
        {
            var boletoVO = new DuplicataParcelaReceberVO();

            var result = em.GetAll(boletoVO, ExpressionList.New(() => boletoVO.DocumentoParcelaReceber.Id),
                            DetachedCriteria.New(() => boletoVO.DocumentoParcelaReceber.OperacaoGeradora.Id == venda.Operacao.Id,
                                                        () => boletoVO.DocumentoParcelaReceber.OperacaoGeradora.Empresa.Id == venda.Operacao.Empresa.Id,
                                                        () => boletoVO.DocumentoParcelaReceber.Situacao.Id == (double)situacao.ToInteger()));

            return result.Count > 0;

        }

        public static void SendMensagemPedidoVenda(IEntityManager em, EmpresaVW empresa, ClienteVW cliente, VendaVO venda)
        {
            // A message is sent only when the customer has a non-empty phone and the company has
            // an RALBETO port set.
            if (cliente != null && cliente.Fone != null && !StringUtils.IsEmpty(cliente.Fone.Fone))
            {
                // This lookup sits outside the try block, so a failure here still reaches the
                // caller. Only the send and the text formatting below are silenced.
                string portaCOMSMS = PreferenciaEmpresaServicoBusiness.GetPortaCOMSMS(em, empresa);

                if (!StringUtils.IsEmpty(portaCOMSMS))
                {
                    try
                    {
                        // The phone is reduced to its digits before sending. The empty catch drops
                        // every failure, including missing names on the customer or company, so
                        // the sale flow is never interrupted by the notice.
                        RalbetoUtils.EnviarMenssagem(StringUtils.OnlyNumericChars(cliente.Fone.Fone), portaCOMSMS, string.Format(
                    "Cliente {0} realizou um pedido de venda no estabelecimento {1} no valor de R$ {2} na data {3}.",
                    cliente.Pessoa.NomeRazao, empresa.PessoaJuridica.Pessoa.NomeRazao, venda.Atendimento.ValorTotalLiquido.FormatDecimal(), venda.Data.FormatDate()));

                    }
                    catch
                    { }
                }
            }
        }

        /// <summary>
        /// Follows the same guards and silent-failure send as SendMensagemPedidoVenda, but the text
        /// carries the invoice's total and emission date instead of the sale's net total.
        /// </summary>
        public static void SendMensagemNotaFiscal(IEntityManager em, EmpresaVW empresa, ClienteVW cliente, NotaFiscalPropriaVO notaFiscal)
        {
            if (cliente != null && cliente.Fone != null && !StringUtils.IsEmpty(cliente.Fone.Fone))
            {
                string portaCOMSMS = PreferenciaEmpresaServicoBusiness.GetPortaCOMSMS(em, empresa);

                if (!StringUtils.IsEmpty(portaCOMSMS))
                {
                    try
                    {
                        RalbetoUtils.EnviarMenssagem(StringUtils.OnlyNumericChars(cliente.Fone.Fone), portaCOMSMS, string.Format(
                            "Nota fiscal emitida para cliente {0} no estabelecimento {1} no valor de R$ {2} na data {3}.",
                            cliente.Pessoa.NomeRazao, empresa.PessoaJuridica.Pessoa.NomeRazao, notaFiscal.TotalNotaValor.FormatDecimal(), notaFiscal.DataEmissao.FormatDate()));

                    }
                    catch
                    { }
                }
            }
        }
        /// <summary>
        /// Identical to SendMensagemNotaFiscal apart from the wording, which names a consumer
        /// invoice.
        /// </summary>
        public static void SendMensagemNotaFiscalConsumidor(IEntityManager em, EmpresaVW empresa, ClienteVW cliente, NotaFiscalPropriaVO notaFiscal)
        {
            if (cliente != null && cliente.Fone != null && !StringUtils.IsEmpty(cliente.Fone.Fone))
            {
                string portaCOMSMS = PreferenciaEmpresaServicoBusiness.GetPortaCOMSMS(em, empresa);

                if (!StringUtils.IsEmpty(portaCOMSMS))
                {
                    try
                    {
                        RalbetoUtils.EnviarMenssagem(StringUtils.OnlyNumericChars(cliente.Fone.Fone), portaCOMSMS, string.Format(
                            "Nota fiscal de consumidor emitida para cliente {0} no estabelecimento {1} no valor de R$ {2} na data {3}.",
                            cliente.Pessoa.NomeRazao, empresa.PessoaJuridica.Pessoa.NomeRazao, notaFiscal.TotalNotaValor.FormatDecimal(), notaFiscal.DataEmissao.FormatDate()));

                    }
                    catch
                    { }
                }
            }
        }

        /// <summary>
        /// Picks the outgoing CFOP for invoicing a sale. The choice depends on whether the goods
        /// are to be picked up, whether the company's and the customer's municipality siglas
        /// differ, and whether the sale is already concluded. A customer address with no
        /// municipality is rejected with an error that names the customer.
        /// </summary>
        public static EfdCfopVO GetCfop(EmpresaVW empresa, ClienteVW cliente, VendaVO vendasFirst)
        {


            // The company is reloaded with its municipality sigla, because every branch below
            // compares that sigla with the customer's.
            EmpresaVW empresaVO = EmpresaBusiness.GetEmpresa(empresa.Id.ToDouble(), ExpressionList.New(() => empresa.Endereco.Municipio.Sigla));

            if (cliente.Endereco.Municipio == null)
            {
                throw new Exception(string.Format("O cliente [{0:0} - {1}] não possui município no endereço padrão, é necessário prencher esta informação antes de continuar.", cliente.Id, cliente.Pessoa.NomeRazao));
            }


            RegraTributariaVO regraTributariaVO;
            RegraTributariaVO regraTributariaDefaultVO;
            // Pick-up sales use only the future-delivery rule, and their CFOP never depends on the
            // sale state. A missing rule throws instead of falling back to the default rule.
            if (vendasFirst.Atendimento.IsRetirarItem)
            {
                RegraTributariaVO entregaFuturaFaturamento = PreferenciaEmpresaEFDBusiness.GetRegraTributariaEntregaFuturaFaturamento(empresa);

                if (entregaFuturaFaturamento == null)
                    throw new Exception("Não é possível finalizar um faturamento à retirar sem uma regra tributária de Entrega Futura cadastrada.");

                EfdCfopVO cfopVO = new EfdCfopVO();
                // Differing siglas choose CfopSaidaFora and equal ones choose CfopSaida. In both
                // cases only the Id and Descricao are filled in.
                if (empresaVO.Endereco.Municipio.Sigla != cliente.Endereco.Municipio.Sigla)
                {

                    return entregaFuturaFaturamento.CfopSaidaFora.FillEntity<EfdCfopVO>(ExpressionList.New(() => cfopVO.Id, () => cfopVO.Descricao));
                }
                else
                {

                    return entregaFuturaFaturamento.CfopSaida.FillEntity<EfdCfopVO>(ExpressionList.New(() => cfopVO.Id, () => cfopVO.Descricao));
                }
            }
            else
            {
                // This instance serves only as a template for the projection. The default rule is
                // loaded with just the Id and Descricao of both CFOPs.
                regraTributariaVO = new RegraTributariaVO();
                regraTributariaDefaultVO = PreferenciaEmpresaEFDBusiness.GetRegraTributariaPadrao(empresa, ExpressionList.New(() => regraTributariaVO.CfopSaida.Id, () => regraTributariaVO.CfopSaida.Descricao, () => regraTributariaVO.CfopSaidaFora.Id, () => regraTributariaVO.CfopSaidaFora.Descricao));
            }

            // Siglas are compared as plain strings. For a concluded sale whose company and
            // customer siglas differ, the CFOP with first key 6929 is returned, and with equal
            // siglas the one with key 5929. Both ignore the default rule.
            if (empresaVO.Endereco.Municipio.Sigla != cliente.Endereco.Municipio.Sigla)
            {
                if (vendasFirst.Estado == VendaEstadoEnum.Concluida)
                {
                    return 6929.GetEntityByFirstKey<EfdCfopVO>();
                }
                else
                {
                    // A sale that is not concluded falls back to the default rule's CFOP. If the
                    // company has no default rule, null is returned and the caller must handle it.
                    if (regraTributariaDefaultVO != null)
                    {
                        return regraTributariaDefaultVO.CfopSaidaFora;
                    }

                    return null;
                }
            }
            else
            {
                if (vendasFirst.Estado == VendaEstadoEnum.Concluida)
                {
                    return 5929.GetEntityByFirstKey<EfdCfopVO>();
                }
                else
                {
                    if (regraTributariaDefaultVO != null)
                    {
                        return regraTributariaDefaultVO.CfopSaida;
                    }

                    return null;
                }
            }
        }

        #endregion

        /// <summary>
        /// Cancels a sale as one unit of work. The overload that takes an entity manager runs
        /// between BeginTransaction and CommitTransaction, and any exception rolls everything back
        /// and is rethrown, so a failed cancellation leaves no partial changes committed.
        /// </summary>
        public static void CancelarVenda(UsuarioVO usuario, VendaVO venda)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    CancelarVenda(em, usuario, venda);
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }


    }
}
