/*
 * Static helpers for receivable installments: they build installment numbers, classify an
 * installment by due date or status, split an amount into dated installments and group them under
 * a contract, compute interest and late fees, and cancel installments. Interest, fee and
 * cancellation methods come in pairs. The overload without an entity manager opens its own
 * transaction and delegates to the overload that takes one. Those overloads read company financial
 * preferences and the client's tolerance days, then call SQL-backed calculations inside the same
 * transaction. Installment amounts and due dates come from the Veltatec business class of the same
 * name.
 */
using Veltatec.Business.Operacoes.Financeiro.ContasReceber;
using Veltatec.Business.BusinessArgs;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Extension;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Business.Enums;
using PelnoDex.Business.Operacoes.Cliente;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Recebimento;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Business.Preferencias.Empresa.Financeiro;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Domain.Entities.Operacao.Cliente;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Enums.Financeiro;
using System;
using System.Collections.Generic;
using System.Linq;


namespace PelnoDex.Business.Operacoes.Financeiro.ContasReceber
{
    public static class ContaReceberDocumentoParcelaBusiness
    {
        /// <summary>
        /// The number is the type's integer value, the contract Id padded to eight digits, a dash,
        /// then installment/total, plus "R" and the count when Refaturada is positive. Example:
        /// type value 1, contract 42, installment 2 of 3, Refaturada 0 gives "100000042-2/3"; with
        /// Refaturada 1 it gives "100000042-2/3R1". DocumentoContratoReceber must be set.
        /// </summary>
        public static string GerarNumeroDocumento(DocumentoParcelaReceberVO parcela)
        {
            string entradarefatura = parcela.Refaturada > 0 ? $"R{parcela.Refaturada}" : "";

            return $"{(int)parcela.Tipo}{parcela.DocumentoContratoReceber.Id:00000000}-{parcela.Parcela}/{parcela.DocumentoContratoReceber.QuantidadeParcelas}{entradarefatura}";
        }
        /// <summary>
        /// Receives untyped rows; the cast throws if entity is another type.
        /// </summary>
        public static bool IsVencida(object entity)
        {
            return IsVencida((DocumentoParcelaReceberVO)entity);
        }
        /// <summary>
        /// Only the date parts are compared against the local clock, so an installment due today is
        /// not overdue. IsVenceHoje covers that day.
        /// </summary>
        public static bool IsVencida(DocumentoParcelaReceberVO entity)
        {
            if (entity.DataVencimento.Date < DateTime.Now.Date)
                return true;

            return false;
        }
        public static bool IsVenceHoje(object entity)
        {
            return IsVenceHoje((DocumentoParcelaReceberVO)entity);
        }
        public static bool IsVenceHoje(DocumentoParcelaReceberVO entity)
        {
            if (entity.DataVencimento.Date == DateTime.Now.Date)
                return true;

            return false;
        }
        public static bool IsLiquidada(object entity)
        {
            return IsLiquidada((DocumentoParcelaReceberVO)entity);
        }
        /// <summary>
        /// Partially liquidated installments count as liquidated too. Situacao must be loaded.
        /// </summary>
        public static bool IsLiquidada(DocumentoParcelaReceberVO entity)
        {
            if(entity.Situacao.Id == ConvertibleUtils.ToInteger(DocumentoSituacaoEnum.Liquidado))
                return true;

            if (entity.Situacao.Id == ConvertibleUtils.ToInteger(DocumentoSituacaoEnum.LiquidadoParcialmente))
                return true;

            return false;
        }
        public static bool IsCancelada(DocumentoParcelaReceberVO entity)
        {
            if (entity.Situacao.Id == ConvertibleUtils.ToInteger(DocumentoSituacaoEnum.Cancelado))
                return true;

            return false;
        }
        /// <summary>
        /// Emission and due date and time are copied from the first installment, so the list must
        /// be non-empty, since First throws otherwise. ValorPorParcela is recomputed as an even
        /// split of the total and is not read from the installments, whose last one may hold a
        /// rounding remainder.
        /// </summary>
        public static DocumentoContratoReceberVO GerarDocumento(List<DocumentoParcelaReceberVO> documentoParcelas, OperacaoRecebimentoVO operacaoRecebimento, EmpresaVO empresa, ClienteVW cliente)
        {
            DocumentoContratoReceberVO documento = new DocumentoContratoReceberVO();

            documento.OperacaoRecebimento = operacaoRecebimento;
            documento.Cliente = cliente;
            documento.DataEmissao = documentoParcelas.First().DataEmissao;
            documento.HoraEmissao = documentoParcelas.First().HoraEmissao;
            documento.DataVencimento = documentoParcelas.First().DataVencimento;
            documento.HoraVencimento = documentoParcelas.First().HoraVencimento;
            documento.Empresa = empresa;
            documento.QuantidadeParcelas = documentoParcelas.Count;
            documento.ValorTotal = documentoParcelas.Sum(x => x.ValorCapitalTotal);
            documento.ValorPorParcela = ContaReceberDocumentoParcelaBusiness.GetValorParcela(documento.ValorTotal, documentoParcelas.Count);

            return documento;
        }
        /// <summary>
        /// Splits valor into installments dated by the payment form's rules. The last installment
        /// absorbs any rounding difference, so the installments always sum back to valor.
        /// </summary>
        public static List<DocumentoParcelaReceberVO> GerarDocumentoParcelas(EmpresaVO empresa, FinanceiroFormaPagamentoVO formaPagamento, decimal valor, string referencia, string observacao, int quantidadeParcelas = -1, DateTime? primeiroVencimento = null, DateTime? dataEmissaoParam = null, int? diaVencimento = null, FinanceiroPortadorVO portador = null)
        {
            List<DocumentoParcelaReceberVO> parcelas = new List<DocumentoParcelaReceberVO>();

            decimal soma = 0;

            // When the form does not use a maximum, the caller's count is ignored and the form's
            // fixed count is used.
            if (formaPagamento.UsaMaxParcelas == false)
            {
                quantidadeParcelas = formaPagamento.QuantidadeParcelas;
            }
            else
            {
                // Both checks are skipped when the form has a formula, because the final count is
                // then taken from the dates the formula produces.
                if (quantidadeParcelas > formaPagamento.QuantidadeParcelas && StringUtils.IsEmpty(formaPagamento.Formula))
                {
                    throw new Exception($"A quantidade máxima de parcelas é {formaPagamento.QuantidadeParcelas}");
                }
                if (quantidadeParcelas <= 0 && StringUtils.IsEmpty(formaPagamento.Formula))
                {
                    throw new Exception($"A quantidade de parcelas não pode ser menor ou igual a zero.");
                }
            }

            FinanceiroFormaPagamentoArgs args = new FinanceiroFormaPagamentoArgs();
            args.Formula = formaPagamento.Formula;
            args.DiasEntreParcelas = formaPagamento.DiasEntreParcelas;
            args.QuantidadeParcelas = quantidadeParcelas;
            args.Mensal = formaPagamento.Mensal;
            args.UsaMaxParcelas = formaPagamento.UsaMaxParcelas;

            // Defaults to the current moment, including time of day, which later becomes
            // HoraEmissao.
            DateTime dataEmissao = dataEmissaoParam ?? DateTime.Now;

            // The client's preferred due day is honored only when the company preference enables
            // it.
            if (PreferenciaEmpresaFinanceiroBusiness.IsConsiderarDiaVencimentoCliente(empresa) == false)
                diaVencimento = null;

            var datas = Veltatec.Business.Operacoes.Financeiro.ContasReceber.ContaReceberDocumentoParcelaBusiness.GetDatas(args, dataEmissao, primeiroVencimento, diaVencimento, formaPagamento.Carencia);

            // The count is replaced by the number of dates generated, so a formula can yield a
            // count other than the one requested.
            quantidadeParcelas = datas.Count;

            var valorDivisao = GetValorParcela(valor, quantidadeParcelas);

            int parcelaIteracao = 1;
            foreach (var data in datas)
            {
                var parcela = new DocumentoParcelaReceberVO();
                parcela.Situacao = DocumentoSituacaoBusiness.GetDocumentoSituacao(DocumentoSituacaoEnum.Aberto);
                parcela.Portador = portador;
                parcela.DataEmissao = dataEmissao;
                parcela.HoraEmissao = parcela.DataEmissao.TimeOfDay;
                parcela.DataVencimento = data.Date;
                // DataVencimento was set from data.Date, so this time is always midnight.
                parcela.HoraVencimento = parcela.DataVencimento.TimeOfDay;
                parcela.Parcela = parcelaIteracao;
                parcela.ValorLiquidado = 0m;
                // Each installment is rounded to two places and the sum accumulates the rounded
                // share. The remainder added to the last installment therefore covers the
                // per-installment rounding. Example: 100 in 3 gives 33.33, 33.33, 33.34.
                parcela.ValorCapitalTotal = MathUtils.Round(valorDivisao, 2);
                parcela.ValorRestante = parcela.ValorCapitalTotal;
                parcela.Referencia = referencia;
                parcela.Observacoes = observacao;

                soma += parcela.ValorCapitalTotal;

                parcelas.Add(parcela);

                parcelaIteracao++;
            }

            // Example: 100 in 3 sums to 99.99, so the difference 0.01 goes to the last
            // installment.
            decimal diferenca = valor - soma;

            // Last throws if no dates were generated.
            DocumentoParcelaReceberVO parcelaFinal = parcelas.Last();

            parcelaFinal.ValorCapitalTotal += MathUtils.Round(diferenca, 2);
            // Re-synced because ValorRestante was copied before the remainder was added.
            parcelaFinal.ValorRestante = parcelaFinal.ValorCapitalTotal;

            return parcelas;
        }
        /// <summary>
        /// Runs the calculation in a new transaction and loads the client's custom interest inside
        /// it.
        /// </summary>
        public static decimal GetValorJuros(EmpresaVO empresa, ClienteVO cliente, decimal valorCapital, DateTime dataVencimento, DateTime dataCalculoJuros, DocumentoTipoEnum tipo)
        {
            return EntityManagerExtensions.DoTransaction<decimal>(
                typeof(PelnoDexEntity),
                (Func<IEntityManager, decimal>)(x => GetValorJuros(x, empresa, cliente, valorCapital, dataVencimento, dataCalculoJuros, tipo)));
        }
        /// <summary>
        /// Custom interest is looked up only when a client is given; otherwise the company rate
        /// applies.
        /// </summary>
        public static decimal GetValorJuros(Veltatec.Data.Framework.Manager.IEntityManager em, EmpresaVO empresa, ClienteVO cliente, decimal valorCapital, DateTime dataVencimento, DateTime dataCalculoJuros, DocumentoTipoEnum tipo)
        {
            ClienteJurosPersonalizadoVW jurosPersonalizado = null;

            if (cliente != null)
            {
                jurosPersonalizado = ClienteOperacaoBusiness.GetJurosPersonalizadoVW(em, cliente);
            }

            return GetValorJuros(em, empresa, cliente, valorCapital, dataVencimento, dataCalculoJuros, jurosPersonalizado, tipo);
        }
        public static decimal GetValorJuros(EmpresaVO empresa, ClienteVO cliente, decimal valorCapital, DateTime dataVencimento, DateTime dataCalculoJuros, ClienteJurosPersonalizadoVW clienteJurosPersonalizado, DocumentoTipoEnum tipo)
        {
            return EntityManagerExtensions.DoTransaction<decimal>(
                typeof(PelnoDexEntity),
                (Func<IEntityManager, decimal>)(x => GetValorJuros(x, empresa, cliente, valorCapital, dataVencimento, dataCalculoJuros, clienteJurosPersonalizado, tipo)));
        }
        /// <summary>
        /// Credit returns never accrue interest.
        /// </summary>
        public static decimal GetValorJuros(Veltatec.Data.Framework.Manager.IEntityManager em, EmpresaVO empresa, ClienteVO cliente, decimal valorCapital, DateTime dataVencimento, DateTime dataCalculoJuros, ClienteJurosPersonalizadoVW clienteJurosPersonalizado, DocumentoTipoEnum tipo)
        {
            if (tipo == DocumentoTipoEnum.DevolucaoCredito)
                return 0m;

            bool jurosComposto = PreferenciaEmpresaFinanceiroBusiness.IsJurosComposto(em, empresa);

            // Confession documents always use simple interest, whatever the company setting.
            if (tipo == DocumentoTipoEnum.Confissao)
            {
                jurosComposto = false;
            }

            int carenciaJurosMulta = PreferenciaEmpresaFinanceiroBusiness.GetCarenciaJurosMulta(em, empresa);

            // A positive client tolerance replaces the company grace period. A null client or zero
            // tolerance keeps the company value.
            if (cliente?.DiasTolerancia > 0)
            {
                carenciaJurosMulta = cliente.DiasTolerancia;
            }

            decimal taxaDeJuros;

            // A missing record makes the comparison false, as does a blocked one, so both fall
            // back to the company daily rate.
            if (clienteJurosPersonalizado?.Bloqueado == false)
            {
                taxaDeJuros = clienteJurosPersonalizado.Percentual;
            }
            else
            {
                taxaDeJuros = PreferenciaEmpresaFinanceiroBusiness.GetTaxaJurosDiaria(em, empresa, false);
            }

            // The amount is computed by a database function in the current transaction, from the
            // rate, dates, grace days and compounding flag.
            decimal juros = ContasReceberRecebimentoBusiness.CalcularJurosSqlFunction(em.Transaction, valorCapital, taxaDeJuros, dataVencimento, dataCalculoJuros, carenciaJurosMulta, jurosComposto);

            return juros;
        }
        /// <summary>
        /// The arguments pass positionally: valorBase becomes valorCapital, dataInicial becomes the
        /// due date and dataFinal becomes the calculation date. Any failure rolls back and
        /// rethrows.
        /// </summary>
        public static decimal GetValorMulta(EmpresaVO empresa, ClienteVO cliente, decimal valorBase, DateTime dataInicial, DateTime dataFinal, DocumentoTipoEnum tipo)
        {
            decimal multa;

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    multa = GetValorMulta(em, empresa, cliente, valorBase, dataInicial, dataFinal, tipo);

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }

