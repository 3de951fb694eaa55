// Creates the PDV's local database on MariaDB (run by scripts/pdv.sh with Mono's csharp): the
// MySQL scripts of 006 in the order the PDV runs them, then the registers a terminal needs to
// start: register 1 with one operator (password 1234), cash as payment, the consumer customer,
// one product in the default price table, the cash cost centres and the terminal settings (NFC-e series 1, back office on this machine).
// An existing database is left as it is.
using MySql.Data.MySqlClient;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Manager;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Resources.DB;
using PelnoDex.PDV.Resources.Enums;

var servidor = Environment.GetEnvironmentVariable("PDV_DB_SERVER");
// The name is lowercased once, so CREATE DATABASE and the information_schema lookup below use the
// same spelling.
var banco = Environment.GetEnvironmentVariable("PDV_DB_NAME").ToLower();

// This connection names no database because the one it works on may not exist yet; it only creates
// the schema and checks whether it is already built.
using (var conexao = new MySqlConnection($"Server={servidor};Uid=root;Pwd=root;SslMode=None"))
{
    conexao.Open();
    // IF NOT EXISTS lets a rerun pass this step; an existing but empty schema then goes on to be
    // built.
    new MySqlCommand($"CREATE DATABASE IF NOT EXISTS `{banco}`", conexao).ExecuteNonQuery();
    // A schema that already holds TbSys_DbInfo counts as built: COUNT(*) is 1 then, and 0 for a
    // new or empty schema.
    var existe = new MySqlCommand($"SELECT COUNT(*) FROM information_schema.tables WHERE table_schema = '{banco}' AND table_name = 'TbSys_DbInfo'", conexao).ExecuteScalar();
    if (Convert.ToInt32(existe) > 0)
    {
        Console.WriteLine($"Banco '{banco}' já existe.");
        // Exit code 0, so a rerun against a built database reports success without touching it.
        Environment.Exit(0);
    }
}

// Registered only once the database is known to be new, and before the first Executar, which opens
// its entity managers for PdvEntity, the type whose assembly is given here.
EntityManagerHelper.AddConfiguration("PDV", typeof(PdvEntity).Assembly, servidor, banco,
    DatabaseTypeEnum.MySql, MySqlClientFactory.Instance, "root", "root", "ReadCommitted");

// Runs one batch in a single transaction; if a statement throws, CommitTransaction is not reached
// and the exception leaves Executar and ends the script.
Action<string[]> Executar = comandos =>
{
    using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
    {
        em.BeginTransaction();
        foreach (var comando in comandos)
            em.ExecuteStatement(comando);
        em.CommitTransaction();
    }
};

// The lists are appended in a fixed order: views and procedures are dropped before the tables are
// created and recreated after them, and the database-info statements for GetVersao() go last.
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
// MySQL commits each DDL statement on its own, so if a script fails partway the statements before
// it stay applied despite the transaction.
Executar(scripts.ToArray());

// Each row is inserted after the rows whose codes it uses: operator 1 points at register, treasury
// and seller 1, payment form 1 at payment means 1, the price of product 10 at table 1, and the
// company settings at price table 1. The operator's password is stored as EncryptUtils.Encrypt's
// output, computed when the script runs.
Executar(new[] { "INSERT INTO TbCad_FinanceiroRegistradora (cRegistradora, Descricao) VALUES (1, 'Caixa 1')",
    "INSERT INTO TbCad_FinanceiroTesouraria (cTesouraria, Descricao) VALUES (1, 'Tesouraria')",
    "INSERT INTO TbCad_Vendedor (cVendedor, Descricao) VALUES (1, 'Vendedor Balcão')",
    $"INSERT INTO TbCad_Operador (cOperador, Nome, Senha, cVendedor, cRegistradora, cTesouraria) VALUES (1, 'Operador 1', '{EncryptUtils.Encrypt("1234")}', 1, 1, 1)",
    "INSERT INTO TbCad_Cliente (cCliente, NomeRazao, CpfCnpj) VALUES (1, 'CONSUMIDOR', NULL)",
    "INSERT INTO TbCad_FinanceiroMeioPagamento (cMeioPagamento, Descricao, Dinheiro) VALUES (1, 'Dinheiro', 1)",
    "INSERT INTO TbCad_FinanceiroFormaPagamento (cFormaPagamento, Descricao, cMeioPagamento, QtdeParcelas) VALUES (1, 'Dinheiro', 1, 1)",
    "INSERT INTO TbCad_TabelaPreco (cTabelaPreco, Descricao) VALUES (1, 'Padrão')",
    "INSERT INTO TbCad_Produto (cProduto, Descricao, Ean, Unidade, PrecoVenda, IsPermiteDescontoNaVenda, DescontoMaximoPercentual, NCM) VALUES (10, 'ARROZ 5KG', '7890000000010', 'UN', 25.00, 1, 100, '10063021')",
    "INSERT INTO TbCad_ProdutoTabelaPreco (cTabelaPreco, cProduto, PrecoVenda) VALUES (1, 10, 25.00)",
    "INSERT INTO TbCad_FinanceiroCentroCusto (cCentroCusto, Descricao, IsCredito, IsDebito) VALUES (1, 'Venda Dinheiro', 1, 0), (13, 'Suprimento', 1, 0), (14, 'Sangria Dinheiro', 0, 1)",
    "INSERT INTO TbSys_EmpresaParametro (cEmpresa, cTabelaPrecoPadrao, VendaClienteConsumidor) VALUES (1, 1, 1)",
    "INSERT INTO TbSys_SingleOperPreferences (EcfLinhasEntreCupons) VALUES (5)",
    "INSERT INTO TbSys_GlobalOperPreferences (SistemaEmpresa, NfceSerie, NfceUltimoNumero, TefTipo, SistemaWebServiceUrl) VALUES (1, '1', '0', 'TEFNenhum', 'http://localhost:8989/PDVWeb/Services/PDVService.asmx')" });
// Printed only after both batches committed, since a failing statement throws before this line.
Console.WriteLine($"Banco '{banco}' criado.");
