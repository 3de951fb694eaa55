/*
 * Handles saving and reloading the current atendimento and opening the windows for adding items.
 * SaveAtendimento and LoadAtendimento both fetch the record again by the key in HiddenAtendimento.
 * Save copies the form header and the enabled custom service-order fields into that record and
 * persists it, while Load fills the same controls from the stored record. Both end by pushing
 * totals into the two footer user controls. The grade window can be opened from the embalagem
 * typed in txtProdutoConsulta or from the selected row of gridProdutos, and it is refused while
 * hiddenProdutoPrimaryKey holds an item key, which every include path clears first. A double-click
 * on a product row edits an existing non-cancelled item for that embalagem, or opens the product
 * window prefilled when no such item exists.
 */
using System;
using System.Linq;
using Ext.Net;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Business.Preferencias.Empresa.OrdemServico;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.CRM;
using PelnoDex.Domain.Entities.Cadastro.OrdemServico;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Supervisao;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Utils;

namespace PelnoDex.Web.Operacoes.Atendimento
{
    public partial class FrmAtendimentoBalcao : PelnoDex.Web.Gui.Web.Pages.WPGenerica
    {
        /// <summary>
        /// Persists the header of the current atendimento. It works on a freshly fetched record
        /// rather than on the instance already in memory, so totals and state reflect what is
        /// stored. It throws when the record is not open, so callers must be ready to handle the
        /// exception.
        /// </summary>
        private void SaveAtendimento()
        {
            var at = new AtendimentoVO();
            // The key comes from the string kept in HiddenAtendimento, and the fetched entity
            // replaces this.Atendimento before anything else reads it.
            this.Atendimento = EntityUtils.GetEntityByCriteria(at, AtendimentoBusiness.AtendimentoExpressionList,
                DetachedCriteria.NewFromKeys(this.Atendimento, FormaterUtils.FormatString(this.HiddenAtendimento.StatelessValue)));

            // Totals are recomputed before the state check and before the save, so the persisted
            // entity and the interface refresh further down both carry current totals.
            AtendimentoBusiness.AtualizarTotaisAtendimento(this.Atendimento);

            // Only an Aberto atendimento may change. Any other state shows a message, runs the
            // script that closes the parent control, and throws, so the save at the end of this
            // method is never reached.
            if (this.Atendimento.Estado != AtendimentoEstadoEnum.Aberto)
            {
                ControlUtils.ShowMessageBox("Não é possível alterar um atendimento que não está aberto.");
                ControlUtils.Call(ControlUtils.GetDestroyParentControl());
                throw new Exception("O atendimento foi fechado.");
            }

            // The form controls overwrite the fetched header values, so the controls, not the
            // stored record, decide what these fields become.
            this.Atendimento.Cliente = this.txtCliente.GetEntityWithoutSearch<ClienteVO>();
            this.Atendimento.Vendedor = this.txtVendedor.GetEntityWithoutSearch<VendedorVO>();
            this.Atendimento.CanalVenda = this.txtCanalVenda.GetEntityWithoutSearch<CanalVendaVO>();
            // Both the date-time and the time of day are reset to the server clock on every save,
            // so they record the last save, not the creation.
            this.Atendimento.DataHora = DateTime.Now;
            this.Atendimento.Hora = DateTime.Now.TimeOfDay;
            this.Atendimento.Comprador = this.txtComprador.Text;
            // The phone is passed through OnlyNumericChars before storing. LoadAtendimento writes
            // the stored value back to txtFone unchanged.
            this.Atendimento.Fone = this.txtFone.Text.OnlyNumericChars();
            this.Atendimento.CpfCnpjIdentificacao = this.txtCpfCnpj.Text;
            this.Atendimento.Observacoes = this.txtObservacoes.Text;
            this.Atendimento.IsRetirarItem = this.chkRetirarItem.Checked;
            this.Atendimento.IsEntrega = this.chkEntregaDefault.Checked;

            // Custom fields are copied only when HasPermission returns true for the company and
            // for whether this atendimento is of type OrdemServico.
            if (OrdemServicoBusiness.HasPermission(this.Atendimento.Empresa, this.Atendimento.Tipo == AtendimentoTipoEnum.OrdemServico))
            {
                // A null configuration skips every custom field, and the fetched values stay as
                // stored.
                OrdemServicoCampoVO ordemServicoCampoVO = OrdemServicoBusiness.GetOrdemServicoCampo(this.Atendimento.Empresa);

                if (ordemServicoCampoVO != null)
                {
                    // Each of the 15 fixed slots follows the same rule. It is copied only when the
                    // company configuration marks it active and its control exists on the page,
                    // and it is converted by the slot's configured type. Inactive slots keep their
                    // fetched value.
                    if (ordemServicoCampoVO.AtivoCampo1)
                        if (this.OsCampo1 != null)
                            this.Atendimento.OsCampo1 = GetOrdemServicoCampoValue(this.OsCampo1, ordemServicoCampoVO.TipoCampo1);

                    if (ordemServicoCampoVO.AtivoCampo2)
                        if (this.OsCampo2 != null)
                            this.Atendimento.OsCampo2 = GetOrdemServicoCampoValue(this.OsCampo2, ordemServicoCampoVO.TipoCampo2);

                    if (ordemServicoCampoVO.AtivoCampo3)
                        if (this.OsCampo3 != null)
                            this.Atendimento.OsCampo3 = GetOrdemServicoCampoValue(this.OsCampo3, ordemServicoCampoVO.TipoCampo3);

                    if (ordemServicoCampoVO.AtivoCampo4)
                        if (this.OsCampo4 != null)
                            this.Atendimento.OsCampo4 = GetOrdemServicoCampoValue(this.OsCampo4, ordemServicoCampoVO.TipoCampo4);

                    if (ordemServicoCampoVO.AtivoCampo5)
                        if (this.OsCampo5 != null)
                            this.Atendimento.OsCampo5 = GetOrdemServicoCampoValue(this.OsCampo5, ordemServicoCampoVO.TipoCampo5);

                    if (ordemServicoCampoVO.AtivoCampo6)
                        if (this.OsCampo6 != null)
                            this.Atendimento.OsCampo6 = GetOrdemServicoCampoValue(this.OsCampo6, ordemServicoCampoVO.TipoCampo6);

                    if (ordemServicoCampoVO.AtivoCampo7)
                        if (this.OsCampo7 != null)
                            this.Atendimento.OsCampo7 = GetOrdemServicoCampoValue(this.OsCampo7, ordemServicoCampoVO.TipoCampo7);

                    if (ordemServicoCampoVO.AtivoCampo8)
                        if (this.OsCampo8 != null)
                            this.Atendimento.OsCampo8 = GetOrdemServicoCampoValue(this.OsCampo8, ordemServicoCampoVO.TipoCampo8);

                    if (ordemServicoCampoVO.AtivoCampo9)
                        if (this.OsCampo9 != null)
                            this.Atendimento.OsCampo9 = GetOrdemServicoCampoValue(this.OsCampo9, ordemServicoCampoVO.TipoCampo9);

                    if (ordemServicoCampoVO.AtivoCampo10)
                        if (this.OsCampo10 != null)
                            this.Atendimento.OsCampo10 = GetOrdemServicoCampoValue(this.OsCampo10, ordemServicoCampoVO.TipoCampo10);

                    if (ordemServicoCampoVO.AtivoCampo11)
                        if (this.OsCampo11 != null)
                            this.Atendimento.OsCampo11 = GetOrdemServicoCampoValue(this.OsCampo11, ordemServicoCampoVO.TipoCampo11);

                    if (ordemServicoCampoVO.AtivoCampo12)
                        if (this.OsCampo12 != null)
                            this.Atendimento.OsCampo12 = GetOrdemServicoCampoValue(this.OsCampo12, ordemServicoCampoVO.TipoCampo12);

                    if (ordemServicoCampoVO.AtivoCampo13)
                        if (this.OsCampo13 != null)
                            this.Atendimento.OsCampo13 = GetOrdemServicoCampoValue(this.OsCampo13, ordemServicoCampoVO.TipoCampo13);

                    if (ordemServicoCampoVO.AtivoCampo14)
                        if (this.OsCampo14 != null)
                            this.Atendimento.OsCampo14 = GetOrdemServicoCampoValue(this.OsCampo14, ordemServicoCampoVO.TipoCampo14);

                    if (ordemServicoCampoVO.AtivoCampo15)
                        if (this.OsCampo15 != null)
                            this.Atendimento.OsCampo15 = GetOrdemServicoCampoValue(this.OsCampo15, ordemServicoCampoVO.TipoCampo15);
                }
            }

            // The discount and footer user controls get the totals computed above before
            // persisting, so the screen matches what is about to be saved.
            this.AtualizarTotaisAtendimentoInterface(this.Atendimento);

            // Only the atendimento entity is saved here, with the field list in
            // ExpressionArrayAtendimento. The item and service grids are not reloaded by this
            // method.
            EntityUtils.SaveSingleOperation(this.Atendimento, ExpressionArrayAtendimento);
        }

