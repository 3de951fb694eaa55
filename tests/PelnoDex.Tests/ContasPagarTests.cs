using System;
using System.Collections.Generic;
using System.Linq;
using PelnoDex.Business.Operacoes.Financeiro.ContasPagar;
using PelnoDex.Business.Operacoes.Financeiro.ContasPagar.Duplicata;
using PelnoDex.Business.Operacoes.Financeiro;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Business.Preferencias;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Duplicata;
using PelnoDex.Domain.Enums.Financeiro;
using Veltatec.Data;
using Xunit;

namespace PelnoDex.Tests
{
    /// <summary>
    /// A supplier's bill of 300.00 entered as duplicates to pay, three instalments 30 days apart,
    /// through the business calls the duplicate entry page makes.
    /// </summary>
    [Collection("Business")]
    public class ContasPagarTests
    {
        private readonly BusinessFixture fixture;

        public ContasPagarTests(BusinessFixture fixture)
        {
            this.fixture = fixture;
        }

        private static T ComId<T>(T entity, double id) where T : PelnoDexEntity
        {
            entity.SetEntityId(id);
            return entity;
        }

        private static FinanceiroFormaPagamentoVO TresVezes(bool usaMaxParcelas) =>
            new FinanceiroFormaPagamentoVO { QuantidadeParcelas = 3, DiasEntreParcelas = 30, UsaMaxParcelas = usaMaxParcelas };

