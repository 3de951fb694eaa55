/*
 * Builds the database and environment shared by all tests of the "pdv" collection. xUnit creates
 * one PdvFixture before the collection's first test, disposes it after the last, and runs the
 * collection's tests one at a time. The constructor first points NFC-e and print traffic at local
 * ports and recreates the MariaDB database. It then registers the entity manager configuration
 * once, runs the schema scripts and inserts the seed rows. Run and NewEm are the static entry
 * points tests use to write to and read from that database, and the SEFAZ server lives as long as
 * the fixture.
 */
using System;
using System.Collections.Generic;
using MySql.Data.MySqlClient;
using Sefaz;
using Tests.Shared;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Manager;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Resources.DB;
using PelnoDex.PDV.Resources.Enums;
using Xunit;

namespace PelnoDex.PDV.Tests
{
    /// <summary>
    /// A terminal's local database on MariaDB, made by the MySQL scripts of 006 in the order the
    /// PDV runs them, with what the start needs: register 1 with one operator (password 1234) and
    /// its seller, a supervisor (password 4321), the consumer customer, a customer with credit and
    /// one with a bounced cheque, one product, cash, credit card, store credit and Pix payment plans,
    /// one card network and the terminal settings, whose back office is on a closed local port; the
    /// company issues NFC-e in homologation with a certificate made for the tests.
    /// </summary>
    public class PdvFixture : IDisposable
    {
        /// <summary>
        /// Name of the database that MariaDb.Recreate recreates on every fixture start.
        /// </summary>
        public const string Database = "test_pdv";
        /// <summary>
        /// The company row inserted below takes this CNPJ, so the company and the certificate it
        /// signs with carry the same number.
        /// </summary>
        public const string Cnpj = Certificado.Cnpj;

        /// <summary>
        /// Port of the local SEFAZ server; the constructor publishes it in the
        /// Veltatec.NFe.SefazUrl variable.
        /// </summary>
        public const int SefazPorta = 18553;

        /// <summary>
        /// Created with the fixture and disposed in Dispose.
        /// </summary>
        public SefazServer Sefaz { get; } = new SefazServer(SefazPorta);

        /// <summary>
        /// The port of the print server (Cups stand-in) the printing tests start; libcups asks it
        /// for the printers (CUPS_SERVER), so with it stopped no printer is installed.
        /// </summary>
        public const int ImpressoraPorta = 18631;

