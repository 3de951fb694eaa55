/*
 * Tests the counter sale against the Financeiro fixture's database, using company 1 and user 1
 * throughout. The constructor seeds two sellers, a product packaging (200) with stock 10 and price
 * 12.50 on table 1, a cash payment method, and register 3 with open session 30 as user 1's default
 * register. Adicionar and Concluir each work in their own entity manager and transaction.
 * AtendimentoPagoComDoisCafes chains opening, adding two units and a 25.00 cash billing. Concluir
 * rolls the whole sale back on any exception, and recalculates stock only after a successful
 * commit.
 */
using System;
using System.Collections.Generic;
using PelnoDex.Business.Arguments;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Business.Operacoes.Estoque;
using PelnoDex.Business.Operacoes.Financeiro.Registradora;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Domain.Enums.Estoque;
using PelnoDex.Domain.Enums.Financeiro;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Xunit;
using static PelnoDex.Web.Tests.ContaBancariaTests;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The counter sale (FrmAtendimentoBalcao): a service opened for the seller (FrmNovoAtendimento),
    /// products added, paid in cash (FrmAtendimentoFaturamentoDinheiro) and concluded as the
    /// finishing control (UcAtendimentoOperacao) does: the sale on the user's open register, the
    /// cash entered in it, the service closed and the stock recalculated.
    /// </summary>
    [Collection("Financeiro")]
    public class AtendimentoBalcaoTests
    {
        private readonly FinanceiroFixture fixture;
        /// <summary>
        /// ComId gives entities carrying only an id; 1 matches the seeded cEmpresa and cUsuario
        /// values, including the register's opener and the default-register parameter.
        /// </summary>
        private static readonly EmpresaVO Empresa = ComId(new EmpresaVO(), 1);
        private static readonly UsuarioVO Usuario = ComId(new UsuarioVO(), 1);

        public AtendimentoBalcaoTests(FinanceiroFixture fixture)
        {
            this.fixture = fixture;
            // INSERT IGNORE lets the seed run again for each test instance without failing on rows
            // already present. The default-register parameter is deleted and then inserted, so
            // user 1 keeps exactly one RegistradoraPadrao row, pointing at register 3.
            fixture.Executar(
                "INSERT IGNORE INTO TbCad_Pessoa (cPessoa, NomeRazao, CpfCnpj, TipoPessoa) VALUES (6, 'ANA VENDEDORA', '11144477735', 'F'), (7, 'RUI VENDEDOR', '39053344705', 'F')",
                "INSERT IGNORE INTO TbCad_PessoaFisica (cPessoa) VALUES (6), (7)",
                "INSERT IGNORE INTO TbCad_Vendedor (cVendedor, cEmpresa, cPessoa, cUsuario) VALUES (6, 1, 6, 1), (7, 1, 7, 1)",
                "INSERT IGNORE INTO TbCad_Produto (cProduto, Descricao) VALUES (20, 'CAFE 500G')",
                "INSERT IGNORE INTO TbCad_ProdutoEmbalagem (cProdutoEmbalagem, cProduto, Descricao, Ean, QtdeEmbalagem, Fator) VALUES (200, 20, 'CAFE 500G', '7890000000200', 1, 100)",
                "INSERT IGNORE INTO TbCad_ProdutoEstoque (cProdutoEmbalagem, cEmpresa, EstoqueInicial, EstoqueAtual) VALUES (200, 1, 10, 10)",
                "INSERT IGNORE INTO TbCad_TabelaPreco (cTabelaPreco, Descricao) VALUES (1, 'VAREJO')",
                "INSERT IGNORE INTO TbCad_FormacaoPreco (cTabelaPreco, cProdutoEmbalagem, PrecoVenda) VALUES (1, 200, 12.50)",
                "INSERT IGNORE INTO TbCad_FinanceiroMeioPagamento (cMeioPagamento, Descricao, Dinheiro, Prazo) VALUES (1, 'DINHEIRO', 1, 0)",
                "INSERT IGNORE INTO TbCad_FinanceiroFormaPagamento (cFormaPagamento, cMeioPagamento, Descricao, QtdeParcelas, DiasEntreParcelas, UsaMaxParcelas, Compra) VALUES (1, 1, 'A VISTA', 1, 0, 0, 1)",
                // The counter's register, open, as the user's default register
                "INSERT IGNORE INTO TbCad_FinanceiroRegistradora (cRegistradora, cEmpresa, Descricao, IsPDV, Ativo) VALUES (3, 1, 'CAIXA BALCAO', 0, 1)",
                "INSERT IGNORE INTO TbOpr_FinanceiroRegistradoraAbertura (cRegistradoraAbertura, cRegistradora, SaldoInicial, cUsuarioAbertura, DataAbertura, HoraAbertura, IsEncerrada) " +
                "VALUES (30, 3, 0, 1, CURDATE(), CURTIME(), 0)",
                "DELETE C FROM TbCad_UsuarioParametroConfig C INNER JOIN TbSys_UsuarioParametro P ON P.cUsuarioParametro = C.cUsuarioParametro WHERE C.cUsuario = 1 AND P.`Key` = 'RegistradoraPadrao'",
                "INSERT INTO TbCad_UsuarioParametroConfig (cUsuarioParametro, cUsuario, cEmpresa, Value) SELECT cUsuarioParametro, 1, 1, '3' FROM TbSys_UsuarioParametro WHERE `Key` = 'RegistradoraPadrao'");
            // Cost centre 11 is what the cash-sale test expects on the register movement. xUnit
            // builds a new instance per test, so this sets it again after the refusal test clears
            // it.
            fixture.Preferencias(new Dictionary<string, string> { ["ClienteConsumidorGeral"] = "2", ["TabelaPrecoPadrao"] = "1", ["CentroCustoVendaDinheiro"] = "11" });
        }

        /// <summary>The page's product added (btnAdicionarProduto): the line at the table's price, then the service's totals.</summary>
        private static void Adicionar(AtendimentoVO atendimento, decimal quantidade)
        {
            // Opens the entity manager with the configuration of the PelnoDexEntity assembly, the
            // ERP database.
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                em.BeginTransaction();
                // Bruto and liquido are the same, with no discount: for quantity 2, 12.50 × 2 =
                // 25.00, which the cash test reads back as the service's ValorTotalLiquido.
                var item = new AtendimentoItemVO
                {
                    Atendimento = atendimento,
                    DataInclusao = DateTime.Now,
                    ProdutoEmbalagem = ComId(new ProdutoEmbalagemVO(), 200),
                    Descricao = "CAFE 500G",
                    Ean = "7890000000200",
                    PrecoVenda = 12.50m,
                    IdTabelaPreco = 1,
                    Quantidade = quantidade,
                    ValorUnitarioBruto = 12.50m,
                    ValorUnitarioLiquido = 12.50m,
                    ValorTotalBruto = 12.50m * quantidade,
                    ValorTotalLiquido = 12.50m * quantidade,
                    Vendedor = atendimento.Vendedor,
                    Estado = AtendimentoItemEstadoEnum.Valido
                };
                em.Save(item);
                // Totals are recalculated inside the item's transaction, so the item and the
                // service totals commit together.
                AtendimentoBusiness.AtualizarESalvarTotaisAtendimento(em, atendimento);
                em.CommitTransaction();
            }
        }

        /// <summary>
        /// The finishing control's sale (LiberarPedidoVenda, FinalizarFaturamentoPedidoVenda,
        /// GerarVenda): the user's open register, the sale, the service closed, each payment line
        /// entered in the register and flagged as generated; the stock recalculated after the commit.
        /// </summary>
        private static VendaVO Concluir(AtendimentoVO atendimento)
        {
            // Declared outside the using because the stock recalculation after the block needs the
            // sale's Id and Data.
            VendaVO venda;
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                em.BeginTransaction();
                try
                {
                    // The default register comes from the RegistradoraPadrao parameter (seeded as
                    // 3), and then its open session (30). Without one, the sale stops before
                    // anything is saved.
                    var registradora = RegistradoraBusiness.GetRegistradoraPadrao(em, Empresa, Usuario);
                    var registradoraAbertura = RegistradoraBusiness.GetRegistradoraAbertura(em, registradora);
                    if (registradoraAbertura == null)
                        throw new Exception("Não há nenhuma registradora aberta para este usuário.");

                    var a = new AtendimentoVO();
                    // Only the listed fields are reloaded from the database, so the state check
                    // below uses the stored state rather than the caller's copy; a serves only as
                    // the expression template.
                    atendimento = EntityUtils.FillEntity(atendimento, em, () => a.Id, () => a.Empresa.Id, () => a.Operacao.Id, () => a.Estado,
                        () => a.Cliente.Id, () => a.Cliente.Pessoa.Id);
                    // Only an open service can be concluded; the message carries the state it was
                    // found in.
                    if (atendimento.Estado != AtendimentoEstadoEnum.Aberto)
                        throw new Exception("Atendimento não pode ser finalizado devido seu estado. Estado atual: " + atendimento.Estado);

                    // The operation is saved before the sale so the sale can reference it.
                    venda = new VendaVO { Empresa = atendimento.Empresa, Operacao = OperacaoBusiness.GerarOperacao(atendimento.Empresa, Usuario, true) };
                    venda.Operacao.Descricao = "Venda";
                    em.Save(venda.Operacao);
                    venda.Atendimento = atendimento;
                    // The cash test expects the stored row to read state 0 and register session
                    // 30.
                    venda.Estado = VendaEstadoEnum.Concluida;
                    venda.DataHora = DateTime.Now;
                    venda.Data = DateTime.Now.Date;
                    venda.Hora = DateTime.Now.TimeOfDay;
                    venda.RegistradoraAbertura = registradoraAbertura;
                    em.Save(venda);
                    // Only the Estado column is written; the cash test expects the stored value
                    // 15.
                    atendimento.Estado = AtendimentoEstadoEnum.EncerradoVenda;
                    em.Save(atendimento, () => atendimento.Estado);
                    AtendimentoBusiness.CalcularDespesasLucroImpostos(em, atendimento);

                    var f = new AtendimentoFaturamentoVO();
                    // Only billing lines not yet flagged as generated are loaded, so lines already
                    // entered in the register are not entered again.
                    var faturamentos = em.GetAllList(f, ExpressionList.New(() => f.Id, () => f.Atendimento.Id, () => f.Atendimento.Empresa.Id, () => f.FormaPagamento.Id,
                            () => f.Tipo, () => f.ValorFatura, () => f.ValorPago, () => f.QtdParcelas, () => f.IsTroco),
                        DetachedCriteria.New(() => f.Atendimento.Id == atendimento.Id, () => f.Atendimento.Empresa.Id == atendimento.Empresa.Id, () => f.IsGerado == false));
                    foreach (var faturamento in faturamentos)
                    {
                        // Only cash lines are entered in the register; every line, cash or not, is
                        // flagged below.
                        if (faturamento.Tipo == FaturamentoTipoEnum.Dinheiro)
                        {
                            // The cost centre comes from the CentroCustoVendaDinheiro preference.
                            // With it cleared, the refusal test expects this sale to throw "Centro
                            // de custo inválido para esta forma de pagamento.".
                            VendaBusiness.GerarFinanceiroRegistradora(em, new AtendimentoFaturamentoArgs
                            {
                                Empresa = Empresa,
                                Usuario = Usuario,
                                AtendimentoFaturamento = faturamento,
                                CentroCusto = PreferenciaEmpresaAtendimentoBusiness.GetCentroCustoVendaDinheiro(em, Empresa),
                                RegistradoraAbertura = registradoraAbertura,
                                TipoOrigem = TipoOperacaoFinanceiraEnum.Venda,
                                Venda = venda,
                                Operacao = venda.Operacao
                            });
                        }
                        faturamento.IsGerado = true;
                        // Saves only IsGerado, leaving the rest of the billing row as loaded.
                        em.Save(faturamento, () => faturamento.IsGerado);
                        FichaTecnicaProducaoBusiness.GravarFichaTecnicaProducaoAtendimento(em, Usuario, atendimento);
                    }
                    em.CommitTransaction();
                }
                catch
                {
                    // Rollback then rethrow: the refusal test checks that no sale row exists, the
                    // service keeps its open state and the stock is unchanged.
                    em.RollbackTransaction();
                    throw;
                }
            }
            // This runs outside the transaction, and only after the commit, since a rethrown
            // exception skips it. It covers packaging 200 and sales on the sale's date. In the
            // cash test the stock goes from 10 to 8 after two units are sold.
            EstoqueBusiness.ExecuteProcedureCalcularEstoque(Empresa, venda.Id, new double?[] { 200 }, new[] { TipoOperacaoEstoqueEnum.Vendas }, null, venda.Data);
            return venda;
        }

        private static AtendimentoVO AtendimentoPagoComDoisCafes(double vendedor)
        {
            // The seller id picks seller 6 or 7 from the seed, both linked to user 1.
            var atendimento = AtendimentoBusiness.IniciarAtendimento(Empresa, Usuario, ComId(new VendedorVO(), vendedor), true, AtendimentoTipoEnum.Atendimento);
            Adicionar(atendimento, 2m);
            // Both amounts equal the 25.00 total of two coffees at 12.50.
            AtendimentoFaturamentoBusiness.GerarFaturamentoDinheiro(atendimento, 25m, 25m);
            return atendimento;
        }

        /// <summary>
        /// Returns the first row's EstoqueAtual as text, e.g. "8.0000" after the cash sale.
        /// </summary>
        private string Estoque() => fixture.Consultar("SELECT EstoqueAtual FROM TbCad_ProdutoEstoque WHERE cProdutoEmbalagem = 200 AND cEmpresa = 1")[0];

        [Fact]
        public void VendaNoBalcaoPagaEmDinheiroEntraNaRegistradoraEBaixaOEstoque()
        {
            var atendimento = AtendimentoPagoComDoisCafes(6);
            // The service total before concluding: 2 × 12.50.
            Assert.Equal(new[] { "25.00" }, fixture.Consultar($"SELECT ValorTotalLiquido FROM TbOpr_Atendimento WHERE cAtendimento = {atendimento.Id}"));

            var venda = Concluir(atendimento);

            Assert.Equal(new[] { "0|30" }, fixture.Consultar($"SELECT Estado, cRegistradoraAbertura FROM TbOpr_Venda WHERE cVenda = {venda.Id}"));
            Assert.Equal(new[] { "15" }, fixture.Consultar($"SELECT Estado FROM TbOpr_Atendimento WHERE cAtendimento = {atendimento.Id}"));
            Assert.Equal(new[] { "True" }, fixture.Consultar($"SELECT IsGerado FROM TbOpr_AtendimentoFaturamento WHERE cAtendimento = {atendimento.Id}"));
            // One movement on session 30: 25.00 credit, no debit, cost centre 11, and an
            // observation naming the sale id.
            Assert.Equal(new[] { $"25.00|0.00|11|Venda [{venda.Id}] Dinheiro R$25.00" },
                fixture.Consultar("SELECT Credito, Debito, cCentroCusto, Observacao FROM TbOpr_FinanceiroRegistradoraMovimentacaoEspecie WHERE cRegistradoraAbertura = 30"));
            Assert.Equal("8.0000", Estoque());
        }

        [Fact]
        public void VendaSemCentroDeCustoParaDinheiroERecusadaEDesfeita()
        {
            // Clearing the cash cost centre makes Concluir fail inside the payment loop, after the
            // sale and state changes were already saved.
            fixture.Preferencias(new Dictionary<string, string> { ["CentroCustoVendaDinheiro"] = null });
            var atendimento = AtendimentoPagoComDoisCafes(7);
            // The stock is taken before the attempt, so the rollback can be checked as leaving it
            // unchanged.
            var estoque = Estoque();

            var erro = Assert.Throws<Exception>(() => Concluir(atendimento));

            Assert.Equal("Centro de custo inválido para esta forma de pagamento.", erro.Message);
            Assert.Equal(new[] { "0" }, fixture.Consultar($"SELECT COUNT(*) FROM TbOpr_Venda WHERE cAtendimento = {atendimento.Id}"));
            // 1 is the state the service had when Concluir passed its open-state check, restored
            // by the rollback.
            Assert.Equal(new[] { "1" }, fixture.Consultar($"SELECT Estado FROM TbOpr_Atendimento WHERE cAtendimento = {atendimento.Id}"));
            Assert.Equal(estoque, Estoque());
        }

        [Fact]
        public void PreVendaPagaComValeBaixaOSaldoDoVale()
        {
            // a voucher of 50,00 for the customer; the service of 25,00 paid with the voucher, its pre-sale billing finished
            fixture.Preferencias(new Dictionary<string, string> { ["CentroCustoVendaVale"] = "11" });
            // Voucher 90, worth 50, is identified by IdControle 'VALE90'.
            fixture.Executar("INSERT IGNORE INTO TbOpr_FinanceiroValeCredito (cValeCredito, cEmpresa, Data, Hora, cPessoaOrigem, cPessoaDestino, ValorVale, IdControle) VALUES (90, 1, CURDATE(), CURTIME(), 1, 2, 50, 'VALE90')");
            var atendimento = AtendimentoBusiness.IniciarAtendimento(Empresa, Usuario, ComId(new VendedorVO(), 6), true, AtendimentoTipoEnum.Atendimento);
            Adicionar(atendimento, 2m);
            // The billing row's ValeControle 'VALE90' matches the voucher's IdControle; the row
            // and the service state are written directly, without the business calls.
            fixture.Executar($"INSERT INTO TbOpr_AtendimentoFaturamento (cAtendimentoFaturamento, cAtendimento, cEmpresa, cFormaPagamento, Tipo, QtdParcelas, ValorFatura, ValorPago, IsConfirmado, ValeControle) " +
                $"VALUES (900, {atendimento.Id}, 1, 1, 7, 1, 25, 25, 1, 'VALE90')", $"UPDATE TbOpr_Atendimento SET Estado = 3 WHERE cAtendimento = {atendimento.Id}");

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                em.BeginTransaction();
                // The pre-sale finishing runs in the caller's transaction and takes effect only on
                // the commit below.
                PelnoDex.Web.Util.Operacoes.Atendimento.AtendimentoUtils.FinalizarFaturamentoPreVenda(em, atendimento, Usuario);
                em.CommitTransaction();
            }

            // 25.00 of the 50.00 voucher is debited against voucher 90.
            Assert.Equal(new[] { "25.00" }, fixture.Consultar("SELECT Debito FROM TbOpr_FinanceiroCreditoMovimentacao WHERE cValeCredito = 90"));
            Assert.Equal(new[] { "True" }, fixture.Consultar($"SELECT IsGerado FROM TbOpr_AtendimentoFaturamento WHERE cAtendimento = {atendimento.Id}"));
        }
    }
}
