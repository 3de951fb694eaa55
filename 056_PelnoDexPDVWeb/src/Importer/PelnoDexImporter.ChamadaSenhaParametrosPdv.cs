/*
 * Two importer operations each call the base implementation, turn any error it reports into an
 * exception, and then write to the database inside one entity-manager transaction. An inner catch
 * rolls the transaction back and rethrows, so that the outer catch returns a ResultComErro in
 * place of the base result. The first operation creates a ticket call for a sale and returns its
 * sequence number. The second saves PDV parameters and returns the PDV id. A nested class holds
 * origin ids for an attendance item, together with the new item built for it.
 */
using System;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Veltatec.Serialization.Serializers;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.PDV;
using PelnoDex.PDV.Domain.Entities.Cadastro.Sistema;
using PelnoDex.PDV.Web.IntegratorBusiness;
using PelnoDex.PDV.Web.Results;
using VendaVO = PelnoDex.PDV.Domain.Entities.Operacao.Venda.VendaVO;

namespace PelnoDex.PDV.Web.Importer
{
    public partial class PelnoDexImporter : Importer
    {
        public override WsResult GerarChamadaSenhaAtendimento(int empresaId, byte[] zippedVenda)
        {
            var r = base.GerarChamadaSenhaAtendimento(empresaId, zippedVenda);

            try
            {
                // The base error is rethrown so that it goes through the same ResultComErro path
                // as database failures.
                if (!string.IsNullOrEmpty(r.Erro))
                    throw new Exception(r.Erro);

                // The base result must hold a VendaVO here; any other type makes the cast throw,
                // and that is reported as an error.
                var vendaPdv = (VendaVO)r.Result;

                using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity), null))
                {
                    try
                    {
                        em.BeginTransaction();

                        var atendimentoIdOrigem = FormatAtendimentoIdOrigemPdv(vendaPdv);
                        var operadorId = vendaPdv.Operador.Id;

                        // The ticket call is keyed by the formatted origin attendance id and the
                        // sale's operator.
                        var atendimentoChamadaSenha = GerarAtendimentoChamadaSenha(em, empresaId, atendimentoIdOrigem, operadorId);

                        em.CommitTransaction();

                        // The sale object in Result is replaced by the ticket sequence, so the
                        // caller gets the number and not the sale.
                        r.Result = atendimentoChamadaSenha.Sequencia;
                        r.Count = 1;
                    }
                    catch
                    {
                        em.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch (Exception e)
            {
                return ResultComErro("GerarChamadaSenhaAtendimento", e);
            }

            return r;
        }

        public override WsResult ImportarPdvParametros(int empresaId, int? configId, string descricao, string ip, byte[] zippedParametrosJson)
        {
                var r = base.ImportarPdvParametros(empresaId, configId, descricao, ip, zippedParametrosJson);

            try
            {
                if (!string.IsNullOrEmpty(r.Erro))
                    throw new InvalidOperationException(r.Erro);

                // The "as" cast turns a non-string result into null, which then fails the same
                // check as an empty string.
                var parametrosJson = r.Result as string;
                if (string.IsNullOrEmpty(parametrosJson))
                    throw new InvalidOperationException(INFORMACAO_INVALIDA_EXPORTACAO);

                // The JSON is parsed only to validate it and to read NfceSerie; the raw string is
                // what gets stored.
                var opPreferences = JsonSerializer.ToObject<SistemaGlobalOperPreferencesVO>(parametrosJson);
                if (opPreferences == null)
                    throw new InvalidOperationException(INFORMACAO_INVALIDA_EXPORTACAO);

                var newPdvId = 0d;

                using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity), null))
                {
                    try
                    {
                        em.BeginTransaction();
                    
                        var pdv = new PdvVO();
                        if (configId.HasValue)
                            pdv = EntityUtils.GetEntityByCriteria(em, pdv, DetachedCriteria.New(() => pdv.Id == configId));

                        // This check runs before any field is overwritten, so it sees the PDV as
                        // loaded or as a blank new one.
                        PelnoDexIntegratorBusiness.ChecarSeSerieNfceEstaEmUso(em, empresaId, opPreferences.NfceSerie, pdv);

                        // If the lookup by configId gives null, a new PDV is created, so the save
                        // inserts a record and does not fail.
                        pdv = pdv ?? new PdvVO();
                        pdv.Empresa = PelnoDexIntegratorBusiness.NewEmpresaLoaded(empresaId);
                        pdv.Descricao = descricao;
                        pdv.Ip = ip;
                        pdv.ParametrosJson = parametrosJson;

                        em.Save(pdv);

                        // The Id is read after Save; if it is still null, Value throws and the
                        // transaction is rolled back.
                        newPdvId = pdv.Id.Value;

                        em.CommitTransaction();
                    }
                    catch
                    {
                        em.RollbackTransaction();
                        throw;
                    }
                }

                // Result is set only after the using block has committed and disposed the manager.
                r.Result = newPdvId;
                r.Count = 1;
            }
            catch (Exception e)
            {
                return ResultComErro("ImportarPdvParametros", e);
            }

            return r;
        }

        /// <summary>
        /// Groups each origin item with the ids its merge keys are built from.
        /// </summary>
        private sealed class AtendimentoItemOrigemMesclagemArgs
        {
            /// <summary>
            /// Keys join the ids with a separator, so ids 1 and 23 give a different key from
            /// 12 and 3; a null kit id adds nothing after the separator.
            /// </summary>
            public string AtendimentoMesaPedidoKey => Convert.ToString(AtendimentoIdOrigem) + "|" + Convert.ToString(AtendimentoMesaPedidoIdOrigem);
            public string AtendimentoKitKey => Convert.ToString(AtendimentoIdOrigem) + "|" + Convert.ToString(AtendimentoKitIdOrigem);

            /// <summary>
            /// Origin ids are doubles, so whole values such as 5 print as "5" in the keys.
            /// </summary>
            public double AtendimentoIdOrigem { get; set; }
            public double AtendimentoItemIdOrigem { get; set; }
            public double AtendimentoMesaPedidoIdOrigem { get; set; }
            public double? AtendimentoKitIdOrigem { get; set; }
            public AtendimentoItemVO AtendimentoItemNovo { get; set; }
        }
    }
}
