/*
 * Writes pump deliveries into the management database and reads back lists of nozzles, attendants
 * and recent deliveries. Each database call opens its own entity manager for PelnoDexEntity and
 * disposes it before returning. Saving and the duplicate check both resolve the company from
 * Preferences.Empresa, then the nozzle by its code within that company, and throw
 * InvalidOperationException when either is missing. Writes run inside a transaction that is rolled
 * back, with the error rethrown, on any failure. The supervisor override compares the encrypted
 * input with the stored passwords, which is what the base class's prompt loop relies on.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using Veltatec.Base.Utils;
using Veltatec.Bombas.Monitor.Args;
using Veltatec.Bombas.Monitor.Config;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.PostoCombustivel;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Enums.PostoCombustivel;
using PelnoDex.Domain.Entities.Operacao.PostoCombustivel;

namespace Veltatec.Bombas.Monitor.Integrator.AplicacaoIntegrator
{
    public class PelnoDexIntegrator : Aplicacao
    {
        public override string ToString()
        {
            return "Veltatec ERP";
        }

        /// <summary>
        /// Returns true when the saved entity has an Id after commit. Exception types matter to
        /// EZTech.LerAbastecimento: OperationCanceledException stops its poll after reporting,
        /// while InvalidOperationException is rethrown to its caller.
        /// </summary>
        public override bool SalvarAbastecimento(LeituraAbastecimentoEventArgs args)
        {
            double? abastecimentoId;
            abastecimentoId = null;
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity))) {
                // The connection is checked before a transaction is opened, so a dead database
                // surfaces as OperationCanceledException rather than as a failure inside the
                // transaction.
                if (!em.TestConnection()) {
                    throw new OperationCanceledException("Falha na conexão do banco de dados.");
                }

                try {
                    em.BeginTransaction();

                    // A missing company or nozzle throws here, inside the try, so the catch below
                    // rolls back the just-opened transaction before rethrowing.
                    EmpresaVO empresa = GetEmpresa(em);
                    PostoCombustivelBombaBicoVO bicoElretec = GetBico(em, args.Bico, args.NumeroAbastecimento, args.Volume, empresa);

                    #region Abastecimento
                    // The tank comes from the nozzle loaded by GetBico, which is why that query
                    // also loads Tanque.Id. The estado is Aberto, and the manual, PDV and blocked
                    // flags are all false.
                    var abastecimento = new AbastecimentoVO() {
                        Empresa = empresa,
                        Bico = bicoElretec,
                        Tanque = bicoElretec.Tanque,
                        PrecoUnitario = args.PrecoUnitario,
                        PrecoTotal = args.TotalPagar,
                        VolumeTotal = args.Volume,
                        Encerrante = args.Encerrante,
                        DataHora = args.DataHora,
                        IdentificacaoId = args.IdentificacaoId,
                        RegistroAbastecimentoId = args.NumeroAbastecimento,
                        Estado = AbastecimentoEstadoEnum.Aberto,
                        IsLancamentoManual = false,
                        IsPdv = false,
                        IsBloqueado = false
                    };

                    em.Save(abastecimento);
                    #endregion
                    em.CommitTransaction();

                    // The Id is read only after a successful commit. If it has no value, the
                    // method returns false without throwing.
                    abastecimentoId = abastecimento.Id;
                } catch {
                    em.RollbackTransaction();
                    throw;
                }
            }
            return abastecimentoId.HasValue;
        }

        /// <summary>
        /// Loads only the Id of the company whose Id equals Preferences.Empresa. A null result
        /// means no such row exists, and it is reported with the configured id in the message.
        /// </summary>
        private EmpresaVO GetEmpresa(IEntityManager em)
        {
            #region Carrega Empresa
            var empresaId = Preferences.Empresa;
            var empresa = new EmpresaVO();
            empresa = EntityUtils.GetEntityByCriteria<EmpresaVO>(
                em, empresa,
                ExpressionList.New(() => empresa.Id),
                DetachedCriteria.New(() => empresa.Id == empresaId)
            );
            if (empresa == null) {
                throw new System.InvalidOperationException(string.Format("Empresa '{0}' não cadastrada no Sistema Gestor.", empresaId));
            }
            #endregion
            return empresa;
        }

        /// <summary>
        /// Matches the nozzle code within tanks of the given company only, so the same code under
        /// another company is not found. The numeroRegistro and volumeTotal arguments only feed the
        /// error message, with the volume formatted to two decimals.
        /// </summary>
        private PostoCombustivelBombaBicoVO GetBico(IEntityManager em, string bico, string numeroRegistro, decimal volumeTotal, EmpresaVO empresa)
        {
            #region bicoElretec from Entity
            var bicoElretec = new PostoCombustivelBombaBicoVO();
            bicoElretec = EntityUtils.GetEntityByCriteria<PostoCombustivelBombaBicoVO>(
                em, bicoElretec,
                ExpressionList.New(() => bicoElretec.Id, () => bicoElretec.Tanque.Id, () => bicoElretec.Tanque.Empresa.Id),
                DetachedCriteria.New(
                    () => bicoElretec.Tanque.Empresa.Id == empresa.Id,
                    () => bicoElretec.Bico == bico
                )
            );

            if (bicoElretec == null) {
                throw new System.InvalidOperationException("Bico " + bico + " (Abastecimento: " + numeroRegistro + " - Volume: " + FormaterUtils.FormatNumber(volumeTotal, 2, 0, true) + ") não cadastrado no Sistema Gestor.");
            }
            #endregion
            return bicoElretec;
        }

        /// <summary>
        /// Runs without a transaction. The nozzle, volume, encerrante and company must all be
        /// equal, and GetEmpresa or GetBico throw first if the company or nozzle is missing.
        /// </summary>
        public override bool ChecarSeAbastecimentoExiste(string numeroRegistro, string bico, decimal volumeTotal, decimal encerrante, DateTime data)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity))) {
                var empresa = GetEmpresa(em);
                var bicoElretec = GetBico(em, bico, numeroRegistro, volumeTotal, empresa);

                var abastecimento = new AbastecimentoVO();
                // data.Date drops the time part. For example, a data of 14:30 is compared as 00:00
                // of the same day, so DataHora is matched against midnight.
                var filter = DetachedCriteria.New(
                  () => abastecimento.Bico.Id == bicoElretec.Id,
                  () => abastecimento.VolumeTotal == volumeTotal,
                  () => abastecimento.Encerrante == encerrante,
                  () => abastecimento.Empresa.Id == empresa.Id,
                  () => abastecimento.DataHora == data.Date
                );

                // A null or empty registration number leaves this filter out, and the match then
                // rests on the other fields alone.
                if (!string.IsNullOrEmpty(numeroRegistro)) {
                    filter.Add(() => abastecimento.RegistroAbastecimentoId == numeroRegistro);
                }

                // Fetches at most one row, with only its Id. Any returned row means a matching
                // delivery already exists.
                var command = em.Query(abastecimento, ExpressionList.New(() => abastecimento.Id), filter, 0, 1);
                return command.ToArray().Length != 0;
            }
        }

        public override void SalvarIdentificador(double frentistaId, string cartaoId, string registroId)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity))) {
                try {
                    em.BeginTransaction();

                    // NewLoaded builds the attendant entity from its id alone, without reading the
                    // row here. The save below then names IdentificacaoPostoCombustivel as the
                    // only property to write.
                    var frentista = EntityUtils.NewLoaded<VendedorVO>(frentistaId);
                    frentista.IdentificacaoPostoCombustivel = cartaoId;

                    em.Save(frentista, () => frentista.IdentificacaoPostoCombustivel);

                    em.CommitTransaction();
                } catch {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// The inner joins drop nozzles without a tank product, packaging or price row. A nozzle
        /// appears once for each price row joined to an active packaging of its product, so a code
        /// can repeat.
        /// </summary>
        public override DataTable GetBicos()
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity))) {
                return em.GetDataTable(@"
                SELECT
                    B.cPostoBombaBico AS Codigo,
                    B.Descricao,
                    B.Bico,
                    T.cProduto AS Produto,
                    P.Descricao AS ProdutoDescricao,
                    FP.PrecoVenda
                FROM TbCad_PostoCombustivelBombaBico B
                INNER JOIN TbCad_PostoCombustivelTanque T ON T.cPostoTanque = B.cPostoTanque
                INNER JOIN TbCad_Produto P ON P.cProduto = T.cProduto
                INNER JOIN TbCad_ProdutoEmbalagem E ON E.cProduto = P.cProduto
                INNER JOIN dbo.TbCad_FormacaoPreco FP ON FP.cProdutoEmbalagem = E.cProdutoEmbalagem AND E.IsInativo = 0
                ORDER BY
                    B.cPostoBombaBico");
            }
        }

        /// <summary>
        /// Lists only attendants flagged as fuel-station attendants and not blocked. The
        /// CartaoRegistroID column is NULL on every row.
        /// </summary>
        public override DataTable GetFrentistas()
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity))) {
                return em.GetDataTable(@"
                SELECT
                    V.cVendedor AS Codigo,
                    P.NomeRazao AS Descricao,
                    V.IdentificacaoPostoCombustivel AS CartaoID,
                    CAST(NULL AS VARCHAR(20)) AS CartaoRegistroID
                FROM TbCad_Vendedor V
                INNER JOIN TbCad_Pessoa P ON V.cPessoa = P.cPessoa
                WHERE
                    V.IsFrentistaPostoCombustivel = 1 AND
                    V.IsBloqueado = 0
                ORDER BY V.cVendedor");
            }
        }

        /// <summary>
        /// Returns the 1000 most recent deliveries with positive volume, newest first and ties
        /// broken by code descending. The tank join requires the delivery's tank, the nozzle's tank
        /// and the company to all agree.
        /// </summary>
        public override DataTable GetAbastecimentos()
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity))) {
                return em.GetDataTable(@"
                SELECT TOP 1000
                    L.cAbastecimento AS Codigo,
                    L.DataHora,
                    B.Bico,
                    B.Descricao AS BicoDescricao,
                    T.cProduto AS ProdutoId,
                    P.Descricao AS ProdutoDescricao,
                    L.PrecoTotal,
                    L.VolumeTotal
                FROM TbOpr_Abastecimento L
                INNER JOIN TbCad_PostoCombustivelBombaBico B ON B.cPostoBombaBico = L.cPostoBombaBico
                INNER JOIN TbCad_PostoCombustivelTanque T ON T.cEmpresa = L.cEmpresa AND T.cPostoTanque = L.cPostoTanque AND T.cPostoTanque = B.cPostoTanque
                INNER JOIN TbCad_Produto P ON P.cProduto = T.cProduto
                WHERE
                    L.VolumeTotal > 0
                ORDER BY
                    L.DataHora DESC,
                    L.cAbastecimento DESC");
            }
        }

        protected override bool ValidarSupervisor(string senha)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity))) {
                // A null result from Encrypt becomes an empty string. Doubling single quotes keeps
                // the encrypted text inside one SQL string literal.
                string senhaCriptografada = (EncryptUtils.Encrypt(senha) ?? string.Empty).Replace("'", "''");
                using (DbDataReader dr = em.GetDataReader(@"SELECT Senha FROM TbCad_SupervisorOperacional WHERE Senha = '" + senhaCriptografada + "'")) {
                    // True as soon as one stored supervisor password equals the encrypted input.
                    return dr.HasRows && dr.Read();
                }
            }
        }

        /// <summary>
        /// Opens and closes a connection. Any failure propagates as the entity manager's exception;
        /// there is no boolean result.
        /// </summary>
        public override void TestarConexao()
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity))) {
                em.OpenConnection();
                em.CloseConnection();
            }
        }
    }
}
