/*
 * Handles the closing steps of a counter atendimento page: it cancels and justifies sale and
 * service items, validates the atendimento, and turns it into a pre-sale, a DAV or a conditional.
 * Item cancellation and pre-sale generation run inside an entity manager transaction, which is
 * rolled back and rethrown on any failure. The pre-sale and conditional paths go through
 * OperacaoLiberacaoControl. Their button handler subscribes a verification method that queues
 * supervisor releases, and a finalization method that runs once those releases are accepted, then
 * clears the control and fires the verification. The DAV path queues no releases and generates
 * directly, and most paths refill or save the page's Atendimento before later steps read it.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using System;
using System.Collections.Generic;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.OrdemServico;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Business.Operacoes.Supervisao;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Domain.Enums.CRM;
using PelnoDex.Web.Util.Operacoes.Atendimento;
using PelnoDex.Domain.Contracts;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Relatorios.Operacoes.Atendimento;

namespace PelnoDex.Web.Operacoes.Atendimento
{
    public partial class FrmAtendimentoBalcao : WPGenerica
    {

        #region EVENTOS

        
        /// <summary>
        /// Cancels the item selected in either the sale-item grid or the service-item grid, chosen
        /// by the motive type. Any other type value commits an empty transaction and still runs the
        /// total refresh below. Nothing here turns errors into messages, so exceptions reach the
        /// caller after the rollback.
        /// </summary>
        protected void CancelarAtendimentoItem(TipoOperacaoDesistenciaMotivoEnum tipoOperacaoDesistenciaMotivoEnum)
        {
            EmpresaVW empresa = PageUtils.GetEmpresaVWLogada(this.Page);
            UsuarioVO usuario = PageUtils.GetUsuarioLogado(this.Page);
            
            using (IEntityManager entityManager = Veltatec.Data.EntityManagerHelper.CreateEntityManager(
                                                   typeof(PelnoDexEntity), null))
            {
                try
                {
                    // The open-state check, the item update and its log all happen inside this
                    // transaction, so a closed atendimento or an invalid item leaves nothing
                    // written by this block.
                    entityManager.BeginTransaction();

                    // Atendimento is rebuilt from the key in HiddenAtendimento and refilled with
                    // only the state fields, so the check below reads the stored state rather than
                    // what the page held. The save and total calls after the transaction use this
                    // refilled instance.
                    Atendimento = new AtendimentoVO ();
                    ManagedEntityUtils.SetPrimaryKey<AtendimentoVO>(Atendimento, HiddenAtendimento.StatelessValue.FormatString());
                    Atendimento = EntityUtils.FillEntity<AtendimentoVO>(Atendimento,  AtendimentoEstadoExpressionList);

                    // A closed atendimento shows a message, asks the client to destroy the parent
                    // control and then throws, which rolls the transaction back through the catch
                    // below.
                    if (Atendimento.Estado != AtendimentoEstadoEnum.Aberto)
                    {
                        ControlUtils.ShowMessageBox("Não é possível alterar um atendimento que não está aberto.");
                        ControlUtils.Call(ControlUtils.GetDestroyParentControl());
                        throw new Exception("O atendimento foi fechado.");
                    }
                    if ((int)tipoOperacaoDesistenciaMotivoEnum == (int)TipoOperacaoDesistenciaMotivoEnum.CancelamentoAtendimentoItem)
                    {
                        AtendimentoItemVO atendimentoItem = new AtendimentoItemVO ();

                        // The selected row is loaded with the full item field list, and the only
                        // rule is that it is still Valido, so selecting an item that is already
                        // cancelled throws.
                        atendimentoItem = gridAtendimentoItens.GridPanel.GetSelectedEntity<AtendimentoItemVO>(AtendimentoItemCheioExpressionList);

                        if (atendimentoItem.Estado != AtendimentoItemEstadoEnum.Valido)
                        {
                            throw new Exception("Apenas itens válidos podem ser cancelados.");
                        }

                        atendimentoItem.Estado = AtendimentoItemEstadoEnum.Cancelado;

                        // Only Estado is written back for the item, and the log entry is generated
                        // and saved in the same transaction as that state change.
                        entityManager.Save(atendimentoItem, () => atendimentoItem.Estado);
                        AtendimentoItemLogVO log = AtendimentoBusiness.GerarLogItem(entityManager, empresa, usuario, atendimentoItem, AtendimentoItemLogTipoEnum.Cancelamento);
                        entityManager.Save(log);

                        // Focus returns to the grid's filter box and the grid reloads, so the
                        // cancelled row shows its new state.
                        ControlUtils.Call(string.Format("{0}.focus();", this.gridAtendimentoItens.GridPanel.TxtFiltroTodos.ClientID));
                        this.gridAtendimentoItens.GridPanel.Reload();
                    }
                    else if ((int)tipoOperacaoDesistenciaMotivoEnum == (int)TipoOperacaoDesistenciaMotivoEnum.CancelamentoServicoItem)
                    {
                        ServicoItemVO servicoItem = new ServicoItemVO ();

                        // Same flow as the sale-item branch, applied to the service-item grid with
                        // the service log generator.
                        servicoItem = gridServicoItens.GridPanel.GetSelectedEntity<ServicoItemVO>(ServicoItemCheioExpressionList);

                        if (servicoItem.Estado != ServicoItemEstadoEnum.Valido)
                        {
                            throw new Exception("Apenas itens válidos podem ser cancelados.");
                        }

                        servicoItem.Estado = ServicoItemEstadoEnum.Cancelado;

                        entityManager.Save(servicoItem, () => servicoItem.Estado);
                        ServicoItemLogVO servicoItemLog = AtendimentoBusiness.GerarLogItemServico(entityManager, empresa, usuario, servicoItem, AtendimentoItemLogTipoEnum.Cancelamento);
                        entityManager.Save(servicoItemLog);

                        ControlUtils.Call(string.Format("{0}.focus();", this.gridServicoItens.GridPanel.TxtFiltroTodos.ClientID));

                        this.gridServicoItens.GridPanel.Reload();
                    }

                    entityManager.CommitTransaction();
                }
                catch
                {
                    // Any failure, including the deliberate throws above, rolls back and is
                    // rethrown unchanged.
                    entityManager.RollbackTransaction();
                    throw;
                }
            }
            // These steps run after the commit and outside the transaction, so if any of them
            // throws, the cancellation stays committed. The refilled Atendimento is passed here
            // with false, then saved, and its totals are pushed back to the interface.
            ucAtendimentoDescontoAcrescimoOutrasDespesas.ZerarDescontoAcrescimoOutrasDespesasFinalEExcluirFaturamentos(Atendimento, false);
            SaveAtendimento();
            AtualizarTotaisAtendimentoInterface(Atendimento);
            ucAtendimentoInformacoesFooter.MostrarEquilibrioValor(false);
            ControlUtils.ShowMessageBox("Item cancelado com sucesso.");
        }

        /// <summary>
        /// Only a cancelled item can be given a reason. The item is read from the service item
        /// grid and sent with the service-item justification type.
        /// </summary>
        protected void menuJustificarServicoItem_Click(object sender, DirectEventArgs e)
        {
            try
            {
                ServicoItemVO servicoItem = new ServicoItemVO ();

                // Only the state field list is loaded, which is enough for the Cancelado check.
                servicoItem = gridServicoItens.GridPanel.GetSelectedEntity<ServicoItemVO>(ServicoItemEstadoExpressionList);

                if (servicoItem.Estado != ServicoItemEstadoEnum.Cancelado)
                {
                    throw new Exception("Apenas itens cancelados podem ser justificados.");
                }

                this.ucDesistenciaMotivo.ShowAtendimento(servicoItem.PrimaryKey, TipoOperacaoDesistenciaMotivoEnum.JustificarServicoItem);
            }
            catch (Exception exc)
            {
                // Errors, including the state rule, are shown as an application error instead of
                // propagating.
                ControlUtils.ShowApplicationError(exc.Message);
            }

        }

        /// <summary>
        /// Mirrors the service-item handler for the sale-item grid: the selected item must be
        /// Cancelado, and its key goes to ucDesistenciaMotivo with the JustificarAtendimentoItem
        /// type.
        /// </summary>
        protected void menuJustificarVendaItem_Click(object sender, DirectEventArgs e)
        {
            try
            {
        
                AtendimentoItemVO atendimentoItem = new AtendimentoItemVO ();

                atendimentoItem = gridAtendimentoItens.GridPanel.GetSelectedEntity<AtendimentoItemVO>(AtendimentoItemEstadoExpressionList);

                if (atendimentoItem.Estado != AtendimentoItemEstadoEnum.Cancelado)
                {
                    throw new Exception("Apenas itens cancelados podem ser justificados.");
                }

                this.ucDesistenciaMotivo.ShowAtendimento(atendimentoItem.PrimaryKey, TipoOperacaoDesistenciaMotivoEnum.JustificarAtendimentoItem);
            }
            catch (Exception exc)
            {
                ControlUtils.ShowApplicationError(exc.Message);
            }
        }

        /// <summary>
        /// The motive type is ignored, and only the sale-item grid is reloaded, whichever kind of
        /// item was justified.
        /// </summary>
        protected void FinalizarJustificar(TipoOperacaoDesistenciaMotivoEnum tipoOperacaoDesistenciaMotivoEnum)
        {
            this.gridAtendimentoItens.GridPanel.Reload();
        }

        /// <summary>
        /// Validates the atendimento before an order. Ordem-de-serviço fields are checked when that
        /// permission applies, then the required parameters are checked and the atendimento is
        /// saved. After that come the item counts and the final discount, addition and
        /// other-expense checks. Because the save comes first, the atendimento is already saved
        /// when a later check throws.
        /// </summary>
        protected void BeforePedidoVenda()
        {
            // This permission check uses the atendimento's own company, while the one below uses
            // the logged company.
            if (OrdemServicoBusiness.HasPermission(Atendimento.Empresa, Atendimento.Tipo == AtendimentoTipoEnum.OrdemServico))
            {
                CheckOrdemServicoCampo();
            }

            CheckParametros();

            SaveAtendimento();

            bool hasPermissionOrdemServico = OrdemServicoBusiness.HasPermission(PageUtils.GetEmpresaLogada(this.Page), Atendimento.Tipo == AtendimentoTipoEnum.OrdemServico);

            Decimal quantidadeItens = AtendimentoBusiness.GetCountQuantidadeItems(Atendimento);
            Int32 quantidadeServicos = AtendimentoBusiness.GetCountServicos(Atendimento);
                        
            // With ordem-de-serviço permission, services are required and products are not;
            // without it, products are required. For example, a permitted atendimento with 3
            // products and 0 services throws the services message.
            if (quantidadeItens == 0 && hasPermissionOrdemServico == false)
            {
                throw new Exception("Não é possível finalizar o atendimento sem produtos válidos.");
            }
            if (quantidadeServicos == 0 && hasPermissionOrdemServico == true)
            {
                throw new Exception("Não é possível finalizar o atendimento sem serviços válidos.");
            }

            // For each of the three final adjustments, services are checked before products, so
            // the first failing check decides the message shown.
            CheckDescontoFinalServico();
            CheckDescontoFinalProduto();

            CheckAcrescimoFinalServico();
            CheckAcrescimoFinalProduto();

            CheckOutrasDespesasFinalServico();
            CheckOutrasDespesasFinalProduto();
        }       
        
        /// <summary>
        /// Enforces the company's required-field preferences and throws at the first missing field
        /// after moving focus to it. The buyer rule is checked before the sales channel.
        /// </summary>
        private void CheckParametros()
        {
            EmpresaVO empresa = PageUtils.GetEmpresaLogada(this.Page);

            if (PreferenciaEmpresaAtendimentoBusiness.IsPreencherComprador(empresa))
            {
                // The client is refilled first so its Id can be compared with the company's
                // general consumer client.
                this.Atendimento = EntityUtils.FillEntity<AtendimentoVO>(Atendimento,  AtendimentoClienteExpressionList);
                ClienteVW clienteGeral = PreferenciaEmpresaClienteBusiness.GetClienteConsumidorGeral(empresa);

                // The buyer is required only when the atendimento still uses the general consumer
                // client; a named client passes with an empty buyer field.
                if (this.txtComprador.Text.IsEmpty() && clienteGeral.Id == this.Atendimento.Cliente.Id)
                {       
                    this.txtComprador.Focus();
                    throw new Exception("Preenchimento de Comprador Obrigatório.");
                }
            }

            if (PreferenciaEmpresaAtendimentoBusiness.IsPreencherCanalVenda(empresa))
            {
                if (this.txtCanalVenda.Text.IsEmpty())
                {
                    // The start tab is activated first, so the focused field is visible when the
                    // error shows.
                    this.tabAtendimento.SetActiveTab(this.pnlInicio);
                    this.txtCanalVenda.Focus();
                    throw new Exception("Preenchimento de Canal de Venda Obrigatório.");
                }
            }
        }

        /// <summary>
        /// Verification handler raised through OperacaoLiberacaoControl for the pre-sale. It may
        /// throw, or it may queue supervisor releases that must be accepted before
        /// FinalizarPreVenda runs.
        /// </summary>
        protected void VerificarPreVendaLiberacoes()
        {
            EmpresaVO empresa = PageUtils.GetEmpresaLogada(this.Page);
            
            if (PreferenciaEmpresaAtendimentoBusiness.IsRealizarPagamentoParcial(empresa))
            {
                // Billing already launched may equal the net total but not exceed it. For example,
                // a net total of 100.00 with 120.00 launched throws and shows both values with two
                // decimals.
                Decimal totalLancado = AtendimentoFaturamentoBusiness.GetTotalLancado(this.Atendimento, null, true);
                Decimal valorAtendimento = AtendimentoBusiness.GetValorTotalLiquido(this.Atendimento);
                if (totalLancado > valorAtendimento)
                {
                    throw new Exception("Não é possível finalizar o atendimento com valor faturamento lançado acima do valor do atendimento.\n" +
                                        "Valor Atendimento: R$" + valorAtendimento.ToString("0.00") + "\n" +
                                        "Valor faturamento já gerado: R$" + totalLancado.ToString("0.00"));
                }
            }

            if (PreferenciaEmpresaAtendimentoBusiness.IsVerificarEstoqueAntesPreVenda(empresa))
            {
                // The result holds the items short of stock, and a null result queues no release.
                HashSet<ValidaAtendimentoItemsEstoqueArgs> atendimentoItemsSemEstoque = 
                    AtendimentoUtils.ValidaEstoquePreVenda(this.Atendimento);

                if (atendimentoItemsSemEstoque != null)
                {
                    foreach (ValidaAtendimentoItemsEstoqueArgs atendProd in atendimentoItemsSemEstoque)
                    {
                        // One release is queued per item, carrying that item and the product's
                        // current stock.
                        OperacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.GerarPreVendaComProdutosSemEstoque(this.Atendimento, atendProd.AtendimentoItem, atendProd.ProdutoConsultaVW.EstoqueAtual));
                    }
                }
            }
        }

        #region BTN PRE VENDA

        /// <summary>
        /// Client-callable entry for the pre-sale, where a false result ends the call with no
        /// effect. It records the encrypted finalization type in hiddenTipoFinalizacao, wires
        /// FinalizarPreVenda to an accepted release and VerificarPreVendaLiberacoes to the
        /// verification, clears earlier releases and fires the verification.
        /// </summary>
        [DirectMethod (Namespace = "PelnoDex.Web.Operacoes.Atendimento", ShowMask = true)]
        public void btnPreVenda_Click(Boolean result)
        {
            try
            {
                if (!result) { return; }

                hiddenTipoFinalizacao.StatelessValue = PREVENDA_LIBERACAO.FormatString().Encrypt();

                // Both handlers are attached before OnVerificarLiberacoes is raised; raising it
                // first would run the verification without VerificarPreVendaLiberacoes.
                OperacaoLiberacaoControl.LiberacaoAceita += FinalizarPreVenda;
                OperacaoLiberacaoControl.VerificarLiberacoes += VerificarPreVendaLiberacoes;
                OperacaoLiberacaoControl.ClearOperacaoLiberacao();
                OperacaoLiberacaoControl.OnVerificarLiberacoes();
            }
            catch (Exception exc)
            {
                // A failure hides the finalization window and shows the message instead of
                // propagating.
                this.windowFinalizacao.Hide();
                ControlUtils.ShowMessageBox(exc.Message);
            }
        }

        /// <summary>
        /// Runs once the pre-sale releases are accepted. It repeats the parameter check, saves the
        /// atendimento and checks the final discounts. It then rejects a take-away (chkRetirarItem)
        /// for the general consumer client, a missing product or service, and a state other than
        /// Aberto, all before anything is generated.
        /// </summary>
        public void FinalizarPreVenda()
        {
            try
            {
                UsuarioVO usuario = PageUtils.GetUsuarioLogado(this.Page); 

                CheckParametros();

                SaveAtendimento();

                CheckDescontoFinalServico();
                CheckDescontoFinalProduto();

                if (this.chkRetirarItem.Checked && this.Atendimento.Cliente.Id == PreferenciaEmpresaClienteBusiness.GetClienteConsumidorGeral(PageUtils.GetEmpresaLogada(this.Page)).Id)
                {
                    throw new Exception("Não é possível efetuar operação à retirar para um Cliente Consumidor Padrão.");
                }

                bool hasPermissionOrdemServico = OrdemServicoBusiness.HasPermission(PageUtils.GetEmpresaLogada(this.Page), Atendimento.Tipo == AtendimentoTipoEnum.OrdemServico);

                Decimal quantidadeItens = AtendimentoBusiness.GetCountQuantidadeItems(Atendimento);
                Int32 quantidadeServicos = AtendimentoBusiness.GetCountServicos(Atendimento);

                if (quantidadeItens == 0 && hasPermissionOrdemServico == false)
                {
                    throw new Exception("Não é possível finalizar o atendimento sem produtos válidos.");
                }
                if (quantidadeServicos == 0 && hasPermissionOrdemServico == true)
                {
                    throw new Exception("Não é possível finalizar o atendimento sem serviços válidos.");
                }
                if (this.Atendimento.Estado != AtendimentoEstadoEnum.Aberto)
                {
                    throw new Exception("O atendimento não está aberto.");
                }
                // GerarPreVenda and CalcularDespesasLucroImpostos share one transaction, so either
                // both commit or both roll back.
                using (IEntityManager entityManager = Veltatec.Data.EntityManagerHelper.CreateEntityManager(
                                                       typeof(PelnoDexEntity), null))
                {
                    try
                    {
                        entityManager.BeginTransaction();
                        PreVendaBusiness.GerarPreVenda(entityManager, usuario, this.Atendimento);   
                        AtendimentoBusiness.CalcularDespesasLucroImpostos(entityManager, this.Atendimento);
                        entityManager.CommitTransaction();
                    }
                    catch
                    {
                        entityManager.RollbackTransaction();
                        throw;
                    }
                }

                ControlUtils.ShowMessageBox("Pré-Venda gerada com sucesso.");
                // The parent grid is reloaded only when the page was opened with a GridId.
                if (this.GridId != null)
                {
                    ControlUtils.Call(ExtHelper.ReloadGrid("parent." + this.GridId));
                }

                this.FinalizarOperacao();
            }
            catch (Exception exc)
            {
                this.windowFinalizacao.Hide();
                ControlUtils.ShowMessageBox(exc.Message);
            }
        }

        #endregion

        #region BTN DAV 

        /// <summary>
        /// Client-callable DAV emission which, unlike the pre-sale, queues no releases and
        /// generates directly. An atendimento with any generated billing entry is refused before
        /// anything is saved, and then the same checks as FinalizarPreVenda run.
        /// </summary>
        [DirectMethod (Namespace = "PelnoDex.Web.Operacoes.Atendimento", ShowMask = true)]
        public void btnDAV_Click(Boolean result)
        {
            try
            {        
                if (!result) { return; }

                if (AtendimentoFaturamentoBusiness.CountLancamentosGerados(this.Atendimento) > 0)
                {
                    throw new Exception("Não é possível emitir uma DAV de um atendimento com pagamento parcial.");
                }

                UsuarioVO usuario = PageUtils.GetUsuarioLogado(this.Page);

                CheckParametros();

                SaveAtendimento();    

                CheckDescontoFinalServico();
                CheckDescontoFinalProduto();

                if (this.chkRetirarItem.Checked &&
                   this.Atendimento.Cliente.Id == PreferenciaEmpresaClienteBusiness.GetClienteConsumidorGeral(PageUtils.GetEmpresaLogada(this.Page)).Id)
                {
                    throw new Exception("Não é possível efetuar operação à retirar para um Cliente Consumidor Padrão.");
                }

                bool hasPermissionOrdemServico = OrdemServicoBusiness.HasPermission(PageUtils.GetEmpresaLogada(this.Page), Atendimento.Tipo == AtendimentoTipoEnum.OrdemServico);

                Decimal quantidadeItens = AtendimentoBusiness.GetCountQuantidadeItems(Atendimento);
                Int32 quantidadeServicos = AtendimentoBusiness.GetCountServicos(Atendimento);

                if (quantidadeItens == 0 && hasPermissionOrdemServico == false)
                {
                    throw new Exception("Não é possível finalizar o atendimento sem produtos válidos.");
                }
                if (quantidadeServicos == 0 && hasPermissionOrdemServico == true)
                {
                    throw new Exception("Não é possível finalizar o atendimento sem serviços válidos.");
                }
                if (this.Atendimento.Estado != AtendimentoEstadoEnum.Aberto)
                {
                    throw new Exception("O atendimento não está aberto.");
                }

                // GerarDAV and CalcularDespesasLucroImpostos are called without a shared entity
                // manager, so no transaction here groups them.
                DavVO dav = AtendimentoBusiness.GerarDAV(usuario, this.Atendimento);
                AtendimentoBusiness.CalcularDespesasLucroImpostos(this.Atendimento);

                string tabId;

                // TabId is normalised to a parent reference: "tab1" becomes "parent.tab1", while
                // "parent.tab1" is kept as it is.
                if (this.TabId.StartsWith("parent."))
                    tabId = this.TabId;
                else
                    tabId = "parent." + this.TabId;

                DAVReportUtils.PrintDAVTab(this.Page, tabId, dav);

                if (this.GridId != null)
                {
                    ControlUtils.Call(ExtHelper.ReloadGrid("parent." + this.GridId));
                }

                // After printing and the optional grid reload, destroying the parent control is
                // the last step.
                ControlUtils.Call(ControlUtils.GetDestroyParentControl());
            }
            catch (Exception exc)
            {
                this.windowFinalizacao.Hide();
                ControlUtils.ShowMessageBox(exc.Message);
            }
        }

        #endregion

        #region BTN CONDICIONAL
        /// <summary>
        /// Verification handler for the conditional path. It refuses an atendimento with generated
        /// billing entries. It queues one release describing the client's pending conditionals when
        /// there are any, and another when the company asks for a supervisor on conditional
        /// finalization.
        /// </summary>
        protected void VerificarCondicionalLiberacoes()
        {
            try
            {
                ClienteVO cliente = new ClienteVO();
                // Only the keys of the selected client are read, since its Id is all the criteria
                // below needs.
                cliente = this.txtCliente.GetEntityOnlyWithKeys<ClienteVO> ();

                if (AtendimentoFaturamentoBusiness.CountLancamentosGerados(this.Atendimento) > 0)
                {
                    throw new Exception("Não é possível emitir uma condicional de um atendimento com pagamento parcial.");
                }

                CondicionalVO condicionalVO = new CondicionalVO();
                // condicionalVO only anchors the expression list and the criteria lambda, which
                // selects the conditionals whose atendimento belongs to this client.
                IList<CondicionalVO> lista = EntityUtils.GetAll<CondicionalVO>(
                                                    condicionalVO, 
                                                    CondicionalEstadoExpressionList,
                                                    DetachedCriteria.New(() => condicionalVO.Atendimento.Cliente.Id == cliente.Id)
                                                                            );

                int countCondicionalNormal = 0;
                int countCondicionalAtrasado = 0;

                // Only Pendente conditionals count: one whose return date is before today is
                // overdue, and the rest are pending. For example, three pending conditionals with
                // one due yesterday give 1 overdue and 2 pending, and returned ones add nothing.
                foreach (CondicionalVO item in lista)
                {
                    if (item.RetornoCondicional < DateTime.Now.Date &&
                        item.Estado == CondicionalEstadoEnum.Pendente)
                    {
                        countCondicionalAtrasado += 1;
                    }
                    else if (item.Estado == CondicionalEstadoEnum.Pendente)
                    {
                        countCondicionalNormal += 1;
                    }
                }
                // The message joins the overdue part and the pending part, leaving out any part
                // whose count is zero.
                string mensagemCliente = "";
                if (countCondicionalAtrasado > 0)
                {
                    mensagemCliente = mensagemCliente + String.Format("O cliente possui {0} condicional(is) já em atraso. ",
                                                                             countCondicionalAtrasado);
                }
                if (countCondicionalNormal > 0)
                {
                    mensagemCliente = mensagemCliente + String.Format("O cliente possui {0} condicional(is) ainda pendentes.",
                                                                             countCondicionalNormal);
                }

                if (countCondicionalAtrasado > 0 || countCondicionalNormal > 0)
                {
                    OperacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.CondicionalAtrasado(cliente, mensagemCliente));
                }

                if (PreferenciaEmpresaAtendimentoBusiness.IsPedirSupervisorAoFinalizarAtendimentoComoCondicional(this.Atendimento.Empresa) == true)
                {
                    AtendimentoVO atendimentoVO = new AtendimentoVO();
                    // The atendimento filled with ValorTotalLiquido and DataHora is what the
                    // supervisor release receives; atendimentoVO exists only to name those
                    // properties.
                    AtendimentoVO atendimento = EntityUtils.FillEntity<AtendimentoVO>(this.Atendimento,
                                                                      ExpressionList.New(() => atendimentoVO.ValorTotalLiquido,
                                                                                         () => atendimentoVO.DataHora));

                    OperacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.FinalizarAtendimentoComoCondicional(atendimento));
                }
            }
            catch
            {
                // Rethrows unchanged to whoever raised the verification.
                throw;
            }
        }

       /// <summary>
       /// Same wiring as btnPreVenda_Click, using the CONDICIONAL_LIBERACAO type, with
       /// FinalizarCondicional run after acceptance and VerificarCondicionalLiberacoes as the
       /// check.
       /// </summary>
       [DirectMethod (Namespace = "PelnoDex.Web.Operacoes.Atendimento", ShowMask = true)]
        public void btnCondicional_Click(Boolean result)
        {
            try
            {
                if (!result) { return; }

                hiddenTipoFinalizacao.StatelessValue = CONDICIONAL_LIBERACAO.FormatString().Encrypt();
                OperacaoLiberacaoControl.LiberacaoAceita += FinalizarCondicional;
                OperacaoLiberacaoControl.VerificarLiberacoes += VerificarCondicionalLiberacoes;
                OperacaoLiberacaoControl.ClearOperacaoLiberacao();
                OperacaoLiberacaoControl.OnVerificarLiberacoes();
            }
            catch (Exception exc)
            {
                this.windowFinalizacao.Hide();
                ControlUtils.ShowMessageBox(exc.Message);
            }
        }
        #endregion

        #endregion
    }
}