        public PdvFixture()
        {
            // Both variables are set before any NFC-e or print code runs, so that code sees the
            // local addresses.
            Environment.SetEnvironmentVariable("Veltatec.NFe.SefazUrl", $"http://127.0.0.1:{SefazPorta}/");
            Environment.SetEnvironmentVariable("CUPS_SERVER", $"127.0.0.1:{ImpressoraPorta}");
            MariaDb.Recreate(Database);
            // The entity manager configuration is process-wide; the check keeps it from being
            // added twice if the fixture is built again in the same process.
            if (!EntityManagerHelper.HasConfiguration())
            {
                EntityManagerHelper.AddConfiguration("PDV", typeof(PdvEntity).Assembly, MariaDb.Server, Database,
                    DatabaseTypeEnum.MySql, MySqlClientFactory.Instance, MariaDb.User, MariaDb.Password, "ReadCommitted");
            }

            // The scripts are gathered into one list in this order: pre-scripts, deprecated ones,
            // dropping views and procedures, creating tables, views and procedures, and last the
            // record of the database version.
            var script = DBResourceScriptFactory.CreateDBResourceScript(DBResourceScriptType.MySql);
            var scripts = new List<string>();
            scripts.AddRange(script.GetPreScripts());
            scripts.AddRange(script.GetDeprecatedsScripts());
            scripts.AddRange(script.GetDropViewsScripts());
            scripts.AddRange(script.GetDropProceduresScripts());
            scripts.AddRange(script.GetCreateTablesScripts());
            scripts.AddRange(script.GetCreateViewsScripts());
            scripts.AddRange(script.GetCreateProceduresScripts());
            scripts.AddRange(script.GetUpdateDatabaseInfoScripts(script.GetVersao()));
            // All the schema scripts run in a single transaction through Run.
            Run(scripts.ToArray());

            // Seed rows that the tests refer to by id: operator 1 on register 1 with seller 1,
            // cost centres 1, 8, 13 and 14, product 10 at 25.00 on price table 1, customers 2 and
            // 3, and payment plans 1 to 4. Passwords are stored through EncryptUtils.Encrypt
            // rather than as plain text.
            Run("INSERT INTO TbCad_FinanceiroRegistradora (cRegistradora, Descricao) VALUES (1, 'Caixa 1')",
                "INSERT INTO TbCad_FinanceiroTesouraria (cTesouraria, Descricao) VALUES (1, 'Tesouraria')",
                "INSERT INTO TbCad_Vendedor (cVendedor, Descricao) VALUES (1, 'Vendedor Balcão')",
                $"INSERT INTO TbCad_Operador (cOperador, Nome, Senha, cVendedor, cRegistradora, cTesouraria) VALUES (1, 'Operador 1', '{EncryptUtils.Encrypt("1234")}', 1, 1, 1)",
                $"INSERT INTO TbCad_Supervisor (cSupervisor, Descricao, Senha, LiberarAberturaRegistradora, LiberarFechamentoRegistradora, LiberarSangriaRegistradora, LiberarSuprimentoRegistradora) VALUES (1, 'Supervisor', '{EncryptUtils.Encrypt("4321")}', 1, 1, 1, 1)",
                "INSERT INTO TbCad_Cliente (cCliente, NomeRazao, CpfCnpj, Limite, ValorTitulosEmAberto) VALUES (1, 'CONSUMIDOR', NULL, 0, 0), (2, 'JOSE DA SILVA', '15877516663', 500, 100), (3, 'MARIA SOUZA', '52998224725', 500, 0)",
                "UPDATE TbCad_Cliente SET Estado = 5 WHERE cCliente = 3",
                "INSERT INTO TbCad_FinanceiroMeioPagamento (cMeioPagamento, Descricao, Dinheiro, Cartao) VALUES (1, 'Dinheiro', 1, 0), (2, 'Cartão', 0, 1)",
                "INSERT INTO TbCad_FinanceiroMeioPagamento (cMeioPagamento, Descricao, Prazo, Pix) VALUES (3, 'Crediário', 1, 0), (4, 'Pix', 0, 1)",
                "INSERT INTO TbCad_FinanceiroFormaPagamento (cFormaPagamento, Descricao, cMeioPagamento, QtdeParcelas) VALUES (4, 'Pix', 4, 1)",
                "INSERT INTO TbCad_FinanceiroFormaPagamento (cFormaPagamento, Descricao, cMeioPagamento, QtdeParcelas, DiasEntreParcelas) VALUES (3, 'Crediário 30/60', 3, 2, 30)",
                "INSERT INTO TbCad_FinanceiroFormaPagamento (cFormaPagamento, Descricao, cMeioPagamento, QtdeParcelas, CartaoCredito) VALUES (1, 'Dinheiro', 1, 1, 0), (2, 'Cartão Crédito', 2, 3, 1)",
                "INSERT INTO TbCad_FinanceiroRedeCartao (cRedeCartao, Descricao, Rede, Cnpj) VALUES (1, 'Rede POS', 'REDE', '01425787000104')",
                "INSERT INTO TbCad_FinanceiroCentroCusto (cCentroCusto, Descricao, IsCredito, IsDebito) VALUES (1, 'Venda Dinheiro', 1, 0), (8, 'Recebimento Dinheiro', 1, 0), (13, 'Suprimento', 1, 0), (14, 'Sangria Dinheiro', 0, 1)",
                "INSERT INTO TbCad_TabelaPreco (cTabelaPreco, Descricao) VALUES (1, 'Padrão')",
                "INSERT INTO TbCad_Produto (cProduto, Descricao, Ean, Unidade, PrecoVenda, NCM, Origem, Cfop, IcmsCst, PisCst, CofinsCst) " +
                "VALUES (10, 'ARROZ 5KG', '7890000000017', 'UN', 25.00, '10063021', '0', '5102', '102', '07', '07')",
                "INSERT INTO TbCad_ProdutoTabelaPreco (cTabelaPreco, cProduto, PrecoVenda) VALUES (1, 10, 25.00)",
                "INSERT INTO TbSys_EmpresaParametro (cEmpresa, cTabelaPrecoPadrao, VendaClienteConsumidor, Razao, Fantasia, Cnpj, IE, Endereco, Numero, Bairro, " +
                "cMunicipio, MunicipioNome, UF, Cep, CRT, NfceAmbiente, NfcePacoteLiberacao, NfceToken, NfceCSC) VALUES (1, 1, 1, 'EMPRESA TESTE LTDA', 'EMPRESA TESTE', " +
                $"'{Cnpj}', '9012345678', 'RUA XV DE NOVEMBRO', '100', 'CENTRO', 4106902, 'CURITIBA', 'PR', '80020310', 1, 'Homologacao', 'PL_009o', '000001', '0123456789ABCDEF')",
                "INSERT INTO TbSys_SingleOperPreferences (EcfLinhasEntreCupons) VALUES (5)",
                "INSERT INTO TbSys_GlobalOperPreferences (SistemaEmpresa, NfceSerie, NfceUltimoNumero, TefTipo, SistemaWebServiceUrl, NfceCertificadoDigital, NfceCertificadoDigitalPin, NfceValidarXml) " +
                $"VALUES (1, '1', '0', 'TEFNenhum', 'http://127.0.0.1:9/PDVWeb/Services/PDVService.asmx', '{Certificado.Arquivo}', '{Certificado.Senha}', 1)");
        }

        /// <summary>
        /// Each call opens a new entity manager on the PDV configuration, and the caller disposes
        /// it.
        /// </summary>
        public static IEntityManager NewEm() => EntityManagerHelper.CreateEntityManager(typeof(PdvEntity));

        public void Dispose()
        {
            // Only the SEFAZ server is released; the database stays as it is until the next start
            // recreates it.
            Sefaz.Dispose();
        }

        /// <summary>
        /// Runs the statements in order inside one transaction on a fresh entity manager, and
        /// commits only after the last one has executed.
        /// </summary>
        public static void Run(params string[] statements)
        {
            using (var em = NewEm())
            {
                em.BeginTransaction();
                foreach (var statement in statements)
                    em.ExecuteStatement(statement);
                em.CommitTransaction();
            }
        }
    }

    /// <summary>
    /// Binds the "pdv" name used by the test classes' Collection attribute to the shared
    /// PdvFixture.
    /// </summary>
    [CollectionDefinition("pdv")]
    public class PdvCollection : ICollectionFixture<PdvFixture>
    {
    }
}
