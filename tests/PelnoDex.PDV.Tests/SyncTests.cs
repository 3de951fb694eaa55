using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using PelnoDex.PDV.Data.Sync;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Database;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Model.Models.Cadastros.Operador;
using Tests.Shared;
using Xunit;

namespace PelnoDex.PDV.Tests
{
    /// <summary>
    /// Sync with the back office (the PDV web server on an ERP database): the terminal's
    /// web-service URL set to it, as its settings screens save it; the terminal's database is put
    /// back after each test, as a receive replaces its registers and a send marks what it sent.
    /// </summary>
    [Collection("pdv")]
    public class SyncTests : IClassFixture<BackOffice>, IDisposable
    {
        private const string Copia = PdvFixture.Database + "_sync";

        private readonly BackOffice backOffice;
        private readonly string urlAnterior;
        private readonly bool podeReceber, podeEnviar;

        public SyncTests(BackOffice backOffice)
        {
            this.backOffice = backOffice;
            Copiar(PdvFixture.Database, Copia, true);
            var preferencias = PreferencesHelper.GetGlobalPreferences();
            urlAnterior = preferencias.SistemaWebServiceUrl;
            preferencias.SistemaWebServiceUrl = backOffice.WebServiceUrl;
            preferencias.SavePreferences();
            // The main screen's sync loop (online once its service check reaches the back office)
            // would receive and send in the background: held as the program holds it while busy.
            (podeReceber, podeEnviar) = (ReceiveData.PodeReceber, SendData.PordeEnviar);
            ReceiveData.PodeReceber = SendData.PordeEnviar = false;
        }

        public void Dispose()
        {
            (ReceiveData.PodeReceber, SendData.PordeEnviar) = (podeReceber, podeEnviar);
            var preferencias = PreferencesHelper.GetGlobalPreferences();
            preferencias.SistemaWebServiceUrl = urlAnterior;
            preferencias.SavePreferences();
            Copiar(Copia, PdvFixture.Database, false);
            using (var connection = Conexao())
                Executar(connection, new List<string> { $"DROP DATABASE `{Copia}`" });
            // A receive also reloads the company's settings and default price table the program keeps.
            AppConfig.Ambiente.AtualizarEmpresaPreferences();
            AppConfig.Ambiente.AtualizarTabelaPrecoPadrao();
        }

        private static MySqlConnection Conexao()
        {
            var connection = new MySqlConnection($"Server={MariaDb.Server};Uid={MariaDb.User};Pwd={MariaDb.Password};SslMode=None");
            connection.Open();
            return connection;
        }

        /// <summary>The tables of a database whose names match the pattern.</summary>
        private static List<string> Tabelas(MySqlConnection connection, string database, string padrao = "%")
        {
            var tabelas = new List<string>();
            using (var command = new MySqlCommand("SELECT table_name FROM information_schema.tables WHERE table_schema = @db AND table_type = 'BASE TABLE' AND table_name LIKE @padrao", connection))
            {
                command.Parameters.AddWithValue("@db", database);
                command.Parameters.AddWithValue("@padrao", padrao);
                using (var reader = command.ExecuteReader())
                    while (reader.Read())
                        tabelas.Add(reader.GetString(0));
            }
            return tabelas;
        }

        private static void Executar(MySqlConnection connection, List<string> sql)
        {
            sql.Insert(0, "SET SESSION foreign_key_checks = 0");
            using (var command = new MySqlCommand(string.Join(";\n", sql), connection))
                command.ExecuteNonQuery();
        }

        /// <summary>Copies every table of one database into another (made anew when asked).</summary>
        private static void Copiar(string de, string para, bool criar)
        {
            using (var connection = Conexao())
            {
                var sql = new List<string>();
                if (criar)
                    sql.Add($"DROP DATABASE IF EXISTS `{para}`; CREATE DATABASE `{para}`");
                foreach (var tabela in Tabelas(connection, de))
                {
                    sql.Add(criar ? $"CREATE TABLE `{para}`.`{tabela}` LIKE `{de}`.`{tabela}`" : $"DELETE FROM `{para}`.`{tabela}`");
                    sql.Add($"INSERT INTO `{para}`.`{tabela}` SELECT * FROM `{de}`.`{tabela}`");
                }
                Executar(connection, sql);
            }
        }

        /// <summary>
        /// The terminal as the fixture made it, with no operations yet (other tests' tills and
        /// sales are not this back office's).
        /// </summary>
        private static void LimparOperacoes()
        {
            using (var connection = Conexao())
                Executar(connection, Tabelas(connection, PdvFixture.Database, "TbOpr\\_%").ConvertAll(t => $"DELETE FROM `{PdvFixture.Database}`.`{t}`"));
        }

