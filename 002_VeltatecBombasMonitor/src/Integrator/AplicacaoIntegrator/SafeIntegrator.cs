/*
 * Implements the same integrator operations for the SAFE system on SQL Server, plus saving an
 * attendant's identification card. Each method creates and disposes its own entity manager for
 * SafeEntity, relying on DatabaseHelper.ConfigureDatabase having registered a SQL Server
 * configuration. Compared with the PDV version, nozzle lookups ignore inactive nozzles and
 * readings store date and time in separate fields. The supervisor password is also compared as
 * typed rather than encrypted. The raw SQL uses T-SQL features such as TOP and CONVERT styles.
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
using Veltatec.Win.UI.Gui.Forms;
using Safe.Domain.Contracts;
using Safe.Domain.Entities.Operacao.Abastecimento;
using Safe.Domain.Entities.Cadastro.Atendimento;
using Safe.Domain.Entities.Cadastro.Abastecimento;

namespace Veltatec.Bombas.Monitor.Integrator.AplicacaoIntegrator
{
    public class SafeIntegrator : Aplicacao
    {
        public override string ToString()
        {
            return "SAFE";
        }

        /// <summary>
        /// Follows the same flow as the PDV save: connection test, transaction, nozzle lookup,
        /// insert, commit, then true when the record received an Id. Errors after the transaction
        /// begins roll back and rethrow.
        /// </summary>
        public override bool SalvarAbastecimento(LeituraAbastecimentoEventArgs args)
        {
            double? id = null;

            using (var entMng = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(SafeEntity)))
            {
                if (!entMng.TestConnection())
                {
                    throw new OperationCanceledException("Falha na conexão do banco de dados.");
                }

                try
                {
                    entMng.BeginTransaction();

                    AbastecimentoBicoVO bico = new AbastecimentoBicoVO();
                    // Only active nozzles count, so a reading for an inactive nozzle throws the
                    // same not-registered error as an unknown one.
                    bico = Veltatec.Data.Utils.EntityUtils.GetEntityByCriteria<AbastecimentoBicoVO>(entMng, bico, Veltatec.Data.Framework.Criteria.ExpressionList.New(() => bico.Id), Veltatec.Data.Framework.Criteria.DetachedCriteria.New(
                            () => bico.Bico == args.Bico,
                            () => bico.Inativo == false));

                    if (bico == null)
                    {
                        throw new InvalidOperationException("Bico " + args.Bico + " (Abastecimento: " + args.NumeroAbastecimento + " - Volume: " + FormaterUtils.FormatNumber(args.Volume, 2, 0, true) + ") não cadastrado no Sistema Gestor.");
                    }

                    // Data keeps only the date of the reading, while Hora receives the full
                    // DataHora value. The record starts open (Fechado false) and is flagged
                    // neither as PDV nor as blocked.
                    AbastecimentoVO abastecimento = new AbastecimentoVO
                    {
                        Bico = args.Bico,
                        PrecoUnitario = args.PrecoUnitario,
                        PrecoTotal = args.TotalPagar,
                        VolumeTotal = args.Volume,
                        Data = args.DataHora.Date,
                        Hora = args.DataHora,
                        Fechado = false,
                        IsPdv = false,
                        IsBloqueado = false,
                        IdentificacaoId = args.IdentificacaoId,
                        RegistroAbastecimentoId = args.NumeroAbastecimento,
                        Encerrante = args.Encerrante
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
        /// Duplicate check that filters nozzle, volume, meter reading, and the Data column against
        /// the date part of data, which is how SalvarAbastecimento stores Data. The reading number
        /// is added only when it is non-empty. At most one Id is fetched, and any row means the
        /// reading exists.
        /// </summary>
        public override bool ChecarSeAbastecimentoExiste(string numeroRegistro, string bico, decimal volumeTotal, decimal encerrante, DateTime data)
        {
            using (var entMng = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(SafeEntity)))
            {
                AbastecimentoVO abastecimento = new AbastecimentoVO();
                var criteria = Veltatec.Data.Framework.Criteria.DetachedCriteria.New(
                    () => abastecimento.Bico == bico,
                    () => abastecimento.VolumeTotal == volumeTotal,
                    () => abastecimento.Encerrante == encerrante,
                    () => abastecimento.Data == data.Date);
                if (!String.IsNullOrEmpty(numeroRegistro))
                {
                    criteria.Add(() => abastecimento.RegistroAbastecimentoId == numeroRegistro);
                }
                var abastecimentoQc = entMng.Query(abastecimento, Veltatec.Data.Framework.Criteria.ExpressionList.New(() => abastecimento.Id), criteria, 0, 1);
                return abastecimentoQc.ToArray().Length > 0;
            }
        }

        /// <summary>
        /// Writes the card ID and card registration ID onto an attendant inside a transaction that
        /// rolls back and rethrows on failure. The attendant object is built from the Id with
        /// NewLoaded rather than queried first, and the save names only the two card properties.
        /// </summary>
        public override void SalvarIdentificador(double frentistaId, string cartaoId, string registroId)
        {
            using (var entMng = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(SafeEntity)))
            {
                try
                {
                    entMng.BeginTransaction();

                    var frentista = EntityUtils.NewLoaded<PdvVendedorVO>(frentistaId);
                    frentista.CartaoID = cartaoId;
                    frentista.CartaoRegistroID = registroId;

                    entMng.Save(frentista, () => frentista.CartaoID,
                                            () => frentista.CartaoRegistroID);

                    entMng.CommitTransaction();
                }
                catch
                {
                    entMng.RollbackTransaction();
                    throw;
                }
            }
        }

        public override DataTable GetBicos()
        {
            using (var entMng = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(SafeEntity)))
            {
                // Price is cast to numeric(15,3) so it comes back with three decimal places; the
                // inner join drops nozzles without a product row.
                return entMng.GetDataTable(
                      @"
                SELECT
                  B.Codigo,
                  B.Descricao,
                  B.CodigoBico AS Bico,
                  B.Produto,
                  P.Descricao AS ProdutoDescricao,
                  CAST(P.PrecoVenda AS numeric(15,3)) AS PrecoVenda
                FROM Bicos B
                INNER JOIN Produtos P ON P.Codigo = B.Produto
                ORDER BY B.Codigo");
            }
        }

        public override DataTable GetFrentistas()
        {
            using (var entMng = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(SafeEntity)))
            {
                // Lists only active attendants, together with the card fields that
                // SalvarIdentificador writes.
                return entMng.GetDataTable(
                      @"SELECT V.Codigo, V.Descricao, V.CartaoID, V.CartaoRegistroID FROM Vendedor V WHERE Inativo = 0 ORDER BY V.Codigo");
            }
        }

        public override DataTable GetAbastecimentos()
        {
            using (var entMng = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(SafeEntity)))
            {
                // Builds DataHora by joining Data formatted with style 102 (yyyy.mm.dd) and Hora
                // formatted with style 108 (hh:mi:ss), then casting the result back to DATETIME.
                // For example, Data at midnight and Hora carrying 14:05:30 yield the reading's
                // date at 14:05:30; when Hora is null, the bare Data is used. Left joins keep
                // readings for unregistered nozzles, with null descriptions. Zero-volume readings
                // are excluded, and the rows are ordered by DataHora, then Codigo, both
                // descending.
                return entMng.GetDataTable(
                      @"
                SELECT TOP 1000
                    L.Codigo,
                    CASE
		                WHEN L.Hora IS NULL THEN L.[Data] ELSE CAST(CONVERT(CHAR(10), L.[Data], 102) + ' ' + CONVERT(CHAR(8), L.Hora, 108) AS DATETIME)
	                END AS DataHora,
	                B.CodigoBico AS Bico,
                    B.Descricao AS BicoDescricao,
                    B.Produto AS ProdutoId,
                    P.Descricao AS ProdutoDescricao,
                    L.tPreco AS PrecoTotal,
                    L.tQtd AS VolumeTotal
                FROM dbo.LeituraBico L
                    LEFT OUTER JOIN dbo.Bicos B ON B.CodigoBico = L.Bico
                    LEFT OUTER JOIN dbo.Produtos P ON P.Codigo = B.Produto
                WHERE
                    L.tQtd > 0
                ORDER BY
                    2 DESC,
                    1 DESC");
            }
        }

        protected override bool ValidarSupervisor(string senha)
        {
            using (var entMng = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(SafeEntity)))
            {
                // The password is compared as plain text, with single quotes doubled for the SQL
                // literal and null treated as empty; any matching row validates.
                using (var reader = entMng.GetDataReader("SELECT SenhaSupervisor FROM SupervisorECF WHERE SenhaSupervisor = '" + (senha ?? string.Empty).Replace("'", "''") + "'"))
                {
                    return reader.HasRows && reader.Read();
                }
            }
        }

        /// <summary>
        /// Opens and closes a connection; a failure surfaces only as an exception from these calls.
        /// </summary>
        public override void TestarConexao()
        {
            using (var entMng = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(SafeEntity)))
            {
                entMng.OpenConnection();
                entMng.CloseConnection();
            }
        }
    }
}