        /// <summary>
        /// As FrmInserirDuplicatas: the instalments, then the operation, its payment, the contract
        /// and each duplicate with its financial record, in one transaction.
        /// </summary>
        private static void IncluirDuplicatas(decimal valor, FinanceiroFormaPagamentoVO formaPagamento, int quantidadeParcelas)
        {
            var empresa = ComId(new EmpresaVO(), 1);
            var usuario = ComId(new UsuarioVO(), 1);
            var fornecedor = ComId(new PessoaVO(), 1);
            var centroCusto = ComId(new FinanceiroCentroCustoVO(), 1);
            formaPagamento.SetEntityId(2d);

            var parcelas = ContaPagarDocumentoParcelaBusiness.GerarDocumentoParcelas(formaPagamento, valor, "NF 123", null, quantidadeParcelas,
                new DateTime(2026, 12, 10), new DateTime(2026, 11, 10));
            List<DuplicataParcelaPagarVO> duplicatas = ContaPagarDuplicataBusiness.GerarDuplicataParcelas(parcelas);

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                em.BeginTransaction();
                try
                {
                    var operacao = OperacaoBusiness.GerarOperacao(empresa, usuario);
                    operacao.Descricao = "Inclusão de Duplicatas a Pagar";
                    em.Save(operacao);
                    em.Save(new DuplicataPagarOperacaoInclusaoVO { Operacao = operacao, Persisted = true });

                    var operacaoPagamento = OperacaoPagamentoBusiness.GerarOperacaoPagamento(operacao, formaPagamento, parcelas.Sum(x => x.ValorCapitalTotal),
                        TipoOperacaoFinanceiraEnum.InclusaoDuplicataPagar, TipoOperacaoFinanceiraEnum.InclusaoDuplicataPagar);
                    em.Save(operacaoPagamento);

                    var contrato = ContaPagarDocumentoParcelaBusiness.GerarDocumento(parcelas, operacaoPagamento, empresa, fornecedor);
                    contrato.Referencia = "NF 123";
                    contrato.Situacao = DocumentoSituacaoBusiness.GetDocumentoSituacao(Business.Enums.DocumentoSituacaoEnum.Aberto);
                    em.Save(contrato);
                    var duplicataContrato = new DuplicataContratoPagarVO { DocumentoContratoPagar = contrato, Persisted = true };
                    em.Save(duplicataContrato);

                    foreach (var duplicata in duplicatas)
                    {
                        duplicata.DocumentoParcelaPagar.OperacaoPagamento = operacaoPagamento;
                        duplicata.DocumentoParcelaPagar.OperacaoGeradora = operacao;
                        duplicata.DocumentoParcelaPagar.CentroCusto = centroCusto;
                        duplicata.DocumentoParcelaPagar.DocumentoContratoPagar = contrato;
                        duplicata.DocumentoParcelaPagar.Tipo = DocumentoTipoEnum.Duplicata;
                        FinanceiroBusiness.AtribuirRegistroFinanceiro(em, empresa, duplicata.DocumentoParcelaPagar);
                        em.Save(duplicata.DocumentoParcelaPagar);
                        duplicata.DuplicataContratoPagar = duplicataContrato;
                        duplicata.Persisted = true;
                        em.Save(duplicata);
                    }
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        private string[] Consultar(string sql)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                return Dapper.SqlMapper.Query<string>(em.Connection, sql).ToArray();
        }

        private void Semear()
        {
            fixture.Execute(
                "DELETE FROM TbFin_DuplicataParcelaPagar", "DELETE FROM TbFin_DuplicataContratoPagar", "DELETE FROM TbFin_DocumentoParcelaPagar",
                "DELETE FROM TbFin_DocumentoContratoPagar",
                "INSERT IGNORE INTO TbCad_FinanceiroDocumentoSituacao (cDocumentoSituacao, Descricao, Liquidado) VALUES " +
                "(1, 'Aberto', 0), (2, 'Liquidado', 1), (6, 'Liquidado Parcialmente', 0), (7, 'Cancelado', 0)",
                "INSERT IGNORE INTO TbCad_Usuario (cUsuario, Nome, Login, Senha, Ativo) VALUES (1, 'Caixa', 'caixa', '', 1)",
                "INSERT IGNORE INTO TbCad_FinanceiroCentroCusto (cCentroCusto, Descricao, Balanco) VALUES (1, 'Vendas', 0)",
                "INSERT IGNORE INTO TbCad_FinanceiroFormaPagamento (cFormaPagamento, cMeioPagamento, Descricao, QtdeParcelas, DiasEntreParcelas, UsaMaxParcelas) " +
                "VALUES (2, 1, '3x 30 dias', 3, 30, 0)");
            PreferenciaBusiness.InitParametros();
        }

        [Fact]
        public void BillIsSplitInThreeInstalmentsAMonthApart()
        {
            Semear();

            IncluirDuplicatas(300m, TresVezes(false), -1);

            string contrato = Consultar("SELECT CONCAT_WS('|', cPessoa, QuantidadeParcelas, ValorTotal, ValorPorParcela, cDocumentoSituacao) FROM TbFin_DocumentoContratoPagar").Single();
            Assert.Equal("1|3.00|300.00|100.00|1", contrato);
            // Each instalment is open, due 30 days after the one before, with its financial record
            Assert.Equal(new[]
            {
                "1|100.00|100.00|2026-12-10|1|1|1",
                "2|100.00|100.00|2027-01-09|1|1|1",
                "3|100.00|100.00|2027-02-08|1|1|1",
            }, Consultar("SELECT CONCAT_WS('|', Parcela, ValorCapitalTotal, ValorRestante, DATE(DataVencimento), cDocumentoSituacao, Tipo, " +
                "cRegistroFinanceiro IS NOT NULL) FROM TbFin_DocumentoParcelaPagar ORDER BY Parcela"));
            Assert.Equal(3, Consultar("SELECT cDocumentoParcelaPagar FROM TbFin_DuplicataParcelaPagar").Length);
        }

        [Fact]
        public void MoreInstalmentsThanThePaymentMethodAllowsAreRefused()
        {
            Semear();

            var erro = Assert.Throws<Exception>(() => IncluirDuplicatas(300m, TresVezes(true), 4));

            Assert.Equal("A quantidade máxima de parcelas é 3", erro.Message);
            Assert.Empty(Consultar("SELECT cDocumentoContratoPagar FROM TbFin_DocumentoContratoPagar"));
        }
    }
}