        /// <summary>The first column of the first row a query returns in the terminal's database.</summary>
        private static object Valor(string sql)
        {
            using (var connection = new MySqlConnection($"Server={MariaDb.Server};Database={PdvFixture.Database};Uid={MariaDb.User};Pwd={MariaDb.Password};SslMode=None"))
            using (var command = new MySqlCommand(sql, connection))
            {
                connection.Open();
                return command.ExecuteScalar();
            }
        }

        /// <summary>A sync object as DataSyncHelper makes it: its errors are thrown to the caller.</summary>
        private static T Sync<T>(T sync) where T : DataSync
        {
            sync.SyncDataError += (_, e) => throw e.Error;
            return sync;
        }

        [Fact]
        public void Receive_ACustomerLoadScheduledByTheMonitorReplacesTheTerminalsCustomers()
        {
            // As the README starts them (scripts/pdv.sh, then scripts/pdvweb.sh on the site's config.json),
            // the support password each side derives is keyed on its database password: the PDV's is fixed
            // in its MySQL dialect, the server's is its config.json's; the server refuses the PDV unless they agree.
            var site = JObject.Parse(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../056_PelnoDexPDVWeb/site/config.json")));
            Assert.Equal(typeof(MySqlDatabaseDialect).GetField("password", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null), (string)site["Password"]);

            backOffice.Execute(
                "INSERT IGNORE INTO TbCad_Usuario (cUsuario, Nome, Login, Senha, cEmpresaPadrao, Ativo) VALUES (1, 'OPERADOR', 'operador', '', 1, 1)",
                "INSERT INTO TbCad_Pessoa (cPessoa, NomeRazao, CpfCnpj, TipoPessoa, DataInclusao) VALUES (5, 'Maria Souza', '12345678909', 'F', '2026-01-01')",
                "INSERT INTO TbCad_Cliente (cCliente, cPessoa) VALUES (5, 5)");

            // The monitor (-m) schedules a customer load for operator 1 (its Enviar button).
            Sync(new SendData()).GerarCargaOperadorAsync(new[] { new OperadorCarga { OperadorId = 1, IsReceberClientes = true } }).Wait();

            // The operator's terminal finds it in its sync loop and receives it as FrmDataSync does.
            Terminal.Entrar();
            var (contem, carga) = DataSyncHelper.ChecarSeContemCargaOperador();
            Assert.True(contem);
            Assert.False(carga.IsReceberProdutos);
            var receber = Sync(new ReceiveData());
            receber.ReceberClientes(carga.IsRecebimentoParcial);
            receber.ConfirmarRecebimentoCargaOperador();

            Assert.Equal("5 Maria Souza 12345678909, 60 CONSUMIDOR",
                Valor("SELECT GROUP_CONCAT(CONCAT_WS(' ', cCliente, NomeRazao, CpfCnpj) ORDER BY cCliente SEPARATOR ', ') FROM TbCad_Cliente"));
            // The confirmation is posted in the background (PdvApiHelper.Post).
            Assert.True(System.Threading.SpinWait.SpinUntil(() => !DataSyncHelper.ChecarSeContemCargaOperador().contemOperadorCarga, TimeSpan.FromSeconds(30)));
        }

        [Fact]
        public void Receive_TheFullReceiveLoadsTheErpsProductsOperatorsAndPaymentForms()
        {
            backOffice.Execute(
                "INSERT IGNORE INTO TbCad_Usuario (cUsuario, Nome, Login, Senha, cEmpresaPadrao, Ativo) VALUES (1, 'OPERADOR', 'operador', '', 1, 1)",
                // The company's address and default price table (its consumer customer is the back office's)
                "INSERT INTO TbCad_PessoaEndereco (cEndereco, cPessoa, CEP, Descricao, Numero, cMunicipio, Padrao) VALUES (2, 1, '80020310', 'RUA XV DE NOVEMBRO', '100', 4106902, 1)",
                "INSERT INTO TbCad_EmpresaParametroConfig (cEmpresaParametro, cEmpresa, Value) SELECT cEmpresaParametro, 1, '1' FROM TbSys_EmpresaParametro WHERE `Key` = 'TabelaPrecoPadrao'",
                // The user 1 is salesperson 1 (a person), the default salesperson of PDV register 1; a treasury and a supervisor
                "INSERT INTO TbCad_Pessoa (cPessoa, NomeRazao, CpfCnpj, TipoPessoa, DataInclusao) VALUES (7, 'JOAO VENDEDOR', '', 'F', '2026-01-01')",
                "INSERT INTO TbCad_Vendedor (cVendedor, cEmpresa, cPessoa, cUsuario) VALUES (1, 1, 7, 1)",
                "INSERT INTO TbCad_FinanceiroRegistradora (cRegistradora, cEmpresa, Descricao, cVendedorPadrao, IsPDV) VALUES (1, 1, 'Caixa 1', 1, 1) ON DUPLICATE KEY UPDATE cVendedorPadrao = 1",
                "INSERT INTO TbCad_FinanceiroTesouraria (cTesouraria, cEmpresa, Descricao) VALUES (1, 1, 'TESOURARIA')",
                "INSERT INTO TbCad_SupervisorOperacional (cUsuario, Senha, IsCancelamentoVenda) VALUES (1, 'x', 1)",
                "INSERT INTO TbCad_FinanceiroMeioPagamento (cMeioPagamento, Descricao, Dinheiro) VALUES (1, 'DINHEIRO', 1)",
                "INSERT INTO TbCad_FinanceiroFormaPagamento (cFormaPagamento, cMeioPagamento, Descricao, QtdeParcelas, Venda) VALUES (7, 1, 'A VISTA', 1, 1), (8, 1, 'COMPRA', 1, 0)",
                // A packaging priced in the company's price table, with its unit and tax rule
                "INSERT INTO TbCad_TabelaPreco (cTabelaPreco, Descricao) VALUES (1, 'VAREJO')",
                "INSERT INTO TbCad_TabelaPrecoEmpresa (cTabelaPreco, cEmpresa) VALUES (1, 1)",
                "INSERT INTO TbCad_ProdutoUnidade (cProdutoUnidade, Descricao, Sigla) VALUES (1, 'UNIDADE', 'UN')",
                "INSERT INTO TbCad_RegraTributaria (cRegraTributaria, Descricao, cEmpresa, cCfopSaida, cCstIcmsSaida, cCstPisSaida, cCstCofinsSaida) VALUES (80, 'VENDA', 1, 5102, '102', '07', '07')",
                "INSERT INTO TbCad_Produto (cProduto, Descricao, cNCM, Origem) VALUES (20, 'FEIJAO 1KG', '07133319', '0')",
                "INSERT INTO TbCad_ProdutoEmbalagem (cProdutoEmbalagem, cProduto, QtdeEmbalagem, Fator, Ean, cProdutoUnidade, cRegraTributaria) VALUES (21, 20, 1, 100, '7890000000024', 1, 80)",
                "INSERT INTO TbCad_FormacaoPreco (cTabelaPreco, cProdutoEmbalagem, PrecoVenda) VALUES (1, 21, 9.90)",
                // A tab and a nozzle, which a terminal with the restaurant and the fuel station enabled receives
                "INSERT INTO TbCad_Comanda (cComanda, cEmpresa, Descricao, Numero, IsBloqueado, IsEntrega) VALUES (5, 1, 'MESA 5', 5, 1, 0)",
                "INSERT INTO TbCad_PostoCombustivelTanque (cPostoTanque, cEmpresa, Descricao, cProduto) VALUES (1, 1, 'TANQUE 1', 20)",
                "INSERT INTO TbCad_PostoCombustivelBombaBico (cPostoBombaBico, cPostoTanque, cPostoBomba, Descricao, Bico) VALUES (3, 1, 1, 'BICO 3', '03')",
                // A Scanntech promotion (buy 3, pay 2) of the packaging, which a terminal with Scanntech enabled receives
                "INSERT INTO TbCad_PromocaoScanntech (cPromocao, cEmpresa, IdPromocaoScanntech, Titulo, Descricao, Tipo, Autor, DataInicial, DataFinal, Paga, LimitePorVenda, IsInativo) " +
                "VALUES (4, 1, 900, 'LEVE 3 PAGUE 2', 'FEIJAO', 1, 'SCANNTECH', '2026-01-01', '2026-12-31', 2, 5, 0)",
                "INSERT INTO TbCad_PromocaoScanntechItem (cPromocaoItem, cPromocao, Tipo, Quantidade) VALUES (6, 4, 1, 3)",
                "INSERT INTO TbCad_PromocaoScanntechProdutoEmbalagem (cPromocaoItem, cProdutoEmbalagem) VALUES (6, 21)");

            // The data-sync screen's receive (FrmDataSync: ReceberDados, a full receive) on a
            // restaurant's and fuel station's terminal with Scanntech enabled.
            Terminal.Entrar();
            var preferencias = PreferencesHelper.GetGlobalPreferences();
            var (restaurante, abastecimento, scanntech) = (preferencias.RestauranteHabilita, preferencias.AbastecimentoHabilita, preferencias.ScanntechHabilita);
            preferencias.RestauranteHabilita = preferencias.AbastecimentoHabilita = preferencias.ScanntechHabilita = true;
            try
            {
                Sync(new ReceiveData()).ReceberTudo(false);
            }
            finally
            {
                (preferencias.RestauranteHabilita, preferencias.AbastecimentoHabilita, preferencias.ScanntechHabilita) = (restaurante, abastecimento, scanntech);
            }

            Assert.Equal("21 FEIJAO 1KG 7890000000024 UN 9.9000 5102 102",
                Valor("SELECT GROUP_CONCAT(CONCAT_WS(' ', cProduto, Descricao, Ean, Unidade, PrecoVenda, Cfop, IcmsCst)) FROM TbCad_Produto"));
            Assert.Equal("1 OPERADOR 1 1 1", Valor("SELECT GROUP_CONCAT(CONCAT_WS(' ', cOperador, Nome, cVendedor, cRegistradora, cTesouraria)) FROM TbCad_Operador"));
            Assert.Equal("1 JOAO VENDEDOR", Valor("SELECT GROUP_CONCAT(CONCAT_WS(' ', cVendedor, Descricao)) FROM TbCad_Vendedor"));
            Assert.Equal("7 A VISTA 1", Valor("SELECT GROUP_CONCAT(CONCAT_WS(' ', cFormaPagamento, Descricao, cMeioPagamento)) FROM TbCad_FinanceiroFormaPagamento"));
            Assert.Equal("5 MESA 5 1", Valor("SELECT GROUP_CONCAT(CONCAT_WS(' ', cComanda, Descricao, IsBloqueada)) FROM TbCad_Comanda"));
            Assert.Equal("3 BICO 3 03 20", Valor("SELECT GROUP_CONCAT(CONCAT_WS(' ', cAbastecimentoBico, Descricao, Bico, cProduto)) FROM TbCad_AbastecimentoBico"));
            Assert.Equal("4 900 LEVE 3 PAGUE 2 6 21", Valor("SELECT GROUP_CONCAT(CONCAT_WS(' ', p.cPromocao, p.PromocaoId, p.Titulo, i.cPromocaoItem, d.cProduto)) FROM TbCad_PromocaoScan p " +
                "JOIN TbCad_PromocaoScanItem i ON i.cPromocao = p.cPromocao JOIN TbCad_PromocaoScanProd d ON d.cPromocaoItem = i.cPromocaoItem"));
        }

        [Fact]
        public void Send_AFinishedSaleIsWrittenIntoTheErp()
        {
            LimparOperacoes();
            var venda = Terminal.IniciarVenda();
            Terminal.Vender(venda, "10", 2);
            VendaBusiness.SubTotalizarVenda(venda);
            Terminal.Pagar(venda, 1, 50m);
            Terminal.ConcluirNfce(venda);

            // The ERP attendance the sale belongs to (by its origin on the terminal), with its
            // operation, user, the company's consumer and open sale; the register, CFOP, tax
            // situations and the packaging sold.
            var origem = $"{venda.NumeroSerie}|{venda.DataMovimento:ddMMyyyyHHmm}|{venda.Id}";
            backOffice.Execute(
                "INSERT IGNORE INTO TbCad_Usuario (cUsuario, Nome, Login, Senha, cEmpresaPadrao, Ativo) VALUES (1, 'OPERADOR', 'operador', '', 1, 1)",
                "INSERT INTO TbOpr_Operacao (cOperacao, cEmpresa, cUsuario, Descricao, Data, Hora) VALUES (70, 1, 1, 'ATENDIMENTO', '2026-12-01', '10:00')",
                $"INSERT INTO TbOpr_Atendimento (cAtendimento, cEmpresa, cOperacao, cCliente, DataHora, Estado, IsPdv, IdOrigemPdv) VALUES (70, 1, 70, 60, '2026-12-01 10:00', 1, 1, '{origem}')",
                "INSERT INTO TbOpr_Venda (cVenda, cEmpresa, cOperacao, cAtendimento, Estado) VALUES (70, 1, 70, 70, 0)",
                "INSERT IGNORE INTO TbCad_FinanceiroRegistradora (cRegistradora, cEmpresa, Descricao, IsPDV) VALUES (1, 1, 'Caixa 1', 1)",
                // The company's default address and phone, which its view joins (the view's SQL is not in the tree)
                "INSERT INTO TbCad_UF (cUF, Nome, UF, Sistema) VALUES (41, 'PARANA', 'PR', 1)",
                "INSERT INTO TbCad_Municipio (cMunicipio, Nome, UF, cUF, Sistema) VALUES (4106902, 'CURITIBA', 'PR', 41, 1)",
                "INSERT INTO TbCad_Bairro (cBairro, Nome) VALUES (1, 'CENTRO')",
                "INSERT INTO TbCad_PessoaEndereco (cEndereco, cPessoa, CEP, Descricao, Numero, cMunicipio, cBairro, Padrao) VALUES (1, 1, '80020310', 'RUA XV DE NOVEMBRO', '100', 4106902, 1, 1)",
                "INSERT INTO TbCad_PessoaFone (cFone, cPessoa, Fone, Padrao) VALUES (1, 1, '4133334444', 1)",
                "CREATE OR REPLACE VIEW VwCad_Empresa AS SELECT e.*, (SELECT MIN(en.cEndereco) FROM TbCad_PessoaEndereco en WHERE en.cPessoa = e.cPessoa AND en.Padrao = 1) AS cEndereco, " +
                "(SELECT MIN(f.cFone) FROM TbCad_PessoaFone f WHERE f.cPessoa = e.cPessoa) AS cFone FROM TbCad_Empresa e",
                "INSERT INTO TbCad_EFD_CFOP (cCfop, Descricao, IsEntrada) VALUES (5102, 'VENDA DE MERCADORIA', 0)",
                "INSERT INTO TbCad_NotaFiscalModelo (cNotaFiscalModelo, Descricao) VALUES ('65', 'NFC-E')",
                "INSERT INTO TbCad_EFD_CST_ICMS (cCstIcms, Data, IsSimplesNacional) VALUES ('102', '2026-01-01', 1)",
                "INSERT INTO TbCad_EFD_CST_IPI (cCstIpi, Data) VALUES ('99', '2026-01-01')",
                "INSERT INTO TbCad_EFD_CST_PIS (cCstPis, Data) VALUES ('07', '2026-01-01')",
                "INSERT INTO TbCad_EFD_CST_COFINS (cCstCofins, Data) VALUES ('07', '2026-01-01')",
                "INSERT INTO TbCad_EFD_NCM (cNCM, Descricao) VALUES ('10063021', 'ARROZ')",
                "INSERT INTO TbCad_RegraTributaria (cRegraTributaria, Descricao, cEmpresa) VALUES (70, 'TRIBUTADO', 1)",
                "INSERT INTO TbCad_Produto (cProduto, Descricao, cNCM) VALUES (10, 'ARROZ 5KG', '10063021')",
                "INSERT INTO TbCad_ProdutoEmbalagem (cProdutoEmbalagem, cProduto, QtdeEmbalagem, Fator, Ean, cRegraTributaria) VALUES (10, 10, 1, 100, '7890000000017', 70)");

            // The main screen's sync loop sends what is pending (DataSyncHelper.EnviarDados).
            DataSyncHelper.EnviarDados();

            // The till's opening went first, then the sale, its NFC-e and the attendance's close.
            Assert.Equal("1 1", Convert.ToString(backOffice.Value("SELECT CONCAT(cRegistradora, ' ', IsPdv) FROM TbOpr_FinanceiroRegistradoraAbertura")));
            Assert.Equal(13, Convert.ToInt32(backOffice.Value("SELECT Estado FROM TbOpr_Atendimento WHERE cAtendimento = 70")));
            Assert.Equal("2 " + NfeBusiness.GetNFe(venda).NumeroNf, Convert.ToString(backOffice.Value("SELECT CONCAT(Estado, ' ', NumeroNF) FROM TbOpr_Venda WHERE cVenda = 70")));
            Assert.Equal(50m, Convert.ToDecimal(backOffice.Value("SELECT TotalNotaValor FROM TbOpr_NotaFiscalPropria WHERE cNotaFiscalModelo = '65'")));
        }

        [Fact]
        public void PreSales_RefusedBehindTheContract()
        {
            // The pre-sale list (PreVendaHelper) needs the back office's contract, which it has not.
            var erro = Assert.Throws<InvalidOperationException>(() => Sync(new ReceiveData()).ReceberPreVendasDto(null, null, null, null, null));

            Assert.Contains("Contrato", erro.Message);
        }
    }
}
