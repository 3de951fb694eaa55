using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Xml.Linq;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Domain.Entities.Operacao.ECF;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.PDV.Domain.Entities.Operacao.NFe;
using PelnoDex.PDV.Domain.Entities.Operacao.Pagamento;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Web.Utils;
using Safe.Domain.Contracts;
using Safe.Domain.Entities.Cadastro.Cliente;
using Veltatec.Business.Cadastros.Seguranca;
using Veltatec.Data;
using Veltatec.Data.Framework.Cfg;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Utils;
using Veltatec.Serialization.Serializers;
using Tests.Shared;
using Xunit;

// The two sites' fixtures each register their back office's entities, which the framework keeps in static settings.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PelnoDex.PDV.Web.Tests
{
    /// <summary>
    /// xUnit makes one SafeSiteFixture for all classes in collection "Safe" and disposes it after
    /// the last of them, so those tests share one database.
    /// </summary>
    [CollectionDefinition("Safe")]
    public class SafeCollection : ICollectionFixture<SafeSiteFixture>
    {
    }

    /// <summary>
    /// The PDV web server on the second back office (config.json "ApplicationType": "Safe"), over the Safe
    /// database stand-in the database updater makes from 044's mappings, as scripts/pdvweb.sh start-safe
    /// starts it; then the company the PDV works for.
    /// </summary>
    public class SafeSiteFixture : SiteFixture
    {
        /// <summary>
        /// The process id makes the database name differ between test runs on the same MySQL
        /// server; the value is computed once per process and returned by Banco.
        /// </summary>
        public static readonly string BancoSafe = "test_pdvweb_safe_" + Process.GetCurrentProcess().Id;

        protected override string Gestor => "Safe";

        protected override System.Reflection.Assembly Entidades => typeof(SafeEntity).Assembly;

        public override string Banco => BancoSafe;

        /// <summary>The stand-in as the README's command makes it.</summary>
        protected override void CriarBanco()
        {
            // The trimmed script output must end with the marker and this database's name;
            // otherwise the fixture fails before any test runs, and the assertion shows the whole
            // output.
            Assert.EndsWith("Safe database stand-in: " + Banco, Bash("scripts/pdvweb.sh safe " + Banco).Trim());
        }

        protected override void Cadastrar()
        {
            // ClienteaVista 5 is the customer code that OperadorComCaixa inserts and that Venda
            // puts on every sale.
            Execute($"INSERT INTO Empresa (Codigo, Razao, Fantasia, CGC, ClienteaVista, RegimeTributario) VALUES ({EmpresaId}, 'Mercado Exemplo Ltda', 'Mercado Exemplo', '11222333000181', 5, 'SIMPLES NACIONAL')",
                // The companies' databases (all in this one)
                $"INSERT INTO EmpresasInter (Codigo, Descricao, BD, Servidor) VALUES ({EmpresaId}, 'Mercado Exemplo', '', '')");
        }
    }

    /// <summary>
    /// The second back office's (Safe) jobs of the PDV web server, on its database stand-in.
    /// </summary>
    [Collection("Safe")]
    public class SafeTests
    {
        /// <summary>
        /// Call reads the Erro and Result elements of the service's XML answer in this namespace.
        /// </summary>
        private const string Ns = "http://www.vendorsoft.example/";

        private readonly SafeSiteFixture site;

        public SafeTests(SafeSiteFixture site)
        {
            // The configurations are static and outlive each test instance, and xUnit builds a new
            // instance per test; the check means the PDV mapping is added only once per process.
            this.site = site;
            // The PDV's entity mapping, as the PDV has it, to serialize its uploads.
            if (!ConfigurationEnvironment.ConfigurationsByAssembly.ContainsKey(typeof(PdvEntity).Assembly.GetName().Name))
                EntityManagerHelper.AddConfiguration("pdv", typeof(PdvEntity).Assembly, DatabaseTypeEnum.MySql);
        }

        /// <summary>Sends the PDV's entities, zipped, to a web method of the ASMX PDVService: its WsResult's Erro and Result.</summary>
        private (string Erro, string Result) Call(string method, params PdvEntity[] entities)
        {
            // The entities are serialized, compressed and Base64-encoded so that they can travel
            // as one text parameter.
            var payload = Convert.ToBase64String(IntegratorUtils.Compress(EntitySerializer.EntityCollectionSerialize(entities)));
            var result = GroupTests.Call(site, method, ("zippedEntitySerializableObjectCollection", payload));
            // Casting a missing XElement to string gives null, so an absent Erro counts as no
            // error; the tests use IsNullOrEmpty for that reason.
            return ((string)result.Element(XName.Get("Erro", Ns)), (string)result.Element(XName.Get("Result", Ns)));
        }

        [Fact]
        public void StandIn_HoldsEveryTableAndViewOfTheSafeMappings()
        {
            // Each table the Safe entities map, with the columns of every entity that maps it, and each view.
            var configuration = ConfigurationEnvironment.ConfigurationsByAssembly[typeof(SafeEntity).Assembly.GetName().Name];
            // Only mappings that define a table or view are checked. Several entities may map one
            // table, so that table is checked against each entity's columns.
            foreach (var mapping in configuration.Mappings.Values.Where(x => !x.Table.IsNotDefinition))
            {
                // Value gives null when the table is missing, so the assertion fails and its
                // message names the table. Otherwise the MySQL TABLE_TYPE must match the mapping:
                // "VIEW" or "BASE TABLE".
                var tipo = site.Value($"SELECT TABLE_TYPE FROM information_schema.TABLES WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = '{mapping.Table.Name}'");
                Assert.True((mapping.Table.IsView ? "VIEW" : "BASE TABLE").Equals(tipo), mapping.Table.Name + ": " + tipo);
                // COUNT is 0 when a mapped column is missing, and the message names the table and
                // column.
                foreach (var coluna in Configuration.GetColumns(mapping.Type).Keys)
                    Assert.True(Convert.ToInt32(site.Value("SELECT COUNT(*) FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = DATABASE() " +
                        $"AND TABLE_NAME = '{mapping.Table.Name}' AND COLUMN_NAME = '{coluna}'")) == 1, mapping.Table.Name + "." + coluna);
            }
        }

        [Fact]
        public void Registers_AnsweredFromTheSafeRows()
        {
            // A salesperson with a register that closes into a treasury, a sale plan by card and a product with stock.
            OperadorComCaixa();
            site.Execute("INSERT INTO Planos (Codigo, Descricao, Dias, Inativo, Qtd, Venda, Juros, PlanoECF, Cartao, CartaoIsDebito) VALUES (2, 'CARTAO 3X', 30, 0, 3, 1, 2.5, '3', 1, 0)",
                "INSERT INTO Produtos (Codigo, Descricao, EAN, Unidade, PrecoVenda) VALUES (10, 'ARROZ 5KG', '7890000000010', 'UN', 25.9)",
                "INSERT INTO ProdutosEstoque (Produto, SaldoInicial, Entradas, EntradasNF, Compras, Estornos, Saidas, SaidasNF, Vendas, Condicional, Os) VALUES (10, 10, 5, 0, 0, 0, 0, 0, 3, 0, 0)");

            // Only the format of the server's clock is checked, since its value cannot be
            // predicted.
            var (status, data, _) = site.Get("api/servidor/status");
            Assert.Equal(HttpStatusCode.OK, status);
            Assert.True(DateTimeOffset.TryParse(data, out _));

            // The Vendedor row stores the password as plain "1234", but the CSV must carry it
            // encrypted with EncryptUtils. The surrounding \r\n make the match cover a whole line
            // rather than a fragment of one.
            Assert.Contains("\r\n7;MARIA;" + Veltatec.Base.Utils.EncryptUtils.Encrypt("1234") + ";7;3;9\r\n", (string)Newtonsoft.Json.Linq.JObject.Parse(site.Get("api/operador/operadores").Data)["Csv"]);
            Assert.Contains("\r\n2;CARTAO 3X;3;3;30;0;;0;2.5;0;0;0;1\r\n", (string)Newtonsoft.Json.Linq.JObject.Parse(site.Get("api/formaPagamento/formasPagamentos").Data)["Csv"]);
            // The product route's Data is Base64 of gzip of a JSON object whose Csv field holds
            // the rows; it is decoded in the reverse order.
            var (_, body) = site.Send(HttpMethod.Get, "api/produto/produtos/1");
            using (var gzip = new System.IO.Compression.GZipStream(new System.IO.MemoryStream(Convert.FromBase64String((string)Newtonsoft.Json.Linq.JObject.Parse(body)["Data"])), System.IO.Compression.CompressionMode.Decompress))
            using (var reader = new System.IO.StreamReader(gzip))
                Assert.Contains("\r\n10;7890000000010;ARROZ 5KG;UN;;;;1;12;0;0;25.9;25.9;", (string)Newtonsoft.Json.Linq.JObject.Parse(reader.ReadToEnd())["Csv"]);
        }

        /// <summary>
        /// Builds a bare concluded sale: id is the PDV's own key, and idGestor the back-office
        /// record the sale refers to (a proposal in ExportarVenda, a service order in
        /// CancelarOrdemServico).
        /// </summary>
        private static VendaVO Venda(double id, double idGestor)
        {
            var cliente = new ClienteVO();
            cliente.SetEntityId(5d);
            var venda = new VendaVO { Tipo = VendaTipoEnum.Venda, Estado = VendaEstadoEnum.Concluida, EstadoCancelamento = 0, IdGestor = idGestor, Cliente = cliente, DataHora = new DateTime(2026, 12, 1, 10, 30, 0) };
            venda.SetEntityId(id);
            return venda;
        }

        [Fact]
        public void ExportarVenda_TheSaleIsImportedIntoTheSafesProposal()
        {
            // The Safe proposal the PDV's sale closes (its IdGestor), with its customer and salesperson.
            OperadorComCaixa();
            // Salesperson 7 and customer 5 come from OperadorComCaixa, which must run first.
            site.Execute("INSERT INTO Vendas (Codigo, Vendedor, Cliente, Data, TotalVenda) VALUES (40, 7, 5, '2026-12-01', 20)");
            var venda = Venda(61, 40);
            venda.Observacoes = "ENTREGAR NA PORTA";
            // Modelo "65" and NumeroNf "123" are what the assertions below use to find the stored
            // invoice and its items.
            var nfe = new NfeVO { Venda = venda, Modelo = "65", Serie = "1", NumeroNf = "123", Chave = "41261211222333000181650010000001231000001230" };
            var item = new VendaItemGeralVW
            {
                Venda = venda, ProdutoId = 10, Descricao = "ARROZ 5KG", Ean = "7890000000010", Unidade = "UN", Cfop = "5102", Origem = "0", Ncm = "10063021",
                IcmsCst = "102", PisCst = "49", CofinsCst = "49", Quantidade = 2, PrecoTotal = 20, PrecoTotalLiquido = 20, ValorUnitarioComercialNF = 10, ValorBrutoProdutoNF = 20
            };
            item.SetEntityId(62);

            // The sale, its invoice and its item go together in one serialized collection.
            var (erro, _) = Call("ExportarVenda", venda, nfe, item);

            Assert.True(string.IsNullOrEmpty(erro), erro);
            Assert.Equal("ENTREGAR NA PORTA", site.Value("SELECT Obs FROM Vendas WHERE Codigo = 40"));
            // The invoice must be tied to proposal 40, total 20 (2 × 10), and carry exactly one
            // item row.
            Assert.Equal(20m, Convert.ToDecimal(site.Value("SELECT TotalVenda FROM NotasFiscaisPropria WHERE Modelo = '65' AND NumeroNF = 123 AND Venda = 40")));
            Assert.Equal(1, Convert.ToInt32(site.Value("SELECT COUNT(*) FROM NotasFiscaisPropriaItens WHERE Modelo = '65' AND NumeroNF = 123")));
        }

        [Fact]
        public void Cliente_SavedWithItsGuarantorsCityAndReadBack()
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(SafeEntity)))
            {
                var cliente = new ClienteSafeVO { NomeRazao = "ANA LIMA", CpfCnpj = "12345678909", AvalistaCidade = "CURITIBA" };
                em.BeginTransaction();
                em.Insert(cliente);
                em.CommitTransaction();

                var c = new ClienteSafeVO();
                var id = cliente.Id;
                // cliente.Id is read after the commit, so it holds the key the insert gave the
                // row; the row is then queried into a fresh instance.
                c = em.GetEntityByCriteria(c, DetachedCriteria.New(() => c.Id == id));
                Assert.Equal("CURITIBA", c.AvalistaCidade);
            }
        }

        [Fact]
        public void Cliente_SavedWithoutBirthDateKeepsItEmpty()
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(SafeEntity)))
            {
                var cliente = new ClienteSafeVO { NomeRazao = "RUI COSTA", CpfCnpj = "98765432100" };
                em.BeginTransaction();
                em.Insert(cliente);
                em.CommitTransaction();
                // The column name contains a space and so needs backticks. ADO.NET returns SQL
                // NULL as DBNull.Value, so the assertion requires NULL rather than some default
                // date.
                Assert.Equal(DBNull.Value, site.Value($"SELECT `Data Nascimento` FROM Clientes WHERE Codigo = {cliente.Id}"));
            }
        }

        [Fact]
        public void ExportarVenda_AProposalTheSafeLacksIsRefused()
        {
            // No test inserts proposal 999. The expected error cites the sale's own id 63, not
            // 999.
            var (erro, _) = Call("ExportarVenda", Venda(63, 999));

            Assert.Contains("Proposta '63' inválida no Sistema Gestor.", erro);
        }

        [Fact]
        public void CancelarOrdemServico_ADeniedInvoiceKeepsItsState()
        {
            // A service order of the Safe, closed today, whose invoice the SEFAZ denied (state 11).
            OperadorComCaixa();
            // Service order 45 is closed ('F') on register 3, and its invoice 124 is in state 11.
            site.Execute("INSERT INTO OS (Codigo, Responsavel, CaixaOrigem, Cliente, DataF, Total, Fechada, Situacao) VALUES (45, 7, 3, 5, CURDATE(), 30, 1, 'F')",
                "INSERT INTO NotasFiscaisPropria (Cod, Modelo, Serie, NumeroNF, EntradaSaida, OS, Estado) VALUES (46, '65', 1, 124, 'S', 45, 11)");
            var venda = Venda(64, 45);
            // Register 3, model, series and number match the OS and invoice rows seeded above.
            venda.Registradora = new FinanceiroRegistradoraVO { Id = 3 };
            venda.Modelo = "65";
            venda.Serie = "1";
            venda.NumeroNf = 124;

            var (erro, _) = Call("CancelarOrdemServico", venda);

            Assert.True(string.IsNullOrEmpty(erro), erro);
            Assert.Equal("C", site.Value("SELECT Situacao FROM OS WHERE Codigo = 45"));
            // GROUP_CONCAT covers every row for that number, so an extra invoice row would also
            // make the result differ from "11".
            Assert.Equal("11", Convert.ToString(site.Value("SELECT GROUP_CONCAT(Estado) FROM NotasFiscaisPropria WHERE Modelo = '65' AND NumeroNF = 124")));
        }

        /// <summary>A non-fiscal entry of the till (register 3) by operator 7, and its cash payment of the given value.</summary>
        private static (EcfLancamentoNaoFiscalVO Lancamento, OperacaoPagamentoDinheiroVO Dinheiro) LancamentoEmDinheiro(double id, int coo, decimal valor)
        {
            // The same id keys both the entry and its payment operation, and coo becomes the
            // entry's NumCOO.
            var lancamento = new EcfLancamentoNaoFiscalVO { Operador = new OperadorVO { Id = 7 }, Registradora = new FinanceiroRegistradoraVO { Id = 3 },
                NumCOO = coo, DataHora = new DateTime(2026, 12, 2, 9, 15, 0), ValorCredito = valor };
            lancamento.SetEntityId(id);
            var operacaoPagamento = new OperacaoPagamentoVO { Valor = valor,
                FormaPagamento = new FinanceiroFormaPagamentoVO { Id = 1, MeioPagamento = new FinanceiroMeioPagamentoVO { Id = 1, Dinheiro = true } } };
            operacaoPagamento.SetEntityId(id);
            // Valor equals ValorPagamento, so the cash payment leaves no change.
            return (lancamento, new OperacaoPagamentoDinheiroVO { OperacaoPagamento = operacaoPagamento, Valor = valor, ValorPagamento = valor });
        }

        /// <summary>
        /// INSERT IGNORE lets every test call this on the shared database without failing on
        /// duplicate keys: register 3, which closes into 9; salesperson 7 on register 3 with
        /// password 1234; and customer 5.
        /// </summary>
        private void OperadorComCaixa() => site.Execute("INSERT IGNORE INTO CaixaConta (Codigo, Descricao, CaixaFechamento) VALUES (3, 'CAIXA 1', 9)",
            "INSERT IGNORE INTO Vendedor (Codigo, Descricao, Senha, Caixa, Inativo) VALUES (7, 'MARIA', '1234', 3, 0)",
            "INSERT IGNORE INTO Clientes (Codigo, Descricao) VALUES (5, 'JOSE DA SILVA')");

        [Fact]
        public void ExportarRecebimentos_TheReceivableIsSettledAndTheCashPostedInTheSafe()
        {
            // A receivable of the Safe the PDV received in cash.
            OperadorComCaixa();
            site.Execute("INSERT INTO ContasReceber (Cod, NumeroDocumento, Cliente, Valor) VALUES (80, '000080', 5, 100)");
            var (lancamento, dinheiro) = LancamentoEmDinheiro(70, 55, 100);
            var titulo = new FinanceiroContasReceberBaixaVO { Id = 80, ClienteId = 5, NumeroDocumento = "000080", Valor = 100, ValorPago = 100, Pagamento = lancamento.DataHora };

            var (erro, _) = Call("ExportarRecebimentos", lancamento, titulo, dinheiro);

            Assert.True(string.IsNullOrEmpty(erro), erro);
            // The settlement's code is not known beforehand, so it is found as the only finished
            // one paying 100; the resend test's settlement is unfinished and pays 120.
            var baixa = Convert.ToDouble(site.Value("SELECT Codigo FROM BaixaCR WHERE Concluido = 1 AND TPago = 100"));
            // Expects situation "B" followed by the code of that settlement, e.g. "B 501" if the
            // settlement got code 501.
            Assert.Equal("B " + baixa, Convert.ToString(site.Value("SELECT CONCAT(Situacao, ' ', CodBaixa) FROM ContasReceber WHERE Cod = 80")));
            Assert.Equal(100m, Convert.ToDecimal(site.Value($"SELECT Credito FROM LancCaixaConta WHERE Conta = 3 AND CodBaixa = {baixa}")));
        }

        [Fact]
        public void ExportarRecebimentos_AResendWithAnotherTotalIsRefused()
        {
            // The settlement of this receipt the Safe already holds, unfinished, for 120.
            OperadorComCaixa();
            var (lancamento, dinheiro) = LancamentoEmDinheiro(71, 57, 100);
            // The receipt is refused because it pays 100 while the settlement seeded for the same
            // entry (COO 57, id 71) already holds 120.
            site.Execute("INSERT INTO BaixaCR (Codigo, TPago, Concluido, IdOrigemPDV) VALUES (500, 120, 0, '000057|021220260915|71|0')");
            var titulo = new FinanceiroContasReceberBaixaVO { Id = 81, ClienteId = 5, NumeroDocumento = "000081", Valor = 100, ValorPago = 100, Pagamento = lancamento.DataHora };

            var (erro, _) = Call("ExportarRecebimentos", lancamento, titulo, dinheiro);

            Assert.Contains("Total pago divergente para baixa de recebimento", erro);
        }

        [Fact]
        public void ExportarRecargaCelular_TheTopUpIsPostedToTheRegisterInTheSafe()
        {
            OperadorComCaixa();
            var (lancamento, dinheiro) = LancamentoEmDinheiro(72, 58, 20);

            var (erro, resultado) = Call("ExportarRecargaCelular", lancamento, dinheiro);

            Assert.True(string.IsNullOrEmpty(erro), erro);
            // Result carries the entry's id, 72, as text.
            Assert.Equal("72", resultado);
            // The posting is found by its Obs text, which carries the entry's COO, 58.
            Assert.Equal(20m, Convert.ToDecimal(site.Value("SELECT Credito FROM LancCaixaConta WHERE Conta = 3 AND Obs = 'Recarga Celular a Vista No.: 58'")));
        }
    }
}
