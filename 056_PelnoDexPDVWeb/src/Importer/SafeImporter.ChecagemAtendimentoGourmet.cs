/*
 * Answers the PDV's integrity checks on table-service (gourmet) attendances against the Safe
 * management system. The cancel and close endpoints each unpack an AtendimentoTempVO and share one
 * helper, which turns every outcome into a status and a message instead of an error. The CPF/CNPJ
 * check finds a client by document and then looks for an open table attendance on an open sale of
 * that client, and it reports what it finds as data. Each endpoint compresses its result into a
 * WsResult, and unexpected failures go through ResultComErro.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Model.Enums;
using PelnoDex.PDV.Model.Models.Operacoes.Atendimento;
using PelnoDex.PDV.Web.IntegratorBusiness;
using PelnoDex.PDV.Web.Results;
using PelnoDex.PDV.Web.Utils;
using Safe.Data.Utils;
using Safe.Domain.Entities.Cadastro.Cliente;
using Safe.Domain.Entities.Operacao.Atendimento;
using System;
using System.Linq;

namespace PelnoDex.PDV.Web.Importer
{
    public partial class SafeImporter : Importer
    {
        
        /// <summary>
        /// The result starts as Ok. A missing sale gives Divergente, while a cancelled sale or a
        /// failed integrator check gives PassivelDeCancelamento. Each of these returns early with a
        /// message explaining the reason.
        /// </summary>
        AtendimentoMesaChecagemIntegridadeResult ChecarSePodeEncerrarOuCancelarAtendimentoGourmet(int empresaId, AtendimentoTempVO atendimentoTempPdv)
        {
            var result = new AtendimentoMesaChecagemIntegridadeResult(AtendimentoMesaChecagemIntegridadeEnum.Ok);

            using (var entityManager = SafeEntityUtils.CreateEntityManager(empresaId))
            {
                // The PDV attendance id is used directly as the management sale id and is
                // converted to double for the lookup.
                var vendaId = (double)atendimentoTempPdv.Id;
                var venda = GetVenda(entityManager, vendaId, null);

                if (venda == null)
                {
                    result.ChecagemIntegridadeAtendimentoMesa = AtendimentoMesaChecagemIntegridadeEnum.Divergente;
                    result.Mensagem = $"Atendimento '{vendaId}' inválido no Sistema Gestor.";

                    return result;
                }

                if (venda.Cancelada)
                {
                    result.ChecagemIntegridadeAtendimentoMesa = AtendimentoMesaChecagemIntegridadeEnum.PassivelDeCancelamento;
                    result.Mensagem = $"Atendimento '{vendaId}' encontra-se cancelado no Sistema Gestor.";

                    return result;
                }

                // The integrator check signals a problem by throwing. Its message is carried back
                // in the result, so the PDV gets a status and not a service error.
                try
                {
                    SafeIntegratorBusiness.ChecarSePodeConcluirOuCancelarAtendimentoMesa(entityManager, venda, atendimentoTempPdv);
                }
                catch (Exception e)
                {
                    result.ChecagemIntegridadeAtendimentoMesa = AtendimentoMesaChecagemIntegridadeEnum.PassivelDeCancelamento;
                    result.Mensagem = e.Message;

                    return result;
                }
            }

            return result;
        }

        public override WsResult ChecarSePodeCancelarAtendimentoGourmet(int empresaId, byte[] zippedEntitySerializableObject)
        {
            WsResult wsResult = new WsResult();

            try
            {
                // A payload that fails to deserialize, or that is not an AtendimentoTempVO, throws
                // and is answered through ResultComErro.
                PdvEntity pdvEntity = SerializableObjectDeserialize(zippedEntitySerializableObject);

                AtendimentoTempVO atendimentoTempPdv = (AtendimentoTempVO)pdvEntity;

                AtendimentoMesaChecagemIntegridadeResult result = ChecarSePodeEncerrarOuCancelarAtendimentoGourmet(empresaId, atendimentoTempPdv);

                wsResult.Result = Compress(result);
            }
            catch (Exception e)
            {
                return ResultComErro(nameof(ChecarSePodeCancelarAtendimentoGourmet), e);
            }

            return wsResult;
        }

        public override WsResult ChecarSePodeEncerrarAtendimentoGourmet(int empresaId, byte[] zippedEntitySerializableObject)
        {
            WsResult wsResult = new WsResult();

            try
            {
                PdvEntity pdvEntity = SerializableObjectDeserialize(zippedEntitySerializableObject);

                AtendimentoTempVO atendimentoTempPdv = (AtendimentoTempVO)pdvEntity;

                // The body is the same as in the cancel endpoint. Only the method name given to
                // ResultComErro differs.
                AtendimentoMesaChecagemIntegridadeResult result = ChecarSePodeEncerrarOuCancelarAtendimentoGourmet(empresaId, atendimentoTempPdv);

                wsResult.Result = Compress(result);
            }
            catch (Exception e)
            {
                return ResultComErro(nameof(ChecarSePodeEncerrarAtendimentoGourmet), e);
            }

            return wsResult;
        }

        public override WsResult ChecarSeExisteAtendimentoGourmetPorCpfCnp(int empresaId, string cpfCnpj)
        {
            WsResult wsResult = new WsResult();

            try
            {
                // The anonymous object holds cpfCnpj so the criteria lambdas can refer to it as
                // anl.cpfCnpj.
                var anl = new { cpfCnpj };

                var atendimentoMesaChecagemCpfCnpjResult = new AtendimentoMesaChecagemCpfCnpjResult() { IsExiste = false };

                using (var entityManager = SafeEntityUtils.CreateEntityManager(empresaId))
                {
                    try
                    {
                        var cliente = new ClienteSafeVO();
                        var criteria = DetachedCriteria.New();
                        var disjunction = Restrictions.Disjunction();
                        // The two alternatives match a client whose stored CpfCnpj equals either
                        // the value as received or its formatted form.
                        disjunction.Add(() => cliente.CpfCnpj == anl.cpfCnpj);
                        disjunction.Add(() => cliente.CpfCnpj == FormaterUtils.FormatCpfCnpj(anl.cpfCnpj));
                        criteria.Conjunction.Add(disjunction);

                        // Only NomeRazao is loaded. When several clients match, the first one
                        // returned is used.
                        cliente = entityManager.GetAllArray(cliente, ExpressionList.New(() => cliente.NomeRazao), criteria).FirstOrDefault();

                        if (cliente != null)
                        {
                            var atendimentoMesa = new AtendimentoMesaVO();
                            // Offset 0 and a limit of 1 fetch at most one row: an attendance that
                            // is not closed, on a sale that is not closed, for this client.
                            var atendimentoMesaArray = entityManager.Query(atendimentoMesa,
                                    ExpressionList.New(() => atendimentoMesa.Mesa.Id, () => atendimentoMesa.Mesa.Descricao),
                                    DetachedCriteria.New(() => atendimentoMesa.Fechada == false, () => atendimentoMesa.Venda.Fechada == false, () => atendimentoMesa.Venda.Cliente == cliente.Id), 0, 1).ToArray<AtendimentoMesaVO>();

                            if (atendimentoMesaArray.Length > 0)
                            {
                                atendimentoMesa = atendimentoMesaArray.FirstOrDefault();

                                atendimentoMesaChecagemCpfCnpjResult.IsExiste = true;

                                var cpfCnpjFormatted = FormaterUtils.FormatCpfCnpj(anl.cpfCnpj);
                                // Length decides the label. An unformatted 14-character value is
                                // labelled CNPJ, and an 11-character value is labelled CPF.
                                var tipoDocumento = anl.cpfCnpj.Length == 14 ? "CNPJ" : "CPF";

                                // An attendance without a table is described by its own id rather
                                // than by the order ticket and table.
                                if (atendimentoMesa.Mesa != null)
                                {
                                    atendimentoMesaChecagemCpfCnpjResult.Mensagem = $"O {tipoDocumento}: {cpfCnpjFormatted} está identificado na comanda '{atendimentoMesa.Venda.Id}' ({atendimentoMesa.Mesa.DefaultText}).";
                                }
                                else
                                {
                                    atendimentoMesaChecagemCpfCnpjResult.Mensagem = $"O {tipoDocumento}: {cpfCnpjFormatted} está identificado no atendimento '{atendimentoMesa.Id}'.";
                                }

                                // The exception only leaves the lookup block. The inner catch
                                // absorbs it, and IsExiste stays true with its message. Any
                                // InvalidOperationException raised by the lookup itself is
                                // absorbed the same way.
                                throw new InvalidOperationException();
                            }
                        }
                    }
                    catch (InvalidOperationException) { }
                }

                // The reply is a normal successful result whether or not an attendance was found,
                // and its Count is always 1.
                wsResult.Result = Compress(atendimentoMesaChecagemCpfCnpjResult);
                wsResult.Count = 1;
            }
            catch (Exception e)
            {
                return ResultComErro(nameof(ChecarSeExisteAtendimentoGourmetPorCpfCnp), e);
            }

            return wsResult;
        }

        public override WsResult IsGerarImpressaoAtendimentoGourmet(int empresaId, byte[] zippedProdutoEmbalagemIdList)
        {
            // This is outside any try block, so the exception reaches the caller directly rather
            // than being wrapped by ResultComErro.
            throw new NotImplementedException(IntegratorUtils.FormatMetodoNaoSuportado(nameof(IsGerarImpressaoAtendimentoGourmet)));
        }
    }
}