        /// <summary>
        /// Loads the header first, then refreshes both grids, so the grids are rebuilt after the
        /// header data has been reloaded.
        /// </summary>
        private void LoadAtendimentoAndReloadGridItensEServicos()
        {
            this.LoadAtendimento();
            this.gridAtendimentoItens.ReloadGrid();
            this.gridServicoItens.ReloadGrid();
        }

        /// <summary>
        /// Fills the header controls and the enabled custom fields from the stored atendimento. It
        /// mirrors SaveAtendimento and uses the same permission and active-slot checks, so a field
        /// hidden on save is also left untouched on load.
        /// </summary>
        private void LoadAtendimento()
        {
            var at = new AtendimentoVO();
            // The record is fetched again using the key held in HiddenAtendimento, and the result
            // replaces this.Atendimento.
            this.Atendimento = EntityUtils.GetEntityByCriteria(at, AtendimentoBusiness.AtendimentoExpressionList,
                DetachedCriteria.NewFromKeys(at, FormaterUtils.FormatString(this.HiddenAtendimento.StatelessValue)));

            var empresa = this.Atendimento.Empresa;
            // The company's generic consumer client is fetched so that its document can be hidden
            // from the CPF/CNPJ field below.
            ClienteVW clienteConsumidorGeral = PreferenciaEmpresaClienteBusiness.GetClienteConsumidorGeral(empresa);

            // The typed identification wins when it is not empty after symbols are removed.
            // Otherwise the client's own CpfCnpj is used. For example, a blank identification on a
            // named client shows that client's document.
            string cpfCnpjCliente = this.Atendimento.CpfCnpjIdentificacao.RemoveSimbols().GetNullIfEmpty() ?? this.Atendimento.Cliente.Pessoa.CpfCnpj.RemoveSimbols();

            // For the generic consumer client the field is cleared even when an identification was
            // typed, so txtCpfCnpj appears empty.
            if (this.Atendimento.Cliente.Id == clienteConsumidorGeral.Id)
            {
                cpfCnpjCliente = null;
            }

            this.txtCodigo.SetTextValue(this.Atendimento.Id);
            this.txtVendedor.SetTextValue(this.Atendimento.Vendedor);
            this.txtCanalVenda.SetTextValue(this.Atendimento.CanalVenda);
            this.txtComprador.SetTextValue(this.Atendimento.Comprador);
            this.txtFone.SetTextValue(this.Atendimento.Fone);
            this.txtCpfCnpj.SetTextValue(cpfCnpjCliente);
            this.txtObservacoes.SetTextValue(this.Atendimento.Observacoes);
            this.chkRetirarItem.Checked = this.Atendimento.IsRetirarItem;
            this.chkEntregaDefault.Checked = this.Atendimento.IsEntrega;

            // The same company permission and atendimento type check as in SaveAtendimento decides
            // whether any custom field is shown.
            if (OrdemServicoBusiness.HasPermission(empresa, this.Atendimento.Tipo == AtendimentoTipoEnum.OrdemServico))
            {
                OrdemServicoCampoVO ordemServicoCampoVO = OrdemServicoBusiness.GetOrdemServicoCampo(empresa);

                // A null configuration leaves all custom controls as they are.
                if (ordemServicoCampoVO != null)
                {
                    // Each of the 15 slots is written to its control only when the slot is active
                    // and the control exists, using the slot's type for the conversion.
                    if (ordemServicoCampoVO.AtivoCampo1)
                        if (this.OsCampo1 != null)
                            this.SetOrdemServicoCampoValue(this.OsCampo1, this.Atendimento.OsCampo1, ordemServicoCampoVO.TipoCampo1);

                    if (ordemServicoCampoVO.AtivoCampo2)
                        if (this.OsCampo2 != null)
                            this.SetOrdemServicoCampoValue(this.OsCampo2, this.Atendimento.OsCampo2, ordemServicoCampoVO.TipoCampo2);

                    if (ordemServicoCampoVO.AtivoCampo3)
                        if (this.OsCampo3 != null)
                            this.SetOrdemServicoCampoValue(this.OsCampo3, this.Atendimento.OsCampo3, ordemServicoCampoVO.TipoCampo3);

                    if (ordemServicoCampoVO.AtivoCampo4)
                        if (this.OsCampo4 != null)
                            this.SetOrdemServicoCampoValue(this.OsCampo4, this.Atendimento.OsCampo4, ordemServicoCampoVO.TipoCampo4);

                    if (ordemServicoCampoVO.AtivoCampo5)
                        if (this.OsCampo5 != null)
                            this.SetOrdemServicoCampoValue(this.OsCampo5, this.Atendimento.OsCampo5, ordemServicoCampoVO.TipoCampo5);

                    if (ordemServicoCampoVO.AtivoCampo6)
                        if (this.OsCampo6 != null)
                            this.SetOrdemServicoCampoValue(this.OsCampo6, this.Atendimento.OsCampo6, ordemServicoCampoVO.TipoCampo6);

                    if (ordemServicoCampoVO.AtivoCampo7)
                        if (this.OsCampo7 != null)
                            this.SetOrdemServicoCampoValue(this.OsCampo7, this.Atendimento.OsCampo7, ordemServicoCampoVO.TipoCampo7);

                    if (ordemServicoCampoVO.AtivoCampo8)
                        if (this.OsCampo8 != null)
                            this.SetOrdemServicoCampoValue(this.OsCampo8, this.Atendimento.OsCampo8, ordemServicoCampoVO.TipoCampo8);

                    if (ordemServicoCampoVO.AtivoCampo9)
                        if (this.OsCampo9 != null)
                            this.SetOrdemServicoCampoValue(this.OsCampo9, this.Atendimento.OsCampo9, ordemServicoCampoVO.TipoCampo9);

                    if (ordemServicoCampoVO.AtivoCampo10)
                        if (this.OsCampo10 != null)
                            this.SetOrdemServicoCampoValue(this.OsCampo10, this.Atendimento.OsCampo10, ordemServicoCampoVO.TipoCampo10);

                    if (ordemServicoCampoVO.AtivoCampo11)
                        if (this.OsCampo11 != null)
                            this.SetOrdemServicoCampoValue(this.OsCampo11, this.Atendimento.OsCampo11, ordemServicoCampoVO.TipoCampo11);

                    if (ordemServicoCampoVO.AtivoCampo12)
                        if (this.OsCampo12 != null)
                            this.SetOrdemServicoCampoValue(this.OsCampo12, this.Atendimento.OsCampo12, ordemServicoCampoVO.TipoCampo12);

                    if (ordemServicoCampoVO.AtivoCampo13)
                        if (this.OsCampo13 != null)
                            this.SetOrdemServicoCampoValue(this.OsCampo13, this.Atendimento.OsCampo13, ordemServicoCampoVO.TipoCampo13);

                    if (ordemServicoCampoVO.AtivoCampo14)
                        if (this.OsCampo14 != null)
                            this.SetOrdemServicoCampoValue(this.OsCampo14, this.Atendimento.OsCampo14, ordemServicoCampoVO.TipoCampo14);

                    if (ordemServicoCampoVO.AtivoCampo15)
                        if (this.OsCampo15 != null)
                            this.SetOrdemServicoCampoValue(this.OsCampo15, this.Atendimento.OsCampo15, ordemServicoCampoVO.TipoCampo15);
                }
            }

            // Refreshes the totals user controls from the entity just loaded.
            this.AtualizarTotaisAtendimentoInterface(this.Atendimento);
        }

