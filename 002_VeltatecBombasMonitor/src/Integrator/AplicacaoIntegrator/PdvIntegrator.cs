/*
 * Implements the integrator operations against the PDV system's MySQL database: recording a pump
 * reading, detecting one already recorded, listing nozzles, attendants and recent readings,
 * validating a supervisor password and testing the connection. Every method opens its own entity
 * manager for PdvEntity and disposes it before returning, so DatabaseHelper.ConfigureDatabase must
 * already have registered the MySQL configuration. The raw SQL here uses MySQL syntax such as
 * LIMIT, which ties it to that configuration.
 */
using System;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Data.SqlClient;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Veltatec.Bombas.Monitor.Args;
using Veltatec.Integrator.Lib.Enums;
using Veltatec.Bombas.Monitor.Config;
using Veltatec.Bombas.Monitor.Helpers;
using MySql.Data.MySqlClient;
using Veltatec.Win.UI.Gui.Forms;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Operacao.Abastecimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Abastecimento;
using PelnoDex.PDV.Domain.Enums;

namespace Veltatec.Bombas.Monitor.Integrator.AplicacaoIntegrator
{
    public class PdvIntegrator : Aplicacao
    {
        public override string ToString()
        {
            return "PDV";
        }

        /// <summary>
        /// Inserts one reading inside a transaction and returns true once the saved record has been
        /// given an Id. A connection that fails the test throws before any transaction starts. Any
        /// later failure rolls back and rethrows, so an error surfaces as an exception rather than
        /// as a false result.
        /// </summary>
        public override bool SalvarAbastecimento(LeituraAbastecimentoEventArgs args)
        {
            double? id = null;

            using (var entMng = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                if (!entMng.TestConnection())
                {
                    throw new OperationCanceledException("Falha na conexão do banco de dados.");
                }

                try
                {
                    entMng.BeginTransaction();

                    AbastecimentoBicoVO bico = new AbastecimentoBicoVO();
                    // Looks up the nozzle by its number, loading only its Id. A null result means
                    // the nozzle is not registered, and the error message carries the reading
                    // number and the formatted volume so the reading can be traced.
                    bico = Veltatec.Data.Utils.EntityUtils.GetEntityByCriteria<AbastecimentoBicoVO>(entMng, bico, Veltatec.Data.Framework.Criteria.ExpressionList.New(() => bico.Id), Veltatec.Data.Framework.Criteria.DetachedCriteria.New(
                            () => bico.Bico == args.Bico));

                    if (bico == null)
                    {
                        throw new InvalidOperationException("Bico " + args.Bico + " (Abastecimento: " + args.NumeroAbastecimento + " - Volume: " + FormaterUtils.FormatNumber(args.Volume, 2, 0, true) + ") não cadastrado no Sistema Gestor.");
                    }

                    // New readings always start as Pendente and unblocked; the nozzle row found
                    // above serves only as an existence check.
                    var abastecimento = new AbastecimentoLeituraVO
                    {
                        Bico = args.Bico,
                        PrecoUnitario = args.PrecoUnitario,
                        PrecoTotal = args.TotalPagar,
                        VolumeTotal = args.Volume,
                        DataHora = args.DataHora,
                        Estado = AbastecimentoEstadoEnum.Pendente,
                        CartaoID = args.IdentificacaoId,
                        Encerrante = args.Encerrante,
                        RegistroID = args.NumeroAbastecimento,
                        IsBloqueado = false
                    };                    

                    entMng.Save(abastecimento);

                    entMng.CommitTransaction();

                    id = abastecimento.Id;
                }
                catch
                {
                    entMng.RollbackTransaction();
                    throw;
                }
            }

            return id != null;
        }

        /// <summary>
        /// Duplicate check run before saving. It matches nozzle, volume, meter reading, and
        /// DataHora equal to the date part of data. The reading number is added to the filter only
        /// when one is given. Only the Id of at most one row (offset 0, count 1) is fetched, and
        /// any row means the reading exists.
        /// </summary>
        public override bool ChecarSeAbastecimentoExiste(string numeroRegistro, string bico, decimal volumeTotal, decimal encerrante, DateTime data)
        {
            using (var entMng = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                AbastecimentoLeituraVO abastecimento = new AbastecimentoLeituraVO();
                var criteria = Veltatec.Data.Framework.Criteria.DetachedCriteria.New(
                    () => abastecimento.Bico == bico,
                    () => abastecimento.VolumeTotal == volumeTotal,
                    () => abastecimento.Encerrante == encerrante,
                    () => abastecimento.DataHora == data.Date);
                if (!String.IsNullOrEmpty(numeroRegistro))
                {
                    criteria.Add(() => abastecimento.RegistroID == numeroRegistro);
                }
                var abastecimentoQc = entMng.Query(abastecimento, Veltatec.Data.Framework.Criteria.ExpressionList.New(() => abastecimento.Id), criteria, 0, 1);
                return abastecimentoQc.ToArray().Length > 0;
            }
        }

        public override DataTable GetBicos()
        {
            using (var entMng = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                // The inner join leaves out nozzles whose product row is missing.
                return entMng.GetDataTable(
                      @"SELECT
                          B.cAbastecimentoBico AS Codigo,
                          B.Descricao,
                          B.Bico,
                          B.cProduto AS Produto,
                          P.Descricao AS ProdutoDescricao,
                          P.PrecoVenda
                      FROM TbCad_AbastecimentoBico B
                      INNER JOIN TbCad_Produto P ON P.cProduto = B.cProduto
                      ORDER BY
                          B.cAbastecimentoBico");
            }
        }

        public override DataTable GetFrentistas()
        {
            using (var entMng = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return entMng.GetDataTable(
                      @"SELECT V.cVendedor AS Codigo, V.Descricao, V.CartaoID, V.CartaoRegistroID FROM TbCad_Vendedor V ORDER BY V.cVendedor");
            }
        }

        public override DataTable GetAbastecimentos()
        {
            using (var entMng = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                // Returns the newest 1000 readings from the view, ordered by DataHora descending.
                return entMng.GetDataTable(
                      @"
                SELECT
                    L.cLeitura AS Codigo,
                    L.DataHora,
                    L.Bico,
                    L.BicoDescricao,
                    L.ProdutoId,
                    L.ProdutoDescricao,
                    L.PrecoTotal,
                    L.VolumeTotal
                FROM VwOpr_AbastecimentoLeitura L
                ORDER BY
                    L.DataHora Desc LIMIT 1000");
            }
        }

        /// <summary>
        /// The typed password is encrypted with EncryptUtils and escaped for MySQL before it is
        /// compared with the stored value. A null from Encrypt becomes an empty string, and any
        /// matching row validates.
        /// </summary>
        protected override bool ValidarSupervisor(string senha)
        {
            using (var entMng = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                using (var reader = entMng.GetDataReader("SELECT Senha FROM TbCad_Supervisor S WHERE Senha = '" + MySqlHelper.EscapeString(EncryptUtils.Encrypt(senha) ?? string.Empty) + "'"))
                {
                    return reader.HasRows && reader.Read();
                }
            }
        }

        /// <summary>
        /// Opening and closing a connection is the whole test; with no return value, a failure can
        /// only show as an exception from these calls.
        /// </summary>
        public override void TestarConexao()
        {
            using (var entMng = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                entMng.OpenConnection();
                entMng.CloseConnection();
            }
        }
    }
}
