/*
 * Answers checkout-terminal queries about table-service (gourmet) orders. It tells whether an
 * order may be closed or cancelled, whether a CPF or CNPJ already has an open order, and whether a
 * set of products needs printing. Closing and cancelling run the same private check, which tests
 * the order in a fixed sequence and stops at the first failure with a status and a message. Each
 * public method compresses its result into WsResult.Result and turns any exception into
 * ResultComErro under its own name.
 */
#region

using System;
using System.Linq;
using System.Linq.Expressions;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.PDV.Model.Enums;
using PelnoDex.PDV.Model.Models.Operacoes.Atendimento;
using PelnoDex.PDV.Web.IntegratorBusiness;
using PelnoDex.PDV.Web.Results;

#endregion

namespace PelnoDex.PDV.Web.Importer
{
    public partial class PelnoDexImporter : Importer
    {
        #region Atendimento Mesa

        /// <summary>
        /// Returns Ok only when every step passes; the first failing step sets its status and
        /// message and returns at once, so later steps never run. An exception outside step 3, such
        /// as a missing Id, still propagates to the public caller.
        /// </summary>
        private AtendimentoMesaChecagemIntegridadeResult ChecarSePodeEncerrarOuCancelarAtendimentoGourmet(int empresaId, Domain.Entities.Operacao.Venda.AtendimentoTempVO atendimentoTempPdv)
        {
            var atendimentoMesaChecagemIntegridadeResult = new AtendimentoMesaChecagemIntegridadeResult(
            AtendimentoMesaChecagemIntegridadeEnum.Ok);

            using (var entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                //1. Checar se o Atendimento Existe no Sistema Gestor
                var atendimentoMesaId = atendimentoTempPdv.Id.Value;
                // The new instance only lets the field list name Estado and ValorTotalLiquido. It
                // is replaced by GetAtendimento's result, which carries just those fields, or by
                // null when no order matches.
                var atendimentoElretec = new AtendimentoVO();
                atendimentoElretec = GetAtendimento(entityManager, empresaId, atendimentoMesaId,
                    ExpressionList.New(() => atendimentoElretec.Estado, () => atendimentoElretec.ValorTotalLiquido));

                if (atendimentoElretec == null)
                {
                    atendimentoMesaChecagemIntegridadeResult.ChecagemIntegridadeAtendimentoMesa = AtendimentoMesaChecagemIntegridadeEnum.AtendimentoInvalido;
                    atendimentoMesaChecagemIntegridadeResult.Mensagem = $"Atendimento '{atendimentoMesaId}' inválido no Sistema Gestor.";
                    return atendimentoMesaChecagemIntegridadeResult;
                }

                //2. Checar se o Atendimento está Aberto
                if (atendimentoElretec.Estado != AtendimentoEstadoEnum.Aberto)
                {
                    // An order that exists but is not Aberto is refused, and the message names its
                    // current state through Description().
                    atendimentoMesaChecagemIntegridadeResult.ChecagemIntegridadeAtendimentoMesa = AtendimentoMesaChecagemIntegridadeEnum.AtendimentoNoEstadoInvalido;
                    atendimentoMesaChecagemIntegridadeResult.Mensagem = $"Atendimento '{atendimentoMesaId}' encontra-se no estado '{atendimentoElretec.Estado.Description()}' no Sistema Gestor.";
                    return atendimentoMesaChecagemIntegridadeResult;
                }

                //3. Checar se o Atendimento Mesa pode encerrar
                try
                {
                    // The integrator check signals a refusal by throwing; the catch below reports
                    // any exception as AtendimentoNoEstadoInvalido with the exception's own
                    // message.
                    PelnoDexIntegratorBusiness.ChecarSePodeConcluirOuCancelarAtendimentoMesa(entityManager, atendimentoElretec, atendimentoTempPdv);
                }
                catch (Exception ex)
                {
                    atendimentoMesaChecagemIntegridadeResult.ChecagemIntegridadeAtendimentoMesa = AtendimentoMesaChecagemIntegridadeEnum.AtendimentoNoEstadoInvalido;
                    atendimentoMesaChecagemIntegridadeResult.Mensagem = ex.Message;
                    return atendimentoMesaChecagemIntegridadeResult;
                }

                //4. Checar se o Atendimento Mesa já possui venda 
                var vendaElretec = new VendaVO();
                // Only the sale's Id is loaded, and finding any sale linked to the order is enough
                // to return AtendimentoComVenda.
                vendaElretec = GetVenda(entityManager, empresaId, atendimentoElretec, ExpressionList.New(() => vendaElretec.Id));
                if (vendaElretec != null)
                {
                    atendimentoMesaChecagemIntegridadeResult.ChecagemIntegridadeAtendimentoMesa = AtendimentoMesaChecagemIntegridadeEnum.AtendimentoComVenda;
                    atendimentoMesaChecagemIntegridadeResult.Mensagem = $"Atendimento '{atendimentoMesaId}' contém venda no Sistema Gestor.";
                    return atendimentoMesaChecagemIntegridadeResult;
                }
            }

            // This line is reached only when all four steps pass, so the status is still the Ok
            // set at creation.
            return atendimentoMesaChecagemIntegridadeResult;
        }

