/*
 * Builds the counter service screen's configurable service-order fields and runs the checks that
 * come before printing or finishing a conditional sale. VerificarCamposOrdemSevico reads the
 * company's field configuration. For each active slot, InserirCampoOrdemServico creates a control
 * inside fieldSetOrdemServico and stores it, through ref, in the matching OsCampo field.
 * CheckOrdemServicoCampo later reads those same controls through GetOrdemServicoCampoValue to
 * enforce required slots, and SetOrdemServicoCampoValue writes stored values back into them.
 * Imprimir and FinalizarCondicional share one sequence: check parameters, save the service, then
 * compare Atendimento's final discounts with the discount control before any report or tab opens.
 */
using System;
using System.Web.UI;
using PelnoDex.Domain.Entities.Cadastro.OrdemServico;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Core;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using Veltatec.Base.Utils;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Web.UI.Entity.Extensions;
using Ext.Net;
using PelnoDex.Business.Utils;
using Veltatec.Base.Enums;
using Veltatec.Data.Framework.Manager;

namespace PelnoDex.Web.Operacoes.Atendimento
{
    /// <summary>
    /// Classe de tela que permite lançar os atendimentos
    /// </summary>
    public partial class FrmAtendimentoBalcao : WPGenerica
    {
        /// <summary>
        /// Validates the service and opens the confirmation tab for a conditional sale, then
        /// destroys the current tab. Every failure ends in an exception for the caller to show, and
        /// the tab stays open when any check fails.
        /// </summary>
        private void FinalizarCondicional()
        {
            try
            {
                ClienteVO cliente = new ClienteVO();
                // Only the keys of the selected customer are loaded, because the comparison below
                // uses just the Id.
                cliente = (ClienteVO)txtCliente.GetEntityOnlyWithKeys<ClienteVO>();

                // The company's general consumer customer is rejected, so a conditional sale is
                // always tied to an identified customer.
                if (cliente.Id == ((ClienteVO)PreferenciaEmpresaClienteBusiness.GetClienteConsumidorGeral(PageUtils.GetEmpresaLogada(Page))).Id)
                {
                    throw new Exception("Não é possível efetuar um condicional para um Cliente Consumidor Padrão.");
                }

                // Parameters are checked and the service saved before the discount checks. Those
                // checks compare Atendimento's final discounts with the values in the discount
                // control. On a mismatch they switch to the discount tab and throw.
                this.CheckParametros();

                this.SaveAtendimento();

                CheckDescontoFinalServico();
                CheckDescontoFinalProduto();

                // The second argument tells whether this is a service order. The result decides
                // which count below must be non-zero.
                bool temPermissao = OrdemServicoBusiness.HasPermission(PageUtils.GetEmpresaLogada(Page), Atendimento.Tipo == AtendimentoTipoEnum.OrdemServico);

                decimal countItems = AtendimentoBusiness.GetCountQuantidadeItems(Atendimento);

                int countServicos = AtendimentoBusiness.GetCountServicos(Atendimento);

                // Without permission there must be some product quantity, and with permission
                // there must be some service. Example: countItems 0 and temPermissao false throws
                // the product message; countItems 5, countServicos 0 and temPermissao true throws
                // the service message.
                if (countItems == 0 && !temPermissao)
                {
                    throw new Exception("Não é possível finalizar o atendimento sem produtos válidos.");
                }
                else if (countServicos == 0 && temPermissao)
                {
                    throw new Exception("Não é possível finalizar o atendimento sem serviços válidos.");
                }

                // The open-state check comes after the save and the counts, so a service that is
                // not open is still saved before this exception.
                if (Atendimento.Estado != AtendimentoEstadoEnum.Aberto)
                {
                    throw new Exception("O atendimento não está aberto.");
                }

                // Expenses, profit and taxes are recalculated before the confirmation page opens,
                // so that page reads current totals.
                AtendimentoBusiness.CalcularDespesasLucroImpostos(Atendimento);

                // The prefix is added only once. For example, "tab12" becomes "parent.tab12", and
                // "parent.tab12" is left as it is.
                String idParent = TabId.StartsWith("parent.") ? TabId : "parent." + TabId;
                PageVO pagina = Core.Repository.Paginas["~/Operacoes/Atendimento/FrmCondicionalConfirmacao.aspx"];

                // The primary key is encrypted into the query string, and the TabId is passed
                // without the prefix so the confirmation page can refer back to this tab.
                ControlUtils.ShowTabCadOperacao(idParent, null, "Condicional", Page, String.Format("{0}?PrimaryKey={1}&TabId={2}", pagina.Url, EncryptUtils.Encrypt(Atendimento.PrimaryKey), TabId), true);

                // The current tab is destroyed only after the confirmation tab has been requested.
                ControlUtils.Call(ControlUtils.GetDestroyParentControl(""));
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Prints the service. On any failure the finalization window is hidden, and the error is
        /// shown as a message box instead of a notification.
        /// </summary>
        public void btnImprimir_Click(object sender, DirectEventArgs e)
        {
            try
            {
                Imprimir(ATENDIMENTO);
            }
            catch (Exception ex)
            {
                windowFinalizacao.Hide();
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Prints the service-order opening document, with the same error handling as the service
        /// print.
        /// </summary>
        public void btnImprimirAbertura_Click(object sender, DirectEventArgs e)
        {
            try
            {

                Imprimir(ORDEM_SERVICO_ABERTURA);

            }
            catch (Exception ex)
            {
                windowFinalizacao.Hide();
                ControlUtils.ShowMessageBox(ex);
            }

        }

        /// <summary>
        /// Saves the service and opens a report tab for the given operation. The parameter check,
        /// save and discount checks run for every operation value. Only ATENDIMENTO also requires
        /// products or services and an open state. ORDEM_SERVICO_ABERTURA prints with no count or
        /// state check. Any other value prints nothing but still reaches the grid reload.
        /// </summary>
        public void Imprimir(String operacao)
        {
         
            this.CheckParametros();
            this.SaveAtendimento();
            CheckDescontoFinalServico();
            CheckDescontoFinalProduto();
              
            String idParent = TabId.StartsWith("parent.") ? TabId : "parent." + TabId;
            // The same count and state rules as FinalizarCondicional apply here, so a service
            // cannot be printed in a state that could not be finished.
            if (operacao == ATENDIMENTO)
            {
                bool temPermissao = OrdemServicoBusiness.HasPermission(PageUtils.GetEmpresaLogada(Page), Atendimento.Tipo == AtendimentoTipoEnum.OrdemServico);

                decimal countItems = AtendimentoBusiness.GetCountQuantidadeItems(Atendimento);

                int countServicos = AtendimentoBusiness.GetCountServicos(Atendimento);

                if (countItems == 0 && !temPermissao)
                {
                    throw new Exception("Não é possível finalizar o atendimento sem produtos válidos.");
                }
                else if (countServicos == 0 && temPermissao)
                {
                    throw new Exception("Não é possível finalizar o atendimento sem serviços válidos.");
                }

                if (Atendimento.Estado != AtendimentoEstadoEnum.Aberto)
                {
                    throw new Exception("O atendimento não está aberto.");
                }

                Relatorios.Operacoes.Atendimento.AtendimentoReportUtils.PrintAtendimentoTab(Page, idParent, Atendimento);
            }
            else if (operacao == ORDEM_SERVICO_ABERTURA)
            {
                Relatorios.Operacoes.Atendimento.AtendimentoReportUtils.PrintOrdemServicoAberturaTab(Page, idParent, Atendimento);
            }

            // When the screen was opened from a grid, that grid is reloaded in the parent frame so
            // it shows the saved changes.
            if (GridId != null)
            {
                ControlUtils.Call(ExtHelper.ReloadGrid("parent." + GridId));
            }

        }

        /// <summary>
        /// Nothing is checked while Atendimento is null. Otherwise the stored final service
        /// discount must equal the control's value exactly. The discount tab is activated before
        /// the throw, so the user lands on the field to fix.
        /// </summary>
        private void CheckDescontoFinalServico()
        {
            if (Atendimento != null && Atendimento.DescontoServicoValorFinal != ucAtendimentoDescontoAcrescimoOutrasDespesas.GetDescontoValorServicoFinal())
            {
                tabAtendimento.SetActiveTab(panelDesconto);
                throw new Exception("Desconto não aplicado ou o valor do desconto difere do aplicado no atendimento.");
            }
        }

        /// <summary>
        /// Same rule as the service check, applied to the final product discount.
        /// </summary>
        private void CheckDescontoFinalProduto()
        {
            if (Atendimento != null && Atendimento.DescontoProdutoValorFinal != ucAtendimentoDescontoAcrescimoOutrasDespesas.GetDescontoValorProdutoFinal())
            {
                tabAtendimento.SetActiveTab(panelDesconto);
                throw new Exception("Desconto não aplicado ou o valor do desconto difere do aplicado no atendimento.");
            }
        }

        /// <summary>
        /// Same pattern for the final service surcharge: a mismatch with the control activates the
        /// discount tab and throws.
        /// </summary>
        private void CheckAcrescimoFinalServico()
        {
            if (Atendimento != null && Atendimento.AcrescimoServicoValorFinal != ucAtendimentoDescontoAcrescimoOutrasDespesas.GetAcrescimoValorServicoFinal())
            {
                tabAtendimento.SetActiveTab(panelDesconto);
                throw new Exception("Acrescimo não aplicado ou o valor do acrescimo difere do aplicado no atendimento.");
            }
        }

        /// <summary>
        /// Same pattern for the final product surcharge.
        /// </summary>
        private void CheckAcrescimoFinalProduto()
        {
            if (Atendimento != null && Atendimento.AcrescimoProdutoValorFinal != ucAtendimentoDescontoAcrescimoOutrasDespesas.GetAcrescimoValorProdutoFinal())
            {
                tabAtendimento.SetActiveTab(panelDesconto);
                throw new Exception("Acrescimo não aplicado ou o valor do acrescimo difere do aplicado no atendimento.");
            }
        }

        /// <summary>
        /// Same pattern for the final service other-expenses value.
        /// </summary>
        private void CheckOutrasDespesasFinalServico()
        {
            if (Atendimento != null && Atendimento.OutrasDespesasServicoValorFinal != ucAtendimentoDescontoAcrescimoOutrasDespesas.GetOutrasDespesasValorServicoFinal())
            {
                tabAtendimento.SetActiveTab(panelDesconto);
                throw new Exception("Outras despesas não aplicadas ou o valor das outras despesas difere do aplicado no atendimento.");
            }
        }

        /// <summary>
        /// Same pattern for the final product other-expenses value.
        /// </summary>
        private void CheckOutrasDespesasFinalProduto()
        {
            if (Atendimento != null && Atendimento.OutrasDespesasProdutoValorFinal != ucAtendimentoDescontoAcrescimoOutrasDespesas.GetOutrasDespesasValorProdutoFinal())
            {
                tabAtendimento.SetActiveTab(panelDesconto);
                throw new Exception("Outras despesas não aplicadas ou o valor das outras despesas difere do aplicado no atendimento.");
            }
        }

        /// <summary>
        /// Builds the extra service-order fields configured for the company. Without a
        /// configuration nothing is built and the field set keeps its current visibility. Slots are
        /// added in order 1 to 15, and the slot number becomes part of each control ID: slot 3 as
        /// text becomes txtCampo_3.
        /// </summary>
        private void VerificarCamposOrdemSevico(EmpresaVO empresa)
        {


            // Each field is added as a new control, so the method relies on running once for each
            // control tree. Running it twice would add a second control with the same ID.
            OrdemServicoCampoVO ordemServicoCampo = OrdemServicoBusiness.GetOrdemServicoCampo(empresa);

            if (ordemServicoCampo == null)
                return;
            // Each active slot passes its own OsCampo field by ref, so the created control is kept
            // there for the later value checks and writes. Inactive slots leave their field
            // unchanged.
            if (ordemServicoCampo.AtivoCampo1)
            {
                InserirCampoOrdemServico(ordemServicoCampo.TipoCampo1, ordemServicoCampo.DescricaoCampo1, ordemServicoCampo.IsObrigatorioCampo1,
                                         ordemServicoCampo.IsSearchCampo1, ref OsCampo1, "1");

            }
            if (ordemServicoCampo.AtivoCampo2)
            {
                InserirCampoOrdemServico(ordemServicoCampo.TipoCampo2, ordemServicoCampo.DescricaoCampo2, ordemServicoCampo.IsObrigatorioCampo2,
                                         ordemServicoCampo.IsSearchCampo2, ref OsCampo2, "2");


            }
            if (ordemServicoCampo.AtivoCampo3)
            {
                InserirCampoOrdemServico(ordemServicoCampo.TipoCampo3, ordemServicoCampo.DescricaoCampo3, ordemServicoCampo.IsObrigatorioCampo3,
                                        ordemServicoCampo.IsSearchCampo3, ref OsCampo3, "3");


            }
            if (ordemServicoCampo.AtivoCampo4)
            {
                InserirCampoOrdemServico(ordemServicoCampo.TipoCampo4, ordemServicoCampo.DescricaoCampo4, ordemServicoCampo.IsObrigatorioCampo4,
                                       ordemServicoCampo.IsSearchCampo4, ref OsCampo4, "4");


            }
            if (ordemServicoCampo.AtivoCampo5)
            {
                InserirCampoOrdemServico(ordemServicoCampo.TipoCampo5, ordemServicoCampo.DescricaoCampo5, ordemServicoCampo.IsObrigatorioCampo5,
                                        ordemServicoCampo.IsSearchCampo5, ref OsCampo5, "5");

            }
            if (ordemServicoCampo.AtivoCampo6)
            {
                InserirCampoOrdemServico(ordemServicoCampo.TipoCampo6, ordemServicoCampo.DescricaoCampo6, ordemServicoCampo.IsObrigatorioCampo6,
                                       ordemServicoCampo.IsSearchCampo6, ref OsCampo6, "6");


            }
            if (ordemServicoCampo.AtivoCampo7)
            {
                InserirCampoOrdemServico(ordemServicoCampo.TipoCampo7, ordemServicoCampo.DescricaoCampo7, ordemServicoCampo.IsObrigatorioCampo7,
                                     ordemServicoCampo.IsSearchCampo7, ref OsCampo7, "7");


            }
            if (ordemServicoCampo.AtivoCampo8)
            {
                InserirCampoOrdemServico(ordemServicoCampo.TipoCampo8, ordemServicoCampo.DescricaoCampo8, ordemServicoCampo.IsObrigatorioCampo8,
                                       ordemServicoCampo.IsSearchCampo8, ref OsCampo8, "8");

            }
            if (ordemServicoCampo.AtivoCampo9)
            {
                InserirCampoOrdemServico(ordemServicoCampo.TipoCampo9, ordemServicoCampo.DescricaoCampo9, ordemServicoCampo.IsObrigatorioCampo9,
                                         ordemServicoCampo.IsSearchCampo9, ref OsCampo9, "9");

            }
            if (ordemServicoCampo.AtivoCampo10)
            {
                InserirCampoOrdemServico(ordemServicoCampo.TipoCampo10, ordemServicoCampo.DescricaoCampo10, ordemServicoCampo.IsObrigatorioCampo10,
                                         ordemServicoCampo.IsSearchCampo10, ref OsCampo10, "10");

            }
            if (ordemServicoCampo.AtivoCampo11)
            {
                InserirCampoOrdemServico(ordemServicoCampo.TipoCampo11, ordemServicoCampo.DescricaoCampo11, ordemServicoCampo.IsObrigatorioCampo11,
                                          ordemServicoCampo.IsSearchCampo11, ref OsCampo11, "11");


            }
            if (ordemServicoCampo.AtivoCampo12)
            {
                InserirCampoOrdemServico(ordemServicoCampo.TipoCampo12, ordemServicoCampo.DescricaoCampo12, ordemServicoCampo.IsObrigatorioCampo12,
                                       ordemServicoCampo.IsSearchCampo12, ref OsCampo12, "12");


            }
            if (ordemServicoCampo.AtivoCampo13)
            {
                InserirCampoOrdemServico(ordemServicoCampo.TipoCampo13, ordemServicoCampo.DescricaoCampo13, ordemServicoCampo.IsObrigatorioCampo13,
                                        ordemServicoCampo.IsSearchCampo13, ref OsCampo13, "13");


            }
            if (ordemServicoCampo.AtivoCampo14)
            {
                InserirCampoOrdemServico(ordemServicoCampo.TipoCampo14, ordemServicoCampo.DescricaoCampo14, ordemServicoCampo.IsObrigatorioCampo14,
                                       ordemServicoCampo.IsSearchCampo14, ref OsCampo14, "14");


            }
            if (ordemServicoCampo.AtivoCampo15)
            {
                InserirCampoOrdemServico(ordemServicoCampo.TipoCampo15, ordemServicoCampo.DescricaoCampo15, ordemServicoCampo.IsObrigatorioCampo15,
                                             ordemServicoCampo.IsSearchCampo15, ref OsCampo15, "15");

            }
            // The field set is shown only when at least one control was added. With every slot
            // inactive it keeps its earlier visibility.
            if (fieldSetOrdemServico.ContentControls.Count > 0)
            {
                fieldSetOrdemServico.Show();
            }
        }

        /// <summary>
        /// Enforces required extra fields in slot order and stops at the first empty one: it
        /// focuses that control and throws with the field's configured description. Slots whose
        /// control is null are skipped. Atendimento must be loaded, because its Empresa selects the
        /// configuration.
        /// </summary>
        private void CheckOrdemServicoCampo()
        {
            OrdemServicoCampoVO ordemServicoCampo = OrdemServicoBusiness.GetOrdemServicoCampo(Atendimento.Empresa);

            if (ordemServicoCampo != null)
            {                

                if (ordemServicoCampo.AtivoCampo1)
                {
                    if (OsCampo1 != null)
                    {
                        String OscampoPreenchidoValue1 = GetOrdemServicoCampoValue(OsCampo1, ordemServicoCampo.TipoCampo1);
                        // A checkbox slot yields "True" or "False", which is never empty, so a
                        // required checkbox always passes this check.
                        if (StringUtils.IsEmpty(OscampoPreenchidoValue1) && ordemServicoCampo.IsObrigatorioCampo1)
                        {
                            OsCampo1.Focus();
                            throw new Exception("O campo " + ordemServicoCampo.DescricaoCampo1 + " é obrigatório.");
                        }
                    }
                }
                    // From slot 2 on, a slot is checked whenever its control exists, and that
                    // control exists only when VerificarCamposOrdemSevico found the slot active.
                    if (OsCampo2 != null)
                    {
                        String OscampoPreenchidoValue2 = GetOrdemServicoCampoValue(OsCampo2, ordemServicoCampo.TipoCampo2);
                        if (StringUtils.IsEmpty(OscampoPreenchidoValue2) && ordemServicoCampo.IsObrigatorioCampo2)
                        {
                            OsCampo2.Focus();
                            throw new Exception("O campo " + ordemServicoCampo.DescricaoCampo2 + " é obrigatório.");
                        }
                    }


                    if (OsCampo3 != null)
                    {
                        String OscampoPreenchidoValue3 = GetOrdemServicoCampoValue(OsCampo3, ordemServicoCampo.TipoCampo3);
                        if (StringUtils.IsEmpty(OscampoPreenchidoValue3) && ordemServicoCampo.IsObrigatorioCampo3)
                        {
                            OsCampo3.Focus();
                            throw new Exception("O campo " + ordemServicoCampo.DescricaoCampo3 + " é obrigatório.");
                        }
                    }

                    if (OsCampo4 != null)
                    {
                        String OscampoPreenchidoValue4 = GetOrdemServicoCampoValue(OsCampo4, ordemServicoCampo.TipoCampo4);
                        if (StringUtils.IsEmpty(OscampoPreenchidoValue4) && ordemServicoCampo.IsObrigatorioCampo4)
                        {
                            OsCampo4.Focus();
                            throw new Exception("O campo " + ordemServicoCampo.DescricaoCampo4 + " é obrigatório.");
                        }
                    }

                    if (OsCampo5 != null)
                    {
                        String OscampoPreenchidoValue5 = GetOrdemServicoCampoValue(OsCampo5, ordemServicoCampo.TipoCampo5);
                        if (StringUtils.IsEmpty(OscampoPreenchidoValue5) && ordemServicoCampo.IsObrigatorioCampo5)
                        {
                            OsCampo5.Focus();
                            throw new Exception("O campo " + ordemServicoCampo.DescricaoCampo5 + " é obrigatório.");
                        }
                    }
                    if (OsCampo6 != null)
                    {
                        String OscampoPreenchidoValue6 = GetOrdemServicoCampoValue(OsCampo6, ordemServicoCampo.TipoCampo6);
                        if (StringUtils.IsEmpty(OscampoPreenchidoValue6) && ordemServicoCampo.IsObrigatorioCampo6)
                        {
                            OsCampo6.Focus();
                            throw new Exception("O campo " + ordemServicoCampo.DescricaoCampo6 + " é obrigatório.");
                        }
                    }

                    if (OsCampo7 != null)
                    {
                        String OscampoPreenchidoValue7 = GetOrdemServicoCampoValue(OsCampo7, ordemServicoCampo.TipoCampo7);
                        if (StringUtils.IsEmpty(OscampoPreenchidoValue7) && ordemServicoCampo.IsObrigatorioCampo7)
                        {
                            OsCampo7.Focus();
                            throw new Exception("O campo " + ordemServicoCampo.DescricaoCampo7 + " é obrigatório.");
                        }
                    }
                    if (OsCampo8 != null)
                    {
                        String OscampoPreenchidoValue8 = GetOrdemServicoCampoValue(OsCampo8, ordemServicoCampo.TipoCampo8);
                        if (StringUtils.IsEmpty(OscampoPreenchidoValue8) && ordemServicoCampo.IsObrigatorioCampo8)
                        {
                            OsCampo8.Focus();
                            throw new Exception("O campo " + ordemServicoCampo.DescricaoCampo8 + " é obrigatório.");
                        }
                    }

                    if (OsCampo9 != null)
                    {
                        string campoPreenchidoValue9 = GetOrdemServicoCampoValue(OsCampo9, ordemServicoCampo.TipoCampo9);
                        if (StringUtils.IsEmpty(campoPreenchidoValue9) && ordemServicoCampo.IsObrigatorioCampo9)
                        {
                            OsCampo9.Focus();
                            throw new Exception("O campo " + ordemServicoCampo.DescricaoCampo9 + " é obrigatório.");
                        }
                    }
                    if (OsCampo10 != null)
                    {
                        string ano = GetOrdemServicoCampoValue(OsCampo10, ordemServicoCampo.TipoCampo10);
                        if (StringUtils.IsEmpty(ano) && ordemServicoCampo.IsObrigatorioCampo10)
                        {
                            OsCampo10.Focus();
                            throw new Exception("O campo " + ordemServicoCampo.DescricaoCampo10 + " é obrigatório.");
                        }
                    }
                    if (OsCampo11 != null)
                    {
                        string cep = GetOrdemServicoCampoValue(OsCampo11, ordemServicoCampo.TipoCampo11);
                        if (StringUtils.IsEmpty(cep) && ordemServicoCampo.IsObrigatorioCampo11)
                        {
                            OsCampo11.Focus();
                            throw new Exception("O campo " + ordemServicoCampo.DescricaoCampo11 + " é obrigatório.");
                        }
                    }

                    if (OsCampo12 != null)
                    {
                        string csc = GetOrdemServicoCampoValue(OsCampo12, ordemServicoCampo.TipoCampo12);
                        if (StringUtils.IsEmpty(csc) && ordemServicoCampo.IsObrigatorioCampo12)
                        {
                            OsCampo12.Focus();
                            throw new Exception("O campo " + ordemServicoCampo.DescricaoCampo12 + " é obrigatório.");
                        }
                    }
                    if (OsCampo13 != null)
                    {
                        string dia = GetOrdemServicoCampoValue(OsCampo13, ordemServicoCampo.TipoCampo13);
                        if (StringUtils.IsEmpty(dia) && ordemServicoCampo.IsObrigatorioCampo13)
                        {
                            OsCampo13.Focus();
                            throw new Exception("O campo " + ordemServicoCampo.DescricaoCampo13 + " é obrigatório.");
                        }
                    }

                    if (OsCampo14 != null)
                    {
                        string data = GetOrdemServicoCampoValue(OsCampo14, ordemServicoCampo.TipoCampo14);
                        if (StringUtils.IsEmpty(data) && ordemServicoCampo.IsObrigatorioCampo14)
                        {
                            OsCampo14.Focus();
                            throw new Exception("O campo " + ordemServicoCampo.DescricaoCampo14 + " é obrigatório.");
                        }
                    }
                    if (OsCampo15 != null)
                    {
                        string hora = GetOrdemServicoCampoValue(OsCampo15, ordemServicoCampo.TipoCampo15);
                        if (StringUtils.IsEmpty(hora) && ordemServicoCampo.IsObrigatorioCampo15)
                        {
                            OsCampo15.Focus();
                            throw new Exception("O campo " + ordemServicoCampo.DescricaoCampo15 + " é obrigatório.");
                        }
                    }


            }
        }

        /// <summary>
        /// Creates the control for one slot and appends it to the field set. Bool gives a checkbox
        /// and AreaTexto gives a text area. Every other type, null included, gives a text box. The
        /// ID prefix depends on the control kind: chkCampo_, txaCampo_ or txtCampo_.
        /// </summary>
        private void InserirCampoOrdemServico(OrdemServicoCampoTipoEnum? tipoCampo, String descricaoCampo,
                                                                        Boolean isObrigatorioCampo, Boolean isSearchCampo, ref Control control, String campo)
        {

            if (tipoCampo == OrdemServicoCampoTipoEnum.Bool)
            {
                control = new PCheckBox();
                control.ID = "chkCampo_" + campo;
                ((PCheckBox)control).FieldLabel = descricaoCampo;
                fieldSetOrdemServico.ContentControls.Add(control);
            }
            else if (tipoCampo == OrdemServicoCampoTipoEnum.AreaTexto)
            {
                // The text area is limited to 100 characters and 350 pixels wide, the same limit
                // as the text box branch.
                control = new PTextArea();
                control.ID = "txaCampo_" + campo;
                ((PTextArea)control).MaxLength = 100;
                ((PTextArea)control).FieldLabel = descricaoCampo;
                ((PTextArea)control).Width = 350;
                fieldSetOrdemServico.ContentControls.Add(control);
            }
            else
            {
                control = new PTextBox();
                control.ID = "txtCampo_" + campo;
                ((PTextBox)control).MaxLength = 100;
                ((PTextBox)control).FieldLabel = descricaoCampo;
                // Only the text box marks required input itself. A required checkbox or text area
                // depends on CheckOrdemServicoCampo alone.
                if (isObrigatorioCampo)
                {
                    ((PTextBox)control).ControleDeDado = DataControl.Requerido;
                }
                // Texto gets a string type at width 350, and Numero and Decimal get integer or
                // decimal types at width 100. A text box created for any other type, null
                // included, gets none of these settings.
                if (tipoCampo == OrdemServicoCampoTipoEnum.Texto)
                {
                    ((PTextBox)control).TipoDeDado = DataType.String;
                    ((PTextBox)control).Width = 350;
                }
                if (tipoCampo == OrdemServicoCampoTipoEnum.Numero)
                {
                    ((PTextBox)control).TipoDeDado = DataType.Integer;
                    ((PTextBox)control).Width = 100;
                }
                if (tipoCampo == OrdemServicoCampoTipoEnum.Decimal)
                {
                    ((PTextBox)control).TipoDeDado = DataType.Decimal;
                    ((PTextBox)control).Width = 100;
                }

                fieldSetOrdemServico.ContentControls.Add(control);
            }
        }

        /// <summary>
        /// Reads a slot's value as a string, using the same type that chose the control in
        /// InserirCampoOrdemServico. If the cast does not match the control actually created, it
        /// throws InvalidCastException. A type outside the five listed, null included, returns
        /// null.
        /// </summary>
        private String GetOrdemServicoCampoValue(Control control, OrdemServicoCampoTipoEnum? tipoCampo)
        {
            if (tipoCampo == OrdemServicoCampoTipoEnum.Bool)
            {
                return ((PCheckBox)control).Checked.ToString();
            }
            else if (tipoCampo == OrdemServicoCampoTipoEnum.AreaTexto)
            {
                return ((PTextArea)control).Text;
            }
            else if (tipoCampo == OrdemServicoCampoTipoEnum.Texto)
            {
                return ((PTextBox)control).Text;
                }
            else if (tipoCampo == OrdemServicoCampoTipoEnum.Numero)
            {
                    // Number and decimal slots are read through the control's typed getters and
                    // turned back into strings, so the value follows the culture's number format.
                    return ((PTextBox)control).GetIntegerValue().ToString();
                
            }
            else if (tipoCampo == OrdemServicoCampoTipoEnum.Decimal)
            {
                    return ((PTextBox)control).GetDecimalValue().ToString();
             
            }
            return null;

        }

        /// <summary>
        /// Writes a stored string back into a slot's control, and does nothing for a null control.
        /// A checkbox is set through ConvertibleUtils.ToBoolean. Every type other than Bool and
        /// AreaTexto goes to a text box, the same fallback InserirCampoOrdemServico uses when it
        /// creates the control.
        /// </summary>
        private void SetOrdemServicoCampoValue(Control control, string value, OrdemServicoCampoTipoEnum? tipoCampo)
        {
            if (control != null)
            {
                if (tipoCampo == OrdemServicoCampoTipoEnum.Bool)
                {
                    ((PCheckBox)control).Checked = ConvertibleUtils.ToBoolean(value);
                }
                else if (tipoCampo == OrdemServicoCampoTipoEnum.AreaTexto)
                {
                    ((PTextArea)control).SetValue(value);
                }
                else
                {
                    ((PTextBox)control).SetValue(value);
                }
            }
        }



        /// <summary>
        /// Client-callable method that opens the equivalence window for the product chosen in the
        /// product grid or in the product search field. The origin is recorded, so the double-click
        /// handler later acts only when the search came from the window.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Atendimento", ShowMask = true)]
        public void ReloadUcConsultaEquivalencia(String origem)
        {
            ProdutoEmbalagemVO entityInstance = new ProdutoEmbalagemVO();
            // Old prefilters are cleared first, so a previous product's equivalence filter does
            // not carry over to this search.
            UcConsultaEquivalencia.GridPanel.ClearPreFilters();

            if (origem == ORIGEM_GRID)
            {
                ProdutoPesquisaAtendimentoVC produtoVC = new ProdutoPesquisaAtendimentoVC();

                // Only the equivalence group id of the selected row is loaded, because that id is
                // all the prefilter needs.
                ProdutoPesquisaAtendimentoVC produto = gridProdutos.GridPanel.GetSelectedEntity<ProdutoPesquisaAtendimentoVC>(ExpressionList.New(() => produtoVC.ProdutoEmbalagem.ProdutoEmbalagemEquivalencia.Id));

                // With no selected row, or a product with no equivalence group, no equivalence
                // prefilter is added, but the origin is still recorded and the window still opens.
                if (produto != null && produto.ProdutoEmbalagem.ProdutoEmbalagemEquivalencia != null)
                {
                    UcConsultaEquivalencia.GridPanel.AddPreFilter(() => entityInstance.ProdutoEmbalagemEquivalencia.Id, produto.ProdutoEmbalagem.ProdutoEmbalagemEquivalencia.Id, true);
                }
                HiddenOrigemEquivalencia.StatelessValue = ORIGEM_GRID;
            }
            else if (origem == ORIGEM_WINDOW)
            {
                ProdutoConsultaVW produtoVC = new ProdutoConsultaVW();

                // Same lookup as the grid branch, but it reads the product currently held by the
                // search field.
                ProdutoConsultaVW produto = txtProdutoConsulta.GetEntity<ProdutoConsultaVW>(ExpressionList.New(() => produtoVC.ProdutoEmbalagem.ProdutoEmbalagemEquivalencia.Id));

                if (produto != null && produto.ProdutoEmbalagem.ProdutoEmbalagemEquivalencia != null)
                {
                    UcConsultaEquivalencia.GridPanel.AddPreFilter(() => entityInstance.ProdutoEmbalagemEquivalencia.Id, produto.ProdutoEmbalagem.ProdutoEmbalagemEquivalencia.Id, true);
                }
                HiddenOrigemEquivalencia.StatelessValue = ORIGEM_WINDOW;
            }
            // Any origin other than the two constants skips both branches and opens the window
            // with the prefilters cleared.
            WindowEquivalencia.Show();
            // The reload runs after the prefilters are set, so the grid's first load already uses
            // them.
            UcConsultaEquivalencia.GridPanel.ReloadSync();
        }
        /// <summary>
        /// Exclui do banco de dados somente os registros do atendimento, gravados 
        /// como no faturamento, e que sejam Nào Gerados em faturamento eletronico.
        /// </summary>
        /// <param name="atualizarTotaisAtendimento"></param>
        private void ExcluirEAtualizarTodosFaturamentosNaoGeradosEAtualizarInterface(Boolean atualizarTotaisAtendimento)
        {
            // The billing control deletes the non-generated billing entries and receives the flag
            // as it was passed in. The service is reloaded afterwards, so the screen shows its
            // state after the deletion.
            ucAtendimentoFaturamento.ExcluirEAtualizarTodosFaturamentosNaoGerados(atualizarTotaisAtendimento);
            LoadAtendimento();
        }
    }
}
