/*
 * Confirms a service or product line on the counter attendance page through a supervisor release
 * step. Each confirm button loads the searched item, writes an encrypted marker of the pending
 * confirmation into a hidden field, attaches the supervisor check, acceptance and verification
 * handlers to OperacaoLiberacaoControl, clears that control and asks it to verify releases.
 * ConfirmarServico, attached to LiberacaoAceita, reloads the attendance, requires it to be open,
 * then creates or updates the service item inside one transaction and commits it. After the commit
 * it refreshes billing, the item grid and the service window, and its finally block clears the
 * marker whatever the outcome.
 */
using System;
using System.Linq;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Business.Preferencias.Empresa.OrdemServico;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Supervisao;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.OrdemServico;
using PelnoDex.Domain.Entities.Operacao.Supervisao;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Utils;

namespace PelnoDex.Web.Operacoes.Atendimento
{
    public partial class FrmAtendimentoBalcao : WPGenerica
    {
        #region Events

        /// <summary>
        /// Any exception raised while starting the release flow is shown in a message box instead
        /// of escaping the DirectEvent.
        /// </summary>
        private void btnConfirmarServico_Click(Object sender, DirectEventArgs e)
        {
            try
            {
                DoConfirmarServico_Click();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Product counterpart of the service click handler, with the same message-box handling of
        /// exceptions.
        /// </summary>
        private void btnConfirmarProduto_Click(Object sender, DirectEventArgs e)
        {
            try
            {
                DoConfirmarProduto_Click();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }
        #endregion
        #region Metodos

        /// <summary>
        /// servicoConsulta is filled here because ConfirmarServico later reads its price, base
        /// value and commission from it, so this must run before the release is accepted.
        /// </summary>
        void DoConfirmarServico_Click()
        {
            try
            {
                servicoConsulta = GetServicoConsulta();
                // This marker records that a service confirmation is pending; the finally block of
                // ConfirmarServico sets it back to null.
                hiddenTipoFinalizacao.StatelessValue = CONFIRMAR_SERVICO_LIBERACAO.FormatString().Encrypt();
                OperacaoLiberacaoControl.SupervisorPodeLiberar += SupervisorPodeLiberar_ConfirmarServico;
                OperacaoLiberacaoControl.LiberacaoAceita += ConfirmarServico;
                OperacaoLiberacaoControl.VerificarLiberacoes += VerificarServicoEstoqueLiberacoes;
                // The release control's earlier state is cleared before OnVerificarLiberacoes
                // starts verification with the handlers attached above.
                OperacaoLiberacaoControl.ClearOperacaoLiberacao();
                OperacaoLiberacaoControl.OnVerificarLiberacoes();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Same flow as the service path, but it fills produtoConsulta and attaches the product
        /// handlers ConfirmarProduto and VerificarProdutoEstoqueLiberacoes.
        /// </summary>
        void DoConfirmarProduto_Click()
        {
            try
            {
                produtoConsulta = GetProdutoConsulta();
                hiddenTipoFinalizacao.StatelessValue = CONFIRMAR_PRODUTO_LIBERACAO.FormatString().Encrypt();
                OperacaoLiberacaoControl.SupervisorPodeLiberar += SupervisorPodeLiberar_ConfirmarProduto;
                OperacaoLiberacaoControl.LiberacaoAceita += ConfirmarProduto;
                OperacaoLiberacaoControl.VerificarLiberacoes += VerificarProdutoEstoqueLiberacoes;
                OperacaoLiberacaoControl.ClearOperacaoLiberacao();
                OperacaoLiberacaoControl.OnVerificarLiberacoes();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Checks the supervisor's DescontoMaximoGeral against the total discount percentage typed
        /// in the service window. With 12 typed and a limit of 10, 12 &gt; 10 shows the message and
        /// returns false, while equal values pass. Errors are shown through ShowApplicationError
        /// and become false instead of being thrown.
        /// </summary>
        public bool SupervisorPodeLiberar_ConfirmarServico(SupervisorOperacionalVO supervisor, SupervisorOperacaoLiberacaoVO operacaoLiberacao)
        {
            try
            {
                // The supervisor parameter is replaced by the FillEntity result for the
                // discount-limit expression list, and DescontoMaximoGeral is read from that
                // result.
                supervisor = supervisor.FillEntity(SupervisorDescontoMaximoGeralExpressionList);
                Decimal descontoPercentual = txtServicoDescontoPercentualTotal.GetDecimalValue();
                if (descontoPercentual > supervisor.DescontoMaximoGeral)
                    throw new Exception($"O desconto máximo permitido para este supervisor é de {supervisor.DescontoMaximoGeral}%.");
                return true;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Same limit check as the service version, but it reads the total discount percentage from
        /// the product window.
        /// </summary>
        public bool SupervisorPodeLiberar_ConfirmarProduto(SupervisorOperacionalVO supervisor, SupervisorOperacaoLiberacaoVO operacaoLiberacao)
        {
            try
            {
                supervisor = supervisor.FillEntity(SupervisorDescontoMaximoGeralExpressionList);
                Decimal descontoPercentual = txtProdutoDescontoPercentualTotal.GetDecimalValue();
                if (descontoPercentual > supervisor.DescontoMaximoGeral)
                    throw new Exception($"O desconto máximo permitido para este supervisor é de {supervisor.DescontoMaximoGeral}%.");
                return true;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Runs the stock check and loads the attendance totals by the key in HiddenAtendimento. It
        /// checks the price table and resets the final discount, surcharge and other-expense
        /// amounts before writing the item. Any exception ends in one message box.
        /// </summary>
        public void ConfirmarServico()
        {
            try
            {
                // Runs before anything is loaded, so an exception from it skips all the work below
                // and goes straight to the outer catch.
                VerificarServicoEstoque();
                AtendimentoVO atendimentoVO = new AtendimentoVO();
                // Only the listed columns are fetched, and the criteria are built from the
                // attendance key kept in the hidden field.
                AtendimentoVO atendimento = atendimentoVO.GetEntityByCriteria<AtendimentoVO>(ExpressionList.New(() => atendimentoVO.Id,
                                                                                                        () => atendimentoVO.Empresa.Id,
                                                                                                        () => atendimentoVO.ValorTotalLiquido,
                                                                                                        () => atendimentoVO.ValorTotalLiquidoProduto,
                                                                                                        () => atendimentoVO.ValorTotalLiquidoServico,
                                                                                                        () => atendimentoVO.DescontoProdutoValor,
                                                                                                        () => atendimentoVO.DescontoProdutoValorFinal,
                                                                                                        () => atendimentoVO.DescontoServicoValor,
                                                                                                        () => atendimentoVO.DescontoServicoValorFinal),
                                                                                 DetachedCriteria.NewFromKeys<AtendimentoVO>(atendimentoVO, HiddenAtendimento.StatelessValue.FormatString()));
                VerificarTabelaPreco(atendimento);
                // Called with false before emSession is created.
                ucAtendimentoDescontoAcrescimoOutrasDespesas.ZerarDescontoAcrescimoOutrasDespesasFinalEExcluirFaturamentos(atendimento, false);
                // The inner catch rolls the transaction back and rethrows, so the outer catch
                // shows the message; the using block disposes the session either way.
                using (IEntityManager emSession = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    
                    try
                    {
                        emSession.BeginTransaction();
                        EmpresaVW empresaVW = PageUtils.GetEmpresaVWLogada(this.Page);
                        Boolean manterJanela = this.chkManterJanela.Checked;
                        // A non-empty hidden key means an existing service item is being edited
                        // rather than a new one inserted.
                        Boolean alterarProduto = !this.hiddenServicoPrimaryKey.StatelessValue.FormatString().IsEmpty();

                        ServicoItemVO servicoItem = new ServicoItemVO();
                        // The attendance is reloaded inside the session with its vendor fields;
                        // the technician auto-fill near the end reads its Vendedor.
                        this.Atendimento = atendimento.FillEntity(emSession, AtendimentoVendedorExpressionList);

                        
                        // Closes the parent control and throws, so the rollback runs and the outer
                        // catch shows a second message after this one.
                        if (this.Atendimento.Estado != AtendimentoEstadoEnum.Aberto)
                        {
                            ControlUtils.ShowMessageBox("Não é possível alterar um atendimento que não está aberto."); 
                            ControlUtils.Call(ControlUtils.GetDestroyParentControl(""));
                            throw new Exception("O atendimento foi fechado.");
                        }
                            

                        if (alterarProduto)
                        {
                            // In edit mode the item's key comes from the hidden field and
                            // MakeLoaded is called on it; a new item instead gets the current time
                            // as DataInclusao.
                            ManagedEntityUtils.SetPrimaryKey(servicoItem, this.hiddenServicoPrimaryKey.StatelessValue.FormatString());
                            servicoItem.MakeLoaded();
                        }
                        else
                            servicoItem.DataInclusao = DateTime.Now;
                        servicoItem.Atendimento = this.Atendimento;

                        // When no service technician is chosen, the attendance vendor field
                        // supplies the vendor used for matching and for the item.
                        VendedorVO vendedorServico = this.txtVendedorServico.GetEntityOnlyWithKeys<VendedorVO>() ?? this.txtVendedor.GetEntityOnlyWithKeys<VendedorVO>();
                        Decimal servicoQuantidadeFormVal = this.txtServicoQuantidade.GetDecimalValue();


                        // Merging applies only to new items, and only when the keep-window box is
                        // checked or the company allows one service per attendance. The first
                        // valid item by Id with the same attendance, company, service and vendor
                        // is reused. For example, an existing quantity of 2 plus 3 typed gives 5.
                        if (!alterarProduto && (manterJanela || PreferenciaEmpresaOrdemServicoBusiness.IsInserirApenasUmServicoPorAtendimento((EmpresaVO)empresaVW)))
                        {
                            ServicoItemVO servicoItemLocalizado = emSession.GetAllList<ServicoItemVO>(servicoItem, OrderBy.New(() => servicoItem.Id), AtendimentoBusiness.ServicoItemExpressionList,
                                                                                                DetachedCriteria.New(() => servicoItem.Atendimento.Id == this.Atendimento.Id, () => servicoItem.Atendimento.Empresa.Id == this.Atendimento.Empresa.Id,
                                                                                                                     () => servicoItem.Servico.Id == servicoConsulta.Id, () => servicoItem.Vendedor.Id == vendedorServico.Id,
                                                                                                                     () => servicoItem.Estado == ServicoItemEstadoEnum.Valido), 1).FirstOrDefault();
                            servicoItem = servicoItemLocalizado ?? servicoItem;
                            
                            // The query only returns open items, so a freshly created item keeps
                            // its initial quantity and the entered value is added to it; an item
                            // loaded in the cancelled state has its quantity replaced rather than
                            // increased.
                            if (servicoItem.Estado == ServicoItemEstadoEnum.Cancelado)
                                servicoItem.Quantidade = servicoQuantidadeFormVal;
                            else
                                servicoItem.Quantidade += servicoQuantidadeFormVal;
                        }
                        else
                            servicoItem.Quantidade = servicoQuantidadeFormVal;

                        // An edited item keeps its service unless none is loaded, while a new item
                        // always takes the searched service.
                        if (!alterarProduto || servicoItem.Servico == null)
                            servicoItem.Servico = servicoConsulta;

                        // A blank description falls back to the catalog description of the
                        // service.
                        servicoItem.Descricao = this.txtServicoDescricao.Text.IsEmpty() ? servicoItem.Servico.Descricao : this.txtServicoDescricao.Text;
                        // Price and base price are always taken from the searched service, also
                        // when editing.
                        servicoItem.PrecoVenda = servicoConsulta.ValorUnitario;
                        servicoItem.PrecoVendaBase = servicoConsulta.ValorBaseComissao;
                        servicoItem.ValorUnitarioBruto = GetServicoValorUnitarioBruto();
                        // The gross total uses the final, possibly merged, quantity, so the whole
                        // line is recomputed: a unit price of 50 with quantity 5 gives 250.
                        servicoItem.ValorTotalBruto = servicoItem.ValorUnitarioBruto * servicoItem.Quantidade;
                        servicoItem.DescontoProdutoValor = GetServicoDescontoValor();
                        // The percentage is derived from the gross total and the discount value
                        // through GetPercentualValue and rounded to two places.
                        servicoItem.DescontoProdutoPercentual = MathUtils.RoundD(FinancialsUtils.GetPercentualValue(servicoItem.ValorTotalBruto, servicoItem.DescontoProdutoValor), 2);
                        
                        // With the non-Produto discount fields at zero, the net total below
                        // reflects only the amounts entered in this window; the surcharge and
                        // other-expense pairs below are zeroed the same way.
                        servicoItem.DescontoValor = 0m;
                        servicoItem.DescontoPercentual = 0m;

                        servicoItem.AcrescimoProdutoValor = GetServicoAcrescimoValor();
                        servicoItem.AcrescimoProdutoPercentual = MathUtils.RoundD(FinancialsUtils.GetPercentualValue(servicoItem.ValorTotalBruto, servicoItem.AcrescimoProdutoValor), 2);
                        
                        servicoItem.AcrescimoValor = 0m;
                        servicoItem.AcrescimoPercentual = 0m;

                        servicoItem.OutrasDespesasProdutoValor = GetServicoOutrasDespesasValor();
                        servicoItem.OutrasDespesasProdutoPercentual = MathUtils.RoundD(FinancialsUtils.GetPercentualValue(servicoItem.ValorTotalBruto, servicoItem.OutrasDespesasProdutoValor), 2);
                        
                        servicoItem.OutrasDespesasValor = 0m;
                        servicoItem.OutrasDespesasPercentual = 0m;

                        servicoItem.Vendedor = vendedorServico;

                        // Net total is gross minus discount plus surcharge plus other expenses,
                        // rounded to two places: 250 - 25 + 10 + 5 gives 240.
                        Decimal valorTotalLiquido = MathUtils.Round(servicoItem.ValorTotalBruto - servicoItem.DescontoProdutoValor - servicoItem.DescontoValor +
                                                                     servicoItem.AcrescimoProdutoValor + servicoItem.AcrescimoValor + servicoItem.OutrasDespesasProdutoValor + servicoItem.OutrasDespesasValor, 2);

                        servicoItem.ValorTotalLiquido = valorTotalLiquido;

                        servicoItem.Comissao = servicoConsulta.Comissao;
                        // The net unit value comes directly from the price field and is not
                        // derived from the net total.
                        servicoItem.ValorUnitarioLiquido = this.txtServicoPreco.GetDecimalValue();
                        servicoItem.ValorBaseComissaoUnitario = this.txtServicoValorBaseComissao.GetDecimalValue();
                        // Uses the final quantity, so a merged item's commission base covers the
                        // accumulated amount.
                        servicoItem.ValorBaseComissaoTotal = servicoItem.ValorBaseComissaoUnitario * servicoItem.Quantidade;

                        // The item is marked valid whatever state it was loaded with.
                        servicoItem.Estado = ServicoItemEstadoEnum.Valido;

                        emSession.Save(servicoItem, ExpressionArrayServicoItem);
                        emSession.CommitTransaction();
                        // IsLoadedValores is reset to false so LoadValores recalculates the
                        // billing values with the new item before the new-billing validation runs.
                        ucAtendimentoFaturamento.IsLoadedValores = false;
                        ucAtendimentoFaturamento.LoadValores(ucAtendimentoFaturamento.IsLoadedValores);
                        ucAtendimentoFaturamento.SilentValidateNovoFaturamento();
                        // The grid reloads with its current sort direction and field, then the
                        // saved item is selected by its primary key.
                        gridServicoItens.GridPanel.RefreshData(-1, -1, gridServicoItens.GridPanel.StorePrimary.SortInfo.Direction, gridServicoItens.GridPanel.StorePrimary.SortInfo.Field,
                                                               new StoreRefreshDataEventArgs(), true, false);
                        gridServicoItens.GridPanel.RowSelecionModel.SelectById(servicoItem.PrimaryKey);
                        // Runs only after the item's transaction has been committed.
                        SaveAtendimento();

                        // Without keep-window, the Items tab clears the window and refocuses the
                        // search, while any other tab hides the window.
                        if (!manterJanela)
                        {
                            if (this.tabAtendimento.ActiveTab == this.pnlItens)
                            {
                                ControlUtils.LimpaTodosOsCamposNoContainer(this.windowServico);
                                this.txtServicoConsulta.Focus();
                            }
                            else
                                this.windowServico.Hide();
                        }
                        else
                        {
                            // Clearing the container also resets the keep-window box, so it is
                            // restored. Quantity goes back to 1, and focus on the search field is
                            // delayed by 300 ms.
                            ControlUtils.LimpaTodosOsCamposNoContainer(this.windowServico);
                            this.chkManterJanela.Checked = manterJanela;
                            this.txtServicoQuantidade.SetTextValue(1, false);
                            ControlUtils.Call(ExtHelper.SetTimeout(ExtHelper.SetFocus(this.txtServicoConsulta), 300));
                        }

                        // When the company preference is on, the technician field is prefilled
                        // with the attendance vendor for the next entry.
                        if (PreferenciaEmpresaOrdemServicoBusiness.AutoPreencherTecnicoServico((EmpresaVO)empresaVW))
                            this.txtVendedorServico.SearchEntity<VendedorVO>(this.Atendimento.Vendedor.FillEntity(VendedorNomeExpressionList));

                        // An edited item always closes the window, even with keep-window checked.
                        // Clearing the key makes the next confirmation insert a new item.
                        if (alterarProduto)
                            this.windowServico.Hide();
                        this.hiddenServicoPrimaryKey.StatelessValue = null;
                    }
                    catch
                    {
                        emSession.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
            finally
            {
                // Clears the pending-confirmation marker on success and on failure alike.
                hiddenTipoFinalizacao.StatelessValue = null;
                // Runs on success and on failure alike, calling MostrarEquilibrioValor with false.
                ucAtendimentoInformacoesFooter.MostrarEquilibrioValor(false);
            }
        }
        #endregion
    }
}