        /// <summary>
        /// Shared by save and load. It hands the same entity to the
        /// discount/surcharge/other-expenses control and to the footer control, so both always show
        /// figures from one object.
        /// </summary>
        private void AtualizarTotaisAtendimentoInterface(AtendimentoVO atendimento)
        {
            this.ucAtendimentoDescontoAcrescimoOutrasDespesas.AtualizarDadosInterface(atendimento);
            this.ucAtendimentoInformacoesFooter.AtualizarDadosAtendimentoFooter(atendimento);
        }

        /// <summary>
        /// Only the observation of the given release record is set, to a fixed text. Its other
        /// properties are left as the caller set them.
        /// </summary>
        private void PreencherDadosLiberacao(SupervisorOperacaoLiberacaoVO operacaoLiberacao)
        {
            operacaoLiberacao.Observacao = "Atendimento";
        }

        #region BtnProdutoGrade

        /// <summary>
        /// Opens the grade window for the embalagem typed in txtProdutoConsulta. Only the embalagem
        /// id, description, grade id and base embalagem id are requested, which is all
        /// OpenWindowGrade reads.
        /// </summary>
        private void btnProdutoGrade_Click(object sender, DirectEventArgs e)
        {
            try
            {
                var produtoConsulta = new ProdutoConsultaVW();
                produtoConsulta = this.txtProdutoConsulta.GetEntity<ProdutoConsultaVW>(ExpressionList.FromArray(() => ExpressionList.Fields(
                    produtoConsulta.ProdutoEmbalagem.Id,
                    produtoConsulta.ProdutoEmbalagem.Descricao,
                    produtoConsulta.ProdutoEmbalagem.GradeColuna.Grade.Id,
                    produtoConsulta.ProdutoEmbalagem.ProdutoEmbalagemGradeBase.Id)));

                // With no embalagem selected, the search box gets focus and the exception is
                // caught below and shown as an application error.
                if (produtoConsulta == null)
                {
                    this.txtProdutoConsulta.Select();
                    throw new Exception("É necessário selecionar uma embalagem antes.");
                }

                // Passes false as result, so the client grid's isConsultaGrade flag is set to
                // false for this path.
                this.OpenWindowGrade(false, produtoConsulta.ProdutoEmbalagem, produtoConsulta.ProdutoEmbalagem.ProdutoEmbalagemGradeBase);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex);
            }
        }

