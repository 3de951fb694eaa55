using System;
using System.Linq;
using MySql.Data.MySqlClient;
using PelnoDex.Domain.Contracts;
using Tests.Shared;
using Veltatec.Data;
using Veltatec.Data.Framework.Cfg;
using Veltatec.Data.Framework.Enum;

namespace PelnoDex.Tests
{
    /// <summary>
    /// The ERP entities registered on the local MariaDB as the web application does. Only the tables
    /// the tests touch are created, with the columns of their [Table]/[Column]/[BelongsTo] mappings
    /// that the business classes read.
    /// </summary>
    [Xunit.CollectionDefinition("Business")]
    public class BusinessCollection : Xunit.ICollectionFixture<BusinessFixture>
    {
    }

    public class BusinessFixture : IDisposable
    {
        public const string Database = "test_pelnodex_business";

        public Configuration Configuration { get; }

        public BusinessFixture()
        {
            MariaDb.Recreate(Database,
                // The company the rows belong to (key column only)
                "CREATE TABLE TbCad_Empresa (cEmpresa DOUBLE NOT NULL PRIMARY KEY)",
                "INSERT INTO TbCad_Empresa (cEmpresa) VALUES (1)",
                // Tables the invoice reads join (key columns only), with the codes the tests use
                "CREATE TABLE TbCad_Pessoa (cPessoa DOUBLE NOT NULL PRIMARY KEY)",
                "INSERT INTO TbCad_Pessoa (cPessoa) VALUES (7)",
                "CREATE TABLE TbCad_NotaFiscalModelo (cNotaFiscalModelo VARCHAR(2) NOT NULL PRIMARY KEY)",
                "INSERT INTO TbCad_NotaFiscalModelo VALUES ('55'), ('65')",
                "CREATE TABLE TbCad_EFD_CFOP (cCfop DOUBLE NOT NULL PRIMARY KEY)",
                "INSERT INTO TbCad_EFD_CFOP VALUES (5102), (5405), (1102)",
                "CREATE TABLE TbCad_EFD_CST_ICMS (cCstIcms VARCHAR(3) NOT NULL PRIMARY KEY)",
                "INSERT INTO TbCad_EFD_CST_ICMS VALUES ('00'), ('60')",
                "CREATE TABLE TbCad_EFD_CST_IPI (cCstIpi VARCHAR(2) NOT NULL PRIMARY KEY)",
                "INSERT INTO TbCad_EFD_CST_IPI VALUES ('50')",
                "CREATE TABLE TbCad_EFD_CST_PIS (cCstPis VARCHAR(2) NOT NULL PRIMARY KEY)",
                "INSERT INTO TbCad_EFD_CST_PIS VALUES ('01'), ('04')",
                "CREATE TABLE TbCad_EFD_CST_COFINS (cCstCofins VARCHAR(2) NOT NULL PRIMARY KEY)",
                "INSERT INTO TbCad_EFD_CST_COFINS VALUES ('01'), ('04')",
                // Company preferences (the SPED profile is one)
                "CREATE TABLE TbSys_EmpresaParametro (cEmpresaParametro DOUBLE NOT NULL PRIMARY KEY, OrdemExibicao INT NULL, cMenu DOUBLE NULL, " +
                "Descricao VARCHAR(200) NOT NULL, `Key` VARCHAR(200) NOT NULL, DefaultValue VARCHAR(1000) NULL, TypeCode INT NOT NULL, " +
                "EntityFullName VARCHAR(1000) NULL, IsHideCharacters TINYINT(1) NOT NULL, DecimalPrecision INT NOT NULL)",
                "CREATE TABLE TbCad_EmpresaParametroConfig (cEmpresaParametro DOUBLE NOT NULL, cEmpresa DOUBLE NOT NULL, Value VARCHAR(1000) NULL, " +
                "PRIMARY KEY (cEmpresaParametro, cEmpresa))",
                // Own invoices and their items
                "CREATE TABLE TbOpr_NotaFiscalPropria (Numero DOUBLE NOT NULL, cEmpresa DOUBLE NOT NULL, cNotaFiscalModelo VARCHAR(2) NOT NULL, " +
                "Serie VARCHAR(3) NOT NULL, Chave VARCHAR(44) NULL, DataEmissao DATETIME NOT NULL, DataSaida DATETIME NULL, DataAutorizacao DATETIME NULL, " +
                "Estado INT NOT NULL, IsEntrada TINYINT(1) NOT NULL, cDestinatarioPessoa DOUBLE NULL, TotalNotaValor DECIMAL(15,2) NOT NULL, " +
                "TotalProdutosValor DECIMAL(15,2) NOT NULL, DescontoValor DECIMAL(15,2) NOT NULL, FreteValor DECIMAL(15,2) NOT NULL, " +
                "SeguroValor DECIMAL(15,2) NOT NULL, OutrasDespesasValor DECIMAL(15,2) NOT NULL, TipoPagamento INT NOT NULL, " +
                "TransportadoraModalidadeFrete INT NOT NULL, PRIMARY KEY (Numero, cEmpresa, cNotaFiscalModelo, Serie))",
                "CREATE TABLE TbOpr_NotaFiscalPropriaItem (cNotaFiscalPropriaItem DOUBLE NOT NULL, Numero DOUBLE NOT NULL, cEmpresa DOUBLE NOT NULL, " +
                "cNotaFiscalModelo VARCHAR(2) NOT NULL, Serie VARCHAR(3) NOT NULL, CodigoProduto VARCHAR(60) NULL, Descricao VARCHAR(200) NOT NULL, " +
                "Quantidade DECIMAL(15,4) NOT NULL, Unidade VARCHAR(6) NULL, ValorTotalLiquido DECIMAL(20,2) NOT NULL, DescontoValor DECIMAL(15,2) NOT NULL, " +
                "FreteValor DECIMAL(15,2) NOT NULL, SeguroValor DECIMAL(15,2) NOT NULL, OutrasDespesas DECIMAL(15,2) NOT NULL, Origem INT NOT NULL, " +
                "cCstIcms VARCHAR(3) NULL, cCfop DOUBLE NULL, BaseCalculoIcms DECIMAL(15,2) NOT NULL, IcmsPercentual DECIMAL(15,2) NOT NULL, " +
                "IcmsValor DECIMAL(15,2) NOT NULL, ValorReducaoIcms DECIMAL(15,2) NOT NULL, BaseCalculoIcmsSt DECIMAL(15,2) NOT NULL, " +
                "IcmsStValor DECIMAL(15,2) NOT NULL, IpiValor DECIMAL(15,2) NOT NULL, PisValor DECIMAL(15,2) NOT NULL, CofinsValor DECIMAL(15,2) NOT NULL, " +
                "cCstIpi VARCHAR(2) NULL, cCstPis VARCHAR(2) NULL, cCstCofins VARCHAR(2) NULL, " +
                "PRIMARY KEY (cNotaFiscalPropriaItem, Numero, cEmpresa, cNotaFiscalModelo, Serie))",
                // Stock: packagings, the stock of each per company and the movements it is summed from
                "CREATE TABLE TbCad_ProdutoEmbalagem (cProdutoEmbalagem DOUBLE NOT NULL PRIMARY KEY, QtdeEmbalagem DECIMAL(15,4) NOT NULL, Fator DECIMAL(15,4) NOT NULL)",
                "CREATE TABLE TbCad_ProdutoEstoque (cProdutoEmbalagem DOUBLE NOT NULL, cEmpresa DOUBLE NOT NULL, " + string.Join(", ", new[]
                {
                    "EntradasNFe", "EntradasPropriaNFe", "SaidasNFe", "SaidasECF", "Vendas", "EstoqueInicial", "EntradaEstoque", "SaidasEstoque",
                    "CompraNaoFiscal", "Condicional", "Estorno", "SaidaDiversa", "VendaEstorno", "CondicionalSaida", "CondicionalEntrada",
                    "EntregaFuturaFaturamento", "EntregaFuturaRetirada", "FichaTecnicaEntrada", "FichaTecnicaSaida", "VendasNF", "SaidasNFeManual",
                    "EntradasNFeManual", "EstoqueAtual"
                }.Select(c => c + " DECIMAL(15,4) NOT NULL DEFAULT 0")) + ", PRIMARY KEY (cProdutoEmbalagem, cEmpresa))",
                "CREATE TABLE TbOpr_Venda (cVenda DOUBLE NOT NULL, cEmpresa DOUBLE NOT NULL, cAtendimento DOUBLE NOT NULL, Estado INT NOT NULL, PRIMARY KEY (cVenda, cEmpresa))",
                "CREATE TABLE TbOpr_VendaEcf (cVendaEcf DOUBLE NOT NULL, cEmpresa DOUBLE NOT NULL, cVenda DOUBLE NOT NULL, PRIMARY KEY (cVendaEcf, cEmpresa))",
                "CREATE TABLE TbOpr_AtendimentoItem (cAtendimentoItem DOUBLE NOT NULL, cAtendimento DOUBLE NOT NULL, cEmpresa DOUBLE NOT NULL, " +
                "cProdutoEmbalagem DOUBLE NOT NULL, Quantidade DECIMAL(15,4) NOT NULL, Estado INT NOT NULL, PRIMARY KEY (cAtendimentoItem, cAtendimento, cEmpresa))",
                // Product brands (the grid lists them)
                "CREATE TABLE TbCad_ProdutoMarca (cProdutoMarca DOUBLE NOT NULL PRIMARY KEY, Descricao VARCHAR(60) NOT NULL, DataAlteracao DATETIME NULL, " +
                "ComissaoNaVendaPercentual DECIMAL(15,2) NOT NULL DEFAULT 0)",
                "INSERT INTO TbCad_ProdutoMarca VALUES (1, 'Acme', NULL, 0), (2, 'Bom Sabor', NULL, 1.5), (3, 'Camil', NULL, 2), " +
                "(4, 'Bom Preço', NULL, 0), (5, 'Dona Benta', NULL, 3.25)",
                "CREATE TABLE TbOpr_EntradaEstoque (cEntradaEstoque DOUBLE NOT NULL PRIMARY KEY, cEmpresa DOUBLE NOT NULL, cProdutoEmbalagem DOUBLE NOT NULL, " +
                "Quantidade DECIMAL(15,4) NOT NULL, DataHora DATETIME NOT NULL)");
            Configuration = Registrar();
        }

