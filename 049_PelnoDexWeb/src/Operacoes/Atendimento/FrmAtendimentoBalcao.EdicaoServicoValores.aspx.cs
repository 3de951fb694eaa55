/*
 * Handles editing of counter-service items and the client identification window for a partial page
 * class, all through Ext.Net direct events. A grid row selection is loaded into a value object
 * with a fixed expression list, rejected if cancelled, and then either passed to a window opener
 * or copied field by field into the service window. Client-side recalculation scripts are attached
 * to the service and product value fields, and small getters read those fields back as decimals,
 * rounding or clamping where needed. The identification handler clears its window and prefills it
 * from the CPF/CNPJ, the stored service address and the selected client before showing it.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.Utils;
using PelnoDex.Business.Cadastros.Cliente;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Business.Preferencias.Empresa.OrdemServico;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.OrdemServico;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Faturamento;
using PelnoDex.Domain.Entities.Operacao.OrdemServico;
using PelnoDex.Domain.Entities.Operacao.Servico;
using PelnoDex.Domain.Enums;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Utils;
using System;
using System.Linq.Expressions;
using System.Web.UI;

namespace PelnoDex.Web.Operacoes.Atendimento
{
    public partial class FrmAtendimentoBalcao : WPGenerica
    {
        /// <summary>
        /// Opens the selected counter-service item for editing. Edit is the default mode, but when
        /// the event comes from a menu item, that item's Tag picks the mode. Every failure,
        /// including a cancelled item, ends in the catch as an error notification, while a missing
        /// selection gets a message box and a plain return.
        /// </summary>
        private void EditarAtendimentoItem_DirectEvent(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                OperacaoTipoEnum operacaoTipo = OperacaoTipoEnum.Editar;
                // The Tag must hold a boxed OperacaoTipoEnum. Any other value makes the cast
                // throw, and the catch below reports it as a notification.
                if (sender is Ext.Net.MenuItem)
                    operacaoTipo = (OperacaoTipoEnum)((sender as Ext.Net.MenuItem).Tag);

                Ext.Net.RowSelectionModel smVendaItens = gridAtendimentoItens.GridPanel.RowSelecionModel;
                // A SelectedIndex below zero means no row is selected, so nothing is loaded.
                if (smVendaItens.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                AtendimentoItemVO atendimentoItem = new AtendimentoItemVO();
                // Only the members listed in AtedimentoItemExpressionList are filled from the
                // selected record's ID, so any field read later must be in that list.
                atendimentoItem = atendimentoItem.FillEntity<AtendimentoItemVO>(smVendaItens.SelectedRecordID, AtendimentoBusiness.AtedimentoItemExpressionList);
                // This is checked before the window opens, so a cancelled item never reaches the
                // edit form in any mode.
                if (atendimentoItem.Estado == AtendimentoItemEstadoEnum.Cancelado)
                    throw new Exception("Não é possível editar um item cancelado.");

                AbrirWindowAtendimentoItemParaEdicao(atendimentoItem, operacaoTipo);
            }
            catch(Exception ex)
            {
                ControlUtils.ShowNotificationError(ex.Message);
            }
        }

        /// <summary>
        /// Este método abre a janela de ítem de serviço, para que possamos editala!
        /// </summary>
        public void AbrirWindowServicoItemParaEdicao(ServicoItemVO servicoItem, OperacaoTipoEnum operacaoTipo = OperacaoTipoEnum.Editar)
        {
            try
            {
                EmpresaVO empresa = PageUtils.GetEmpresaLogada(this.Page);

                // Only Edit mode runs the reset call on the parent service and enables the
                // window's fields. Any other mode disables them all, which leaves the window as a
                // read-only view of the same data.
                if (operacaoTipo == OperacaoTipoEnum.Editar)
                {
                    AtendimentoVO atendimento = servicoItem.Atendimento;
                    ZerarDescontoAcrescimoOutrasDespesasFinalEExcluirFaturamentosEAtualizarInterface(atendimento, true);
                    ControlUtils.HabilitaTodosOsCamposNoContainer(this.windowServico, true);
                }
                else
                {
                    ControlUtils.HabilitaTodosOsCamposNoContainer(this.windowServico, false);
                }

                // The hidden field carries the item's primary key with the window, because none of
                // the visible fields identifies the row.
                this.hiddenServicoPrimaryKey.StatelessValue = servicoItem.PrimaryKey;
                //SERVICO
                this.txtServicoConsulta.Text = servicoItem.Servico.Id.FormatInteger();
                this.txtServicoConsultaDescricao.Text = servicoItem.Servico.Descricao;
                // These two fields are disabled after the container was enabled above, so the
                // service itself stays locked even in Edit mode. Reversing the order would leave
                // it editable.
                this.txtServicoConsulta.Disabled = true;
                this.txtServicoConsultaDescricao.Disabled = true;
                //VENDEDOR
                this.txtVendedorServico.SearchEntity<VendedorVO>(servicoItem.Vendedor ?? servicoItem.Atendimento.Vendedor);
                //QUANTIDADE
                this.txtServicoQuantidade.SetTextValue(servicoItem.Quantidade);
                // The table price, the permitted maximum discount and the net unit value fill
                // separate fields, so the recalculation scripts can compare the typed price with
                // the table price.
                this.txtServicoPrecoTabela.SetTextValue(servicoItem.PrecoVenda);
                this.txtServicoDescontoPercentualPermitido.SetTextValue(servicoItem.Servico.DescontoMaximoNaVendaPercentual);
                this.txtServicoPreco.SetTextValue(servicoItem.ValorUnitarioLiquido);
                //DESCONTO
                this.txtServicoDescontoPercentual.SetTextValue(servicoItem.DescontoProdutoPercentual);
                // The item stores the discount as a total for all units, so the per-unit field
                // gets total divided by quantity, while the Total field below keeps the stored
                // amount. Example: a total discount of 10.00 on quantity 4 shows 2.50 here and
                // 10.00 in the total field.
                this.txtServicoDescontoValor.SetTextValue(servicoItem.DescontoProdutoValor / servicoItem.Quantidade);
                // The percentage is the same per unit and overall, so both percentage fields
                // receive the same stored value.
                this.txtServicoDescontoPercentualTotal.SetTextValue(servicoItem.DescontoProdutoPercentual);
                this.txtServicoDescontoValorTotal.SetTextValue(servicoItem.DescontoProdutoValor);
                //DESCRICAO
                this.txtServicoDescricao.SetTextValue(servicoItem.Descricao);
                //ACRESCIMO
                this.txtServicoAcrescimoPercentual.SetTextValue(servicoItem.AcrescimoProdutoPercentual);
                // The surcharge follows the same per-unit and total split as the discount.
                // Example: 6.00 over 3 units shows 2.00 per unit.
                this.txtServicoAcrescimoValor.SetTextValue(servicoItem.AcrescimoProdutoValor / servicoItem.Quantidade);
                this.txtServicoAcrescimoPercentualTotal.SetTextValue(servicoItem.AcrescimoProdutoPercentual);
                this.txtServicoAcrescimoValorTotal.SetTextValue(servicoItem.AcrescimoProdutoValor);
                //ACRESCIMO-DESPESA
                this.txtServicoOutrasDespesasPercentual.SetTextValue(servicoItem.OutrasDespesasProdutoPercentual);
                // Other expenses are split the same way as the discount and the surcharge.
                this.txtServicoOutrasDespesasValor.SetTextValue(servicoItem.OutrasDespesasProdutoValor / servicoItem.Quantidade);
                this.txtServicoOutrasDespesasPercentualTotal.SetTextValue(servicoItem.OutrasDespesasProdutoPercentual);
                this.txtServicoOutrasDespesasValorTotal.SetTextValue(servicoItem.OutrasDespesasProdutoValor);
                    
                //VALORBASECOMISSAO
                this.txtServicoValorBaseComissao.SetTextValue(servicoItem.ValorBaseComissaoUnitario);

                //PRECO
                this.txtServicoPrecoLiquido.SetTextValue(servicoItem.ValorTotalLiquido);


                // The keep-window-open checkbox is reset on every open, so a choice made during an
                // earlier edit does not carry over.
                chkManterJanela.Checked = false;
                // Showing the window and setting focus are joined into one script, so both run in
                // a single client call.
                ControlUtils.Call(
                    ExtHelper.Show(this.windowServico)
                    + ExtHelper.SetFocus(this.txtServicoConsulta)
                    );
            }
            catch
            {
                // The bare rethrow keeps the original stack trace and leaves reporting to the
                // caller. gridServicoItens_DirectClick turns it into a notification.
                throw;
            }

        }

        /// <summary>
        /// Service-grid counterpart of EditarAtendimentoItem_DirectEvent. It follows the same rules
        /// for mode, selection and cancelled items, but uses ServicoItemExpressionList and opens
        /// the service window directly.
        /// </summary>
        private void gridServicoItens_DirectClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                OperacaoTipoEnum operacaoTipo = OperacaoTipoEnum.Editar;
                if (sender is Ext.Net.MenuItem)
                    operacaoTipo = (OperacaoTipoEnum)((sender as Ext.Net.MenuItem).Tag);

                Ext.Net.RowSelectionModel smVendaItens = gridServicoItens.GridPanel.RowSelecionModel;
                if (smVendaItens.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                ServicoItemVO servicoItem = new ServicoItemVO();
                servicoItem = servicoItem.FillEntity<ServicoItemVO>(smVendaItens.SelectedRecordID, AtendimentoBusiness.ServicoItemExpressionList);
                if (servicoItem.Estado == ServicoItemEstadoEnum.Cancelado)
                    throw new Exception("Não é possível editar um item cancelado.");

                AbrirWindowServicoItemParaEdicao(servicoItem, operacaoTipo);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex.Message);
            }
        }

        /// <summary>
        /// Each value field gets the same client function on both KeyUp and Blur, so recalculation
        /// runs while typing and again when focus leaves. The handlers are appended with +=, so a
        /// second call would add every script a second time. Neither the table-price fields nor the
        /// Total fields are wired here.
        /// </summary>
        private void InitializeControlBlurEvents()
        {
            //Servico
            this.txtServicoQuantidade.Listeners.KeyUp.Handler += "txtServicoQuantidadeBlur();";
            this.txtServicoQuantidade.Listeners.Blur.Handler += "txtServicoQuantidadeBlur();";

            this.txtServicoDescontoPercentual.Listeners.KeyUp.Handler += "txtServicoDescontoPercentualBlur();";
            this.txtServicoDescontoPercentual.Listeners.Blur.Handler += "txtServicoDescontoPercentualBlur();";

            this.txtServicoDescontoValor.Listeners.KeyUp.Handler += "txtServicoDescontoValorBlur();";
            this.txtServicoDescontoValor.Listeners.Blur.Handler += "txtServicoDescontoValorBlur();";

            this.txtServicoAcrescimoPercentual.Listeners.KeyUp.Handler += "txtServicoAcrescimoPercentualBlur();";
            this.txtServicoAcrescimoPercentual.Listeners.Blur.Handler += "txtServicoAcrescimoPercentualBlur();";

            this.txtServicoAcrescimoValor.Listeners.KeyUp.Handler += "txtServicoAcrescimoValorBlur();";
            this.txtServicoAcrescimoValor.Listeners.Blur.Handler += "txtServicoAcrescimoValorBlur();";

            this.txtServicoOutrasDespesasPercentual.Listeners.KeyUp.Handler += "txtServicoOutrasDespesasPercentualBlur();";
            this.txtServicoOutrasDespesasPercentual.Listeners.Blur.Handler += "txtServicoOutrasDespesasPercentualBlur();";

            this.txtServicoOutrasDespesasValor.Listeners.KeyUp.Handler += "txtServicoOutrasDespesasValorBlur();";
            this.txtServicoOutrasDespesasValor.Listeners.Blur.Handler += "txtServicoOutrasDespesasValorBlur();";

            this.txtServicoPreco.Listeners.KeyUp.Handler += "txtServicoPrecoBlur();";
            this.txtServicoPreco.Listeners.Blur.Handler += "txtServicoPrecoBlur();";

            //Produto
            this.txtProdutoQuantidade.Listeners.KeyUp.Handler += "txtProdutoQuantidadeBlur();";
            this.txtProdutoQuantidade.Listeners.Blur.Handler += "txtProdutoQuantidadeBlur();";

            this.txtProdutoDescontoPercentual.Listeners.KeyUp.Handler += "txtProdutoDescontoPercentualBlur();";
            this.txtProdutoDescontoPercentual.Listeners.Blur.Handler += "txtProdutoDescontoPercentualBlur();";

            this.txtProdutoDescontoValor.Listeners.KeyUp.Handler += "txtProdutoDescontoValorBlur();";
            this.txtProdutoDescontoValor.Listeners.Blur.Handler += "txtProdutoDescontoValorBlur();";

            this.txtProdutoAcrescimoPercentual.Listeners.KeyUp.Handler += "txtProdutoAcrescimoPercentualBlur();";
            this.txtProdutoAcrescimoPercentual.Listeners.Blur.Handler += "txtProdutoAcrescimoPercentualBlur();";

            this.txtProdutoAcrescimoValor.Listeners.KeyUp.Handler += "txtProdutoAcrescimoValorBlur();";
            this.txtProdutoAcrescimoValor.Listeners.Blur.Handler += "txtProdutoAcrescimoValorBlur();";

            this.txtProdutoOutrasDespesasPercentual.Listeners.KeyUp.Handler += "txtProdutoOutrasDespesasPercentualBlur();";
            this.txtProdutoOutrasDespesasPercentual.Listeners.Blur.Handler += "txtProdutoOutrasDespesasPercentualBlur();";

            this.txtProdutoOutrasDespesasValor.Listeners.KeyUp.Handler += "txtProdutoOutrasDespesasValorBlur();";
            this.txtProdutoOutrasDespesasValor.Listeners.Blur.Handler += "txtProdutoOutrasDespesasValorBlur();";

            this.txtProdutoPreco.Listeners.KeyUp.Handler += "txtProdutoPrecoBlur();";
            this.txtProdutoPreco.Listeners.Blur.Handler += "txtProdutoPrecoBlur();";
        }

        private decimal GetServicoPrecoLiquidoTotal()
        {
            // The net total is the net unit price times quantity, rounded to two places. Example:
            // 0.333 × 3 = 0.999, which becomes 1.00.
            return MathUtils.Round(this.txtServicoPreco.GetDecimalValue() * this.txtServicoQuantidade.GetDecimalValue(), 2);
        }

        /// <summary>
        /// Gives the gross unit value of a service.
        /// </summary>
        private decimal GetServicoValorUnitarioBruto()
        {
            decimal precoVenda = this.txtServicoPrecoTabela.GetDecimalValue();

            // When the company preference check returns false, a typed net price above the table
            // price becomes the gross value, since the excess is not treated as a surcharge.
            // Example: table 50.00 and net 55.00 return 55.00. When the check returns true, 50.00
            // is returned.
            if(!PreferenciaEmpresaOrdemServicoBusiness.IsUsaAcrescimoServicoAtendimento(PageUtils.GetEmpresaLogada(this.Page)))
            {
                decimal precoLiquido = this.txtServicoPreco.GetDecimalValue();
                if (precoLiquido > precoVenda)
                    return precoLiquido;
            }

            return precoVenda;
        }

        /// <summary>
        /// Reads the total discount field and clamps zero or negative values to 0. Example: -5.00
        /// yields 0. The two getters below apply the same rule to the surcharge and other-expense
        /// totals.
        /// </summary>
        private decimal GetServicoDescontoValor()
        {
            decimal descontoValor = this.txtServicoDescontoValorTotal.GetDecimalValue();
            if (descontoValor > 0)
                return descontoValor;
            return 0;
        }

        private decimal GetServicoAcrescimoValor()
        {
            decimal acrescimoValor = this.txtServicoAcrescimoValorTotal.GetDecimalValue();
            if (acrescimoValor > 0)
                return acrescimoValor;
            return 0;
        }

        private decimal GetServicoOutrasDespesasValor()
        {
            decimal outrasDespesasValor = this.txtServicoOutrasDespesasValorTotal.GetDecimalValue();
            if (outrasDespesasValor > 0)
                return outrasDespesasValor;
            return 0;
        }






        /// <summary>
        /// Product net total is the net unit price times quantity, rounded to two places, just like
        /// the service version above.
        /// </summary>
        private decimal GetPrecoLiquidoTotal()
        {
            return MathUtils.Round(this.txtProdutoPreco.GetDecimalValue() * this.txtProdutoQuantidade.GetDecimalValue(), 2);
        }

        /// <summary>
        /// The gross total uses the table price instead of the typed price. Example: table price
        /// 12.50 with quantity 4 gives 50.00.
        /// </summary>
        private decimal GetPrecoBrutoTotal()
        {
            return MathUtils.Round(this.txtProdutoPrecoTabela.GetDecimalValue() * this.txtProdutoQuantidade.GetDecimalValue(), 2);
        }

        /// <summary>
        /// Product counterpart of GetServicoValorUnitarioBruto. It has the same rule, but the
        /// preference is read through PreferenciaEmpresaAtendimentoBusiness and not through the
        /// service-order preference.
        /// </summary>
        private decimal GetProdutoValorUnitarioBruto()
        {
            decimal precoVenda = this.txtProdutoPrecoTabela.GetDecimalValue();

            if (!PreferenciaEmpresaAtendimentoBusiness.IsUsaAcrescimoAtendimento(PageUtils.GetEmpresaLogada(this.Page)))
            {
                decimal precoLiquido = this.txtProdutoPreco.GetDecimalValue();
                if (precoLiquido > precoVenda)
                    return precoLiquido;
            }

            return precoVenda;
        }

        /// <summary>
        /// Derives the discount percentage from the gross total and the total discount amount. If
        /// either is zero or negative, it returns 0, which also keeps the division from running
        /// with a zero divisor.
        /// </summary>
        private decimal GetProdutoDescontoTotalPercentual()
        {
            decimal valorTotalBruto = GetPrecoBrutoTotal();
            decimal valorDescontoTotal = this.txtProdutoDescontoValorTotal.GetDecimalValue();

            //Aqui calcula o percentual se o total e o valor desconto forem maior que zero
            if (valorTotalBruto > 0 && valorDescontoTotal > 0)
            {
                // The result is not rounded. Example: gross 200.00 and discount 30.00 give 15.
                // Gross 90.00 and discount 10.00 give 11.111… with full decimal precision.
                return Convert.ToDecimal((decimal)(valorDescontoTotal * 100) / valorTotalBruto);
            }

            return 0;
        }

        /// <summary>
        /// Clamps the product discount total to zero or more. The surcharge and other-expense
        /// getters below follow the same pattern.
        /// </summary>
        private decimal GetProdutoDescontoValor()
        {
            decimal descontoValor = this.txtProdutoDescontoValorTotal.GetDecimalValue();
            if (descontoValor > 0)
                return descontoValor;
            return 0;
        }

        private decimal GetProdutoAcrescimoValor()
        {
            decimal acrescimoValor = this.txtProdutoAcrescimoValorTotal.GetDecimalValue();
            if (acrescimoValor > 0)
                return acrescimoValor;
            return 0;
        }

        private decimal GetProdutoOutrasDespesasValor()
        {
            decimal outrasDespesasValor = this.txtProdutoOutrasDespesasValorTotal.GetDecimalValue();
            if (outrasDespesasValor > 0)
                return outrasDespesasValor;
            return 0;
        }

        private ServicoVO GetServicoConsulta()
        {
            // The service is read from the lookup field's current entity using
            // ServicoConsultaExpressionList. Unlike the product lookup, no price-table check runs
            // first.
            return this.txtServicoConsulta.GetEntityWithoutSearch<ServicoVO>(ServicoConsultaExpressionList);
        }

        private ProdutoConsultaVW GetProdutoConsulta()
        {
            // The price-table check runs before the product is read from its field, so any
            // exception it raises stops the lookup.
            ChecarSeTabelaDePrecosEstaVazia();
            return this.txtProdutoConsulta.GetEntityWithoutSearch<ProdutoConsultaVW>(ProdutoConsultaExpressionList);
        }

        /// <summary>
        /// Wires the button and window events. The two identification buttons go to the server as
        /// direct clicks, and the rest are pure client-side scripts.
        /// </summary>
        private void ConfigureButtons()
        {
            this.btnIdentificacaoCliente.DirectClick += new Ext.Net.ComponentDirectEvent.DirectEventHandler(btnAbrirIdentificacaoCliente_Click);
            this.btnIdentificarCliente.DirectClick += new Ext.Net.ComponentDirectEvent.DirectEventHandler(btnConfirmarIdentificacaoCliente_Click);


            //Evento para focar no botão Fechar a venda, e torná-lo novamente o botao default
            this.windowFinalizacao.Listeners.Show.Handler += String.Format("{0}.focus();", btnPreVenda.ClientID);
            // The 100 ms delay lets the window finish showing before focus moves to btnPreVenda.
            this.windowFinalizacao.Listeners.Show.Delay = 100;

            // Confirm only opens the finalization window on the client, without a server round
            // trip.
            this.btnConfirmar.Listeners.Click.Handler += String.Format("{0}.show();", this.windowFinalizacao.ClientID);

            // Plain assignment here, unlike the += used elsewhere, replaces any earlier exit
            // handler with the close-parent script.
            this.btnSair.Listeners.Click.Handler = ControlUtils.GetDestroyParentControl();

        }

        private void btnAbrirIdentificacaoCliente_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            // The window is cleared and the address unlocked first, so data from an earlier
            // identification cannot survive. Everything filled below depends on this order.
            ControlUtils.LimpaTodosOsCamposNoContainer(windowCliente);
            this.BloquearNovoEndereco(false);

            //Se o CNPJ/CPF estiver preenchido no ítem ATENDIMENTO, ele jogará este CNPJ/CPF na janela de identificação do cliente, isto para agilizar o preenchimento dos campos!
            string cpfCnpj = this.txtCpfCnpj.Text;
            if(!cpfCnpj.IsEmpty())
            {
                this.txtCpfCnpjIdentificacao.SetValue(cpfCnpj);
                // The trigger handler is called directly with null sender and args, so it must not
                // use either parameter.
                this.txtCpfCnpjIdentificacao_TriggerClick(null, null);
            }

            EmpresaVO empresaVO = PageUtils.GetEmpresaLogada(this.Page);
            ClienteVW consumidorFinalVW = PreferenciaEmpresaClienteBusiness.GetClienteConsumidorGeral(empresaVO);
            ClienteVO clienteSelecionado = this.txtCliente.GetEntityOnlyWithKeys<ClienteVO>();

            // The service's primary key is read from the hidden field and used to reload only the
            // address members listed below from the stored record.
            string primaryKey = HiddenAtendimento.StatelessValue.FormatString();
            AtendimentoVO atendimento = new AtendimentoVO();
            atendimento = atendimento.GetEntityByCriteria<AtendimentoVO>
            (
                ExpressionList.New
                (
                    () => atendimento.EnderecoTipo.Id,
                    () => atendimento.EnderecoTipo.Descricao,
                    () => atendimento.EnderecoCep,
                    () => atendimento.EnderecoLogradouro,
                    () => atendimento.EnderecoNumero,
                    () => atendimento.EnderecoComplemento,
                    () => atendimento.EnderecoBairro.Id,
                    () => atendimento.EnderecoBairro.Nome,
                    () => atendimento.EnderecoMunicipio.Id,
                    () => atendimento.EnderecoMunicipio.Nome,
                    () => atendimento.EnderecoMunicipio.Sigla,
                    () => atendimento.EnderecoDistrito
                ),
                DetachedCriteria.NewFromKeys(atendimento, primaryKey)
            );

            // The stored address is copied only when at least one of CEP, street or number is
            // filled. Otherwise the fields keep whatever the clear and the CPF/CNPJ lookup above
            // left in them.
            if((atendimento.EnderecoCep.IsNotEmpty() || atendimento.EnderecoLogradouro.IsNotEmpty() || atendimento.EnderecoNumero.IsNotEmpty()))
            {
                this.txtCep.SetValue(atendimento.EnderecoCep);
                txtEndereco.SetTextValue(atendimento.EnderecoLogradouro);
                txtNumero.SetTextValue(atendimento.EnderecoNumero);
                txtComplemento.SetTextValue(atendimento.EnderecoComplemento);
                txtDistrito.SetTextValue(atendimento.EnderecoDistrito);
                // Bairro and municipality are set as entities without a search, from the Id and
                // name members loaded above.
                txtBairro.SearchEntityWithoutSearch<BairroVO>(atendimento.EnderecoBairro);
                txtMunicipio.SearchEntityWithoutSearch<MunicipioVO>(atendimento.EnderecoMunicipio);
            }

            // No description is filled in for the general consumer client. When no client is
            // selected, the text typed in the service's client description is used instead.
            if(!ClienteBusiness.IsClienteConsumidor(clienteSelecionado, consumidorFinalVW))
            {
                if(clienteSelecionado != null)
                {
                    ClienteVO cliente = new ClienteVO();
                    //Este método não Traz o nome membro (da pessoa) do cliente listado na tela, neste caso precisamos trazer estas informações no momento de pegar a entidade, para então preencher o campo descrição da identificação no coleta
                    clienteSelecionado = cliente.GetEntityByCriteria<ClienteVO>
                    (
                        ClienteNomeExpressionList,
                        DetachedCriteria.New
                        (
                            () => cliente.Id == clienteSelecionado.Id
                        )
                    );
                    // The reloaded client uses ClienteNomeExpressionList, so Pessoa.NomeRazao is
                    // available here even though the entity from txtCliente held only keys.
                    this.txtClienteDescricaoIdentificacao.SetValue(clienteSelecionado.Pessoa.NomeRazao);
                }
                else
                {
                    this.txtClienteDescricaoIdentificacao.SetValue(this.txtClienteDescricao.Text);
                }
            }
            
            // The window is shown last, after all prefills, so it opens with the final field
            // values.
            this.windowCliente.Show();
        }
    }
}
