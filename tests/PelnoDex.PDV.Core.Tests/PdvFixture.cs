/*
 * Prepares the PDV's MariaDB database for the PDV core tests. It recreates the database, registers
 * the PDV entity assembly at most once per process, runs the PDV's own MySQL resource scripts and
 * then seeds the registers a sale needs. Run executes statements in one transaction on a fresh
 * manager, and both the scripts and the seed go through it.
 */
using System.Collections.Generic;
using System.Reflection;
using MySql.Data.MySqlClient;
using Tests.Shared;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Manager;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Resources.DB;
using PelnoDex.PDV.Resources.Enums;

namespace PelnoDex.PDV.Core.Tests
{
    /// <summary>
    /// The PDV's local database on MariaDB, created by the MySQL scripts of 006 in the order the
    /// PDV runs them, with the registers a till needs: one operator on register 1, cash as payment
    /// form, the consumer customer, one product and the cost centres of cash sales, supply and
    /// withdrawal.
    /// </summary>
    public class PdvFixture
    {
        public const string Database = "test_pdvcore";

        public PdvFixture()
        {
            MariaDb.Recreate(Database);
            // The check is on any configuration, not on the "PDV" name, so once anything is
            // registered this one is not added. The last argument passes "ReadCommitted".
            if (!EntityManagerHelper.HasConfiguration())
            {
                EntityManagerHelper.AddConfiguration("PDV", typeof(PdvEntity).Assembly, MariaDb.Server, Database,
                    DatabaseTypeEnum.MySql, MySqlClientFactory.Instance, MariaDb.User, MariaDb.Password, "ReadCommitted");
            }

            // Drops of views and procedures come before table, view and procedure creation, and
            // views are created after the tables they read. The version from GetVersao is recorded
            // last.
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
            Run(scripts.ToArray());

            // Rows go in order of their references. Register, treasury and seller come before the
            // operator that points at all three by key 1. The payment means comes before the form,
            // and price table 1 before the company parameter that makes it the default and the
            // product price that uses it. The operator password is stored through
            // EncryptUtils.Encrypt. Cost centres 1 and 13 are credit-only, and 14 is debit-only.
            Run("INSERT INTO TbCad_FinanceiroRegistradora (cRegistradora, Descricao) VALUES (1, 'Caixa 1')",
                "INSERT INTO TbCad_FinanceiroTesouraria (cTesouraria, Descricao) VALUES (1, 'Tesouraria')",
                "INSERT INTO TbCad_Vendedor (cVendedor, Descricao) VALUES (1, 'Vendedor Balcão')",
                $"INSERT INTO TbCad_Operador (cOperador, Nome, Senha, cVendedor, cRegistradora, cTesouraria) VALUES (1, 'Operador 1', '{EncryptUtils.Encrypt("1234")}', 1, 1, 1)",
                "INSERT INTO TbCad_Cliente (cCliente, NomeRazao, CpfCnpj) VALUES (1, 'CONSUMIDOR', NULL)",
                "INSERT INTO TbCad_FinanceiroMeioPagamento (cMeioPagamento, Descricao, Dinheiro) VALUES (1, 'Dinheiro', 1)",
                "INSERT INTO TbCad_FinanceiroFormaPagamento (cFormaPagamento, Descricao, cMeioPagamento, QtdeParcelas) VALUES (1, 'Dinheiro', 1, 1)",
                "INSERT INTO TbCad_FinanceiroCentroCusto (cCentroCusto, Descricao, IsCredito, IsDebito) VALUES (1, 'Venda Dinheiro', 1, 0), (13, 'Suprimento', 1, 0), (14, 'Sangria Dinheiro', 0, 1)",
                "INSERT INTO TbCad_TabelaPreco (cTabelaPreco, Descricao) VALUES (1, 'Padrão')",
                "INSERT INTO TbSys_EmpresaParametro (cEmpresa, cTabelaPrecoPadrao) VALUES (1, 1)",
                "INSERT INTO TbCad_Produto (cProduto, Descricao, Ean, Unidade, PrecoVenda, IsPermiteDescontoNaVenda, DescontoMaximoPercentual, NCM) VALUES (10, 'ARROZ 5KG', '7890000000010', 'UN', 25.00, 1, 100, '10063021')",
                "INSERT INTO TbCad_ProdutoTabelaPreco (cTabelaPreco, cProduto, PrecoVenda) VALUES (1, 10, 25.00)",
                "INSERT INTO TbSys_GlobalOperPreferences (NfceSerie, NfceUltimoNumero) VALUES ('1', '100')");
        }

        /// <summary>
        /// Managers are created from the PdvEntity type rather than from a configuration object.
        /// </summary>
        public static IEntityManager NewEm() => EntityManagerHelper.CreateEntityManager(typeof(PdvEntity));

        /// <summary>
        /// All statements run in one transaction on a new manager, and the commit comes only after
        /// the last one, so a failing statement throws before anything is committed.
        /// </summary>
        public static void Run(params string[] statements)
        {
            using (var em = NewEm())
            {
                em.BeginTransaction();
                foreach (var statement in statements)
                {
                    em.ExecuteStatement(statement);
                }

                em.CommitTransaction();
            }
        }
    }
}