        /// <summary>
        /// Called from client script with a mask shown. It opens the grade window for the row
        /// selected in gridProdutos, and result is forwarded to the grid's isConsultaGrade flag.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Atendimento", ShowMask = true)]
        public void OpenWindowGrade(bool result)
        {
            try
            {
                RowSelectionModel rsmp = this.gridProdutos.GridPanel.RowSelecionModel;

                // A SelectedIndex below zero means no row is selected, so the method returns after
                // a message without opening anything.
                if (rsmp.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                // The item key is cleared here so that the edit-mode check in the overload below
                // does not reject this call.
                this.hiddenProdutoPrimaryKey.StatelessValue = null;

                ProdutoPesquisaAtendimentoVC produtoPesquisaAtendimento = new ProdutoPesquisaAtendimentoVC();
                // The selected record ID is the key of a ProdutoPesquisaAtendimentoVC. Only its
                // ProdutoEmbalagem.Id is used to load the full embalagem.
                produtoPesquisaAtendimento.SetPrimaryKey(rsmp.SelectedRecordID);

                ProdutoEmbalagemVO produtoEmbalagem = new ProdutoEmbalagemVO();
                // GradeProdutoEmbalagemExpressionList decides which embalagem fields load,
                // including the grade and base embalagem read by the overload.
                produtoEmbalagem = EntityUtils.GetEntityByCriteria(produtoEmbalagem, GradeProdutoEmbalagemExpressionList, DetachedCriteria.New(
                    () => produtoEmbalagem.Id == produtoPesquisaAtendimento.ProdutoEmbalagem.Id));

                this.OpenWindowGrade(result, produtoEmbalagem, produtoEmbalagem.ProdutoEmbalagemGradeBase);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex);
            }
        }

