/*
 * Builds the MariaDB database that DomainEntityTests runs on, registers the domain assembly's
 * entity mappings against it, hands out entity managers and drops the database on disposal. The
 * constructor first passes the schema statements and seed rows to MariaDb.Recreate, then obtains
 * the Configuration that NewEm uses for every entity manager. Tables declare primary keys, several
 * of them composite, but no foreign keys. Parent tables hold only their key columns plus the rows
 * the tests reference.
 */
using System;
using MySql.Data.MySqlClient;
using PelnoDex.Domain.Contracts;
using Tests.Shared;
using Veltatec.Data;
using Veltatec.Data.Framework.Cfg;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Manager;

namespace PelnoDex.Domain.Tests
{
    /// <summary>
    /// The domain assembly registered on the local MariaDB as the programs do. Only the tables the
    /// tests touch are created, from the entities' [Table]/[Column] mappings.
    /// </summary>
    public class DomainFixture : IDisposable
    {
        /// <summary>
        /// Used both as the schema name and as the key under which the configuration is looked up
        /// and registered.
        /// </summary>
        public const string Database = "test_pelnodex_domain";

        public Configuration Configuration { get; }

        public DomainFixture()
        {
            // Parent tables carry just their keys, enough for the joins and for the ids the tests
            // pass to Loaded. Nullability follows what the tests check: DataLiquidacao,
            // DataAlteracao and DataNotaFiscalPropria allow NULL, while
            // TbCad_ProdutoGrupo.Descricao is NOT NULL. An invoice item's key repeats its note's
            // (Numero, cEmpresa, cNotaFiscalModelo, Serie) after its own id. The view statement
            // comes last because it selects from TbCad_Cliente, which must already exist.
            MariaDb.Recreate(Database,
                // Parents that the reads join (key columns only), with the rows the tests point at
                "CREATE TABLE TbCad_Empresa (cEmpresa DOUBLE NOT NULL PRIMARY KEY)",
                "INSERT INTO TbCad_Empresa (cEmpresa) VALUES (1)",
                "CREATE TABLE TbOpr_Operacao (cOperacao DOUBLE NOT NULL, cEmpresa DOUBLE NOT NULL, PRIMARY KEY (cOperacao, cEmpresa))",
                "INSERT INTO TbOpr_Operacao (cOperacao, cEmpresa) VALUES (40, 1)",
                "CREATE TABLE TbCad_NotaFiscalModelo (cNotaFiscalModelo VARCHAR(2) NOT NULL PRIMARY KEY)",
                "INSERT INTO TbCad_NotaFiscalModelo (cNotaFiscalModelo) VALUES ('55')",
                "CREATE TABLE TbCad_EFD_NCM (cNCM VARCHAR(10) NOT NULL PRIMARY KEY)",
                "INSERT INTO TbCad_EFD_NCM (cNCM) VALUES ('22021000')",
                "CREATE TABLE TbCad_ProdutoEmbalagem (cProdutoEmbalagem DOUBLE NOT NULL PRIMARY KEY)",
                "INSERT INTO TbCad_ProdutoEmbalagem (cProdutoEmbalagem) VALUES (7)",
                // Cadastro: person, customer, address
                "CREATE TABLE TbCad_Pessoa (cPessoa DOUBLE NOT NULL PRIMARY KEY, NomeRazao VARCHAR(150) NOT NULL, " +
                "ApelidoFantasia VARCHAR(150) NULL, CpfCnpj VARCHAR(14) NOT NULL, RgIe VARCHAR(20) NOT NULL, IeProdutor VARCHAR(20) NULL, " +
                "TipoPessoa VARCHAR(1) NOT NULL, DataInclusao DATETIME NULL, DataAlteracao DATETIME NULL, SituacaoReceita VARCHAR(255) NULL, " +
                "IndicadorIe INT NOT NULL, Inativo TINYINT(1) NOT NULL, IdEstrangeiro VARCHAR(20) NULL)",
                "CREATE TABLE TbCad_Cliente (cCliente DOUBLE NOT NULL PRIMARY KEY, cPessoa DOUBLE NOT NULL, cClienteRegiao DOUBLE NULL, " +
                "cClienteRota DOUBLE NULL, cClienteRotaSequencia DOUBLE NULL, cClienteRotaSequenciaOrdem DOUBLE NULL, cClienteConceito DOUBLE NULL, " +
                "cClienteSegmento DOUBLE NULL, cClienteTipo DOUBLE NULL, DiasTolerancia INT NOT NULL, DiaVencimento INT NOT NULL, " +
                "DescontoVendaPercentual INT NOT NULL, IsNaoEmitirNFePDV TINYINT(1) NOT NULL, IsNaoEmitirNFCePDV TINYINT(1) NOT NULL, " +
                "IsEnvioAutomaticoEmail TINYINT(1) NOT NULL, Inativo TINYINT(1) NOT NULL, IsRestrito TINYINT(1) NOT NULL, " +
                "IsDescontoAutomaticoVenda TINYINT(1) NOT NULL, Senha VARCHAR(255) NULL, Observacao VARCHAR(500) NULL, cComanda DOUBLE NULL)",
                "CREATE TABLE TbCad_PessoaEndereco (cEndereco DOUBLE NOT NULL PRIMARY KEY, cPessoa DOUBLE NOT NULL, cEnderecoTipo DOUBLE NULL, " +
                "CEP VARCHAR(9) NULL, Descricao VARCHAR(200) NOT NULL, Numero VARCHAR(20) NULL, Complemento VARCHAR(60) NULL, cBairro DOUBLE NULL, " +
                "cMunicipio DOUBLE NULL, cPais DOUBLE NULL, Distrito VARCHAR(255) NULL, Padrao TINYINT(1) NOT NULL)",
                // Cadastro: product and its group (the product table holds the columns the test writes)
                "CREATE TABLE TbCad_ProdutoGrupo (cProdutoGrupo DOUBLE NOT NULL PRIMARY KEY, Descricao VARCHAR(60) NOT NULL, " +
                "IsGourmet TINYINT(1) NOT NULL, DataAlteracao DATETIME NULL, Comissao DECIMAL(15,2) NOT NULL, Emoji VARCHAR(10) NULL)",
                "CREATE TABLE TbCad_Produto (cProduto DOUBLE NOT NULL PRIMARY KEY, Descricao VARCHAR(200) NOT NULL, " +
                "DescricaoVenda VARCHAR(200) NOT NULL, cProdutoGrupo DOUBLE NULL, Origem INT NOT NULL, cNCM VARCHAR(10) NOT NULL, Ativo TINYINT(1) NOT NULL)",
                // Own invoice and its items (the columns the test writes)
                "CREATE TABLE TbOpr_NotaFiscalPropria (Numero DOUBLE NOT NULL, cEmpresa DOUBLE NOT NULL, cNotaFiscalModelo VARCHAR(2) NOT NULL, " +
                "Serie VARCHAR(3) NOT NULL, cOperacao DOUBLE NOT NULL, cCfop DOUBLE NOT NULL, DataEmissao DATETIME NULL, Estado INT NOT NULL, " +
                "TotalNotaValor DECIMAL(15,2) NULL, PRIMARY KEY (Numero, cEmpresa, cNotaFiscalModelo, Serie))",
                "CREATE TABLE TbOpr_NotaFiscalPropriaItem (cNotaFiscalPropriaItem DOUBLE NOT NULL, Numero DOUBLE NOT NULL, cEmpresa DOUBLE NOT NULL, " +
                "cNotaFiscalModelo VARCHAR(2) NOT NULL, Serie VARCHAR(3) NOT NULL, Descricao VARCHAR(200) NOT NULL, cProdutoEmbalagem DOUBLE NOT NULL, " +
                "Quantidade DECIMAL(15,4) NOT NULL, ValorUnitarioBruto DECIMAL(20,10) NOT NULL, ValorTotalLiquido DECIMAL(20,2) NOT NULL, " +
                "PRIMARY KEY (cNotaFiscalPropriaItem, Numero, cEmpresa, cNotaFiscalModelo, Serie))",
                // Receivable title
                "CREATE TABLE TbFin_DocumentoContratoReceber (cDocumentoContratoReceber DOUBLE NOT NULL, cEmpresa DOUBLE NOT NULL, " +
                "cCliente DOUBLE NOT NULL, QuantidadeParcelas INT NOT NULL, ValorTotal DECIMAL(15,2) NOT NULL, ValorPorParcela DECIMAL(15,2) NOT NULL, " +
                "DataEmissao DATETIME NOT NULL, HoraEmissao TIME NOT NULL, DataVencimento DATETIME NOT NULL, HoraVencimento TIME NOT NULL, " +
                "DataLiquidacao DATETIME NULL, HoraLiquidacao TIME NULL, cDocumentoSituacao DOUBLE NOT NULL, cOperacaoRecebimento DOUBLE NULL, " +
                "Referencia VARCHAR(255) NULL, Observacao VARCHAR(5000) NULL, Persisted TINYINT(1) NOT NULL, PRIMARY KEY (cDocumentoContratoReceber, cEmpresa))",
                // Service order (the columns the test writes)
                "CREATE TABLE TbOpr_Atendimento (cAtendimento DOUBLE NOT NULL, cEmpresa DOUBLE NOT NULL, " +
                "FreteProdutoValor DECIMAL(15,2) NOT NULL DEFAULT 0, OutrasDespesasProdutoValor DECIMAL(15,2) NOT NULL DEFAULT 0, " +
                "PRIMARY KEY (cAtendimento, cEmpresa))",
                // Brand (its nullable change date)
                "CREATE TABLE TbCad_ProdutoMarca (cProdutoMarca DOUBLE NOT NULL PRIMARY KEY, Descricao VARCHAR(60) NOT NULL, " +
                "DataAlteracao DATETIME NULL, ComissaoNaVendaPercentual DECIMAL(15,2) NOT NULL DEFAULT 0)",
                // The miscellaneous stock exit (all its columns)
                "CREATE TABLE TbOpr_SaidaDiversaEstoque (cSaidaDiversaEstoque DOUBLE NOT NULL, cEmpresa DOUBLE NOT NULL, " +
                "cTipoSaidaDiversaEstoque DOUBLE NOT NULL, cOperacao DOUBLE NOT NULL, cUsuarioConfirmacao DOUBLE NULL, cUsuarioCancelamento DOUBLE NULL, " +
                "DataConfirmacao DATETIME NULL, HoraConfirmacao TIME NULL, DataHoraConfirmacao DATETIME NULL, DataCancelamento DATETIME NULL, " +
                "HoraCancelamento TIME NULL, DataHoraCancelamento DATETIME NULL, Estado INT NOT NULL, Observacoes VARCHAR(1000) NULL, cPessoa DOUBLE NULL, " +
                "ValorTotal DECIMAL(15,2) NOT NULL DEFAULT 0, Numero DOUBLE NULL, cNotaFiscalModelo VARCHAR(2) NULL, Serie VARCHAR(3) NULL, " +
                "cUsuarioNotaFiscalPropria DOUBLE NULL, DataNotaFiscalPropria DATETIME NULL, CompraNaoFiscalId DOUBLE NULL, CompraNaoFiscalEmpresaId DOUBLE NULL, " +
                "PRIMARY KEY (cSaidaDiversaEstoque, cEmpresa))",
                // The customer view (its SQL resource is not in the tree): the customer rows
                "CREATE VIEW VwCad_Cliente AS SELECT * FROM TbCad_Cliente");
            // A configuration already held in ConfigurationEnvironment.Configurations under this
            // name is reused rather than registered a second time. Otherwise AddConfiguration
            // registers the assembly containing PelnoDexEntity for MySQL, with MySql.Data's client
            // factory and the MariaDb server and credentials.
            Configuration = ConfigurationEnvironment.Configurations.ContainsKey(Database)
                ? ConfigurationEnvironment.Configurations[Database]
                : EntityManagerHelper.AddConfiguration(Database, typeof(PelnoDexEntity).Assembly, MariaDb.Server, Database,
                    DatabaseTypeEnum.MySql, MySqlClientFactory.Instance, MariaDb.User, MariaDb.Password);
        }

        /// <summary>
        /// Each call returns a new entity manager on the shared configuration; the caller disposes
        /// it, as the tests do with using.
        /// </summary>
        public IEntityManager NewEm() => EntityManagerHelper.CreateEntityManager(Configuration);

        public void Dispose()
        {
            // The connection names only the server and credentials, no database. IF EXISTS keeps
            // Dispose from failing when the database is already gone.
            using (var connection = new MySqlConnection($"Server={MariaDb.Server};Uid={MariaDb.User};Pwd={MariaDb.Password};SslMode=None"))
            using (var command = new MySqlCommand($"DROP DATABASE IF EXISTS `{Database}`", connection))
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
        }
    }
}