        #endregion

        /// <summary>
        /// Cancel and close run the identical check. The payload is deserialized and cast to the
        /// terminal's order type, and a wrong type makes the cast throw, which ends in
        /// ResultComErro. A refusal from the check is not an error: it is compressed into Result
        /// just like Ok.
        /// </summary>
        public override WsResult ChecarSePodeCancelarAtendimentoGourmet(int empresaId, byte[] zippedEntitySerializableObject)
        {
            var wsResult = new WsResult();
            try
            {
                var deserializableObject = SerializableObjectDeserialize(zippedEntitySerializableObject);
                var atendimentoTempPdv = (Domain.Entities.Operacao.Venda.AtendimentoTempVO)deserializableObject;
                var atendimentoMesaChecagemIntegridadeResult = ChecarSePodeEncerrarOuCancelarAtendimentoGourmet(empresaId, atendimentoTempPdv);
                wsResult.Result = Compress(atendimentoMesaChecagemIntegridadeResult);
            }
            catch (Exception ex)
            {
                return ResultComErro(nameof(ChecarSePodeCancelarAtendimentoGourmet), ex);
            }

            return wsResult;
        }

        /// <summary>
        /// Follows the same flow as the cancel query: one shared check whose result is compressed
        /// whether or not the order may close, with only exceptions going through ResultComErro.
        /// </summary>
        public override WsResult ChecarSePodeEncerrarAtendimentoGourmet(int empresaId, byte[] zippedEntitySerializableObject)
        {
            var wsResult = new WsResult();
            try
            {
                var deserializableObject = SerializableObjectDeserialize(zippedEntitySerializableObject);
                var atendimentoTempPdv = (Domain.Entities.Operacao.Venda.AtendimentoTempVO)deserializableObject;
                var atendimentoMesaChecagemIntegridadeResult = ChecarSePodeEncerrarOuCancelarAtendimentoGourmet(empresaId, atendimentoTempPdv);
                wsResult.Result = Compress(atendimentoMesaChecagemIntegridadeResult);
            }
            catch (Exception ex)
            {
                return ResultComErro(nameof(ChecarSePodeEncerrarAtendimentoGourmet), ex);
            }

            return wsResult;
        }

#pragma warning disable S3776 // Cognitive Complexity of methods should not be too high
        /// <summary>
        /// No matching customer, or no open order, gives IsExiste false with no message. Every
        /// successful call compresses the result and sets Count to 1.
        /// </summary>
        public override WsResult ChecarSeExisteAtendimentoGourmetPorCpfCnp(int empresaId, string cpfCnpj)