        /// <summary>
        /// Shared by the button and the direct method. It throws while hiddenProdutoPrimaryKey
        /// holds a non-empty key, meaning an item is being edited, and callers catch that exception
        /// to show it.
        /// </summary>
        public void OpenWindowGrade(bool result, ProdutoEmbalagemVO embalagem, ProdutoEmbalagemVO produtoEmbalagemBase)
        {
            if (!StringUtils.IsEmpty(FormaterUtils.FormatString(this.hiddenProdutoPrimaryKey.StatelessValue)))
            {
                throw new Exception("Não é possível utilizar a grade na edição de um item.");
            }

            // Reads the grade through the embalagem's GradeColuna. A null grade only shows a
            // message and opens no window.
            var grade = embalagem.GradeColuna.Grade;

            if (grade != null)
            {
                // The grid gets its query, the optional base embalagem id (null when there is no
                // base) and the grade id before loading, and only then is the window shown.
                this.gridGrade.Query = SqlQueryGrade;
                this.gridGrade.ProdutoEmbalagemBaseId = produtoEmbalagemBase?.Id;
                this.gridGrade.CarregarGradeMontada(grade?.Id);
                this.lblGradeEmbalagem.Text = $"Embalagem: {embalagem.Id} - {embalagem.Descricao}";
                this.windowGrade.Title = $"Grade: {grade.Id:0} - {grade.Descricao}";
                // Emits a client-side assignment so the browser grid knows whether it is in
                // consulta mode, using the boolean formatted for script.
                ControlUtils.Call($"{this.gridGrade.ClientID}.isConsultaGrade = {result.FormatBoolean()};");

                this.windowGrade.Show();
            }
            else
            {
                ControlUtils.ShowMessageBox("Esta Embalagem não possui grade.");
            }
        }