        /// <summary>
        /// The ERP entities mapped onto the test database (once per application domain).
        /// </summary>
        public static Configuration Registrar()
        {
            return ConfigurationEnvironment.Configurations.ContainsKey(Database)
                ? ConfigurationEnvironment.Configurations[Database]
                : EntityManagerHelper.AddConfiguration(Database, typeof(PelnoDexEntity).Assembly, MariaDb.Server, Database,
                    DatabaseTypeEnum.MySql, MySqlClientFactory.Instance, MariaDb.User, MariaDb.Password);
        }

        /// <summary>
        /// Runs statements in the test database.
        /// </summary>
        public void Execute(params string[] statements)
        {
            using (var connection = new MySqlConnection($"Server={MariaDb.Server};Database={Database};Uid={MariaDb.User};Pwd={MariaDb.Password};SslMode=None"))
            {
                connection.Open();
                foreach (var statement in statements)
                    using (var command = new MySqlCommand(statement, connection))
                        command.ExecuteNonQuery();
            }
        }

        public void Dispose()
        {
            using (var connection = new MySqlConnection($"Server={MariaDb.Server};Uid={MariaDb.User};Pwd={MariaDb.Password};SslMode=None"))
            using (var command = new MySqlCommand($"DROP DATABASE IF EXISTS `{Database}`", connection))
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
        }
    }
}
