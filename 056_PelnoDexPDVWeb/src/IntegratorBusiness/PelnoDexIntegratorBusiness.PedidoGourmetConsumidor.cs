/*
 * Handles gourmet table orders and their attendances for a point of sale. It confirms or cancels
 * an order together with its items, print slips and call-number record, and then recomputes the
 * attendance totals. It finds the open attendance for a comanda or opens a new one, and decides
 * which customer view a sale should carry from the consumer identification sent by the PDV. It
 * also reads the sale, ECF and promotion-movement rows linked to an attendance or sale. The class
 * keeps no state: every method works through the IEntityManager it is given. The usual order is to
 * get the attendance first and then identify the consumer on it, and to read a sale before its ECF
 * or promotion rows.
 */
using VendaVO = PelnoDex.Domain.Entities.Operacao.Atendimento.VendaVO;
using Dapper;
using Veltatec.Base.Validators;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.Utils;
using Veltatec.NFe.Model;
using log4net;
using Newtonsoft.Json;
using PelnoDex.Core.Enums;
using PelnoDex.Business;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Business.Operacoes.Atendimento.Mesa;
using PelnoDex.Business.Operacoes.Estoque;
using PelnoDex.Business.Utils;
using PelnoDex.Core.Utils;
using PelnoDex.Domain.Entities.Cadastro;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Atendimento.ECF;
using PelnoDex.Domain.Entities.Operacao.Estoque;
using PelnoDex.Domain.Entities.Scanntech;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Domain.Enums.Atendimento.Comanda;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Model.Models.Operacoes.Atendimento;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace PelnoDex.PDV.Web.IntegratorBusiness
{
    public static partial class PelnoDexIntegratorBusiness
    {
        /// <summary>
        /// Cancelling marks the order cancelled, cancels and logs each of its items that is still
        /// active, saves the order and may record a cancellation slip. Confirming stamps the send
        /// time, sets the items to Valido, saves the order, may record kitchen slips, and when
        /// those slips report success and isGerarChamadaSenha is true, records a call-number entry.
        /// Both paths end by recomputing and saving the attendance's gross and net totals.
        /// usuarioCancelamento is used only on the cancel path.
        /// </summary>
        private static void ConfirmarOuCancelarAtendimentoGourmetPedido(IEntityManager em,
                                                                       AtendimentoVO atendimento,
                                                                       AtendimentoMesaPedidoVO atendimentoMesaPedido,
                                                                       bool isGerarImpressoes,
                                                                       bool isCancelamento,
                                                                       UsuarioVO usuarioCancelamento,
                                                                       bool isGerarChamadaSenha)
        {
            // Rejects a missing order before anything is written, so neither branch can leave a
            // partial change behind.
            if (atendimentoMesaPedido == null)
            {
                throw new InvalidOperationException("Pedido inválido no Sistema Gestor.");
            }
            
            // This is the same object the caller passed, so the flags and dates set below are also
            // visible on the caller's instance.
            AtendimentoMesaPedidoVO atendimentoMesaPedidoElretec = atendimentoMesaPedido;

            if (isCancelamento)
            {
                // CANCELAR O PEDIDO
                atendimentoMesaPedidoElretec.UsuarioCancelamento = usuarioCancelamento;
                // The cancellation date and the flag are set in memory first and persisted
                // together by the single order save after the item loop.
                atendimentoMesaPedidoElretec.DataCancelamento = DateTime.Now;
                atendimentoMesaPedidoElretec.IsCancelado = true;

                AtendimentoItemVO atendimentoItemVO = new AtendimentoItemVO();
                // Only items of this order in the same attendance and company that are not already
                // Cancelado are fetched. A repeated cancel therefore finds nothing and writes no
                // second log. Only the Id column is loaded for each item.
                AtendimentoItemVO[] atendimentoItems = em.GetAllArray(atendimentoItemVO, ExpressionList.New(() => atendimentoItemVO.Id),
                                                                                                            criteria: DetachedCriteria.New<AtendimentoItemVO>(a => a.AtendimentoMesaPedido.Id == atendimentoMesaPedidoElretec.Id
                                                                                                                                                                        && a.Atendimento.Id == atendimentoMesaPedidoElretec.Atendimento.Id
                                                                                                                                                                        && a.Atendimento.Empresa.Id == atendimentoMesaPedidoElretec.Atendimento.Empresa.Id
                                                                                                                                                                        && a.Estado != AtendimentoItemEstadoEnum.Cancelado));
                foreach (AtendimentoItemVO atendimentoItem in atendimentoItems)
                {
                    // Each item is saved with just its Estado, which matches the partial data
                    // loaded for it.
                    atendimentoItem.Estado = AtendimentoItemEstadoEnum.Cancelado;

                    em.Save(atendimentoItem, () => atendimentoItem.Estado);
                    // GERAR O LOG
                    AtendimentoItemLogVO atendimentoItemLog = AtendimentoBusiness.GerarLogItem(em,
                                                                                               atendimento.Empresa,
                                                                                               usuarioCancelamento,
                                                                                               atendimentoItem,
                                                                                               AtendimentoItemLogTipoEnum.Cancelamento,
                                                                                               isCarregarAtendimentoItem: true);
                    // One cancellation log row is written per item, using the cancelling user and
                    // the attendance's company.
                    em.Save(atendimentoItemLog);
                }

                // SALVAR O PEDIDO
                em.Save(atendimentoMesaPedidoElretec, () => atendimentoMesaPedidoElretec.UsuarioCancelamento, 
                                                   () => atendimentoMesaPedidoElretec.DataCancelamento,
                                                   () => atendimentoMesaPedidoElretec.IsCancelado);

                // GERAR AS IMPRESSÕES DO CANCELAMENTO
                if (isGerarImpressoes)
                {
                    // The cancellation slip is recorded for the order's UsuarioCancelamento, so
                    // that field has to be set before this call.
                    ImprimirComandaCancelamentoPedido(em, atendimentoMesaPedidoElretec);
                }
            }
            else
            {
                // CONFIRMAR/ENVIAR O PEDIDO
                atendimentoMesaPedidoElretec.DataEnvio = DateTime.Now;
                // The send date and the flag are saved together, after the item states have
                // changed.
                atendimentoMesaPedidoElretec.IsEnviado = true;

                // Moves the order's items to Valido before the order is saved as sent.
                GourmetBusiness.AlterarEstadoAtendimentoItens(em, atendimentoMesaPedidoElretec, AtendimentoItemEstadoEnum.Valido); 

                // SALVAR O PEDIDO
                em.Save(atendimentoMesaPedidoElretec, () => atendimentoMesaPedidoElretec.DataEnvio, () => atendimentoMesaPedidoElretec.IsEnviado);

                // GERAR AS IMPRESSÕES DA CONFIRMAÇÃO
                if (isGerarImpressoes)
                {
                    // isSuccess is the canPrint value returned by the slip recording. When it is
                    // false, no call-number entry is created.
                    bool isSuccess = ImprimirComandaConfirmacaoPedido(em, atendimentoMesaPedidoElretec);

                    // Both conditions must hold. Example: if isGerarImpressoes is true,
                    // isGerarChamadaSenha is true but canPrint is false, no call is recorded. If
                    // isGerarImpressoes is false, this block is never reached at all.
                    if (isSuccess && isGerarChamadaSenha)
                    {
                        // GERAR A CHAMADA DE SENHA
                        DateTime now = DateTime.Now;
                        // The sequence number is obtained before the record is built and is stored
                        // exactly as returned.
                        Int32 sequencia = GerarAtendimentoChamadaSenhaSequencia(em);

                        AtendimentoChamadaSenhaVO atendimentoChamadaSenhaVO = new AtendimentoChamadaSenhaVO();
                        atendimentoChamadaSenhaVO.Atendimento = atendimento;
                        atendimentoChamadaSenhaVO.Empresa = atendimento.Empresa;
                        // Data and Hora both come from the single now value, so they describe the
                        // same instant. For example, 19:42:10 gives that day's date and a time of
                        // 19:42:10.
                        atendimentoChamadaSenhaVO.Data = now.Date;
                        atendimentoChamadaSenhaVO.Hora = now.TimeOfDay;
                        atendimentoChamadaSenhaVO.Sequencia = sequencia;
                        // The call is credited to the user who placed the order, not to the
                        // cancellation user passed in.
                        atendimentoChamadaSenhaVO.Usuario = atendimentoMesaPedidoElretec.Usuario;

                        // The call record links to both the attendance and the attendance's
                        // company.
                        em.Save(atendimentoChamadaSenhaVO);
                    }

                }

            }

            //E ATUALIZAR SEMPRE OVALOR TOTAL DO ATENDIMENTO
            atendimento.ValorTotalBruto = AtendimentoBusiness.GetValorTotalBruto(em, atendimento);
            // This runs in both branches, after the item states have been saved, so the totals are
            // recomputed with the new states in place.
            atendimento.ValorTotalLiquido = AtendimentoBusiness.GetValorTotalLiquido(em, atendimento);
            // Only the two total columns of the attendance are written.
            em.Save(atendimento, () => atendimento.ValorTotalBruto, () => atendimento.ValorTotalLiquido);
        }

        /// <summary>
        /// Returns the comanda's open attendance in the comanda's company, or creates a new one for
        /// that company's default consumer. usuario and vendedor are used only when a new
        /// attendance is created.
        /// </summary>
        public static AtendimentoVO GetOrNewAtendimento(IEntityManager em, ComandaVO comanda, UsuarioVO usuario, 
                                                                    VendedorVO vendedor)
        {
            AtendimentoVO atendimentoElretec = new AtendimentoVO();
            // Matches on comanda, company and state Aberto. Only Id, company, operation,
            // observations, client and client person ids are loaded, so callers must not rely on
            // other fields of an existing attendance.
            atendimentoElretec = EntityUtils.GetEntityByCriteria(em, atendimentoElretec, 
                                                                    expressions: ExpressionList.New(() => atendimentoElretec.Id, 
                                                                                                    () => atendimentoElretec.Empresa.Id, 
                                                                                                    () => atendimentoElretec.Operacao.Id,
                                                                                                    () => atendimentoElretec.Observacoes, 
                                                                                                    () => atendimentoElretec.Cliente.Id, 
                                                                                                    () => atendimentoElretec.Cliente.Pessoa.Id),
                                                                    criteria: DetachedCriteria.New<AtendimentoVO>(a => a.Comanda.Id == comanda.Id
                                                                                                                    && a.Empresa.Id == comanda.Empresa.Id
                                                                                                                    && a.Estado == AtendimentoEstadoEnum.Aberto));
            // A null result means no open attendance exists for this comanda.
            if (atendimentoElretec != null)
            {
                return atendimentoElretec;
            }
            else
            {
                ClienteVW clienteVW = GetClienteConsumidor(em, comanda.Empresa);

                // The new attendance is created with the company's consumer customer as its
                // client.
                return GravarNovoAtendimento(em, comanda.Empresa, usuario, clienteVW, vendedor);
            }
        }

        /// <summary>
        /// Returns the customer view the sale should use. It is a registered customer only when
        /// full data is given and IsCadastrarAtualizarCliente is set. In every other case it is the
        /// company's consumer customer, sometimes with a separate identification record written to
        /// the attendance.
        /// </summary>
        public static ClienteVW GetClienteIdentificacao(IEntityManager em, AtendimentoVO atendimentoElretec, 
                                                                  VendaIdentificaConsumidorVO identificaConsumidorPdv)
        {
           
            // A missing or unloaded identification, or a CpfCnpj that fails ValidarCnpjCpf, falls
            // back to the consumer customer without writing anything.
            if(identificaConsumidorPdv is null || !identificaConsumidorPdv.IsLoaded || !ValidatorHelper.ValidarCnpjCpf(identificaConsumidorPdv.CpfCnpj)) {
                return GetClienteConsumidor(em, atendimentoElretec.Empresa);
            }

            // Full data means CpfCnpj, name, address, CEP and district are all non-empty and
            // MunicipioId is neither null nor zero. Numero, phone and email are not required.
            bool temDadosCliente = !string.IsNullOrEmpty(identificaConsumidorPdv.CpfCnpj) && !string.IsNullOrEmpty(identificaConsumidorPdv.NomeRazao)
                                && !string.IsNullOrEmpty(identificaConsumidorPdv.Endereco)
                                && !string.IsNullOrEmpty(identificaConsumidorPdv.Cep)
                                && !string.IsNullOrEmpty(identificaConsumidorPdv.Bairro)
                                && !(identificaConsumidorPdv.MunicipioId is null || identificaConsumidorPdv.MunicipioId == 0);
            // True whenever a document is present, even without the other fields. Example: a valid
            // CPF with no address gives temDadosCliente false but this true, which leads to the
            // final branch.
            bool temDadosValidosParaCliente = temDadosCliente || !string.IsNullOrEmpty(identificaConsumidorPdv.CpfCnpj);

            // **..se não informou dados consumidor..**
            if (!temDadosValidosParaCliente)
            {
                return GetClienteConsumidor(em, atendimentoElretec.Empresa);
            }
            else if (temDadosCliente && identificaConsumidorPdv.IsCadastrarAtualizarCliente) // **..se informou dados consumidor cadastrar ou atualizar o cliente..**
            {
                // The operator recorded for the customer registration comes from the attendance's
                // operation, so Operacao.Usuario must be available on atendimentoElretec.
                UsuarioVO usuarioOperador = atendimentoElretec.Operacao.Usuario;

                AtendimentoIdentificaConsumidor  atendimentoIdentificaConsumidor = new AtendimentoIdentificaConsumidor()
                {
                    ClienteId = identificaConsumidorPdv.ClienteId,
                    CpfCnpj = identificaConsumidorPdv.CpfCnpj,
                    NomeRazao = identificaConsumidorPdv.NomeRazao,
                    RgIe = identificaConsumidorPdv.RgIe,
                    IeProdutor = identificaConsumidorPdv.IeProdutor,
                    Endereco = identificaConsumidorPdv.Endereco,
                    Cep = identificaConsumidorPdv.Cep,
                    Numero = identificaConsumidorPdv.Numero,
                    Bairro = identificaConsumidorPdv.Bairro,
                    MunicipioId = identificaConsumidorPdv.MunicipioId,
                    Email = identificaConsumidorPdv.Email,
                    Fone = identificaConsumidorPdv.Fone,
                };

                // Finds or registers the customer from the copied identification fields. ClienteId
                // is passed through so an existing customer can be matched.
                PelnoDex.Domain.Entities.Cadastro.Cliente.ClienteVO clienteElretec = CadastrarClienteSeNaoExistir(em, atendimentoElretec, atendimentoIdentificaConsumidor, usuarioOperador);

                // When no customer comes back, the consumer customer is used instead.
                if (clienteElretec == null)
                {
                    return GetClienteConsumidor(em, atendimentoElretec.Empresa);
                }

                // Reloads the customer as a view by its id. Id must have a value here, or .Value
                // throws.
                return GetCliente(em, clienteElretec.Id.Value);
            }
            else
            {
                // The lifted comparison is false for a null MunicipioId, so null and non-positive
                // ids both give a null municipality.
                MunicipioVO municipioElretec = identificaConsumidorPdv.MunicipioId > 0 ? GetMunicipio(em, identificaConsumidorPdv.MunicipioId.Value) : null;

                // Fills in a name only when there is no full data and no name was given. The name
                // is written onto the caller's identification object, and the literal is used when
                // the consumer has no person name.
                if (!temDadosCliente && string.IsNullOrEmpty(identificaConsumidorPdv.NomeRazao)) 
                {
                    ClienteVW clienteVW = GetClienteConsumidor(em, atendimentoElretec.Empresa);
                    identificaConsumidorPdv.NomeRazao = clienteVW?.Pessoa?.NomeRazao ?? "Cliente Consumidor";
                }

                AtendimentoIdentificacaoConsumidorVO identificaConsumidorElretec = new AtendimentoIdentificacaoConsumidorVO();

                // Removes this attendance's earlier identification rows before the new one is
                // generated, so repeated identification replaces the earlier data instead of
                // adding to it.
                em.Delete(identificaConsumidorElretec, DetachedCriteria.New<AtendimentoIdentificacaoConsumidorVO>(a => a.Atendimento.Id == atendimentoElretec.Id
                                                                                                            && a.Atendimento.Empresa.Id == atendimentoElretec.Empresa.Id)
                                                                                                                            );

                // **..gerar os dados de identificação consumidor do atendimento
                GerarAtendimentoIdentificacaoConsumidor(em, atendimentoElretec, identificaConsumidorPdv.NomeRazao, identificaConsumidorPdv.CpfCnpj,
                                                identificaConsumidorPdv.RgIe, identificaConsumidorPdv.IeProdutor, identificaConsumidorPdv.Endereco, identificaConsumidorPdv.Numero, 
                                                identificaConsumidorPdv.Bairro, identificaConsumidorPdv.Cep,
                                                identificaConsumidorPdv.Fone, identificaConsumidorPdv.Email, municipioElretec);

                // The identification stays as its own record on the attendance, while the sale's
                // customer remains the consumer customer.
                return GetClienteConsumidor(em, atendimentoElretec.Empresa);
            }
        }

        /// <summary>
        /// Gets or opens the comanda's attendance, registers the identified customer if needed, and
        /// saves client, comanda and observations on it. The seller and operator are rebuilt from
        /// their ids, and the operator is also credited with any registration.
        /// </summary>
        public static AtendimentoVO IdentificarConsumidorAtendimento(IEntityManager em, double vendedorId, double operadorId, ComandaVO comandaElretec, 
                                                                    AtendimentoIdentificaConsumidor atendimentoIdentificaConsumidor)
        {
            VendedorVO vendedorElretec = NewVendedorLoaded(vendedorId);
            UsuarioVO operadorElretec = NewUsuarioLoaded(operadorId);
            AtendimentoVO atendimentoElretec = GetOrNewAtendimento(em, comandaElretec, operadorElretec, vendedorElretec);

            PelnoDex.Domain.Entities.Cadastro.Cliente.ClienteVO clienteElretec = CadastrarClienteSeNaoExistir(em, atendimentoElretec, 
                                                                                atendimentoIdentificaConsumidor, operadorElretec);

            // Whatever CadastrarClienteSeNaoExistir returns is assigned directly as the client.
            atendimentoElretec.Cliente = clienteElretec;
            atendimentoElretec.Comanda = comandaElretec;

            // Only the delivery subtype carries an observation. For other kinds, Observacoes keeps
            // the value already on the attendance and is saved back as it is.
            if (atendimentoIdentificaConsumidor is AtendimentoIdentificaConsumidorDelivery dadosConsumidorDelivery)
            {
                atendimentoElretec.Observacoes = dadosConsumidorDelivery.Observacao;
            }

            // Only client, comanda and observations are written, so other attendance columns are
            // left as they are.
            em.Save(atendimentoElretec, () => atendimentoElretec.Cliente, () => atendimentoElretec.Comanda, () => atendimentoElretec.Observacoes);

            return atendimentoElretec;
        }



        /// <summary>
        /// Looks up the sale of an attendance by company id and attendance id. When expressions is
        /// null, a default column list is used.
        /// </summary>
        public static VendaVO GetVenda(IEntityManager em, int empresaId, double atendimentoId, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            VendaVO vendaElretec = new VendaVO();
            // empresaId is cast to Double to compare with the Double ids. The company must match
            // on both the sale and its attendance.
            vendaElretec = EntityUtils.GetEntityByCriteria(em, vendaElretec,
                                                        expressions: expressions = expressions ?? ExpressionList.New(() => vendaElretec.Id, () => vendaElretec.Data, () => vendaElretec.DataHora, () => vendaElretec.Empresa.Id,
                                                                                                                     () => vendaElretec.Atendimento.Id, () => vendaElretec.Operacao.Id, () => vendaElretec.Estado),

                                                        criteria: DetachedCriteria.New<VendaVO>(a => a.Empresa.Id == (Double)empresaId 
                                                                                                        && a.Atendimento.Empresa.Id == (Double)empresaId
                                                                                                        && a.Atendimento.Id == atendimentoId));

            return vendaElretec;
        }

        /// <summary>
        /// Same lookup as GetVenda, but it takes its keys from the attendance entity. Empresa and
        /// Operacao with its Empresa must be set on atendimentoElretec, since the criteria read
        /// their Ids.
        /// </summary>
        public static VendaVO GetVendaByAtendimento(IEntityManager em, AtendimentoVO atendimentoElretec, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            VendaVO vendaElretec = new VendaVO();
            // The sale must belong to this attendance and also to its operation and their
            // companies. An attendance with a different operation id does not match.
            vendaElretec = EntityUtils.GetEntityByCriteria(em, vendaElretec,
                                                        expressions: expressions = expressions ?? ExpressionList.New(() => vendaElretec.Id, () => vendaElretec.Data, () => vendaElretec.DataHora, () => vendaElretec.Empresa.Id,
                                                                                                                     () => vendaElretec.Atendimento.Id, () => vendaElretec.Operacao.Id, () => vendaElretec.Estado),

                                                        criteria: DetachedCriteria.New<VendaVO>(a => a.Atendimento.Id == atendimentoElretec.Id
                                                                                                        && a.Atendimento.Empresa.Id == atendimentoElretec.Empresa.Id
                                                                                                        && a.Atendimento.Operacao.Id == atendimentoElretec.Operacao.Id
                                                                                                        && a.Atendimento.Operacao.Empresa.Id == atendimentoElretec.Operacao.Empresa.Id));
            // The result may be null when nothing matches, the same case GetOrNewAtendimento tests
            // for.
            return vendaElretec;
        }

        /// <summary>
        /// Reads the ECF record of a sale by the sale id and the sale's company, so venda.Empresa
        /// must be set.
        /// </summary>
        public static VendaEcfVO GetVendaEcfByVenda(IEntityManager em, VendaVO venda, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            VendaEcfVO vendaEcfElretec = new VendaEcfVO();
            // When no expressions are given, id, dates, company, operation and state are loaded.
            vendaEcfElretec = EntityUtils.GetEntityByCriteria(em, vendaEcfElretec, expressions: expressions = expressions ?? ExpressionList.New(() => vendaEcfElretec.Id,
                                                                  () => vendaEcfElretec.Data, () => vendaEcfElretec.DataHora, () => vendaEcfElretec.Id, () => vendaEcfElretec.Empresa.Id,
                                                                  () => vendaEcfElretec.Operacao.Id, () => vendaEcfElretec.Estado),
                                                           criteria: DetachedCriteria.New<VendaEcfVO>(a => a.Venda.Id == venda.Id 
                                                            && a.Venda.Empresa.Id == venda.Empresa.Id));

            return vendaEcfElretec;
        }

        /// <summary>
        /// Reads the promotion movement tied to a sale, matched by the sale id and the sale's
        /// company.
        /// </summary>
        public static PromocaoScanntechMovimentoVO GetPromocaoScanntechMovimento(IEntityManager em, VendaVO venda, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            PromocaoScanntechMovimentoVO scanntechMovimento = new PromocaoScanntechMovimentoVO();
            // The default expression list names the entity itself plus Venda.Id rather than
            // individual columns.
            scanntechMovimento = EntityUtils.GetEntityByCriteria(em, scanntechMovimento,
                                                                 expressions: expressions = expressions ?? ExpressionList.New(() => scanntechMovimento, () => scanntechMovimento.Venda.Id),
                                                                 criteria: DetachedCriteria.New<PromocaoScanntechMovimentoVO>(a => a.Venda.Id ==  venda.Id 
                                                                 && a.Venda.Empresa.Id == venda.Empresa.Id));
            return scanntechMovimento;
        }

        /// <summary>
        /// The kitchen slips of a sent order, recorded for its user; false when nothing may be
        /// printed.
        /// </summary>
        private static bool ImprimirComandaConfirmacaoPedido(IEntityManager em, AtendimentoMesaPedidoVO atendimentoMesaPedido)
        {
            // The slips are recorded for the user who placed the order, and the out value becomes
            // the method's result.
            GourmetBusiness.GravarImpressaoComanda(em, atendimentoMesaPedido.Usuario, atendimentoMesaPedido, ImpressaoComandaTipoEnum.Novo, out bool canPrint);
            return canPrint;
        }

        /// <summary>
        /// The cancellation slip of an order, recorded for the user who cancelled it.
        /// </summary>
        private static void ImprimirComandaCancelamentoPedido(IEntityManager em, AtendimentoMesaPedidoVO atendimentoMesaPedido)
        {
            // The cancellation slip's canPrint result is discarded, so cancellation never depends
            // on whether something can be printed.
            GourmetBusiness.GravarImpressaoComanda(em, atendimentoMesaPedido.UsuarioCancelamento, atendimentoMesaPedido, ImpressaoComandaTipoEnum.ComandaCancelada, out _);
        }

    }

}