        #endregion BtnProdutoGrade

        #region Incluir

        /// <summary>
        /// Errors from the include flow are shown as a notification with only the exception
        /// message.
        /// </summary>
        private void menuIncluirServicoItem_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                this.IncluirServicoItem();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex.Message);
            }
        }

        /// <summary>
        /// Same handling as the service menu: the exception message goes to a notification.
        /// </summary>
        private void menuIncluirVendaItem_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                this.IncluirVendaItem();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex.Message);
            }
        }

        /// <summary>
        /// Resets and opens the service window for a new item, optionally prefilled with the given
        /// service.
        /// </summary>
        private void IncluirServicoItem(ServicoVO servico = null)
        {
            // An empty item key puts the window in new-item mode. OpenWindowGrade also relies on
            // this to allow opening the grade.
            this.hiddenProdutoPrimaryKey.StatelessValue = null;

            // windowServico
            ControlUtils.LimpaTodosOsCamposNoContainer(this.windowServico);
            ControlUtils.HabilitaTodosOsCamposNoContainer(this.windowServico, true);
            // Clears the service grid selection so no earlier row stays selected while a new
            // service is entered.
            this.gridServicoItens.GridPanel.RowSelecionModel.ClearSelections();

            // When the hidden flag reads true, the price field stays disabled even though the line
            // above enabled every field.
            if (this.hiddenBloquearPrecoNegociado.StatelessValue.ToBoolean())
                this.txtServicoPreco.Disabled = true;

            if (servico != null)
            {
                this.txtServicoConsulta.SearchEntity(servico);
            }

            // The technician is prefilled from the header seller only when the logged company's
            // preference asks for it.
            if (PreferenciaEmpresaOrdemServicoBusiness.AutoPreencherTecnicoServico(PageUtils.GetEmpresaLogada(this.Page)))
            {
                this.txtVendedorServico.SearchEntity(this.txtVendedor.GetEntity<VendedorVO>(VendedorNomeExpressionList));
            }

            // Quantity starts at 1 and the search box is re-enabled for a new entry.
            this.txtServicoQuantidade.SetTextValue(1);
            this.txtServicoConsulta.Disabled = false;

            var empresa = PageUtils.GetEmpresaLogada(this.Page);
            // The barcode-reader preference checks chkManterJanela. When the preference is off, it
            // keeps the state left by the reset above.
            if (PreferenciaEmpresaAtendimentoBusiness.IsInserirProdutoAtendimentoLeitorCodigoBarras(empresa))
            {
                this.chkManterJanela.Checked = true;
            }

            this.windowServico.Show();
        }

        /// <summary>
        /// Resets and opens the product window for a new sale item, optionally prefilled with the
        /// given product view. Unlike the service path, the seller is always copied from the
        /// header.
        /// </summary>
        private void IncluirVendaItem(ProdutoConsultaVW produtoEmbalagem = null)
        {
            this.hiddenProdutoPrimaryKey.StatelessValue = null;

            // windowProduto
            ControlUtils.LimpaTodosOsCamposNoContainer(this.windowProduto);
            ControlUtils.HabilitaTodosOsCamposNoContainer(this.windowProduto, true);

            this.Configurar_btnExibirPontoEquilibrioItem();

            // Clears the item grid selection so no earlier row stays selected while the new item
            // is entered.
            this.gridAtendimentoItens.GridPanel.RowSelecionModel.ClearSelections();

            // A true flag in hiddenBloquearPrecoNegociado disables the price field after the
            // blanket enable above.
            if (this.hiddenBloquearPrecoNegociado.StatelessValue.ToBoolean())
                this.txtProdutoPreco.Disabled = true;

            if (produtoEmbalagem != null)
            {
                this.txtProdutoConsulta.SearchEntity(produtoEmbalagem);
            }

            // The item's seller is always copied from the header seller, with no preference check.
            this.txtVendedorItem.SearchEntity(this.txtVendedor.GetEntity<VendedorVO>(VendedorNomeExpressionList));
            this.txtProdutoQuantidade.SetTextValue(1);
            this.txtProdutoConsulta.Disabled = false;

            var empresa = PageUtils.GetEmpresaLogada(this.Page);
            // The barcode-reader preference checks chkLeitorProduto. Otherwise it keeps its state
            // after the reset.
            if (PreferenciaEmpresaAtendimentoBusiness.IsInserirProdutoAtendimentoLeitorCodigoBarras(empresa))
            {
                this.chkLeitorProduto.Checked = true;
            }

            // Delivery is turned on only when the header default is checked. An unchecked default
            // leaves chkEntrega as the reset left it.
            if (this.chkEntregaDefault.Checked)
            {
                this.chkEntrega.Checked = true;
            }

            this.windowProduto.Show();
        }

        #endregion Incluir

        #region gridProdutos.GridPanel

        /// <summary>
        /// Double-clicking a product row either edits an existing item with the same embalagem or
        /// starts a new item prefilled with that product.
        /// </summary>
        public void gridProdutos_RowDblClick(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel rsmp = this.gridProdutos.GridPanel.RowSelecionModel;

                if (rsmp.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                // Sets the entity key from the hidden field so the filter below uses the current
                // atendimento id without fetching the record again.
                this.Atendimento.SetPrimaryKey(this.HiddenAtendimento.StatelessValue.FormatString());
                ProdutoPesquisaAtendimentoVC produtoPesquisaAtendimento = new ProdutoPesquisaAtendimentoVC();
                produtoPesquisaAtendimento.SetPrimaryKey(rsmp.SelectedRecordID);

                AtendimentoItemVO atendimentoItem = new AtendimentoItemVO();
                // Finds items of this atendimento and company with the selected embalagem,
                // excluding cancelled ones, ordered by Id with a limit of 1. For example, if items
                // 7 (cancelled), 9 and 12 match, item 7 is skipped and only the first of 9 and 12
                // in Id order opens.
                atendimentoItem = EntityUtils.GetAll(atendimentoItem, AtendimentoBusiness.AtedimentoItemExpressionList, DetachedCriteria.New(
                        () => atendimentoItem.Atendimento.Id == this.Atendimento.Id,
                        () => atendimentoItem.Atendimento.Empresa.Id == this.Atendimento.Empresa.Id,
                        () => atendimentoItem.ProdutoEmbalagem.Id == produtoPesquisaAtendimento.ProdutoEmbalagem.Id,
                        () => atendimentoItem.Estado != AtendimentoItemEstadoEnum.Cancelado),
                    Veltatec.Data.Framework.SqlCommand.OrderBy.New(() => atendimentoItem.Id), 1).FirstOrDefault();


                // A matching item opens in Editar mode instead of creating a duplicate line for
                // the same embalagem.
                if (atendimentoItem != null)
                {
                    this.AbrirWindowAtendimentoItemParaEdicao(atendimentoItem, OperacaoTipoEnum.Editar);
                }
                else
                {
                    // With no active item, the product view is loaded by the row key and passed to
                    // IncluirVendaItem, which prefills the search box.
                    var produtoEmbalag = new ProdutoConsultaVW();
                    produtoEmbalag = EntityUtils.GetEntityByCriteria(produtoEmbalag, ProdutoConsultaExpressionList, DetachedCriteria.NewFromKeys(produtoEmbalag, rsmp.SelectedRecordID));

                    this.IncluirVendaItem(produtoEmbalag);
                }
            }
            catch (Exception ex)
            {
                // Failures here are reported as a notification with the exception message, the
                // same as the include menus.
                ControlUtils.ShowNotificationError(ex.Message);
            }
        }

        #endregion gridProdutos.GridPanel
    }
}
