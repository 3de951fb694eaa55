/*
 * Imports service orders sent by the PDV into the management database and prepares NF-e invoices
 * for PDV sales. ImportarOrdemServico takes the base import's entity collection, splits it into
 * sale, items, payments, invoice and consumer, and in one transaction marks the pre-sale
 * concluded, rewrites the linked service, creates or reuses the sale record, optionally starts and
 * concludes an own invoice, then generates financial and production records before committing.
 * Stock calculation runs only after that commit, and only for finalized sales. IniciarNFe either
 * resumes an incomplete model 55 invoice named by the sale or finds or creates an operation and
 * starts a new invoice, returning its series and number. The cancel and check entry points
 * delegate to shared sale helpers and turn exceptions into error results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Business.Operacoes.Estoque;
using PelnoDex.Business.Operacoes.Financeiro;
using PelnoDex.Business.Operacoes.Financeiro.Registradora;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.Business.Utils;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Estoque;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Domain.Enums.NotaFiscal;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Model.Models.Operacoes.PreVenda;
using VendaItemVW = PelnoDex.PDV.Domain.Entities.Operacao.Venda.VendaItemVW;
using PelnoDex.PDV.Web.IntegratorBusiness;
using PelnoDex.PDV.Web.Results;
using Veltatec.Base.Utils;using Veltatec.Data;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Serialization;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.PDV.Domain.Entities;
using PelnoDex.PDV.Domain.Entities.Operacao;
using PelnoDex.PDV.Domain.Entities.Operacao.NFe;
using PelnoDex.PDV.Web.IntegratorBusiness;
using Newtonsoft.Json;
using PelnoDex.Domain.Entities.Operacao.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Recebimento;
using PelnoDex.Domain.Enums.Financeiro;

namespace PelnoDex.PDV.Web.Importer
{
    public partial class PelnoDexImporter : Web.Importer.Importer
    {
        /// <summary>
        /// Starts from the base import's result. An error text there is rethrown as an exception,
        /// so every failure, whether from the base or from this method, leaves through the single
        /// outer catch that returns ResultComErro.
        /// </summary>
        public override WsResult ImportarOrdemServico(int empresaId, byte[] zippedEntitySerializableObjectCollection)
        {
            WsResult wsResult = base.ImportarOrdemServico(empresaId, zippedEntitySerializableObjectCollection);
            try
            {
                if (!string.IsNullOrEmpty(wsResult.Erro))
                    throw new InvalidOperationException(wsResult.Erro);

                // The cast expects Result to hold an IList<PdvEntity> whenever Erro is empty. An
                // empty collection is rejected with INFORMACAO_INVALIDA_EXPORTACAO before any
                // database work begins.
                IList<PdvEntity> entityCollection = (IList<PdvEntity>) wsResult.Result;

                if (entityCollection.Count == 0)
                    throw new InvalidOperationException(INFORMACAO_INVALIDA_EXPORTACAO);

                // EntidadesVendaPdv wraps the flat collection and exposes the sale, item, payment,
                // invoice and consumer parts read into the locals below.
                EntidadesVendaPdv entities = new EntidadesVendaPdv(entityCollection);
                PelnoDex.PDV.Domain.Entities.Operacao.Venda.VendaVO venda = entities.Venda;
                HashSet<VendaItemGeralVW>
                    vendaItemCollection = entities.VendaItemCollection;
                HashSet<VendaPagamentoVO> vendaPagamentoCollection = entities.VendaPagamentoCollection;
                HashSet<VendaPagamentoParcelaVO>
                    vendaPagamentoParcelaCollection = entities.VendaPagamentoParcelaCollection;
                HashSet<VendaPagamentoChequeParcelaVO>
                    vendaPagamentoChequeParcelaCollection = entities.VendaPagamentoChequeParcelaCollection;
                HashSet<VendaPagamentoCartaoVO> vendaPagamentoCartaoCollection = entities.VendaPagamentoCartaoCollection;
                NfeVO nfe = entities.Nfe;
                VendaIdentificaConsumidorVO identificaConsumidor = entities.IdentificaConsumidor;

                // Runs before the entity manager is created, so this check happens outside the
                // import transaction.
                ChecharSeVendaEstaImportadaNoSistemaGestor(venda);

                // Declared outside the transaction so they remain readable after commit, for the
                // stock procedure and the returned ids.
                AtendimentoVO atendimentoElretec = default;
                PelnoDex.Domain.Entities.Operacao.Atendimento.VendaVO vendaElretec = default;
                NotaFiscalPropriaVO notaFiscalPropria = default;

                // The using disposes the manager when the outer try ends. Inside, the transaction
                // is committed explicitly on success or rolled back on any exception.
                using var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity), null);

                try
                {
                    em.BeginTransaction();

                    EmpresaVW empresaElretec = PelnoDexIntegratorBusiness.GetEmpresa(em, empresaId);
                    PelnoDex.Domain.Entities.Cadastro.Atendimento.VendedorVO vendedorElretec = PelnoDexIntegratorBusiness.NewVendedorLoaded(venda.Vendedor);
                    UsuarioVO operadorElretec = PelnoDexIntegratorBusiness.NewUsuarioLoaded(venda.Operador);
                    FinanceiroRegistradoraVO registradoraElretec = PelnoDexIntegratorBusiness.NewRegistradoraLoaded(venda.Registradora);
                    // The opening id derived from the sale, together with the sale date-time,
                    // locates the register opening. The same record is later attached to the sale
                    // and passed to financial generation.
                    double? registradoraAberturaId = GetRegistradoraAberturaId(venda);
                    RegistradoraAberturaVO registradoraAberturaElretec = GetRegistradoraAbertura(em, registradoraElretec, venda.DataHora, registradoraAberturaId);
                    // The origin identifier is stored on the service, so the service can be traced
                    // back to this PDV sale.
                    string idOrigemPdv = FormatAtendimentoIdOrigemPdv(venda);

                    // The cast requires PreVendaId to have a value. A pre-sale not found for this
                    // company stops the import with an exception, and the catch below rolls back.
                    double preVendaId = (double) venda.PreVendaId;
                    PelnoDex.Domain.Entities.Operacao.Atendimento.PreVendaVO preVendaElretec = PelnoDexIntegratorBusiness.GetPreVenda(em, preVendaId, empresaId);

                    if (preVendaElretec is null)
                        throw new InvalidOperationException(
                            $"Pré-venda '{preVendaId}' inválida no Sistema Gestor.");

                    // The pre-sale becomes ConcluidoVenda unless the sale model is "55" (ConcluidoVendaNFe)
                    // or "65" (ConcluidoVendaNFCe). Any other model, empty included, keeps ConcluidoVenda.
                    PreVendaEstadoEnum preVendaEstado = PreVendaEstadoEnum.ConcluidoVenda;
                    string modeloVenda = venda.Modelo.FormatString();

                    if (modeloVenda == "55")
                    {
                        preVendaEstado = PreVendaEstadoEnum.ConcluidoVendaNFe;
                    }
                    else if (modeloVenda == "65")
                    {
                        preVendaEstado = PreVendaEstadoEnum.ConcluidoVendaNFCe;
                    }

                    preVendaElretec.Estado = preVendaEstado;
                    // Only the Estado property is named, so the pre-sale's other fields are not
                    // written by this save.
                    em.Save(preVendaElretec, () => preVendaElretec.Estado);

                    // The service id comes from the pre-sale and is reloaded for this company. If
                    // it is missing, the message cites both the pre-sale id and the service id.
                    double atendimentoId = (double) preVendaElretec.Atendimento.Id;

                    atendimentoElretec = GetAtendimento(em, empresaId, atendimentoId);

                    if (atendimentoElretec is null)
                        throw new InvalidOperationException(
                            $"Pré-venda '{preVendaId}' com atendimento '{atendimentoId}' inválido no Sistema Gestor.");

                    // Both Cancelado and Cancelada count as a cancellation; every other PDV state
                    // is imported as a normal sale.
                    bool vendaCancelamento = venda.Estado.In(PelnoDex.PDV.Domain.Enums.VendaEstadoEnum.Cancelado,
                        PelnoDex.PDV.Domain.Enums.VendaEstadoEnum.Cancelada);

                    // The customer is resolved from the existing service and the consumer
                    // identification sent with the sale, then copied onto the service.
                    ClienteVW clienteElretec =
                        PelnoDexIntegratorBusiness.GetClienteIdentificacao(em, atendimentoElretec, identificaConsumidor);

                    atendimentoElretec.Cliente = clienteElretec;
                    atendimentoElretec.Vendedor = vendedorElretec;
                    atendimentoElretec.IdOrigemPdv = idOrigemPdv;
                    atendimentoElretec.DataHora = venda.DataHora.Date;
                    atendimentoElretec.Hora = venda.DataHora.TimeOfDay;
                    // Set to Aberto first and overwritten with Cancelado in the branch below, so a
                    // sale that is not cancelled always leaves the service open.
                    atendimentoElretec.Estado = AtendimentoEstadoEnum.Aberto;
                    atendimentoElretec.IsPdv = true;
                    atendimentoElretec.IdVendaOrigemPdv = venda.Id;
                    atendimentoElretec.Comprador = venda.Comprador;
                    atendimentoElretec.Fone = venda.CompradorFone;

                    // Observacoes is trimmed when present, so a sale without observations keeps
                    // none on the service order.
                    string observacaoVendaOS = venda.Observacoes?.Trim();

                    // On cancellation, FormatMotivoCancelamento combines the cancellation reason
                    // with the trimmed observations. The cancelling user and time from the PDV are
                    // also copied onto the service.
                    if (vendaCancelamento)
                    {
                        observacaoVendaOS = FormatMotivoCancelamento(venda.MotivoCancelamento, observacaoVendaOS);

                        UsuarioVO usuarioCancelamento = GetUsuario(em, venda.UsuarioCancelamento);

                        atendimentoElretec.Estado = AtendimentoEstadoEnum.Cancelado;
                        atendimentoElretec.UsuarioCancelamento = usuarioCancelamento;
                        atendimentoElretec.DataHoraCancelamento = venda.DataHoraCancelamento;
                    }

                    atendimentoElretec.Observacoes = observacaoVendaOS;
                    atendimentoElretec.CanalVenda = NewCanalVendaLoaded(venda.CanalVendaId);

                    // The selectors name each property assigned above, including the cancellation
                    // user and time, which are listed even when the cancellation branch did not
                    // set them.
                    em.Save(atendimentoElretec, () => atendimentoElretec.Cliente, () => atendimentoElretec.Vendedor,
                        () => atendimentoElretec.IdOrigemPdv, () => atendimentoElretec.DataHora,
                        () => atendimentoElretec.Hora, () => atendimentoElretec.Estado,
                        () => atendimentoElretec.IsPdv, () => atendimentoElretec.IdVendaOrigemPdv,
                        () => atendimentoElretec.Comprador, () => atendimentoElretec.Fone,
                        () => atendimentoElretec.UsuarioCancelamento, () => atendimentoElretec.DataHoraCancelamento,
                        () => atendimentoElretec.Observacoes, () => atendimentoElretec.CanalVenda);

                    // This instance exists only so the expression can name vendaElretec.Id.
                    // GetVenda's return replaces it, so null here means the service has no sale
                    // record yet.
                    vendaElretec = new PelnoDex.Domain.Entities.Operacao.Atendimento.VendaVO();
                    vendaElretec = GetVenda(em, empresaId, atendimentoElretec, ExpressionList.New(() => vendaElretec.Id));

                    // An existing sale record is treated as a duplicate unless the PDV sale is a
                    // cancellation. In that case the existing record is reused below and moved to
                    // Cancelada.
                    if (vendaElretec is not null && !vendaCancelamento)
                        throw new InvalidOperationException(
                            $"Venda '{venda.Id}' com duplicidade no Sistema Gestor. (Id Gestor: {vendaElretec.Id}).");

                    // On a first import a new sale record is created. Company and operation are
                    // taken from the service, so both records share them.
                    vendaElretec ??= new PelnoDex.Domain.Entities.Operacao.Atendimento.VendaVO();
                    vendaElretec.Empresa = atendimentoElretec.Empresa;
                    vendaElretec.Operacao = atendimentoElretec.Operacao;
                    vendaElretec.Atendimento = atendimentoElretec;
                    vendaElretec.Estado = PelnoDex.Domain.Enums.Atendimento.VendaEstadoEnum.Concluida;
                    vendaElretec.DataHora = venda.DataHora;
                    vendaElretec.Data = venda.DataHora.Date;
                    vendaElretec.Hora = venda.DataHora.TimeOfDay;
                    vendaElretec.RegistradoraAbertura = registradoraAberturaElretec;

                    // The cancellation user and time are copied from the service, set just above,
                    // so the sale and the service carry the same cancellation data.
                    if (vendaCancelamento)
                    {
                        vendaElretec.UsuarioCancelamento = atendimentoElretec.UsuarioCancelamento;
                        vendaElretec.DataHoraCancelamento = atendimentoElretec.DataHoraCancelamento;
                        vendaElretec.Estado = PelnoDex.Domain.Enums.Atendimento.VendaEstadoEnum.Cancelada;
                    }

                    em.Save(vendaElretec, () => vendaElretec.Empresa, () => vendaElretec.Operacao, () => vendaElretec.Atendimento,
                        () => vendaElretec.Estado, () => vendaElretec.DataHora, () => vendaElretec.Data, () => vendaElretec.Hora,
                        () => vendaElretec.RegistradoraAbertura, () => vendaElretec.UsuarioCancelamento,
                        () => vendaElretec.DataHoraCancelamento);

                    // An invoice is built only when the PDV sent an NfeVO. The CFOP comes from the
                    // first item the set enumerates; with no items, GetCfop receives null.
                    if (!(nfe is null))
                    {
                        bool importarXmlNFe = ValidarXmlNFe(nfe);
                        EfdCfopVO cfop = GetCfop(em, vendaItemCollection.FirstOrDefault()?.Cfop);
                        NotaFiscalPropriaArgs notaFiscalPropriaArgs = new NotaFiscalPropriaArgs
                        {
                            Cfop = cfop,
                            Usuario = operadorElretec,
                            DestinatarioPessoa = clienteElretec.Pessoa,
                            Operacao = atendimentoElretec.Operacao
                        };

                        // Depends on the sale record saved above, because the invoice is linked to
                        // vendaElretec.
                        notaFiscalPropria = PelnoDexIntegratorBusiness.IniciarNotaFiscalPropria(em, vendaElretec,
                            atendimentoElretec, venda, nfe, notaFiscalPropriaArgs, importarXmlNFe);
                    }

                    // Only items with Cancelado == false are passed when concluding the invoice,
                    // so cancelled lines are excluded from it.
                    if (!(notaFiscalPropria is null))
                    {
                        VendaItemGeralVW[] vendaItemPdvCollection = vendaItemCollection
                            .Where(x => x.Cancelado == false)
                            .ToArray();
                        PelnoDexIntegratorBusiness.ConcluirNotaFiscalPropria(em, notaFiscalPropria, vendaElretec,
                            vendaItemPdvCollection);
                    }

                    // Financial entries are generated after the sale and invoice, in the same
                    // transaction, from the payment, installment, card and cheque collections. A
                    // failure here also undoes the service and sale updates.
                    GerarFinanceiroVendaElretec(em, venda, vendaPagamentoCollection, vendaPagamentoParcelaCollection,
                        vendaPagamentoCartaoCollection, vendaPagamentoChequeParcelaCollection, empresaElretec,
                        atendimentoElretec, vendaElretec, registradoraAberturaElretec, clienteElretec, operadorElretec);

                    // Production sheet records for the service are written with the operator as
                    // the last step before commit.
                    FichaTecnicaProducaoBusiness.GravarFichaTecnicaProducaoAtendimento(em, operadorElretec,
                        atendimentoElretec);

                    em.CommitTransaction();
                }
                catch
                {
                    // Any failure inside the transaction is rolled back and rethrown, so the outer
                    // catch turns it into an error result.
                    em.RollbackTransaction();
                    throw;
                }

                // The stock procedure runs only for Finalizada sales and after commit, outside the
                // transaction. If it throws, the import stays saved, yet the caller still receives
                // an error result through the outer catch.
                if (venda.Estado == PelnoDex.PDV.Domain.Enums.VendaEstadoEnum.Finalizada)
                {
                    PelnoDexIntegratorBusiness.ExecuteProcedureCalcularEstoque(vendaElretec, notaFiscalPropria);
                }

                // Replies with the PDV sale id paired with the management service id, compressed,
                // with Count set to 1.
                wsResult.Result = Compress(new VendaEnviadaResult
                {
                    VendaPdvId = venda.Id,
                    VendaGestorId = atendimentoElretec?.Id
                });
                wsResult.Count = 1;
            }
            catch (Exception ex)
            {
                return ResultComErro(nameof(ImportarOrdemServico), ex);
            }

            return wsResult;
        }

        /// <summary>
        /// Delegates the whole cancellation to CancelarVendaElretec; any exception becomes an error
        /// result tagged with this method's name.
        /// </summary>
        public override WsResult CancelarOrdemServico(int empresaId, byte[] zippedEntitySerializableObjectCollection)
        {
            try
            {
                return CancelarVendaElretec(empresaId, zippedEntitySerializableObjectCollection);
            }
            catch (Exception ex)
            {
                return ResultComErro(nameof(CancelarOrdemServico), ex);
            }
        }

        /// <summary>
        /// An InvalidOperationException is returned as WsResult.Invalid, a refusal the caller can
        /// show. Any other exception becomes an error result instead.
        /// </summary>
        public override WsResult ChecarSePodeCancelarOrdemServico(int empresaId, byte[] zippedVenda)
        {
            try
            {
                return ChecarSePodeCancelarVendaElretec(empresaId, zippedVenda);
            }
            catch (InvalidOperationException ex)
            {
                return WsResult.Invalid(ex);
            }
            catch (Exception ex)
            {
                return ResultComErro(nameof(ChecarSePodeCancelarOrdemServico), ex);
            }
        }

        /// <summary>
        /// Uses the same ChecarSePodeCancelarVendaElretec check as cancellation, so resending and
        /// cancelling are allowed under the same conditions; only the method name in error results
        /// differs.
        /// </summary>
        public override WsResult ChecarSePodeReenviarOrdemServico(int empresaId, byte[] zippedVenda)
        {
            try
            {
                return ChecarSePodeCancelarVendaElretec(empresaId, zippedVenda);
            }
            catch (InvalidOperationException ex)
            {
                return WsResult.Invalid(ex);
            }
            catch (Exception ex)
            {
                return ResultComErro(nameof(ChecarSePodeReenviarOrdemServico), ex);
            }
        }

        /// <summary>
        /// Prepares a model 55 invoice for a PDV sale. It either completes an incomplete invoice
        /// already assigned to the sale or creates one, and returns its series and number.
        /// </summary>
        public override WsResult IniciarNFe(int empresaId, double cfopId, byte[] zippedVenda)
        {
            WsResult wsResult = base.IniciarNFe(empresaId, cfopId, zippedVenda);

            try
            {
                if (!string.IsNullOrEmpty(wsResult.Erro))
                    throw new InvalidOperationException(wsResult.Erro);

                PelnoDex.PDV.Domain.Entities.Operacao.Venda.VendaVO venda = (PelnoDex.PDV.Domain.Entities.Operacao.Venda.VendaVO) wsResult.Result;

                // A null sale from the base result is rejected as invalid export data before any
                // transaction starts.
                if (venda is null)
                    throw new InvalidOperationException(INFORMACAO_INVALIDA_EXPORTACAO);

                NFeIniciadaResult result = new NFeIniciadaResult();
                using var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity), null);

                try
                {
                    em.BeginTransaction();

                    EmpresaVO empresaElretec = PelnoDexIntegratorBusiness.NewEmpresaLoaded(empresaId);
                    // The model 55 record is loaded so its Id can be compared with the sale's
                    // Modelo below and reused as the new invoice's model.
                    PelnoDex.Domain.Entities.Operacao.NotaFiscal.NotaFiscalModeloVO modelo55 = PelnoDexIntegratorBusiness.NewNotaFiscalModeloLoaded("55");
                    NotaFiscalPropriaVO notaFiscalPropria = null;

                    // The resume path needs a number, a non-empty series and a model equal to
                    // modelo55.Id. For example, NumeroNf 123 with Serie "1" looks up that
                    // incomplete invoice, and a miss throws with both values in the message.
                    if (!(venda.NumeroNf is null) && !string.IsNullOrEmpty(venda.Serie) &&
                        !string.IsNullOrEmpty(venda.Modelo) && venda.Modelo == modelo55.Id)
                    {
                        notaFiscalPropria = PelnoDexIntegratorBusiness.GetNotaFiscalPropriaIncompletaById(em, empresaId,
                            venda.Modelo, venda.Serie, (double) venda.NumeroNf);

                        if (notaFiscalPropria is null)
                            throw new InvalidOperationException(
                                $"NF-e (55) número {venda.NumeroNf} série {venda.Serie} inválida no Sistema Gestor.");

                        // The found invoice is handed to ConcluirNFeIniciada, and its series and
                        // number are returned below.
                        ConcluirNFeIniciada(notaFiscalPropria, em);
                    }
                    else
                    {
                        // Otherwise the company's default NF-e series from its EFD preferences is
                        // required. Without one, the call stops before an operation or invoice is
                        // created.
                        string serie = PreferenciaEmpresaEFDBusiness.GetSerieNFeVenda(em, empresaElretec, false);

                        if (string.IsNullOrEmpty(serie))
                            throw new InvalidOperationException(
                                "É necessário configurar a série padrão da NF-e (55) no Sistema Gestor.");

                        OperacaoVO operacao = null;
                        UsuarioVO usuarioElretec = PelnoDexIntegratorBusiness.NewUsuarioLoaded(venda.Operador);

                        AtendimentoVO atendimentoElretec = new AtendimentoVO();
                        // As with the sale lookup, the new instance only lets the expression name
                        // Operacao. GetAtendimento's return replaces it, and null means no service
                        // exists for this sale.
                        atendimentoElretec = GetAtendimento(em, empresaId, venda, ExpressionList.New(() => atendimentoElretec.Operacao));

                        // When a service exists, its operation is reused, and an incomplete
                        // invoice already on that operation is concluded instead of a second one
                        // being started.
                        if (!(atendimentoElretec is null))
                        {
                            operacao = atendimentoElretec.Operacao;
                            notaFiscalPropria = PelnoDexIntegratorBusiness.GetNotaFiscalPropriaIncompletaByOperacao(em, operacao);

                            if (!(notaFiscalPropria is null))
                            {
                                ConcluirNFeIniciada(notaFiscalPropria, em);
                            }
                        }
                        else
                        {
                            // Without a service, a new operation is generated and saved before the
                            // invoice is started. Its description names the PDV origin and is
                            // reused as the invoice observation.
                            operacao = OperacaoBusiness.GerarOperacao(empresaElretec, usuarioElretec, true);
                            operacao.Descricao = $"NF-e (55) iniciada através do PDV - {FormatAtendimentoIdOrigemPdv(venda)}";

                            em.Save(operacao);
                        }

                        // A new invoice is started only when no incomplete one was found. Emission
                        // takes the full sale date-time, launch and exit dates take its date part,
                        // and exit hour takes its time of day.
                        if (notaFiscalPropria is null)
                        {
                            EfdCfopVO cfop = PelnoDexIntegratorBusiness.NewCfoploLoaded(cfopId, true);
                            DateTime dataEmissao = venda.DataHora;
                            NotaFiscalPropriaArgs notaFiscalPropriaArgs = new NotaFiscalPropriaArgs
                            {
                                Modelo = modelo55,
                                Serie = serie,
                                Cfop = cfop,
                                DataEmissao = dataEmissao,
                                DataLancamento = dataEmissao.Date,
                                DataSaida = dataEmissao.Date,
                                HoraSaida = dataEmissao.TimeOfDay,
                                Observacao = operacao.Descricao,
                                Empresa = empresaElretec,
                                Usuario = usuarioElretec,
                                Operacao = operacao
                            };

                            notaFiscalPropria = PelnoDexIntegratorBusiness.IniciarNotaFiscalPropria(em,
                                notaFiscalPropriaArgs);
                        }
                    }

                    // Series and number are read from whichever invoice was found or started,
                    // before the commit, and returned to the PDV compressed with Count 1.
                    result.Serie = notaFiscalPropria?.Serie;
                    result.Numero = notaFiscalPropria?.Numero;

                    em.CommitTransaction();
                }
                catch
                {
                    // Rolls back the operation and invoice work on any failure and rethrows, so
                    // the outer catch returns ResultComErro for IniciarNFe.
                    em.RollbackTransaction();
                    throw;
                }

                wsResult.Result = Compress(result);
                wsResult.Count = 1;
            }
            catch (Exception ex)
            {
                return ResultComErro(nameof(IniciarNFe), ex);
            }

            return wsResult;
        }

        /// <summary>
        /// Computes the XML import flag from the PDV invoice. If the caller passes no sale record,
        /// it loads the one linked to the service, then delegates invoice generation with the PDV
        /// items.
        /// </summary>
        private static void GerarNotaFiscalPropriaByAtendimento(IEntityManager em, AtendimentoVO atendimentoElretec,
            PelnoDex.PDV.Domain.Entities.Operacao.Venda.VendaVO vendaPdv, NfeVO nfePdv,
            IList<VendaItemVW> vendaItemPdvCollection, PelnoDex.Domain.Entities.Operacao.Atendimento.VendaVO vendaElretec = null)
        {
            bool importarXmlNFe = ValidarXmlNFe(nfePdv);

            vendaElretec ??= PelnoDexIntegratorBusiness.GetVendaByAtendimento(em, atendimentoElretec);
            PelnoDexIntegratorBusiness.GerarNotaFiscalPropriaByAtendimento(em, atendimentoElretec, vendaElretec, vendaPdv, nfePdv, vendaItemPdvCollection, importarXmlNFe);
        }
    }
}
