/*
 * Cancels receivable installments and writes matching debit entries to the user's open cash
 * register. It also maps document types to billing types, collects an operation's billing records
 * into a named group, and computes interest and penalty values through database scalar functions.
 * CancelarParcela first hands the cancellation to ContaReceberDocumentoParcelaBusiness, then uses
 * the operation it returns to date and link each register entry. The calculation methods come in
 * pairs: one opens its own transaction through DoTransaction, and the other runs the SQL with
 * Dapper on that transaction's connection. GetFaturamentoDetalhes likewise has an overload that
 * creates and disposes its own entity manager.
 */
using Dapper;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Exceptions;
using Veltatec.Data.Framework.Extension;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Veltatec.NFe.Util;
using Newtonsoft.Json;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Duplicata;
using PelnoDex.Business.Operacoes.Financeiro.Credito;
using PelnoDex.Business.Operacoes.Financeiro.Registradora;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Domain.Entities.Operacao.Faturamento;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContaBancaria;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Boleto;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Cartao;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Cheque;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Contracts;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Duplicata;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Credito;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Recebimento;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Tesouraria;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Enums.Financeiro;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Drawing.Imaging;
using System.Linq;
using System.Linq.Expressions;
using System.Xml.Serialization;

namespace PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Recebimento
{
    public static partial class ContasReceberRecebimentoBusiness
    {
        public static void CancelarParcela(IEntityManager em, EmpresaVO empresa, UsuarioVO usuario, List<DocumentoParcelaReceberVO> parcelas)
        {
            // Installments are cancelled before any register entry is written. A null result is
            // reported as "all installments already cancelled", and in that case no entries are
            // made.
            var contaReceberCancelamentoVO = ContaReceberDocumentoParcelaBusiness.CancelarParcelas(em, empresa, usuario, parcelas);
            if (contaReceberCancelamentoVO == null) throw new Exception("Todas as parcelas já estão canceladas.");
            var operacao = contaReceberCancelamentoVO.Operacao;
            // The register and its opening are looked up once, before the loop. A missing register
            // only raises an error when some installment actually needs an entry, so a user
            // without an open register can still cancel installments that need no entry.
            var registradora = RegistradoraBusiness.GetRegistradoraPadrao(em, empresa, usuario);
            var registradoraAbertura = RegistradoraBusiness.GetRegistradoraAbertura(em, registradora);
            foreach (var parcela in parcelas)
            {
                // Installments whose receipt operation came from boleto, card or cheque inclusion,
                // or from a receipt, are skipped. Only installments with any other origin get a
                // reversing register entry.
                if (!(parcela.OperacaoRecebimento.TipoOperacaoFinanceiraOrigem == TipoOperacaoFinanceiraEnum.InclusaoBoletoReceber
                    || parcela.OperacaoRecebimento.TipoOperacaoFinanceiraOrigem == TipoOperacaoFinanceiraEnum.InclusaoCartaoReceber
                    || parcela.OperacaoRecebimento.TipoOperacaoFinanceiraOrigem == TipoOperacaoFinanceiraEnum.InclusaoChequeReceber
                    || parcela.OperacaoRecebimento.TipoOperacaoFinanceiraOrigem == TipoOperacaoFinanceiraEnum.Recebimento))
                {
                    // This empty instance only serves as the target of the selection expressions
                    // below. They name the fields to load: the person id and the document number.
                    var registradoraMovimentacaoDocumentoVO = new RegistradoraMovimentacaoDocumentoVO();
                    // Finds the register movement recorded for the operation that generated the
                    // installment, keeping the first one if there are several.
                    var registradoraMovimentacaoDocumentoOriginalVO = GetRegistradoraMovimentacaoDocumento(em, parcela.OperacaoGeradora,
                        ExpressionList.New(
                            () => registradoraMovimentacaoDocumentoVO.Pessoa.Id,
                            () => registradoraMovimentacaoDocumentoVO.NumeroDocumento
                        )
                    ).FirstOrDefault();
                    // An installment with no original register movement is skipped silently
                    // instead of failing the whole cancellation.
                    if (registradoraMovimentacaoDocumentoOriginalVO == null) continue;
                    // These checks come after the lookup, so they only fire when a reversal entry
                    // will really be written.
                    if (registradora == null) throw new Exception("Este usuário não possui registradora.");
                    if (registradoraAbertura == null) throw new Exception("Não há nenhuma registradora aberta para este usuário.");
                    // DataHora joins the operation's date with Hora's hours, minutes and seconds,
                    // dropping fractional seconds; for example, Hora 14:05:09.750 yields 14:05:09.
                    // The installment value becomes the Debito. Pessoa falls back to the contract
                    // client's person when the original movement has none. QtdParcelas is fixed at
                    // 1 because each entry covers one installment.
                    var registradoraMovimentacaoDocumentoCancelamentoVO = new RegistradoraMovimentacaoDocumentoVO()
                    {
                        Operacao = operacao,
                        Usuario = usuario,
                        DataHora = new DateTime(operacao.Data.Year, operacao.Data.Month, operacao.Data.Day,
                            operacao.Hora.Hours, operacao.Hora.Minutes, operacao.Hora.Seconds),
                        Data = operacao.Data,
                        Hora = operacao.Hora,
                        QtdParcelas = 1,
                        RegistradoraAbertura = registradoraAbertura,
                        CentroCusto = parcela.CentroCusto,
                        Pessoa = registradoraMovimentacaoDocumentoOriginalVO?.Pessoa ?? ((ClienteVO)parcela.DocumentoContratoReceber.Cliente).Pessoa,
                        NumeroDocumento = registradoraMovimentacaoDocumentoOriginalVO?.NumeroDocumento,
                        Observacao = $"Cancelamento de Parcela [{parcela.Id}] número [{parcela.Parcela}] do Documento [{parcela.NumeroDocumento}] do Tipo [{parcela.Tipo.Description()}]",
                        Debito = parcela.Valor,
                        Tipo = GetFaturamentoTipo(parcela.Tipo),
                        Persisted = true
                    };
                    // Each entry is saved as soon as it is built, through the entity manager the
                    // caller supplied.
                    em.Save(registradoraMovimentacaoDocumentoCancelamentoVO);
                }
            }
        }

