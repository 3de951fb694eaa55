/*
 * Exercises the receivables business layer directly against the database. Lancar builds the
 * instalments from a payment form, then saves the operation, its receipt operation, the contract
 * and each instalment with its duplicate in one transaction. They are saved in that order because
 * each later row refers to the earlier ones. The tests read the saved rows back with SQL, receive
 * one overdue instalment with interest and fine through the recebimento calls and a cash movement,
 * and check the limit on the number of instalments. The constructor seeds the situations, payment
 * means and payment forms these calls look up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PelnoDex.Business.Arguments;
using PelnoDex.Business.Enums;
using PelnoDex.Business.Operacoes.Financeiro;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Duplicata;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Recebimento;
using PelnoDex.Business.Operacoes.Financeiro.Tesouraria;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Duplicata;
using PelnoDex.Domain.Enums.Financeiro;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Xunit;
using static PelnoDex.Web.Tests.ContaBancariaTests;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// A customer's receivable entered in duplicates as ContasReceber/Duplicata/FrmInserirDuplicatas
    /// saves them: the operation, the contract and its open, numbered instalments. Receiving it
    /// reads the interest and fine from the database functions dbo.CalcularJuros and dbo.CalcularMulta
    /// that the database updater makes.
    /// </summary>
    [Collection("Financeiro")]
    public class ContasReceberTests
    {
        private readonly FinanceiroFixture fixture;
        /// <summary>
        /// Company and user are referenced only by id 1 and shared by every call that needs them.
        /// </summary>
        private static readonly EmpresaVO Empresa = ComId(new EmpresaVO(), 1);
        private static readonly UsuarioVO Usuario = ComId(new UsuarioVO(), 1);

        /// <summary>
        /// Runs before each test, and INSERT IGNORE keeps rows already present. Form 21 allows at
        /// most 2 instalments 30 days apart (UsaMaxParcelas set); Lancar uses this form and the
        /// last test exceeds its limit.
        /// </summary>
        public ContasReceberTests(FinanceiroFixture fixture)
        {
            this.fixture = fixture;
            fixture.Executar(
                "INSERT IGNORE INTO TbCad_FinanceiroDocumentoSituacao (cDocumentoSituacao, Descricao, Liquidado) VALUES (1, 'ABERTO', 0), (2, 'LIQUIDADO', 1), (6, 'LIQUIDADO PARCIALMENTE', 0), (7, 'CANCELADO', 0)",
                "INSERT IGNORE INTO TbCad_FinanceiroMeioPagamento (cMeioPagamento, Descricao, Dinheiro, Prazo) VALUES (1, 'DINHEIRO', 1, 0), (4, 'DUPLICATA', 0, 1)",
                "INSERT IGNORE INTO TbCad_FinanceiroFormaPagamento (cFormaPagamento, cMeioPagamento, Descricao, QtdeParcelas, DiasEntreParcelas, UsaMaxParcelas, Venda) " +
                "VALUES (1, 1, 'A VISTA', 1, 0, 0, 1), (21, 4, 'ATE 2X 30 DIAS', 2, 30, 1, 1)");
        }

        /// <summary>The page's instalments (FillData) and their inclusion (InserirDuplicatas).</summary>
        private static DocumentoContratoReceberVO Lancar(decimal valor, int quantidadeParcelas)
        {
            // Form 21 decides the spacing and the maximum count of instalments. With 250 in 2, the
            // instalments come out at 125.00 each, due in 30 and 60 days, as the first test reads
            // back.
            var formaPagamento = EntityUtils.GetEntityByKeys(new FinanceiroFormaPagamentoVO(), "21");
            var documentos = ContaReceberDocumentoParcelaBusiness.GerarDocumentoParcelas(Empresa, formaPagamento, valor, "PEDIDO 77", null, quantidadeParcelas, DateTime.Today.AddDays(30), DateTime.Today);
            // Wraps each generated instalment in a duplicate. From here on the instalments are
            // reached through duplicata.DocumentoParcelaReceber.
            var duplicatas = ContaReceberDuplicataBusiness.GerarDuplicataParcelas(documentos);

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                // Every row below is saved inside one transaction that is committed only after the
                // last instalment and duplicate are saved.
                em.BeginTransaction();
                var operacao = OperacaoBusiness.GerarOperacao(Empresa, Usuario, true);
                operacao.Descricao = "Inclusão de Duplicatas a Receber";
                operacao.Persisted = true;
                em.Save(operacao);
                em.Save(new DuplicataReceberOperacaoInclusaoVO { Operacao = operacao, Persisted = true });

                // The receipt operation carries the sum of the instalments' capital (250.00 in the
                // tests) and is tied to the operation saved just before it.
                var operacaoRecebimento = OperacaoRecebimentoBusiness.GerarOperacaoRecebimento(operacao, formaPagamento, duplicatas.Sum(x => x.DocumentoParcelaReceber.ValorCapitalTotal),
                    TipoOperacaoFinanceiraEnum.InclusaoDuplicataReceber, TipoOperacaoFinanceiraEnum.InclusaoDuplicataReceber, 0, 0);
                operacaoRecebimento.QuantidadeParcelas = duplicatas.Count;
                operacaoRecebimento.DiasEntreParcelas = formaPagamento.DiasEntreParcelas;
                operacaoRecebimento.Persisted = true;
                em.Save(operacaoRecebimento);

                // The contract is built from the instalments, the receipt operation, the company
                // and client 2. It is saved with situation 1 before the instalments that point at
                // it.
                var contrato = ContaReceberDocumentoParcelaBusiness.GerarDocumento(duplicatas.Select(x => x.DocumentoParcelaReceber).ToList(), operacaoRecebimento, Empresa, ComId(new ClienteVW(), 2));
                contrato.Referencia = "PEDIDO 77";
                contrato.Situacao = EntityUtils.GetEntityByKeys(new DocumentoSituacaoVO(), "1");
                contrato.Persisted = true;
                em.Save(contrato);
                var duplicataContrato = new DuplicataContratoReceberVO { DocumentoContratoReceber = contrato, Persisted = true };
                em.Save(duplicataContrato);

                // Each instalment is linked to both operations, cost centre 11 and the saved
                // contract. It is numbered only once those links are set and gets its financial
                // record before it is saved. Its duplicate then points at the contract's duplicate
                // row.
                foreach (var duplicata in duplicatas)
                {
                    var parcela = duplicata.DocumentoParcelaReceber;
                    parcela.OperacaoRecebimento = operacaoRecebimento;
                    parcela.OperacaoGeradora = operacao;
                    parcela.CentroCusto = ComId(new FinanceiroCentroCustoVO(), 11);
                    parcela.DocumentoContratoReceber = contrato;
                    parcela.Tipo = DocumentoTipoEnum.Duplicata;
                    parcela.Persisted = true;
                    parcela.NumeroDocumento = ContaReceberDocumentoParcelaBusiness.GerarNumeroDocumento(parcela);
                    FinanceiroBusiness.AtribuirRegistroFinanceiro(em, Empresa, parcela);
                    em.Save(parcela);
                    duplicata.DuplicataContratoReceber = duplicataContrato;
                    duplicata.Persisted = true;
                    em.Save(duplicata);
                }
                em.CommitTransaction();
                return contrato;
            }
        }

        [Fact]
        public void DuplicatasDoClienteFicamAbertasNoContratoAReceber()
        {
            var contrato = Lancar(250m, 2);

            // Rows come back as pipe-joined column values: client 2, total 250.00 and two
            // instalments.
            Assert.Equal(new[] { "2|250.00|2" }, fixture.Consultar("SELECT cCliente, ValorTotal, QuantidadeParcelas FROM TbFin_DocumentoContratoReceber WHERE cDocumentoContratoReceber = " + contrato.Id.Value));
            var parcelas = fixture.Consultar("SELECT Parcela, cDocumentoSituacao, ValorCapitalTotal, ValorRestante, DATEDIFF(DataVencimento, CURDATE()), NumeroDocumento FROM TbFin_DocumentoParcelaReceber " +
                "WHERE cDocumentoContratoReceber = " + contrato.Id.Value + " ORDER BY Parcela");
            // Both instalments are open (situation 1) with all their capital still due, 30 and 60
            // days out. The sixth column, the document number, is checked separately because its
            // value is generated.
            Assert.Equal(new[] { "1|1|125.00|125.00|30", "2|1|125.00|125.00|60" }, parcelas.Select(x => string.Join("|", x.Split('|').Take(5))));
            Assert.All(parcelas, x => Assert.NotEqual("", x.Split('|')[5]));
            // Nothing to receive, nothing is started
            var erro = Assert.Throws<Exception>(() => ContasReceberRecebimentoBusiness.IniciarRecebimento(new List<DocumentoParcelaReceberVO>(), Empresa, Usuario));
            Assert.Equal("Não é possível iniciar o recebimento quando não há nenhuma parcela envolvida.", erro.Message);
        }

        /// <summary>
        /// An instalment 13 days overdue, with 0.5% interest a day, a 2% fine and 3 days of grace,
        /// received as FrmContasReceberRecebimento does it: started, its values confirmed, paid in
        /// cash into the treasury (FrmRecebimentoDinheiro), concluded.
        /// </summary>
        [Fact]
        public void ParcelaVencidaERecebidaComJurosEMulta()
        {
            // Rates read by the receipt: 0.5% interest a day, a 2% fine and 3 days of grace. The
            // finally block sets them back to null so they end with this test even when an
            // assertion fails.
            fixture.Preferencias(new Dictionary<string, string> { ["TaxaJurosDiaria"] = "0.5", ["TaxaMulta"] = "2", ["CarenciaJurosMulta"] = "3" });
            try
            {
                var contrato = Lancar(250m, 2);
                // Moves only instalment 1 to 13 days past due, leaving instalment 2 as it was.
                fixture.Executar("UPDATE TbFin_DocumentoParcelaReceber SET DataVencimento = CURDATE() - INTERVAL 13 DAY WHERE Parcela = 1 AND cDocumentoContratoReceber = " + contrato.Id.Value);
                // 10 days past the grace: simple 125.00 * 0.5% * 10, compound 125.00 * (1.005^10 - 1), the fine 2% of 125.00; none within the grace
                Assert.Equal(new[] { "6.25|6.39|2.50|0.00|0.00" }, fixture.Consultar("SELECT dbo.CalcularJuros(125, 0.5, CURDATE() - INTERVAL 13 DAY, NOW(), 3, 0), " +
                    "dbo.CalcularJuros(125, 0.5, CURDATE() - INTERVAL 13 DAY, NOW(), 3, 1), dbo.CalcularMulta(125, 2, CURDATE() - INTERVAL 13 DAY, NOW(), 3), " +
                    "dbo.CalcularJuros(125, 0.5, CURDATE() - INTERVAL 13 DAY, NOW(), 13, 0), dbo.CalcularMulta(125, 2, CURDATE() - INTERVAL 13 DAY, NOW(), 13)"));

                var parcela = new DocumentoParcelaReceberVO();
                // Loads instalment 1 of this contract with only the listed properties filled,
                // including its contract's company and client ids.
                var parcelas = EntityUtils.GetAll(parcela, ExpressionList.New(() => parcela.Id, () => parcela.ValorCapitalTotal, () => parcela.DataVencimento, () => parcela.Tipo,
                        () => parcela.Situacao.Id, () => parcela.DocumentoContratoReceber.Id, () => parcela.DocumentoContratoReceber.Empresa.Id, () => parcela.DocumentoContratoReceber.Cliente.Id),
                    DetachedCriteria.New(() => parcela.DocumentoContratoReceber.Id == contrato.Id, () => parcela.Parcela == 1)).ToList();
                var recebimento = ContasReceberRecebimentoBusiness.IniciarRecebimento(parcelas, Empresa, Usuario);
                // Confirmed values follow the simple interest above: capital 125.00 + interest
                // 6.25 + fine 2.50 = 133.75. PercentualJuros 5 is 0.5% a day over the 10 days past
                // the grace.
                var args = new ConfirmarRecebimentoArgs { Usuario = Usuario, Recebimento = recebimento, DocTipo = DocumentoTipoEnum.Duplicata, ValorCapital = 125m, ValorTotal = 133.75m,
                    ValorRestante = 133.75m, ValorJuros = 6.25m, ValorJurosMaximo = 6.25m, PercentualJuros = 5m, ValorMulta = 2.5m, ValorMultaMaximo = 2.5m, PercentualMulta = 2m };
                ContasReceberRecebimentoBusiness.GravarValores(args);

                using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    em.BeginTransaction();
                    // Cash of 133.75 goes into treasury 1 from person 2, tied to the receipt's
                    // operation. Its own cash receipt operation is saved before the movement that
                    // refers to it.
                    var dinheiro = TesourariaBusiness.InserirMovimentacaoEspecie(em, Empresa, Usuario, recebimento.Operacao, ComId(new PessoaVO(), 2), ComId(new FinanceiroTesourariaVO(), 1),
                        133.75m, ComId(new FinanceiroCentroCustoVO(), 11), "Rec. Doc.", null);
                    dinheiro.OperacaoRecebimento = OperacaoRecebimentoBusiness.GerarOperacaoRecebimentoAVista(recebimento.Operacao, 133.75m, TipoOperacaoFinanceiraEnum.Recebimento, TipoOperacaoFinanceiraEnum.TesourariaEspecie);
                    em.Save(dinheiro.OperacaoRecebimento);
                    em.Save(dinheiro);
                    // The whole total is received, so nothing stays owed. GravarRecebimento and
                    // PersistRecebimento run in the same transaction as the cash movement.
                    args.ValorRecebido = 133.75m;
                    args.ValorRestante = 0;
                    ContasReceberRecebimentoBusiness.GravarRecebimento(em, args);
                    ContasReceberRecebimentoBusiness.PersistRecebimento(em, Usuario, recebimento, null);
                    em.CommitTransaction();
                }

                // Instalment 1 becomes situation 2 with nothing left, and instalment 2 stays open
                // with its 125.00. The receipt row splits the 133.75 into capital, interest and
                // fine.
                Assert.Equal(new[] { "1|2|0.00", "2|1|125.00" }, fixture.Consultar("SELECT Parcela, cDocumentoSituacao, ValorRestante FROM TbFin_DocumentoParcelaReceber " +
                    "WHERE cDocumentoContratoReceber = " + contrato.Id.Value + " ORDER BY Parcela"));
                Assert.Equal(new[] { "125.00|6.25|2.50|133.75" }, fixture.Consultar("SELECT ValorCapitalRecebido, ValorJurosRecebido, ValorMultaRecebido, ValorTotalRecebido " +
                    "FROM TbOpr_FinanceiroDocumentoRecebimentoParcela WHERE cDocumentoParcelaReceber = " + parcelas[0].Id.Value));
            }
            finally
            {
                fixture.Preferencias(new Dictionary<string, string> { ["TaxaJurosDiaria"] = null, ["TaxaMulta"] = null, ["CarenciaJurosMulta"] = null });
            }
        }

        [Fact]
        public void MaisParcelasQueAFormaDePagamentoPermiteSaoRecusadas()
        {
            // Three instalments where form 21 allows two, so Lancar throws with the form's maximum
            // in the message.
            var erro = Assert.Throws<Exception>(() => Lancar(300m, 3));

            Assert.Equal("A quantidade máxima de parcelas é 2", erro.Message);
        }
    }
}
