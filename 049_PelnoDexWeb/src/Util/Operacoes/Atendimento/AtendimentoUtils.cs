/*
 * Turns a finished atendimento into a sale and posts its payments, and checks stock, payment
 * totals and client standing before that happens. FinalizarPedidoVenda, FinalizarNotaFiscal and
 * FinalizarNotaFiscalConsumidor each open their own entity manager and transaction and call
 * FinalizarFaturamentoPreVenda. That method checks the open register and the totals, creates the
 * sale through GerarVenda, then posts each unprocessed faturamento line through VendaBusiness
 * according to its payment type. Each caller then adds its own document step (an order message, a
 * nota fiscal or an NFC-e), commits, and may open a delivery tab in the page. Most validations
 * come in pairs: the overload without an entity manager wraps the one that takes it in a
 * transaction of its own.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Veltatec.Serialization.Utils;
using PelnoDex.Business.Arguments;
using PelnoDex.Business.Cadastros.Cliente;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Business.Operacoes.Atendimento.Entrega;
using PelnoDex.Business.Operacoes.Cliente;
using PelnoDex.Business.Operacoes.Financeiro.ContaBancaria;
using PelnoDex.Business.Operacoes.Financeiro.Credito;
using PelnoDex.Business.Operacoes.Financeiro.Registradora;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Business.Operacoes.RetirarItem;
using PelnoDex.Business.Operacoes.Supervisao;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Business.Preferencias.Empresa.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Atendimento.Entrega;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Domain.Entities.Operacao.Supervisao;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Entities.Sistema.Usuario;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Domain.Enums.Sistema;
using PelnoDex.Web.Gui.Controls.Operacao.Supervisao;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Relatorios.Operacoes.Atendimento;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using System;
using System.Collections.Generic;

namespace PelnoDex.Web.Util.Operacoes.Atendimento
{
    /// <summary>
    /// Holds no fields, so every member depends only on its arguments, the entity managers it opens
    /// or receives, and the database.
    /// </summary>
    public static class AtendimentoUtils
    {
        #region Finalizar Venda
        
        /// <summary>
        /// Finaliza o faturamento por PreVenda
        /// </summary>
        public static VendaVO FinalizarPedidoVenda(AtendimentoVO atendimento, EmpresaVW empresa, UsuarioVO usuario, String tabId, String serverMapPath, System.Web.UI.Page page, ref Boolean isEntrega, PreVendaVO preVenda = null)
        {
            // Asks for the company's Id and legal name to be filled before the transaction opens;
            // this same instance is later handed to the order message, the e-mail and the delivery
            // generation.
            empresa = EntityUtils.FillEntity(empresa, () => empresa.Id, () => empresa.PessoaJuridica.Pessoa.NomeRazao);

            VendaVO vendaVO = null;

            // The using block disposes the manager on every exit path, including the rethrow in
            // the catch below.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
            {
                try
                {
                    // The first transaction covers the sale, its financial postings and the order
                    // message, so a failure in any of them rolls all of them back.
                    em.BeginTransaction();

                    // Throws if the register is missing or closed, the payment total is short, or
                    // the atendimento is in the wrong state; nothing is saved in that case.
                    vendaVO = FinalizarFaturamentoPreVenda(em, atendimento, usuario, preVenda);

                    ClienteVW clienteVW = new ClienteVW();
                    // Loads only the client fields the order message needs: Id, name, phone and
                    // e-mail.
                    clienteVW = ClienteBusiness.GetClienteVW(em, vendaVO.Atendimento.Cliente,
                        ExpressionList.New(() => clienteVW.Id,
                        () => clienteVW.Pessoa.NomeRazao,
                        () => clienteVW.Fone.Fone,
                        () => clienteVW.Email.Email
                    ));

                    VendaBusiness.SendMensagemPedidoVenda(em, empresa, clienteVW, vendaVO);

                    // Commits before the e-mail and pickup steps, so the sale and its postings
                    // stay saved even if the second transaction fails and is rolled back.
                    em.CommitTransaction();

                    em.BeginTransaction();

                    // The order e-mail is sent inside the second transaction, together with the
                    // optional pickup record.
                    VendaReportUtils.EnviarPedidoVendaEmail(serverMapPath, em, vendaVO, usuario, empresa);
                    // The pickup record is created only when the atendimento is marked
                    // IsRetirarItem; in this method the client is not checked first.
                    if (atendimento.IsRetirarItem)
                        RetirarItemBusiness.GerarRetirada(em, vendaVO, usuario);

                    em.CommitTransaction();

                    // Runs after both commits and takes no entity manager, so the delivery is
                    // handled apart from the sale's transactions; a null result means no delivery
                    // is needed.
                    EntregaVO entregaVO = EntregaBusiness.GerarEntregaPorVenda(vendaVO, usuario, empresa);

                    if (entregaVO != null)
                    {
                        // Every value except TabId goes through EncryptUtils. TabId is prefixed
                        // with "parent." so that the new tab refers to the caller's tab.
                        // ImpressaoPrimaryKey carries the sale key and VendaEstado is Pedido, both
                        // passed as integer strings.
                        QueryStringArray actionsEntrega = QueryStringArray.New(
                           QueryString.New("TabId", "parent." + tabId)
                           , QueryString.New("EntregaPrimaryKey", EncryptUtils.Encrypt(entregaVO.PrimaryKey))
                           , QueryString.New("OperacaoTipo", EncryptUtils.Encrypt(Convert.ToInt32(OperacaoTipoEnum.Editar).FormatInteger()))
                           , QueryString.New("ImpressaoPrimaryKey", EncryptUtils.Encrypt(vendaVO.PrimaryKey))
                           , QueryString.New("VendaEstado", EncryptUtils.Encrypt(Convert.ToInt32(VendaEstadoEnum.Pedido).FormatInteger()))
                       );

                        // Opens a tab with the fixed id "novaEntrega" on the delivery form, in
                        // edit mode for the delivery just created.
                        ControlUtils.ShowTabCadOperacao(tabId, "novaEntrega", "Nova Entrega", page, actionsEntrega.Url("~/Operacoes/Atendimento/Entrega/FrmEntregaOperacao.aspx"));

                        // This is the only place the flag is set, and only to true; when no
                        // delivery is created, the caller's value is left as it was.
                        isEntrega = true;
                    }
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }

            // Returns the sale whether or not a delivery tab was opened, unlike the two nota
            // fiscal variants.
            return vendaVO;
        }

        /// <summary>
        /// Finaliza o faturamento por PreVenda
        /// Emite NFe
        /// </summary>
        public static VendaVO FinalizarNotaFiscal(AtendimentoVO atendimento, EmpresaVW empresa, UsuarioVO usuario, EfdCfopVO cfop, String tabId, System.Web.UI.Page page, ref Boolean isEntrega, PreVendaVO preVenda = null)
        {
            // Unlike FinalizarPedidoVenda, this method does not fill empresa before use; the
            // company instance is used only for delivery generation.
            VendaVO vendaVO = null;

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    // Creates the sale and posts its payments inside the same transaction that
                    // will hold the nota fiscal.
                    vendaVO = FinalizarFaturamentoPreVenda(em, atendimento, usuario, preVenda);

                    // Builds the nota fiscal from the sale, its client and the chosen CFOP; it is
                    // saved further down, after any pickup adjustment.
                    NotaFiscalPropriaVO notaFiscalPropriaVO = VendaBusiness.GerarNotaFiscalPropria(em, usuario, vendaVO, vendaVO.Atendimento.Cliente, null, null, cfop);

                    ClienteVW clienteVW = new ClienteVW();
                    // Only the Id of the company's generic consumer client is loaded, because it
                    // is used for nothing but the comparison below.
                    clienteVW = PreferenciaEmpresaClienteBusiness.GetClienteConsumidorGeral(em, vendaVO.Empresa, ExpressionList.New(() => clienteVW.Id), false);
                    if (atendimento.IsRetirarItem)
                    {
                        // A pickup needs an identified client. If the sale belongs to the generic
                        // consumer, this throws and the catch rolls back the sale, its postings
                        // and the nota together.
                        if (vendaVO.Atendimento.Cliente.Id == clienteVW.Id)
                            throw new Exception("Não é possível finalizar como À Retirar sem um cliente registrado.");
                        else
                        {
                            // The nota is adapted for the pickup before it is saved, so the save
                            // below persists those changes.
                            RetirarItemBusiness.AdaptarNotaFiscalFaturamento(em, notaFiscalPropriaVO);

                            RetirarItemBusiness.GerarRetirada(em, vendaVO, usuario);
                        }
                    }

                    // Saved on both paths, with or without a pickup, before the single commit.
                    em.Save(notaFiscalPropriaVO);

                    // One commit covers the sale, its financial postings, the pickup record and
                    // the nota.
                    em.CommitTransaction();

                    // Generated after the commit and outside em, as in the other finishing
                    // methods.
                    EntregaVO entregaVO = EntregaBusiness.GerarEntregaPorVenda(vendaVO, usuario, empresa);

                    if (entregaVO != null)
                    {
                        QueryStringArray actionsEntrega = QueryStringArray.New(
                           QueryString.New("TabId", "parent." + tabId)
                           , QueryString.New("EntregaPrimaryKey", EncryptUtils.Encrypt(entregaVO.PrimaryKey))
                           , QueryString.New("OperacaoTipo", EncryptUtils.Encrypt(Convert.ToInt32(OperacaoTipoEnum.Editar).FormatInteger()))
                           , QueryString.New("ImpressaoPrimaryKey", EncryptUtils.Encrypt(notaFiscalPropriaVO.PrimaryKey))
                           , QueryString.New("VendaEstado", EncryptUtils.Encrypt(Convert.ToInt32(VendaEstadoEnum.FechadoNaoImpresso).FormatInteger()))
                       );

                        ControlUtils.ShowTabCadOperacao(tabId, "novaEntrega", "Nova Entrega", page, actionsEntrega.Url("~/Operacoes/Atendimento/Entrega/FrmEntregaOperacao.aspx"));

                        isEntrega = true;
                    }
                    else return vendaVO;
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }

            return null;
        }

        /// <summary>
        /// Finaliza o faturamento por PreVenda
        /// Emite NFe Consumidor
        /// </summary>
        public static VendaVO FinalizarNotaFiscalConsumidor(AtendimentoVO atendimento, EmpresaVW empresa, UsuarioVO usuario, EfdCfopVO cfop, String tabId, String serverMapPath, System.Web.UI.Page page, ref Boolean isEntrega, PreVendaVO preVenda = null)
        {
            // Follows the same pattern as FinalizarNotaFiscal, but sends the NFC-e straight away,
            // and its outcome decides which messages are shown and whether e-mails go out.
            VendaVO vendaVO = null;

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    vendaVO = FinalizarFaturamentoPreVenda(em, atendimento, usuario, preVenda);

                    // Builds the consumer nota from the sale, its client and the CFOP, then saves
                    // it at once.
                    NotaFiscalPropriaVO notaFiscalPropriaVO = VendaBusiness.GerarNotaFiscalConsumidor(em, usuario, vendaVO, vendaVO.Atendimento.Cliente, cfop);
                    em.Save(notaFiscalPropriaVO);

                    // Pushes pending writes to the database without committing, so the sale and
                    // nota rows exist during generation and sending while they can still be rolled
                    // back.
                    em.FlushTransaction();

                    String serverMapPathSpace = serverMapPath;

                    // Any error while generating, signing or sending is shown to the user and
                    // swallowed, so the sale is still committed; the result is judged afterwards
                    // by NumeroProtocolo.
                    try
                    {
                        NotaFiscalPropriaBusiness.GerarAssinarEnviar(em,  serverMapPathSpace, notaFiscalPropriaVO);
                    }
                    catch (Exception ex)
                    {
                        ControlUtils.ShowApplicationError(ex.Message);
                    }

                    // A non-empty protocol number marks the nota as accepted. Only then are
                    // e-mails and the client message sent, and they are sent before the commit, so
                    // a failure in any of them rolls back the whole sale.
                    if (!StringUtils.IsEmpty(notaFiscalPropriaVO.NumeroProtocolo))
                    {
                        NotaFiscalPropriaBusiness.EnviarNFeEmail(em, usuario, serverMapPathSpace, notaFiscalPropriaVO, true);
                        NotaFiscalPropriaBusiness.EnviarNFeEmailContador(em, usuario, serverMapPathSpace, notaFiscalPropriaVO);
                        ClienteVW clienteVW = ClienteBusiness.GetClienteVW(em, vendaVO.Atendimento.Cliente);
                        // Reloads the company together with its legal person for the consumer
                        // message.
                        empresa = EntityUtils.GetEntityByCriteria(em, empresa,
                            ExpressionList.New(() => empresa.PessoaJuridica.Pessoa),
                            DetachedCriteria.New(() => empresa.Id == empresa.Id));

                        VendaBusiness.SendMensagemNotaFiscalConsumidor(em, empresa, clienteVW, notaFiscalPropriaVO);

                        // Commit for the accepted case; the success box shows the Motivo returned
                        // for the nota.
                        em.CommitTransaction();
						
						ControlUtils.ShowMessageBox(String.Format("Nota fiscal emitida com sucesso.\nMotivo:\n{0}", notaFiscalPropriaVO.Motivo));
                    }
                    else { 
                        // Commits even though no protocol was obtained, so the sale and the unsent
                        // nota are kept; the message tells the user to resend it from the nota
                        // fiscal menu.
                        em.CommitTransaction();
						ControlUtils.ShowMessageBox(String.Format("Nota fiscal não enviada, tente novamente através do menu de notas fiscais próprias.\nMotivo: {0}", notaFiscalPropriaVO.Motivo));
					}

                    // Reached after either commit, so a delivery is created whether or not the
                    // nota was accepted.
                    EntregaVO entregaVO = EntregaBusiness.GerarEntregaPorVenda(vendaVO, usuario, empresa);

                    if (entregaVO != null)
                    {
                        QueryStringArray actionsEntrega = QueryStringArray.New(
                           QueryString.New("TabId", "parent." + tabId)
                           , QueryString.New("EntregaPrimaryKey", EncryptUtils.Encrypt(entregaVO.PrimaryKey))
                           , QueryString.New("OperacaoTipo", EncryptUtils.Encrypt(Convert.ToInt32(OperacaoTipoEnum.Editar).FormatInteger()))
                           , QueryString.New("ImpressaoPrimaryKey", EncryptUtils.Encrypt(vendaVO.PrimaryKey))
                           , QueryString.New("VendaEstado", EncryptUtils.Encrypt(Convert.ToInt32(VendaEstadoEnum.Pedido).FormatInteger()))
                       );

                        ControlUtils.ShowTabCadOperacao(tabId, "novaEntrega", "Nova Entrega", page, actionsEntrega.Url("~/Operacoes/Atendimento/Entrega/FrmEntregaOperacao.aspx"));

                        isEntrega = true;
                    }
                    else
                    {
                        // The protocol notification appears only when no delivery tab opens; the
                        // method then returns the sale, while the delivery path falls through to
                        // the null below.
                        if (!StringUtils.IsEmpty(notaFiscalPropriaVO.NumeroProtocolo))
                            ControlUtils.ShowNotification("NFCe Protocolada", Ext.Net.Icon.TelephoneAuthentication, 3500);
                        return vendaVO;
                    }
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }

            return null;
        }

        /// <summary>
        /// Finaliza o faturamento por PreVenda
        /// Gera os financeiros através do faturamento da prévenda
        /// </summary>
        public static VendaVO FinalizarFaturamentoPreVenda(IEntityManager em, AtendimentoVO atendimento, UsuarioVO usuario, PreVendaVO preVenda = null)
        {
            // Runs inside the caller's open transaction and never commits or rolls back itself; on
            // failure the caller must roll back.
            try
            {
                // The default register for this company and user must exist; otherwise the method
                // stops before anything is written.
                FinanceiroRegistradoraVO registradoraVO = RegistradoraBusiness.GetRegistradoraPadrao(em, atendimento.Empresa, usuario);
                if (registradoraVO == null)
                    throw new Exception("Este usuário não possui registradora.");

                // That register must also have an open session, which is attached to the sale and
                // to every posting below.
                RegistradoraAberturaVO regAberturaVO = RegistradoraBusiness.GetRegistradoraAbertura(em, registradoraVO);
                if (regAberturaVO == null)
                    throw new Exception("Não há nenhuma registradora aberta para este usuário.");

                // The new instance only serves as the target of the property expressions; the data
                // itself is filled into the atendimento that was passed in.
                AtendimentoVO atendimentoVO = new AtendimentoVO();

                // Reloads the atendimento with the fields used by validation, sale creation and
                // the postings, including its state, totals, seller, deliverer and the full client
                // record.
                atendimento = EntityUtils.FillEntity(atendimento, em,
                    () => atendimentoVO.Id,
                    () => atendimentoVO.Empresa.Id,
                    () => atendimentoVO.Vendedor.Id,
                    () => atendimentoVO.Vendedor.PessoaFisica.Pessoa.Id,
                    () => atendimentoVO.Vendedor.PessoaFisica.Pessoa.NomeRazao,
                    () => atendimentoVO.Comprador,
                    () => atendimentoVO.Observacoes,
                    () => atendimentoVO.Estado,
                    () => atendimentoVO.ValorTotalBruto,
                    () => atendimentoVO.ValorTotalLiquido,
                    () => atendimentoVO.DescontoProdutoValor,
                    () => atendimentoVO.AcrescimoProdutoValor,
                    () => atendimentoVO.DescontoValor,
                    () => atendimentoVO.DescontoProdutoPercentual,
                    () => atendimentoVO.AcrescimoProdutoPercentual,
                    () => atendimentoVO.Operacao.Id,
                    () => atendimentoVO.IsRetirarItem,
                    () => atendimentoVO.Entregador.Id,
                    () => atendimentoVO.Entregador.PessoaFisica.Pessoa.NomeRazao,
                    () => atendimentoVO.Veiculo,

                    () => atendimentoVO.Cliente.Id,
                    () => atendimentoVO.Cliente.Conceito.Id,
                    () => atendimentoVO.Cliente.Conceito.Descricao,
                    () => atendimentoVO.Cliente.DiaVencimento,
                    () => atendimentoVO.Cliente.DiasTolerancia,
                    () => atendimentoVO.Cliente.Inativo,
                    () => atendimentoVO.Cliente.Observacao,
                    () => atendimentoVO.Cliente.Pessoa.Id,
                    () => atendimentoVO.Cliente.Pessoa.ApelidoFantasia,
                    () => atendimentoVO.Cliente.Pessoa.CpfCnpj,
                    () => atendimentoVO.Cliente.Pessoa.DataAlteracao,
                    () => atendimentoVO.Cliente.Pessoa.DataInclusao,
                    () => atendimentoVO.Cliente.Pessoa.IeProdutor,
                    () => atendimentoVO.Cliente.Pessoa.NomeRazao,
                    () => atendimentoVO.Cliente.Pessoa.RgIe,
                    () => atendimentoVO.Cliente.Pessoa.SituacaoReceita,
                    () => atendimentoVO.Cliente.Pessoa.TipoPessoa,
                    () => atendimentoVO.Cliente.Regiao.Id,
                    () => atendimentoVO.Cliente.Regiao.Descricao,
                    () => atendimentoVO.Cliente.Rota.Id,
                    () => atendimentoVO.Cliente.Rota.Descricao,
                    () => atendimentoVO.Cliente.Segmento.Id,
                    () => atendimentoVO.Cliente.Segmento.Descricao,
                    () => atendimentoVO.Cliente.Tipo.Id,
                    () => atendimentoVO.Cliente.Tipo.Descricao);

                // Throws when the amount already entered is below ValorTotalLiquido. An amount
                // above it passes here: with a total of 100, entries of 95 fail, while entries of
                // 100 or 120 pass.
                ValidaFaturamento(atendimento);

                // Only a reference is taken here; it is replaced further down by a reload with the
                // company's tax identifiers.
                EmpresaVO empresaVO = atendimento.Empresa;

                // Every posting below is tagged with the Venda origin.
                TipoOperacaoFinanceiraEnum tipoOperacaoProdutoEnum = TipoOperacaoFinanceiraEnum.Venda;

                // Links the pre-sale to the freshly filled atendimento, so that the sale and the
                // pre-sale point to the same instance.
                if (preVenda != null)
                    preVenda.Atendimento = atendimento;

                // Checks the pre-sale and atendimento states, saves the sale and closes both
                // documents; it must run before the postings, which reference the sale and its
                // operation.
                VendaVO venda = GerarVenda(em, usuario, atendimento, preVenda, regAberturaVO);

                AtendimentoFaturamentoVO atVO = new AtendimentoFaturamentoVO();
                // Only lines with IsGerado false are read. Each processed line is flagged below,
                // so running this again for the same atendimento does not post a line twice.
                IList<AtendimentoFaturamentoVO> atendimentoFaturamentoList = em.GetAllList(atVO,
                    ExpressionList.New(() => atVO.Id,
                    () => atVO.Atendimento.Id,
                    () => atVO.Atendimento.Empresa.Id,
                    () => atVO.Banco.Id,
                    () => atVO.Agencia,
                    () => atVO.CpfCnpjEmitente,
                    () => atVO.Emitente,
                    () => atVO.Fone,
                    () => atVO.FormaPagamento.Id,
                    () => atVO.FormaPagamento.Carencia,
                    () => atVO.FormaPagamento.Compra,
                    () => atVO.FormaPagamento.Venda,
                    () => atVO.FormaPagamento.IsCentralCredito,
                    () => atVO.FormaPagamento.Mensal,
                    () => atVO.FormaPagamento.UsaMaxParcelas,
                    () => atVO.FormaPagamento.ValorMinimoParcela,
                    () => atVO.FormaPagamento.CentroCusto.Id,
                    () => atVO.FormaPagamento.MeioPagamento.Id,
                    () => atVO.IsConfirmado,
                    () => atVO.IsCredito,
                    () => atVO.IsTEF,
                    () => atVO.NumeroAutorizacao,
                    () => atVO.NumeroConta,
                    () => atVO.NumeroDoc,
                    () => atVO.QtdParcelas,
                    () => atVO.RedeCartao.Id,
                    () => atVO.RedeCartao.TaxaCredito,
                    () => atVO.RedeCartao.TaxaDesconto,
                    () => atVO.Tipo,
                    () => atVO.ValorFatura,
                    () => atVO.ValorPago,
                    () => atVO.ValeControle,
                    () => atVO.ContaBancaria.Id),

                    DetachedCriteria.New(() => atVO.Atendimento.Id == atendimento.Id,
                                         () => atVO.Atendimento.Empresa.Id == atendimento.Empresa.Id,
                                         () => atVO.IsGerado == false));

                // The client is loaded once by the sale's client Id and shared by every posting
                // except cash.
                ClienteVW clienteVW = new ClienteVW();
                clienteVW = EntityUtils.GetEntityByCriteria(em, clienteVW,
                    ExpressionList.New(() => clienteVW.Id,
                    () => clienteVW.Conceito.Id,
                    () => clienteVW.Conceito.Descricao,
                    () => clienteVW.DiaVencimento,
                    () => clienteVW.DiasTolerancia,
                    () => clienteVW.Inativo,
                    () => clienteVW.Observacao,
                    () => clienteVW.Pessoa.Id,
                    () => clienteVW.Pessoa.ApelidoFantasia,
                    () => clienteVW.Pessoa.CpfCnpj,
                    () => clienteVW.Pessoa.DataAlteracao,
                    () => clienteVW.Pessoa.DataInclusao,
                    () => clienteVW.Pessoa.IeProdutor,
                    () => clienteVW.Pessoa.NomeRazao,
                    () => clienteVW.Pessoa.RgIe,
                    () => clienteVW.Pessoa.SituacaoReceita,
                    () => clienteVW.Pessoa.TipoPessoa,
                    () => clienteVW.Regiao.Id,
                    () => clienteVW.Regiao.Descricao,
                    () => clienteVW.Rota.Id,
                    () => clienteVW.Rota.Descricao,
                    () => clienteVW.Segmento.Id,
                    () => clienteVW.Segmento.Descricao,
                    () => clienteVW.Tipo.Id,
                    () => clienteVW.Tipo.Descricao),
                    DetachedCriteria.New(() => clienteVW.Id == venda.Atendimento.Cliente.Id));

                // Reloads the company with its legal name, trade name, registrations and person
                // type for the postings.
                empresaVO = EntityUtils.GetEntityByCriteria(em, empresaVO,
                    ExpressionList.New(() => empresaVO.Id,
                    () => empresaVO.PessoaJuridica.Pessoa.NomeRazao,
                    () => empresaVO.PessoaJuridica.Pessoa.ApelidoFantasia,
                    () => empresaVO.PessoaJuridica.Pessoa.RgIe,
                    () => empresaVO.PessoaJuridica.Pessoa.CpfCnpj,
                    () => empresaVO.PessoaJuridica.Pessoa.IndicadorIe,
                    () => empresaVO.PessoaJuridica.Pessoa.TipoPessoa),
                    DetachedCriteria.New(() => empresaVO.Id == venda.Atendimento.Empresa.Id));
                
                // Lines are posted in the order the query returns them, each one saved through the
                // same entity manager.
                foreach (AtendimentoFaturamentoVO atendimentoFaturamento in atendimentoFaturamentoList)
                {
                    // A fresh instance per line, used only as the expression target of the
                    // installment query in the instalment branch.
                    AtendimentoFaturamentoParcelaVO atendimentoFaturamentoParcelaVO = new AtendimentoFaturamentoParcelaVO();

                    // Cash goes to the open register, credit is consumed from the client balance
                    // with the company's credit cost centre, and a voucher from the balance of the
                    // voucher it names; none needs installments.
                    if (atendimentoFaturamento.Tipo == FaturamentoTipoEnum.Dinheiro)
                    {
                        // Cash and the instalment types other than Pix use the cost centre of the
                        // line's payment form.
                        FinanceiroCentroCustoVO centroCusto = atendimentoFaturamento.FormaPagamento.CentroCusto;
                        VendaBusiness.GerarFinanceiroRegistradora(em, new AtendimentoFaturamentoArgs()
                        {
                            Empresa = empresaVO,
                            Usuario = usuario,
                            AtendimentoFaturamento = atendimentoFaturamento,
                            CentroCusto = centroCusto,
                            RegistradoraAbertura = regAberturaVO,
                            TipoOrigem = tipoOperacaoProdutoEnum,
                            Venda = venda,
                            Operacao = venda.Operacao
                        });
                    }
                    else if (atendimentoFaturamento.Tipo == FaturamentoTipoEnum.Credito)
                    {
                        FinanceiroCentroCustoVO centroCusto = PreferenciaEmpresaAtendimentoBusiness.GetCentroCustoVendaCredito(em, empresaVO);
                        VendaBusiness.GerarFinanceiroCredito(em, new AtendimentoFaturamentoArgs()
                        {
                            Empresa = empresaVO,
                            Usuario = usuario,
                            AtendimentoFaturamento = atendimentoFaturamento,
                            CentroCusto = centroCusto,
                            RegistradoraAbertura = regAberturaVO,
                            TipoOrigem = tipoOperacaoProdutoEnum,
                            Venda = venda,
                            Operacao = venda.Operacao,
                            Cliente = clienteVW
                        });
                    }
                    else if (atendimentoFaturamento.Tipo == FaturamentoTipoEnum.Vale)
                    {
                        FinanceiroCentroCustoVO centroCusto = PreferenciaEmpresaAtendimentoBusiness.GetCentroCustoVendaVale(em, empresaVO);
                        VendaBusiness.GerarFinanceiroVale(em, new AtendimentoFaturamentoArgs()
                        {
                            Empresa = empresaVO,
                            Usuario = usuario,
                            AtendimentoFaturamento = atendimentoFaturamento,
                            CentroCusto = centroCusto,
                            RegistradoraAbertura = regAberturaVO,
                            TipoOrigem = tipoOperacaoProdutoEnum,
                            Venda = venda,
                            Operacao = venda.Operacao,
                            Cliente = clienteVW,
                            ValeControle = atendimentoFaturamento.ValeControle
                        });
                    }
                    else
                    {
                        // Installments are filtered by the line, its atendimento and its company,
                        // so the rows of another company's atendimento with the same Id are
                        // excluded.
                        IList<AtendimentoFaturamentoParcelaVO> atendimentoFaturamentoParcelaList = em.GetAllList(atendimentoFaturamentoParcelaVO,
                                  AtendimentoBusiness.AtedimentoFaturamentoParcelaExpressionList,
                                 DetachedCriteria.New(() => atendimentoFaturamentoParcelaVO.AtendimentoFaturamento.Id == atendimentoFaturamento.Id,
                                                      () => atendimentoFaturamentoParcelaVO.AtendimentoFaturamento.Atendimento.Id == atendimentoFaturamento.Atendimento.Id,
                                                      () => atendimentoFaturamentoParcelaVO.AtendimentoFaturamento.Atendimento.Empresa.Id == atendimentoFaturamento.Atendimento.Empresa.Id));

                        // Duplicata, card, cheque, boleto and Pix each have their own posting
                        // call; a line of any other type gets no posting but is still flagged as
                        // processed below.
                        if (atendimentoFaturamento.Tipo == FaturamentoTipoEnum.Duplicata)
                        {
                            FinanceiroCentroCustoVO centroCusto = atendimentoFaturamento.FormaPagamento.CentroCusto;
                            VendaBusiness.GerarFinanceiroDuplicata(em, new AtendimentoFaturamentoArgs()
                            {
                                Empresa = empresaVO,
                                Usuario = usuario,
                                AtendimentoFaturamento = atendimentoFaturamento,
                                CentroCusto = centroCusto,
                                RegistradoraAbertura = regAberturaVO,
                                TipoOrigem = tipoOperacaoProdutoEnum,
                                Venda = venda,
                                Operacao = venda.Operacao,
                                Cliente = clienteVW,
                                AtendimentoFaturamentoParcelaList = atendimentoFaturamentoParcelaList
                            });
                        }
                        else if (atendimentoFaturamento.Tipo == FaturamentoTipoEnum.Cartao)
                        {
                            FinanceiroCentroCustoVO centroCusto = atendimentoFaturamento.FormaPagamento.CentroCusto;
                            // Card postings also receive the card network, which carries its
                            // credit and discount rates.
                            VendaBusiness.GerarFinanceiroCartao(em, new AtendimentoFaturamentoArgs()
                            {
                                Empresa = empresaVO,
                                Usuario = usuario,
                                AtendimentoFaturamento = atendimentoFaturamento,
                                CentroCusto = centroCusto,
                                RegistradoraAbertura = regAberturaVO,
                                TipoOrigem = tipoOperacaoProdutoEnum,
                                Venda = venda,
                                Operacao = venda.Operacao,
                                Cliente = clienteVW,
                                AtendimentoFaturamentoParcelaList = atendimentoFaturamentoParcelaList,
                                RedeCartao = atendimentoFaturamento.RedeCartao
                            });
                        }
                        else if (atendimentoFaturamento.Tipo == FaturamentoTipoEnum.Cheque)
                        {
                            FinanceiroCentroCustoVO centroCusto = atendimentoFaturamento.FormaPagamento.CentroCusto;
                            VendaBusiness.GerarFinanceiroCheque(em, new AtendimentoFaturamentoArgs()
                            {
                                Empresa = empresaVO,
                                Usuario = usuario,
                                AtendimentoFaturamento = atendimentoFaturamento,
                                CentroCusto = centroCusto,
                                RegistradoraAbertura = regAberturaVO,
                                TipoOrigem = tipoOperacaoProdutoEnum,
                                Venda = venda,
                                Operacao = venda.Operacao,
                                Cliente = clienteVW,
                                AtendimentoFaturamentoParcelaList = atendimentoFaturamentoParcelaList
                            });
                        }
                        else if (atendimentoFaturamento.Tipo == FaturamentoTipoEnum.Boleto)
                        {
                            FinanceiroCentroCustoVO centroCusto = atendimentoFaturamento.FormaPagamento.CentroCusto;
                            // Boleto postings also receive the company's default assignor, read at
                            // the moment of posting.
                            VendaBusiness.GerarFinanceiroBoleto(em, new AtendimentoFaturamentoArgs()
                            {
                                Empresa = empresaVO,
                                Usuario = usuario,
                                AtendimentoFaturamento = atendimentoFaturamento,
                                CentroCusto = centroCusto,
                                RegistradoraAbertura = regAberturaVO,
                                TipoOrigem = tipoOperacaoProdutoEnum,
                                Venda = venda,
                                Operacao = venda.Operacao,
                                Cliente = clienteVW,
                                AtendimentoFaturamentoParcelaList = atendimentoFaturamentoParcelaList,
                                Cedente = PreferenciaEmpresaFinanceiroBusiness.GetCedentePadrao(em, empresaVO, false)
                            });
                        }
                        else if (atendimentoFaturamento.Tipo == FaturamentoTipoEnum.Pix)
                        {
                            // Pix takes its cost centre from the company preference rather than
                            // from the payment form.
                            FinanceiroCentroCustoVO centroCusto = PreferenciaEmpresaAtendimentoBusiness.GetCentroCustoVendaPix(em, empresaVO);
                            // The line's own bank account is used when set; when it is null, the
                            // default Pix account is used.
                            FinanceiroContaBancariaVO contaBancariaPix = atendimentoFaturamento.ContaBancaria ?? ContaBancariaBusiness.GetContaBancariaPixPadrao(em);
                            VendaBusiness.GerarFinanceiroPix(em, new AtendimentoFaturamentoArgs()
                            {
                                Empresa = empresaVO,
                                Usuario = usuario,
                                AtendimentoFaturamento = atendimentoFaturamento,
                                CentroCusto = centroCusto,
                                RegistradoraAbertura = regAberturaVO,
                                TipoOrigem = tipoOperacaoProdutoEnum,
                                Venda = venda,
                                Operacao = venda.Operacao,
                                Cliente = clienteVW,
                                ContaBancariaPix = contaBancariaPix,
                                AtendimentoFaturamentoParcelaList = atendimentoFaturamentoParcelaList
                            });
                        }
                    }
                    // Saves only the IsGerado column. This marks the line as done so the filter
                    // above skips it on later runs.
                    atendimentoFaturamento.IsGerado = true;
                    em.Save(atendimentoFaturamento, () => atendimentoFaturamento.IsGerado);

                }

                // The returned sale carries the atendimento, operation and register session set in
                // GerarVenda.
                return venda;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Gera a venda e muda o estado dos documentos para finalizado.
        /// </summary>
        public static VendaVO GerarVenda(IEntityManager em, UsuarioVO usuario, AtendimentoVO atendimento, PreVendaVO preVenda, RegistradoraAberturaVO registradoraAbertura = null)
        {
            // The pre-sale is optional, but when one is given it must still be Pendente, which
            // stops a pre-sale from being turned into a sale twice.
            if (preVenda != null && preVenda.Estado != PreVendaEstadoEnum.Pendente)
                throw new Exception("A Pré-Venda não está pendente.");


            // Only an atendimento whose financial data or separation is finished can become a
            // sale; the error text gives the description of the current state.
            if (atendimento.Estado != AtendimentoEstadoEnum.DadosFinanceiroFinalizado && atendimento.Estado != AtendimentoEstadoEnum.SeparacaoFinalizada)
                throw new Exception("Atendimento não pode ser finalizado devido seu estado. Estado atual: " + EnumUtils.Description(atendimento.Estado));

            // Allows at most one sale per atendimento, counted in the database through the same
            // entity manager.
            if (AtendimentoBusiness.GetCountVendas(em, atendimento) > 0)
                throw new Exception("Atendimento não pode ser finalizado. Já existe uma Venda vinculada à esse atendimento");

            // A new sale always starts in the Pedido state, linked to the atendimento's company.
            VendaVO venda = new VendaVO();
            venda.Atendimento = atendimento;
            venda.Empresa = atendimento.Empresa;
            venda.Estado = VendaEstadoEnum.Pedido;
            // A new operation is generated for the company and user and labelled "Venda"; it is
            // saved before the sale that references it.
            venda.Operacao = OperacaoBusiness.GerarOperacao(atendimento.Empresa, usuario);
            venda.Operacao.Descricao = "Venda";
            venda.DataHora = DateTime.Now;
            venda.Data = DateTime.Now.Date;
            venda.Hora = DateTime.Now.TimeOfDay;
            // Both links may be null: the pre-sale when faturamento is direct, and the register
            // session when the caller passes none.
            venda.PreVendaOrigem = preVenda;
            venda.RegistradoraAbertura = registradoraAbertura;
            em.Save(venda.Operacao);
            em.Save(venda);

            // The pre-sale is marked ConcluidoVenda, and only its Estado column is written.
            if (preVenda != null)
            {
                preVenda.Estado = PreVendaEstadoEnum.ConcluidoVenda;
                em.Save(preVenda, () => preVenda.Estado);
            }

            // Moving the atendimento to EncerradoVenda also makes a second call fail at the state
            // check above.
            venda.Atendimento.Estado = AtendimentoEstadoEnum.EncerradoVenda;
            em.Save(venda.Atendimento, () => venda.Atendimento.Estado);

            // Expenses, profit and taxes are computed after the state changes, inside the caller's
            // transaction.
            AtendimentoBusiness.CalcularDespesasLucroImpostos(em, atendimento);

            return venda;
        }

        #endregion

        /// <summary>
        /// Does nothing when the user has no access entry for menu 402, or when that menu has no
        /// page or an empty page URL.
        /// </summary>
        public static void AbrirAbaNovoAtendimento(System.Web.UI.Page page, UsuarioVO usuario, String tabId)
        {
            // Buscar a página do Novo Atendimento
            UsuarioAcessoMenuVO usuarioAcessoMenuVO = new UsuarioAcessoMenuVO();
            // Looks up menu Id 402 together with its page URL and tab title, for this user only,
            // without an entity manager.
            usuarioAcessoMenuVO = EntityUtils.GetEntityByCriteria(usuarioAcessoMenuVO
                , ExpressionList.New(() => usuarioAcessoMenuVO.Menu.Id
                , () => usuarioAcessoMenuVO.Menu.Nivel
                , () => usuarioAcessoMenuVO.Menu.QueryString
                , () => usuarioAcessoMenuVO.Menu.Descricao
                , () => usuarioAcessoMenuVO.Menu.Page.Url
                , () => usuarioAcessoMenuVO.Menu.Page.Id
                , () => usuarioAcessoMenuVO.Menu.Page.TituloAba
                ), DetachedCriteria.New(() => usuarioAcessoMenuVO.Menu.Id == 402,
                                    () => usuarioAcessoMenuVO.Usuario.Id == usuario.Id)
                );
            if (usuarioAcessoMenuVO != null)
            {
                MenuVO menuVO = usuarioAcessoMenuVO.Menu;
                if (menuVO.Page != null && !String.IsNullOrEmpty(menuVO.Page.Url))
                {
                    // Runs the client script that adds the page as a tab in the main tab panel,
                    // passing the literal string "null" as the last argument.
                    ControlUtils.Call(ControlUtils.ConfigureScriptAddTabOnTabPanelPrincipal(page.Request, menuVO, tabId, "null"));
                }
            }
        }

        #region Validar Faturamento

        /// <summary>
        /// Either returns true or throws, so callers use it as a guard. It rejects only totals
        /// below ValorTotalLiquido and reads through the overload without an entity manager.
        /// </summary>
        public static Boolean ValidaFaturamento(AtendimentoVO atendimento)
        {
            decimal valorLancado = AtendimentoFaturamentoBusiness.GetTotalLancado(atendimento, true);
            if (valorLancado < atendimento.ValorTotalLiquido)
                throw new Exception("O valor lançado não atingiu o valor total da operação.");

            return true;
        }

        #region Validar Estoque

        /// <summary>
        /// Wraps the check in its own transaction and commits it, even though the check itself only
        /// reads.
        /// </summary>
        public static HashSet<ValidaAtendimentoItemsEstoqueArgs> ValidaEstoquePreVenda(AtendimentoVO atendimento)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    HashSet<ValidaAtendimentoItemsEstoqueArgs> vaiea = ValidaEstoquePreVenda(em, atendimento);

                    em.CommitTransaction();

                    return vaiea;
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Pre-sale and sale currently run the same item-by-item stock check.
        /// </summary>
        public static HashSet<ValidaAtendimentoItemsEstoqueArgs> ValidaEstoquePreVenda(IEntityManager em, AtendimentoVO atendimento)
        {
            return ValidaAtendimentoItemsEstoque(em, atendimento);
        }

        /// <summary>
        /// Same wrapper as for the pre-sale; VerificarLiberacoesFinalizarAtendimento calls this
        /// overload.
        /// </summary>
        public static HashSet<ValidaAtendimentoItemsEstoqueArgs> ValidaEstoqueVenda(AtendimentoVO atendimento)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    HashSet<ValidaAtendimentoItemsEstoqueArgs> vaiea = ValidaEstoqueVenda(em, atendimento);

                    em.CommitTransaction();

                    return vaiea;
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        public static HashSet<ValidaAtendimentoItemsEstoqueArgs> ValidaEstoqueVenda(IEntityManager em, AtendimentoVO atendimento)
        {
            return ValidaAtendimentoItemsEstoque(em, atendimento);
        }

        /// <summary>
        /// Returns null instead of an empty set when every item has enough stock, so callers must
        /// test for null.
        /// </summary>
        public static HashSet<ValidaAtendimentoItemsEstoqueArgs> ValidaAtendimentoItemsEstoque(IEntityManager em, AtendimentoVO atendimento)
        {
            HashSet<ValidaAtendimentoItemsEstoqueArgs> vaiea = new HashSet<ValidaAtendimentoItemsEstoqueArgs>();

            AtendimentoItemVO aiv = new AtendimentoItemVO();
            // Only the packaging, quantity and price table of each item are loaded, since these
            // are all the stock lookup needs.
            IList<AtendimentoItemVO> atendimentoItemList = AtendimentoBusiness.GetAtendimentoItems(em, atendimento, ExpressionList.New(
                () => aiv.ProdutoEmbalagem.Id,
                () => aiv.ProdutoEmbalagem.Descricao,
                () => aiv.Quantidade,
                () => aiv.IdTabelaPreco
            ));

            foreach (AtendimentoItemVO atendimentoItem in atendimentoItemList)
            {
                ProdutoConsultaVW produtoConsultaVW = new ProdutoConsultaVW();
                // Stock is read per packaging, price table and company. For example, an item of 5
                // units against EstoqueAtual 3 is flagged, while an item of 3 units is not.
                ProdutoConsultaVW pc = EntityUtils.GetEntityByCriteria(em, produtoConsultaVW,
                    ExpressionList.New(() => produtoConsultaVW.EstoqueAtual), 
                    DetachedCriteria.New(
                        () => produtoConsultaVW.ProdutoEmbalagem.Id == atendimentoItem.ProdutoEmbalagem.Id,
                        () => produtoConsultaVW.TabelaPreco.Id == atendimentoItem.IdTabelaPreco,
                        () => produtoConsultaVW.Empresa.Id == atendimento.Empresa.Id));

                if (pc.EstoqueAtual < atendimentoItem.Quantidade)
                {
                    // AddUnique adds the pair of item and stock view, which is the pair each
                    // release later needs.
                    vaiea.AddUnique(new ValidaAtendimentoItemsEstoqueArgs()
                    {
                        AtendimentoItem = atendimentoItem,
                        ProdutoConsultaVW = pc
                    });
                }
            }

            // A null result means no item is short; a non-null set always holds at least one
            // entry.
            return (vaiea.Count == 0 ? null : vaiea);
        }

        /// <summary>
        /// Checks a single item in a transaction of its own, with the same null-when-fine result.
        /// </summary>
        public static HashSet<ValidaAtendimentoItemsEstoqueArgs> ValidaAtendimentoItemEstoque(AtendimentoItemVO atendimentoItem)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    HashSet<ValidaAtendimentoItemsEstoqueArgs> vaiea = ValidaAtendimentoItemEstoque(em, atendimentoItem);

                    em.CommitTransaction();

                    return vaiea;
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// The item must carry its Atendimento with the Empresa Id, because the company filter
        /// reads it from there.
        /// </summary>
        public static HashSet<ValidaAtendimentoItemsEstoqueArgs> ValidaAtendimentoItemEstoque(IEntityManager em, AtendimentoItemVO atendimentoItem)
        {
            HashSet<ValidaAtendimentoItemsEstoqueArgs> vaiea = new HashSet<ValidaAtendimentoItemsEstoqueArgs>();

            ProdutoConsultaVW produtoConsultaVW = new ProdutoConsultaVW();
            ProdutoConsultaVW pc = EntityUtils.GetEntityByCriteria(em, produtoConsultaVW,
                ExpressionList.New(() => produtoConsultaVW.EstoqueAtual),
                DetachedCriteria.New(
                    () => produtoConsultaVW.ProdutoEmbalagem.Id == atendimentoItem.ProdutoEmbalagem.Id,
                    () => produtoConsultaVW.TabelaPreco.Id == atendimentoItem.IdTabelaPreco,
                    () => produtoConsultaVW.Empresa.Id == atendimentoItem.Atendimento.Empresa.Id));

            // Equal stock passes: 4 units against EstoqueAtual 4 is not flagged.
            if (pc.EstoqueAtual < atendimentoItem.Quantidade)
            {
                vaiea.AddUnique(new ValidaAtendimentoItemsEstoqueArgs()
                {
                    AtendimentoItem = atendimentoItem,
                    ProdutoConsultaVW = pc
                });
            }

            return (vaiea.Count == 0 ? null : vaiea);
        }

        #endregion

        #region Client Financial

        /// <summary>
        /// Wraps the financial checks in a transaction; any exception is rethrown after rollback.
        /// </summary>
        public static void ValidaAtendimentoFinanceiro(AtendimentoVO atendimento)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    ValidaAtendimentoFinanceiro(em, atendimento);

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        public static void ValidaAtendimentoFinanceiro(IEntityManager em, AtendimentoVO atendimento)
        {
            // Escapa caso o cliente seja o consumidor geral
            ClienteVO clienteAtendimentoVO = atendimento.Cliente;
            // The generic consumer is looked up per company, and a sale to it skips every check
            // below, including the totals.
            ClienteVW clienteGeralClienteVW = PreferenciaEmpresaClienteBusiness.GetClienteConsumidorGeral(em, atendimento.Empresa);
            if (clienteAtendimentoVO.Id == clienteGeralClienteVW.Id)
                return;

            AtendimentoFaturamentoVO atendimentoFaturamentoVO = new AtendimentoFaturamentoVO();
            // GetAll returns managed entities; the foreach casts each one back to
            // AtendimentoFaturamentoVO.
            IList<IManagedEntity> atendimentoFaturamentoList = em.GetAll(atendimentoFaturamentoVO,
                ExpressionList.New(() => atendimentoFaturamentoVO.ValorFatura,
                () => atendimentoFaturamentoVO.ValorPago,
                () => atendimentoFaturamentoVO.Tipo,
                () => atendimentoFaturamentoVO.ValeControle),

                DetachedCriteria.New(() => atendimentoFaturamentoVO.Atendimento.Id == atendimento.Id,
                                    () => atendimentoFaturamentoVO.Atendimento.Empresa.Id == atendimento.Empresa.Id));

            foreach (AtendimentoFaturamentoVO atendimentoFaturamento in atendimentoFaturamentoList)
            {
                // Credit and voucher lines are each checked against the balance that backs them;
                // other payment types need no balance here.
                if (atendimentoFaturamento.Tipo == FaturamentoTipoEnum.Credito)
                {
                    ValidaAtendimentoCredito(em, atendimento, atendimentoFaturamento);
                }
                if (atendimentoFaturamento.Tipo == FaturamentoTipoEnum.Vale)
                {
                    ValidaAtendimentoVale(em, atendimento, atendimentoFaturamento);
                }
            }

            // The totals check runs only after every credit and voucher line has passed.
            ValidaFaturamentoItems(em, atendimento);
        }

        public static void ValidaAtendimentoCredito(IEntityManager em, AtendimentoVO atendimento, AtendimentoFaturamentoVO atendimentoFaturamentoCredito)
        {
            // The balance belongs to the client's person, and each credit line is compared alone
            // against the full balance: with a balance of 100, lines of 60 and 60 each pass this
            // check.
            decimal valorSaldo = CreditoBusiness.GetSaldo(null, atendimento.Cliente.Pessoa);

            if (atendimentoFaturamentoCredito.ValorFatura > valorSaldo)
            {
                // Only the balance is formatted with the pt-BR two-decimal helper; the invoice
                // value is inserted with its default formatting.
                throw new Exception(string.Format("Crédito com saldo insuficiente.\nSaldo do crédito: R$ {0}\nValor da fatura: R$ {1}", valorSaldo.FormatDecimalPTBR(2), atendimentoFaturamentoCredito.ValorFatura));
            }
        }

        public static void ValidaAtendimentoVale(IEntityManager em, AtendimentoVO atendimento, AtendimentoFaturamentoVO atendimentoFaturamentoVale)
        {
            // The voucher balance is read per company and voucher control number, so each voucher
            // line is checked against its own voucher.
            decimal valorSaldo = CreditoBusiness.GetValeCreditoSaldo(atendimento.Empresa, atendimentoFaturamentoVale.ValeControle);

            if (atendimentoFaturamentoVale.ValorFatura > valorSaldo)
            {
                throw new Exception(string.Format("Vale com saldo insuficiente.\nSaldo do vale [{0}]: R$ {1}\nValor da fatura: R$ {2}", atendimentoFaturamentoVale.ValeControle, valorSaldo.FormatDecimalPTBR(2), atendimentoFaturamentoVale.ValorFatura));
            }
        }

        /// <summary>
        /// The payment total must equal ValorTotalLiquido exactly and must also equal the items'
        /// total: with 100 on both, 99.99 fails as too low and 100.01 fails as too high.
        /// </summary>
        public static void ValidaFaturamentoItems(IEntityManager em, AtendimentoVO atendimento)
        {
            // Itens do Faturamento
            decimal valorLancadoFaturamento = AtendimentoFaturamentoBusiness.GetTotalLancado(em, atendimento, true);

            // Item da Operação
            if (valorLancadoFaturamento < atendimento.ValorTotalLiquido)
                throw new Exception("O valor lançado não atingiu o valor total da operação.");
            // Unlike ValidaFaturamento, this check also rejects overpayment.
            if (valorLancadoFaturamento > atendimento.ValorTotalLiquido)
                throw new Exception("O valor lançado é maior do que o valor total da operação.");

            // Itens do Produto
            decimal valorLancadoItens = AtendimentoBusiness.GetValorTotalLiquido(em, atendimento);

            // Itens do Produto
            if (valorLancadoFaturamento < valorLancadoItens)
                throw new Exception("O valor lançado não atingiu o valor total dos Itens.");
            if (valorLancadoFaturamento > valorLancadoItens)
                throw new Exception("O valor lançado é maior do que o valor total dos Itens.");
        }

        /// <summary>
        /// Uses the overloads without the true flag and without an entity manager, and requires
        /// exact equality; the message shows both values with two decimals.
        /// </summary>
        public static void VerificarLancamentos(AtendimentoVO atendimento)
        {
            // Itens do Faturamento
            decimal valorLancadoFaturamento = AtendimentoFaturamentoBusiness.GetTotalLancado(atendimento);
            decimal valorLancadoAtendimento = AtendimentoBusiness.GetValorTotalLiquido(atendimento);

            if (valorLancadoFaturamento != valorLancadoAtendimento)
                throw new Exception(string.Format("Não é possível finalizar o atendimento com divergência nos valores do atendimento e do faturamento.\nValor Atendimento: R${0:0.00}\nValor Faturamento: R${1:0.00}", valorLancadoAtendimento, valorLancadoFaturamento));
        }

        #endregion

        /// <summary>
        /// Collects supervisor approvals into the control instead of throwing; only an insufficient
        /// credit balance throws here. The other cases either add an approval or show a warning.
        /// </summary>
        public static void VerificarLiberacoesFinalizarAtendimento(AtendimentoVO atendimento, UcOperacaoLiberacao operacaoLiberacaoControl)
        {
            ClienteVO clienteVO = atendimento.Cliente;
            EmpresaVO empresaVO = atendimento.Empresa;
            // Uses the dictionary lookup of the generic consumer, which needs no entity manager.
            ClienteVW clienteDefaultVW = PreferenciaEmpresaClienteBusiness.GetClienteConsumidorGeralDictionary(empresaVO);
            Boolean isClienteDefault = (clienteVO.Id == clienteDefaultVW.Id);

            // Adds up the deferred payment types only: duplicata, cheque and boleto. For example,
            // 50 + 30 + 0 gives 80. Credit is totalled separately.
            decimal valorLancado = AtendimentoFaturamentoBusiness.GetTotalLancadoDuplicata(atendimento);
            valorLancado += AtendimentoFaturamentoBusiness.GetTotalLancadoCheque(atendimento);
            valorLancado += AtendimentoFaturamentoBusiness.GetTotalLancadoBoleto(atendimento);
            decimal valorLancadoCredtIO = AtendimentoFaturamentoBusiness.GetTotalLancadoCredito(atendimento);

            // The credit balance is read only when some credit is entered, and a shortfall stops
            // the flow with the available balance in the message.
            if (valorLancadoCredtIO > 0)
            {
                decimal valorCredito = CreditoBusiness.GetSaldo(null, atendimento.Cliente.Pessoa);
                if (valorLancadoCredtIO > valorCredito)
                {
                    throw new Exception(string.Format("Crédito insuficiente. Saldo disponível R${0:0.00}.", valorCredito));
                }
            }

            // The result is nullable, and only a true value counts as blocked.
            Boolean? isBLoqueado = ClienteOperacaoBusiness.IsBloqueado(clienteVO);
            if (isBLoqueado == true)
            {
                // A blocked client paying partly in deferred terms needs supervisor approval;
                // without deferred terms, only a warning is shown, and none at all for the generic
                // consumer.
                if (valorLancado > 0)
                {
                    operacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.BloqueioCliente(clienteVO));
                }
                else if (!isClienteDefault)
                {
                    ControlUtils.ShowMessageBox("Este cliente está bloqueado.");
                }
            }

            // With an available limit of 50 and 80 in deferred payments, an approval for 80 is
            // added; with no deferred amount, no approval is added even if the limit is negative.
            if (ClienteOperacaoBusiness.GetLimiteDisponivel(clienteVO) < valorLancado)
            {
                if (valorLancado > 0)
                {
                    operacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.LimiteCliente(clienteVO, valorLancado));
                }
            }

            // Any overdue balance above zero triggers the same pattern: an approval when deferred
            // payments exist, otherwise a warning for clients other than the generic consumer.
            decimal saldoDevedor = ClienteBusiness.GetSaldoDevedor(clienteVO);
            if (ClienteBusiness.GetSaldoDevedor(clienteVO) > 0)
            {
                if (valorLancado > 0)
                {
                    operacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.ClientInadimplente(clienteVO, saldoDevedor));
                }
                else if (!isClienteDefault)
                {
                    ControlUtils.ShowMessageBox("Este cliente possui documentos em atraso.");
                }
            }

            // Stock is checked only when the company preference requires it, and then one approval
            // is added per short item, carrying its current stock.
            if (PreferenciaEmpresaAtendimentoBusiness.IsVerificarEstoqueAntesVenda(empresaVO))
            {
                HashSet<ValidaAtendimentoItemsEstoqueArgs> aiaeaHashSet = ValidaEstoqueVenda(atendimento);
                if (aiaeaHashSet != null)
                {
                    foreach (ValidaAtendimentoItemsEstoqueArgs aiae in aiaeaHashSet)
                    {
                        operacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.GerarPreVendaComProdutosSemEstoque(atendimento, aiae.AtendimentoItem, aiae.ProdutoConsultaVW.EstoqueAtual));
                    }
                }
            }
        } 

        #endregion
    }
}