        /// <summary>
        /// Maps the two duplicata types and the two promissory-note types to their billing
        /// counterparts. Any other document type yields NaoMapeado instead of throwing, so every
        /// input gets a value.
        /// </summary>
        public static FaturamentoTipoEnum GetFaturamentoTipo(DocumentoTipoEnum documentoTipoEnum)
        {
            return documentoTipoEnum switch
            {
                DocumentoTipoEnum.Duplicata => FaturamentoTipoEnum.Duplicata,
                DocumentoTipoEnum.Duplicata704 => FaturamentoTipoEnum.Duplicata704,
                DocumentoTipoEnum.NotaPromissoria => FaturamentoTipoEnum.NotaPromissoria,
                DocumentoTipoEnum.NotaPromissoria704 => FaturamentoTipoEnum.NotasPromissoria704,
                _ => FaturamentoTipoEnum.NaoMapeado,
            };
        }

        public static Dictionary<string, List<DetalheFaturamento>> GetFaturamentoDetalhes(OperacaoVO operacao)
        {
            // This overload owns its entity manager. The using declaration disposes it when the
            // method returns, which is after the query has finished.
            using var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity));
            return GetFaturamentoDetalhes(em, operacao);
        }

        public static Dictionary<string, List<DetalheFaturamento>> GetFaturamentoDetalhes(IEntityManager em, OperacaoVO operacao)
        {
            // At most one key, "Faturamento", is ever added, and only when at least one record
            // exists. An operation with no billing records therefore gives an empty dictionary,
            // not an empty list under that key.
            var Groups = new Dictionary<string, List<DetalheFaturamento>>();

            var detFat = new List<DetalheFaturamento>();
            var faturamentoReceberVO = new OperacaoFaturamentoReceberVO();
            // Loads only the operation date and time, type, generated and confirmed flags and
            // invoice value. Records are filtered by both the operation id and the operation's
            // company id.
            var faturamentos = em.GetAllList(faturamentoReceberVO,
                                                     ExpressionList.New(() => faturamentoReceberVO.Operacao.Data,
                                                     () => faturamentoReceberVO.Operacao.Hora,
                                                     () => faturamentoReceberVO.Tipo,
                                                     () => faturamentoReceberVO.IsGerado,
                                                     () => faturamentoReceberVO.IsConfirmado,
                                                     () => faturamentoReceberVO.ValorFatura),
                                              DetachedCriteria.New(() => faturamentoReceberVO.Operacao.Id == operacao.Id,
                                              () => faturamentoReceberVO.Operacao.Empresa.Id == operacao.Empresa.Id));

            foreach (var x in faturamentos)
            {
                // Each billing record becomes one detail. Descricao is the type's description
                // text, and the emission date and time come from the owning operation.
                detFat.Add(new DetalheFaturamento()
                {
                    PrimaryKey = x.PrimaryKey,
                    Descricao = x.Tipo.Description(),
                    Valor = x.ValorFatura,
                    DataEmissao = x.Operacao.Data,
                    HoraEmissao = x.Operacao.Hora,
                    Tipo = x.Tipo,
                    IsGerado = x.IsGerado,
                    IsConfirmado = x.IsConfirmado
                });
            };


            if (detFat.Count > 0)
                Groups.Add("Faturamento", detFat);

            return Groups;
        }

        /// <summary>
        /// Calcula os juros usando função SQL
        /// </summary>
        /// <param name="valorCapital">Valor do capital</param>
        /// <param name="porcentagemJuros">Porcentagem de juros</param>
        /// <param name="dataVencimento">Data do vencimento</param>
        /// <param name="dataCalculoJuros">Data para cálculo do juros</param>
        /// <param name="diasCarencia">Dias de carência</param>
        /// <param name="calcularComoJurosComposto">Se deve calcular como juros composto</param>
        /// <returns>Valor do juros calculado</returns>
        public static decimal CalcularJurosSqlFunction(decimal valorCapital, decimal porcentagemJuros, DateTime dataVencimento, DateTime dataCalculoJuros, int diasCarencia, bool calcularComoJurosComposto)
        {
            // Runs the calculation inside a transaction opened by DoTransaction for the
            // PelnoDexEntity context and returns the value the lambda produces.
            var result = EntityManagerExtensions.DoTransaction(typeof(PelnoDexEntity), em =>
            {
                return CalcularJurosSqlFunction(em.Transaction, valorCapital, porcentagemJuros, dataVencimento, dataCalculoJuros, diasCarencia, calcularComoJurosComposto);
            });
            return result;
        }

        public static decimal CalcularJurosSqlFunction(DbTransaction dbTransaction, decimal valorCapital, decimal porcentagemJuros, DateTime dataVencimento, DateTime dataCalculoJuros, int diasCarencia, bool calcularComoJurosComposto)
        {
            // Dapper binds these values by name, so each property name must match an @ parameter
            // in the SQL. Renaming one of these variables breaks the binding.
            var p = new
            {
                valorCapital,
                porcentagemJuros,
                dataVencimento,
                dataCalculoJuros,
                diasCarencia,
                calcularComoJurosComposto
            };
            // The interest formula lives in the database function dbo.CalcularJuros; this method
            // only passes the arguments and reads back the single value. It runs on the
            // transaction's own connection and within that transaction, so it sees that
            // transaction's uncommitted work.
            return dbTransaction.Connection.ExecuteScalar<decimal>(@"SELECT dbo.CalcularJuros(@valorCapital, @porcentagemJuros, @dataVencimento, @dataCalculoJuros, @diasCarencia, @calcularComoJurosComposto)", p, dbTransaction);
        }

        /// <summary>
        /// Calcula a multa usando função SQL
        /// </summary>
        /// <param name="valorCapital">Valor do capital</param>
        /// <param name="porcentagemMulta">Porcentagem de multa</param>
        /// <param name="dataVencimento">Data do vencimento</param>
        /// <param name="dataCalculoMulta">Data para cálculo da multa</param>
        /// <param name="diasCarencia">Dias de carência</param>
        /// <returns>Valor da multa calculada</returns>
        public static decimal CalcularMultaSqlFunction(decimal valorCapital, decimal porcentagemMulta, DateTime dataVencimento, DateTime dataCalculoMulta, int diasCarencia)
        {
            // Same pattern as the interest wrapper: a transaction of its own, with the result of
            // the inner call returned.
            var result = EntityManagerExtensions.DoTransaction(typeof(PelnoDexEntity), em =>
            {
                return CalcularMultaSqlFunction(em.Transaction, valorCapital, porcentagemMulta, dataVencimento, dataCalculoMulta, diasCarencia);
            });
            return result;
        }

        public static decimal CalcularMultaSqlFunction(DbTransaction dbTransaction, decimal valorCapital, decimal porcentagemMulta, DateTime dataVencimento, DateTime dataCalculoMulta, int diasCarencia)
        {
            // The same name-binding rule applies here. Unlike interest, there is no
            // compound-calculation flag.
            var p = new
            {
                valorCapital,
                porcentagemMulta,
                dataVencimento,
                dataCalculoMulta,
                diasCarencia
            };
            // The penalty formula lives in dbo.CalcularMulta. As with interest, only the scalar
            // result is read, on the given transaction and its connection.
            return dbTransaction.Connection.ExecuteScalar<decimal>(@"SELECT dbo.CalcularMulta(@valorCapital, @porcentagemMulta, @dataVencimento, @dataCalculoMulta, @diasCarencia)", p, dbTransaction);
        }
    }
}