        {
            var wsResult = new WsResult();
            try
            {
                var atendimentoMesaChecagemCpfCnpjResult = new AtendimentoMesaChecagemCpfCnpjResult { IsExiste = false };

                using (var entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    var cliente = new ClienteVO();
                    // The customer is matched on the exact string stored in Pessoa.CpfCnpj, so the
                    // given value must be in the same format; the first match is used.
                    cliente = entityManager
                        .GetAllArray(
                            cliente,
                            ExpressionList.New(() => cliente.Pessoa.NomeRazao),
                            DetachedCriteria.New(() => cliente.Pessoa.CpfCnpj == cpfCnpj))
                        .FirstOrDefault();

                    if (cliente != null)
                    {
                        var atendimento = new AtendimentoVO();
                        // Offset 0 and count 1 fetch at most one open order of this customer in
                        // this company, with the Comanda's id and description loaded for the
                        // message.
                        atendimento = entityManager.Query(atendimento,
                            ExpressionList.New(() => atendimento.Comanda.Id, () => atendimento.Comanda.Descricao),
                            DetachedCriteria.New(() => atendimento.Empresa.Id == empresaId,
                                                 () => atendimento.Cliente.Id == cliente.Id,
                                                 () => atendimento.Estado == AtendimentoEstadoEnum.Aberto), 0, 1
                            ).ToArray<AtendimentoVO>().FirstOrDefault();

                        atendimentoMesaChecagemCpfCnpjResult.IsExiste = atendimento != null;
                        if (atendimentoMesaChecagemCpfCnpjResult.IsExiste)
                        {
                            var cpfCnpjFormatted = FormaterUtils.FormatCpfCnpj(cpfCnpj);
                            // The label depends only on length: a 14-character value is called
                            // CNPJ and any other length CPF, so an 11-digit value gives "CPF".
                            var cpf = cpfCnpj.Length == 14 ? "CNPJ" : "CPF";
                            // An order tied to a Comanda names it by id and display text;
                            // otherwise the message names the order id.
                            if (atendimento.Comanda != null)
                            {
                                atendimentoMesaChecagemCpfCnpjResult.Mensagem =
                                    $"O {cpf}: {cpfCnpjFormatted} está identificado na comanda '{atendimento.Comanda.Id}' ({((Veltatec.Domain.Contracts.Contracts.Entity)atendimento.Comanda).DefaultText}).";
                            }
                            else
                            {
                                atendimentoMesaChecagemCpfCnpjResult.Mensagem =
                                    $"O {cpf}: {cpfCnpjFormatted} está identificado no atendimento '{atendimento.Id}'.";
                            }
                        }
                    }
                }

                wsResult.Result = Compress(atendimentoMesaChecagemCpfCnpjResult);
                wsResult.Count = 1;
            }
            catch (Exception ex)
            {
                return ResultComErro(nameof(ChecarSeExisteAtendimentoGourmetPorCpfCnp), ex);
            }

            return wsResult;
        }
#pragma warning restore S3776 // Cognitive Complexity of methods should not be too high

        /// <summary>
        /// The base method runs first on the compressed payload, and its error text is rethrown so
        /// that it reaches ResultComErro. The unpacked Result must be a double[], otherwise the
        /// request is rejected with INFORMACAO_INVALIDA_EXPORTACAO.
        /// </summary>
        public override WsResult IsGerarImpressaoAtendimentoGourmet(int empresaId, byte[] zippedProdutoEmbalagemIdList)
        {
            var wsResult = base.IsGerarImpressaoAtendimentoGourmet(empresaId, zippedProdutoEmbalagemIdList);
            try
            {
                if (!string.IsNullOrEmpty(wsResult.Erro))
                {
                    throw new Exception(wsResult.Erro);
                }

                if (!(wsResult.Result is double[] list))
                {
                    throw new Exception(INFORMACAO_INVALIDA_EXPORTACAO);
                }

                // Result changes type here, from the array to HasImpressaoComandaProduto's answer,
                // and Count is set to 1.
                wsResult.Result = PelnoDexIntegratorBusiness.HasImpressaoComandaProduto(list);
                wsResult.Count = 1;
            }
            catch (Exception ex)
            {
                return ResultComErro(nameof(IsGerarImpressaoAtendimentoGourmet), ex);
            }

            return wsResult;
        }
    }
}