            return multa;
        }
        /// <summary>
        /// The same exemption for credit returns and the same tolerance rule as interest apply
        /// here. The rate always comes from the company, and no client-specific rate is used.
        /// </summary>
        public static decimal GetValorMulta(Veltatec.Data.Framework.Manager.IEntityManager em, EmpresaVO empresa, ClienteVO cliente, decimal valorCapital, DateTime dataVencimento, DateTime dataCalculoJuros, DocumentoTipoEnum tipo)
        {
            if (tipo == DocumentoTipoEnum.DevolucaoCredito)
                return 0m;

            int carenciaJurosMulta = PreferenciaEmpresaFinanceiroBusiness.GetCarenciaJurosMulta(em, empresa);

            if (cliente?.DiasTolerancia > 0)
            {
                carenciaJurosMulta = cliente.DiasTolerancia;
            }

            decimal taxaDeMulta = PreferenciaEmpresaFinanceiroBusiness.GetTaxaMulta(em, empresa);

            decimal multa = ContasReceberRecebimentoBusiness.CalcularMultaSqlFunction(em.Transaction, valorCapital, taxaDeMulta, dataVencimento, dataCalculoJuros, carenciaJurosMulta);

            return multa;
        }
        /// <summary>
        /// Delegates the split to the Veltatec class of the same name.
        /// </summary>
        public static decimal GetValorParcela(decimal valor, int parcelas)
        {
            return Veltatec.Business.Operacoes.Financeiro.ContasReceber.ContaReceberDocumentoParcelaBusiness.GetValorParcela(valor, parcelas);
        }
        /// <summary>
        /// Wraps the cancellation in its own transaction. The cancellation record it produces is
        /// discarded, and any exception rolls everything back.
        /// </summary>
        public static void CancelarParcelas(EmpresaVO empresa, UsuarioVO usuario, IList<DocumentoParcelaReceberVO> parcelaList, Action<IEntityManager, DocumentoParcelaReceberVO> onCancelarParcela = null)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    CancelarParcelas(em, empresa, usuario, parcelaList, onCancelarParcela);

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }
        /// <summary>
        /// Pass operacao and operacaoCancelamento to group several calls under one operation; the
        /// returned record can be fed back in.
        /// </summary>
        public static ContaReceberCancelamentoVO CancelarParcelas(IEntityManager em, EmpresaVO empresa, UsuarioVO usuario, IList<DocumentoParcelaReceberVO> parcelaList, Action<IEntityManager, DocumentoParcelaReceberVO> onCancelarParcela = null, OperacaoVO operacao = null, ContaReceberCancelamentoVO operacaoCancelamento = null)
        {
            // An empty list returns null and writes nothing.
            if (parcelaList.Count == 0)
                return null;

            bool documentoExiste = false;

            // If every installment is already cancelled, nothing is created and null is returned.
            foreach (DocumentoParcelaReceberVO documento in parcelaList)
            {
                if (documento.Situacao.Id != ConvertibleUtils.ToInteger(DocumentoSituacaoEnum.Cancelado))
                {
                    documentoExiste = true;
                    break;
                }
            }

            if (documentoExiste == false)
                return null;

            // The operation and the cancellation record are saved before the installments are
            // checked, so a later exception relies on the caller's rollback to undo them.
            if (operacao == null)
            {
                //Criação da operação, caso não exista
                operacao = OperacaoBusiness.GerarOperacao(empresa, usuario, true);
                operacao.Descricao = "Operação de Cancelamento de Documentos Contas Receber";
                em.Save(operacao);
            }

            if (operacaoCancelamento == null)
            {
                operacaoCancelamento = new ContaReceberCancelamentoVO();
                operacaoCancelamento.Operacao = operacao;
                em.Save(operacaoCancelamento);
            }

            foreach (DocumentoParcelaReceberVO parcela in parcelaList)
            {
                // Any installment that is neither open nor cancelled aborts the whole call, even
                // if earlier ones in the list were already saved in this transaction.
                if(parcela.Situacao.Id != ConvertibleUtils.ToInteger(DocumentoSituacaoEnum.Aberto) && parcela.Situacao.Id != ConvertibleUtils.ToInteger(DocumentoSituacaoEnum.Cancelado))
                {
                    throw new Exception("Todas as parcelas dependentes devem estar em aberto para o cancelamento.");
                }

                // Already cancelled installments are skipped and keep their original cancellation
                // data.
                if (IsCancelada(parcela))
                    continue;

                parcela.OperacaoCancelamento = operacaoCancelamento;
                parcela.DataCancelamento = DateTime.Now.Date;
                parcela.HoraCancelamento = DateTime.Now.TimeOfDay;
                // A fresh status object carrying only the Cancelado id replaces the previous one.
                parcela.Situacao = new DocumentoSituacaoVO();
                parcela.Situacao.SetEntityId(ConvertibleUtils.ToInteger(DocumentoSituacaoEnum.Cancelado));
                parcela.Situacao.MakeLoaded();

                // The callback runs before the save and can do extra work in the same transaction.
                // Only the four fields listed below are persisted for the installment.
                if (onCancelarParcela != null)
                    onCancelarParcela.Invoke(em, parcela);

                // Only these properties are written, so other in-memory changes to the installment
                // are not saved here.
                em.Save(parcela,
                    () => parcela.OperacaoCancelamento,
                    () => parcela.DataCancelamento,
                    () => parcela.HoraCancelamento,
                    () => parcela.Situacao);

            }

            // Returned so that later calls can attach more installments to the same cancellation
            // record.
            return operacaoCancelamento;
        }
    }
}
