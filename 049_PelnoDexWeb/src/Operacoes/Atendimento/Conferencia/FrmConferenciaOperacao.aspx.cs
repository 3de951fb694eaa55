/*
 * Runs the page where a count, called a conferência, is checked against a customer service record,
 * the atendimento. Page_Load does several things: it reads the operation type and the primary keys
 * from the query string, keeps the keys encrypted in hidden fields, wires the search fields,
 * buttons and product grid, and on the first request loads the atendimento and any open
 * conference. Starting a conference either reuses an open one or creates a new one, then stores
 * its encrypted key. Every later handler, and the grid's pre-filters, read that key back through
 * GetConferenciaPrimaryKey. Each item confirmed in the product window gets its expected quantity
 * from ConferenciaBusiness and is flagged divergent when the counted value differs. The final
 * confirmation marks the whole conference as confirmed or divergent and closes the page.
 */
namespace PelnoDex.Web.Operacoes.Atendimento.Conferencia
{
    using System;
    using System.Linq.Expressions;
    using System.Collections.Generic;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    using PelnoDex.Domain.Entities.Cadastro.Pessoa;
    using PelnoDex.Domain.Entities.Cadastro.Atendimento;
    using PelnoDex.Domain.Entities.Cadastro.Produto;
    using PelnoDex.Domain.Entities.Operacao.Atendimento;
    using PelnoDex.Domain.Entities.Operacao.Atendimento.Conferencia;
    using PelnoDex.Business.Operacoes.Atendimento.Conferencia;
    using Veltatec.Base.Utils;
    using PelnoDex.Web.Gui.Enumeradores;
    using Veltatec.Data;
    using Veltatec.Data.Framework.Criteria;
    using Veltatec.Data.Framework.SqlCommand;
    using Veltatec.Domain.Contracts.Contracts;
    using Veltatec.Data.Framework.Manager;
    using Veltatec.Data.Utils;
    using PelnoDex.Domain.Contracts;
    using Veltatec.Data.Framework.Util;
    using PelnoDex.Web.UI.Utils;
    using Ext.Net;
    using PelnoDex.Web.UI.Entity.Controls.Utils;
    using PelnoDex.Web.UI.Entity.Extensions;
    using PelnoDex.Web.UI.Entity.Controls.Grids;
    using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
    using PelnoDex.Web.UI.Rendering;
    using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;

    /// <summary>
    /// Classe <see cref="FrmConferenciaOperacao"/> que implementa os conceitos de WP da Arquitetura do Ponto de Venda.
    /// </summary>
    public partial class FrmConferenciaOperacao : PelnoDex.Web.Gui.Web.Pages.WPGenerica
    {
        #region Overrides

        #region OnPreInit

        /// <summary>
        /// Evento pré-inicialização do Page.
        /// </summary>
        /// <param name="e"><see cref="EventArgs"/> com dados do evento.</param>
        protected override void OnPreInit(EventArgs e)
        {
            // The base pre-initialization runs first, and then the grid panel's locking view is
            // set from the current HTTP context, before any later page stage builds the controls.
            base.OnPreInit(e);
            UcGridPanel.SetLockingGridView(this.Context);
        }

        #endregion OnPreInit

        #endregion Overrides

        #region Events

        #region Page_Load

        /// <summary>
        /// Evento carregamento da página.
        /// </summary>
        /// <param name="sender">O objeto que disparou o evento.</param>
        /// <param name="e"><see cref="EventArgs"/> com dados do evento.</param>
        protected override void Page_Load(object sender, EventArgs e)
        {
            // Any failure during setup is caught below and shown as an application error, so the
            // request does not end with an unhandled exception.
            try
            {
                base.Page_Load(sender, e);
                // Incluir is the default when OperacaoTipo is absent; only Detalhar changes
                // anything later, in BloquearComponentes.
                OperacaoTipoEnum operacao = OperacaoTipoEnum.Incluir;

                if (Request.QueryString["OperacaoTipo"] != null)
                {
                    // The query-string value is decrypted and then mapped to the enum member with
                    // that name.
                    operacao = EnumUtils.GetEnumByName<OperacaoTipoEnum>(Request.QueryString["OperacaoTipo"].Decrypt());
                }

                if (Request.QueryString["PrimaryKey"] != null)
                {
                    // The key is stored exactly as it arrives, still encrypted;
                    // GetAtendimentoPrimaryKey decrypts it each time it is read.
                    this.hiddenAtendimentoPrimaryKey.StatelessValue = Request.QueryString["PrimaryKey"];
                }

                if (Request.QueryString["ConferenciaPrimaryKey"] != null)
                {
                    // This is also kept encrypted. When it is present, CarregarAtendimento passes
                    // it to GetConferenciaAberta as the conference to look for.
                    this.hiddenConferenciaPrimaryKey.StatelessValue = Request.QueryString["ConferenciaPrimaryKey"];
                }

                #region Configura controles de consulta.

                // This instance and the ones below only give the lambda expressions a target, so
                // each field is tied to a data column; no values are read from them here.
                ConferenciaVO entityInstance = new ConferenciaVO();
                txtVendedor.SetDataColumn(() => entityInstance.Atendimento.Vendedor);
                txtVendedor.DefaultTextControl = txtVendedorDescricao;
                txtVendedor.ConsultaUrl = "~/Cadastros/Atendimento/FrmCad_Vendedor.aspx";
                // Handlers are attached on every request, postbacks included, because in Web Forms
                // an event handler only exists for the request that attached it.
                txtVendedor.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtVendedor.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                PessoaVO pessoa = new PessoaVO();
                txtPessoa.SetDataColumn(() => pessoa);
                txtPessoa.DefaultTextControl = txtPessoaDescricao;
                txtPessoa.ConsultaUrl = "~/Cadastros/Pessoa/FrmCad_Pessoa.aspx";
                txtPessoa.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtPessoa.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                txtCodigoAtendimento.SetDataColumn(() => entityInstance.Atendimento.Id);
                txtDataAtendimento.SetDataColumn(() => entityInstance.Atendimento.DataHora);
                txtCodigoConferencia.SetDataColumn(() => entityInstance.Operacao.Id);
                txtDataConferencia.SetDataColumn(() => entityInstance.Operacao.Data);

                ProdutoEmbalagemVO produtoEmbalagem = new ProdutoEmbalagemVO();

                txtProdutoEmbalagem.SetDataColumn(() => produtoEmbalagem);
                // Id and Ean are both registered as unique-key expressions of the package search
                // field. ExpressionList names the package fields it works with.
                txtProdutoEmbalagem.AddUniqueKeyExpression(() => produtoEmbalagem.Id);
                txtProdutoEmbalagem.AddUniqueKeyExpression(() => produtoEmbalagem.Ean);
                txtProdutoEmbalagem.ExpressionList = ExpressionList.New(() => produtoEmbalagem.Id, () => produtoEmbalagem.Ean, () => produtoEmbalagem.Descricao, () => produtoEmbalagem.ProdutoUnidade.Sigla);
                txtProdutoEmbalagem.DefaultTextControl = txtProdutoEmbalagemDescricao;
                txtProdutoEmbalagem.ConsultaUrl = "~/Cadastros/Produto/Consultas/FrmConsulta_ProdutoEmbalagem.aspx";
                txtProdutoEmbalagem.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtProdutoEmbalagem.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                // After the quantity is typed, focus moves to the confirm button so an item can be
                // entered from the keyboard.
                this.txtQuantidadeConferencia.SetNextFocusComponent(this.btnConfirmarProduto);

                #endregion Configura controles de consulta.

                #region Eventos Botões

                this.btnConfirmarProduto.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(BtnConfirmarProduto_Click);
                this.btnCancelarProduto.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(BtnCancelarProduto_Click);
                this.btnVoltarProduto.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(BtnVoltarProduto_Click);
                this.btnConfirmar.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(BtnConfirmar_Click);
                this.btnIniciarConferencia.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(BtnIniciarConferencia_Click);

                this.btnIncluirProduto.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(BtnIncluirProduto_Click);
                this.btnEditarProduto.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(BtnEditarProduto_Click);
                this.btnExcluirProduto.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(BtnExcluirProduto_Click);
                // The extra parameter is sent in Raw mode, so the client evaluates
                // confirmaExclusao with the grid's client ID and sends the result, not the text.
                // BtnExcluirProduto_Click returns early when that result is false.
                this.btnExcluirProduto.DirectEvents.Click.ExtraParams.Add(new Ext.Net.Parameter("confirmaExclusao", string.Format("confirmaExclusao('{0}')", this.gridProduto.ClientID), ParameterMode.Raw));
                this.btnDetalharProduto.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(BtnDetalharProduto_Click);

                #endregion Eventos Botões

                #region UcGridPanel

                // PrepareGrid sets the columns and load behaviour. PrepareGridFilters limits the
                // rows to the current conference and adds nothing while no conference key is
                // stored.
                this.gridProduto.PrepareGrid += new PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.ConsultaEventHandler(GridProduto_PrepareGrid);
                this.gridProduto.HiddenPreFilters = this.gridProdutoHiddenPreFilters;
                this.gridProduto.PrepareGridFilters += new Action(GridProduto_PrepareGridFilters);

                #endregion UcGridPanel

                #region PostBack

                // Loading the data and applying the access restrictions happen only on the first
                // request; on postbacks the controls keep their state.
                if (!IsPostBack)
                {
                    // The cancel and back buttons get a client-side click handler that destroys
                    // the parent control. It is added only on the first request.
                    this.btnCancelar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl(string.Empty);
                    this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl(string.Empty);

                    CarregarAtendimento();
                    // This runs after CarregarAtendimento, so the Detalhar restrictions are
                    // applied on top of whatever state the load left.
                    this.BloquearComponentes(operacao);
                }

                #endregion PostBack
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex);
            }
        }

        #endregion Page_Load

        #region btnConfirmar_Click

        /// <summary>
        /// Evento Botão Confirmar.
        /// </summary>
        /// <param name="sender">O objeto que disparou o evento.</param>
        /// <param name="e"><see cref="DirectEventArgs"/> com dados do evento.</param>
        private void BtnConfirmar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // The key is null until a conference has been started or loaded, which is the case
                // rejected just below.
                string primaryKey = this.GetConferenciaPrimaryKey();
                if (string.IsNullOrEmpty(primaryKey))
                {
                    throw new InvalidOperationException("Conferência inválida ou não iniciada.");
                }

                bool confirmado = false;

                // The flag update runs in one transaction; any failure rolls it back and is
                // rethrown so the outer catch shows it.
                using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        entityManager.BeginTransaction();

                        ConferenciaVO conferencia = new ConferenciaVO();
                        // The conference is not fetched. Only its key is set and it is marked as
                        // loaded, and the save below names just the four fields it writes.
                        conferencia.SetPrimaryKey(primaryKey);
                        conferencia.MakeLoaded();

                        // A single divergent item is enough to block confirmation. For example, a
                        // count of 2 gives IsDivergente true and IsConfirmada false, and the
                        // confirmation date and user are not assigned.
                        conferencia.IsDivergente = ConferenciaBusiness.DivergenciaConferenciaCount(entityManager, conferencia) > 0;
                        conferencia.IsConfirmada = !conferencia.IsDivergente;
                        if (conferencia.IsConfirmada)
                        {
                            confirmado = true;
                            conferencia.DataConfirmacao = DateTime.Now;
                            conferencia.UsuarioConfirmacao = PageUtils.GetUsuarioLogado(this.Page);
                        }

                        entityManager.Save(conferencia, ExpressionList.New(
                            () => conferencia.IsDivergente,
                            () => conferencia.IsConfirmada,
                            () => conferencia.DataConfirmacao,
                            () => conferencia.UsuarioConfirmacao));

                        entityManager.CommitTransaction();
                    }
                    catch
                    {
                        entityManager.RollbackTransaction();
                        throw;
                    }
                }

                // The divergent state has already been committed at this point; the message only
                // reports it.
                if (!confirmado)
                {
                    ControlUtils.ShowMessageBox("Não foi possível concluir a conferência." + StringUtils.NewLine(1) + "A mesma contém item com quantidade divergente.");
                }

                // The parent control is destroyed whether or not the conference was confirmed.
                ControlUtils.Call(ControlUtils.GetDestroyParentControl(string.Empty));
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex);
            }
        }

        #endregion btnConfirmar_Click

        #region btnConfirmarProduto_Click

        /// <summary>
        /// Evento Botão Confirmar.
        /// </summary>
        /// <param name="sender">O objeto que disparou o evento.</param>
        /// <param name="e"><see cref="DirectEventArgs"/> com dados do evento.</param>
        private void BtnConfirmarProduto_Click(object sender, DirectEventArgs e)
        {
            try
            {
                ConferenciaVO conferencia;
                // The package comes from the search field's current state. A null result means no
                // package was chosen.
                ProdutoEmbalagemVO produtoEmbalagem = this.GetProdutoConsulta();
                if (produtoEmbalagem == null)
                {
                    // Focus is set before the throw, so the field is ready for input when the
                    // outer catch shows the message.
                    this.txtProdutoEmbalagem.Focus();
                    throw new InvalidOperationException("Informe um produto.");
                }

                decimal quantidade = UserControlsExtension.GetDecimalValue(txtQuantidadeConferencia);
                // Zero and negative values are rejected; for example, "0" and "-3" both end up in
                // the error below.
                if(quantidade <= 0)
                {
                    this.txtQuantidadeConferencia.Focus();
                    throw new InvalidOperationException("Quantidade '" + this.txtQuantidadeConferencia.Text + "' inválida.");
                }

                // Records whether an item for this package already existed. This decides whether
                // the window closes or is cleared after the save.
                bool isUpdate = false;
                using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        entityManager.BeginTransaction();
                        conferencia = new ConferenciaVO();
                        // Loads the operation and atendimento ids, with their companies, through
                        // the same entity manager so the read is part of the transaction.
                        conferencia = EntityUtils.FillEntity<ConferenciaVO>(conferencia, this.GetConferenciaPrimaryKey(), entityManager, ExpressionList.New(
                            () => conferencia.Operacao.Id,
                            () => conferencia.Operacao.Empresa.Id,
                            () => conferencia.Atendimento.Id,
                            () => conferencia.Atendimento.Empresa.Id));

                        ConferenciaItemVO itemConferenciaVO = new ConferenciaItemVO();
                        // Looks for an item of the same package in this conference. Because the
                        // item is reused when found, confirming a package again replaces its
                        // quantity rather than adding to it: entering 3 and then 5 leaves 5, not
                        // 8.
                        ConferenciaItemVO conferenciaItem = EntityUtils.GetEntityByCriteria<ConferenciaItemVO>(entityManager, itemConferenciaVO, ExpressionList.New(
                            () => itemConferenciaVO.Id), DetachedCriteria.New(
                            () => itemConferenciaVO.Conferencia.Operacao.Id == conferencia.Operacao.Id,
                            () => itemConferenciaVO.Conferencia.Operacao.Empresa.Id == conferencia.Operacao.Empresa.Id,
                            () => itemConferenciaVO.ProdutoEmbalagem.Id == produtoEmbalagem.Id));

                        isUpdate = conferenciaItem != null;

                        conferenciaItem = conferenciaItem ?? new ConferenciaItemVO();
                        conferenciaItem.Conferencia = conferencia;
                        conferenciaItem.ProdutoEmbalagem = produtoEmbalagem;

                        // The expected quantity is recalculated on every save, so an edited item
                        // always reflects the current value from the business layer.
                        conferenciaItem.QuantidadeEsperada = ConferenciaBusiness.QuantidadeEsperada(entityManager, conferencia, conferenciaItem.ProdutoEmbalagem);
                        conferenciaItem.QuantidadeRegistrada = quantidade;
                        // The item is divergent on any difference. For example, expected 10 and
                        // registered 8 gives true; expected 10 and registered 10 gives false.
                        conferenciaItem.IsDivergente = conferenciaItem.QuantidadeEsperada != conferenciaItem.QuantidadeRegistrada;

                        entityManager.Save(conferenciaItem);

                        entityManager.CommitTransaction();
                    }
                    catch
                    {
                        entityManager.RollbackTransaction();
                        throw;
                    }
                }

                // The edit key is cleared and the grid and totals are refreshed. The conference
                // assigned inside the transaction is reused for the totals.
                this.hiddenProdutoPrimaryKey.SetValueCall(null);
                this.gridProduto.Reload();
                this.CalcularTotal(conferencia);

                // Editing an existing item closes the window. A new item instead clears the window
                // and refocuses the package field, so several packages can be entered in a row.
                if (isUpdate)
                {
                    this.windowProduto.Hide();
                }
                else
                {
                    ControlUtils.LimpaTodosOsCamposNoContainer(this.windowProduto);
                    this.txtProdutoEmbalagem.Focus();
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex);
            }
        }

        #endregion btnConfirmarProduto_Click

        #region btnCancelarProduto_Click

        /// <summary>
        /// Evento Botão Cancelar.
        /// </summary>
        /// <param name="sender">O objeto que disparou o evento.</param>
        /// <param name="e"><see cref="DirectEventArgs"/> com dados do evento.</param>
        private void BtnCancelarProduto_Click(object sender, DirectEventArgs e)
        {
            try
            {
                this.windowProduto.Hide();
                // Puts the window back into editable mode, so the next time it opens it is not
                // left in detail mode.
                this.WindowProdutosBlock(false);
                ControlUtils.LimpaTodosOsCamposNoContainer(this.windowProduto);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex);
            }
        }

        #endregion btnCancelarProduto_Click

        #region btnVoltarProduto_Click

        /// <summary>
        /// Evento Botão Fechar Janela Produtos.
        /// </summary>
        /// <param name="sender">O objeto que disparou o evento.</param>
        /// <param name="e"><see cref="DirectEventArgs"/> com dados do evento.</param>
        private void BtnVoltarProduto_Click(object sender, DirectEventArgs e)
        {
            try
            {
                this.windowProduto.Hide();
                ControlUtils.LimpaTodosOsCamposNoContainer(this.windowProduto);
                // The selected item's key is cleared as well, so the next inclusion does not carry
                // over the item that was being viewed.
                this.hiddenProdutoPrimaryKey.SetValueCall(null);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex);
            }
        }

        #endregion btnVoltarProduto_Click

        #region btnIniciarConferencia_Click

        /// <summary>
        /// Evento Botão Iniciar Conferência.
        /// </summary>
        /// <param name="sender">O objeto que disparou o evento.</param>
        /// <param name="e"><see cref="DirectEventArgs"/> com dados do evento.</param>
        private void BtnIniciarConferencia_Click(object sender, DirectEventArgs e)
        {
            try
            {
                AtendimentoVO atendimento = new AtendimentoVO();
                // Loads the atendimento with client and seller names through its own call, outside
                // any transaction.
                atendimento = EntityUtils.FillEntity<AtendimentoVO>(atendimento, this.GetAtendimentoPrimaryKey(), ExpressionList.New(() => atendimento.Id, () => atendimento.DataHora,
                    () => atendimento.Empresa.Id, () => atendimento.Cliente.Id, () => atendimento.Cliente.Pessoa.Id, () => atendimento.Cliente.Pessoa.NomeRazao,
                    () => atendimento.Vendedor.Id, () => atendimento.Vendedor.PessoaFisica.Pessoa.Id, () => atendimento.Vendedor.PessoaFisica.Pessoa.NomeRazao));

                // An open conference for the atendimento is reused. Only when none exists is a new
                // one created with the logged-in user and company.
                ConferenciaVO conferenciaVO = ConferenciaBusiness.GetConferenciaAberta(atendimento);
                conferenciaVO = conferenciaVO ?? ConferenciaBusiness.NovaConferencia(atendimento, PageUtils.GetUsuarioLogado(this.Page), PageUtils.GetEmpresaLogada(this.Page));

                // The key is stored encrypted; from here on every product handler and the grid
                // filter find the conference through this field.
                this.hiddenConferenciaPrimaryKey.StatelessValue = conferenciaVO.PrimaryKey.Encrypt();

                this.txtCodigoAtendimento.SetTextValue(atendimento.Id);
                this.txtDataAtendimento.SetTextValue(atendimento.DataHora);
                this.txtPessoa.SearchEntity(atendimento.Cliente.Pessoa);
                this.txtVendedor.SearchEntity(atendimento.Vendedor);
                this.txtCodigoConferencia.SetTextValue(conferenciaVO.Operacao.Id);
                this.txtDataConferencia.SetTextValue(conferenciaVO.Operacao.Data);

                // Disabling the start button keeps a second start from running in the same session
                // of the page; the product panel then becomes usable.
                this.btnIniciarConferencia.Disabled = true;
                this.EnablePanels(true);
            }
            catch (Exception ex)
            {
                // Unlike the other handlers, this one passes only the exception message to the
                // error display.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        #endregion btnIniciarConferencia_Click

        #region btnIncluirProduto_Click

        /// <summary>
        /// Evento Botão Incluir Produto Grid.
        /// </summary>
        /// <param name="sender">O objeto que disparou o evento.</param>
        /// <param name="e"><see cref="DirectEventArgs"/> com dados do evento.</param>
        private void BtnIncluirProduto_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // Clearing the key and the fields makes the window start as a new entry rather
                // than an edit.
                this.hiddenProdutoPrimaryKey.SetValueCall(null);
                ControlUtils.LimpaTodosOsCamposNoContainer(this.windowProduto);
                this.WindowProdutosBlock(false);
                this.windowProduto.Show();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex);
            }
        }

        #endregion btnIncluirProduto_Click

        #region BtnEditarProduto_Click

        /// <summary>
        /// Evento Botão Editar Produto dentro da Grid.
        /// </summary>
        /// <param name="sender">O objeto que disparou o evento.</param>
        /// <param name="e"><see cref="DirectEventArgs"/> com dados do evento.</param>
        private void BtnEditarProduto_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // The window is opened in editable mode. FillWindowProduto still locks the package
                // field, so only the quantity can change.
                this.WindowProdutosBlock(false);
                this.FillWindowProduto();
                windowProduto.Show();
            }
            catch (Exception ex)
            {
                // If loading the selected item fails, for example because the selection check
                // throws, the window is hidden before the error is shown.
                windowProduto.Hide();
                ControlUtils.ShowApplicationError(ex);
            }
        }

        #endregion BtnEditarProduto_Click

        #region BtnDetalharProduto_Click

        /// <summary>
        /// Evento Botão Detalhar Produto dentro da Grid.
        /// </summary>
        /// <param name="sender">O objeto que disparou o evento.</param>
        /// <param name="e"><see cref="DirectEventArgs"/> com dados do evento.</param>
        private void BtnDetalharProduto_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // Read-only mode hides confirm and cancel, shows the back button and disables both
                // inputs before the data is filled in.
                this.WindowProdutosBlock(true);
                this.FillWindowProduto();
                windowProduto.Show();
            }
            catch (Exception ex)
            {
                windowProduto.Hide();
                ControlUtils.ShowApplicationError(ex);
            }
        }

        #endregion BtnDetalharProduto_Click

        #region BtnExcluirProduto_Click

        /// <summary>
        /// Evento Botão Excluir Produto Grid.
        /// </summary>
        /// <param name="sender">O objeto que disparou o evento.</param>
        /// <param name="e"><see cref="DirectEventArgs"/> com dados do evento.</param>
        private void BtnExcluirProduto_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // The client-side confirmation result arrives as text; "false" ends the handler
                // without deleting anything.
                if (!Convert.ToBoolean(e.ExtraParams["confirmaExclusao"])) return;

                ConferenciaItemVO conferenciaItem = new ConferenciaItemVO();
                // Only the ids needed for the delete and for recalculating the totals are loaded.
                conferenciaItem = this.GetConferenciaItem(ExpressionList.New(() => conferenciaItem.Conferencia.Operacao.Id, () => conferenciaItem.Conferencia.Operacao.Empresa.Id, () => conferenciaItem.Id));

                // The delete runs as its own single operation, outside the transactions used by
                // the other handlers.
                EntityUtils.DeleteSingleOperation(conferenciaItem);

                this.gridProduto.Reload();
                // The selection is cleared after the reload, so a record that no longer exists is
                // not left selected for the edit or delete actions.
                this.gridProduto.RowSelecionModel.ClearSelections();

                // The totals are recalculated from the conference of the deleted item, using the
                // operation id and company loaded above.
                this.CalcularTotal(conferenciaItem.Conferencia);

                ControlUtils.ShowNotification("Item excluido com sucesso.", Icon.Information, 3500);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex);
            }
        }

        #endregion BtnExcluirProduto_Click

        #endregion Events

        #region Functions

        #region WindowProdutosBlock

        /// <summary>
        /// Bloqueia campos da Windows Produtos.
        /// </summary>
        /// <param name="value">Se campo sera readyonly.</param>
        private void WindowProdutosBlock(bool value)
        {
            // True puts the window in detail mode: confirm and cancel are hidden, back is shown
            // and both inputs are disabled. False is the exact opposite.
            this.btnConfirmarProduto.Hidden = value;
            this.btnCancelarProduto.Hidden = value;
            this.btnVoltarProduto.Hidden = !value;
            this.txtProdutoEmbalagem.Disabled = value;
            this.txtQuantidadeConferencia.Disabled = value;
        }

        #endregion WindowProdutosBlock

        #region BloquearComponentes

        /// <summary>
        /// Faz o bloqueio de campos com base no OperacaoTipo passado via Url.
        /// </summary>
        /// <param name="operacao">
        /// passado via Url.
        /// </param>
        private void BloquearComponentes(OperacaoTipoEnum operacao)
        {
            // Only Detalhar changes anything here; every other operation leaves the buttons as the
            // markup defines them.
            bool detalhar = operacao == OperacaoTipoEnum.Detalhar;
            if (detalhar)
            {
                this.btnConfirmar.Hidden = true;
                this.btnCancelar.Hidden = true;
                this.btnVoltar.Hidden = false;
                this.btnIniciarConferencia.Disabled = true;
                this.btnIncluirProduto.Disabled = true;
                this.btnEditarProduto.Disabled = true;
                this.btnExcluirProduto.Disabled = true;
            }
        }

        #endregion BloquearComponentes

        #region GetConferenciaItem

        /// <summary>
        /// Pega dados do item de conferência selecionado na Grid.
        /// </summary>
        /// <param name="expressions">Expressoes com campos a serem preenchidos.</param>
        /// <returns>Item de conferência selecionado.</returns>
        private ConferenciaItemVO GetConferenciaItem(ICollection<Expression<Func<object>>> expressions = null)
        {
            RowSelectionModel sm = this.gridProduto.RowSelecionModel;
            // The selection is checked before its SelectedRecordID is used as the item key.
            this.gridProduto.ValidarSeContemApenasUmaSelecao(sm);

            ConferenciaItemVO conferenciaItem = new ConferenciaItemVO();
            // When no expressions are passed, the default set loads the package fields and the
            // quantity that the product window displays.
            if (expressions == null)
            {
                expressions = ExpressionList.New(() => conferenciaItem.ProdutoEmbalagem.Id, () => conferenciaItem.ProdutoEmbalagem.Ean, () => conferenciaItem.ProdutoEmbalagem.Descricao,
                    () => conferenciaItem.ProdutoEmbalagem.ProdutoUnidade.Sigla, () => conferenciaItem.QuantidadeRegistrada);
            }

            // The item is loaded from the key of the selected grid row, filling only the requested
            // fields.
            return EntityUtils.FillEntity<ConferenciaItemVO>(conferenciaItem, sm.SelectedRecordID, expressions);
        }

        #endregion GetConferenciaItem

        #region FillWindowProduto

        /// <summary>
        /// Preenche os dados do item selecionado na janela de produto.
        /// </summary>
        private void FillWindowProduto()
        {
            ConferenciaItemVO itemConferencia = this.GetConferenciaItem();

            // The item key is stored encrypted in the product window's hidden field.
            this.hiddenProdutoPrimaryKey.StatelessValue = itemConferencia.PrimaryKey.Encrypt();

            this.txtProdutoEmbalagem.Text = itemConferencia.ProdutoEmbalagem.Id.FormatInteger();
            this.txtProdutoEmbalagemDescricao.Text = itemConferencia.ProdutoEmbalagem.DefaultText;
            this.txtQuantidadeConferencia.Text = itemConferencia.QuantidadeRegistrada.FormatString();

            // Locking the package means that confirming an edit finds the same item by package and
            // updates it, rather than creating another.
            this.txtProdutoEmbalagem.Disabled = true;
        }

        #endregion FillWindowProduto

        #region GetProdutoConsulta

        /// <summary>
        /// Método que pega os dados do produto selecionado na consulta.
        /// </summary>
        /// <returns>Instancia de <see cref="ProdutoEmbalagemVO"/>.</returns>
        private ProdutoEmbalagemVO GetProdutoConsulta()
        {
            ProdutoEmbalagemVO produtoEmbalagem = new ProdutoEmbalagemVO();
            // Only the fields listed here are filled; the package's Produto.Id is included along
            // with the fields the window shows.
            produtoEmbalagem = this.txtProdutoEmbalagem.GetEntityWithoutSearch<ProdutoEmbalagemVO>(ExpressionList.New(() => produtoEmbalagem.Id, () => produtoEmbalagem.Descricao, () => produtoEmbalagem.Ean,
                () => produtoEmbalagem.ProdutoUnidade.Sigla, () => produtoEmbalagem.Produto.Id));

            return produtoEmbalagem;
        }

        #endregion GetProdutoConsulta

        #region EnablePanels

        /// <summary>
        /// Hability Panels.
        /// </summary>
        /// <param name="value">True/False.</param>
        public void EnablePanels(bool value)
        {
            // The flag is inverted: true enables the products panel and false disables it.
            this.pnlProdutos.Disabled = !value;
        }

        #endregion EnablePanels

        #region GetConferenciaPrimaryKey

        /// <summary>
        /// Retorna primary key.
        /// </summary>
        private string GetConferenciaPrimaryKey()
        {
            // An empty value is turned into null, so callers test a single case; anything else is
            // decrypted.
            string primaryKey = this.hiddenConferenciaPrimaryKey.StatelessValue.FormatString();
            if (string.IsNullOrEmpty(primaryKey))
            {
                return null;
            }

            return primaryKey.Decrypt();
        }

        #endregion GetConferenciaPrimaryKey

        #region GetAtendimentoPrimaryKey

        /// <summary>
        /// Retorna primary key.
        /// </summary>
        private string GetAtendimentoPrimaryKey()
        {
            // Same rule as for the conference key: empty gives null, otherwise the stored value is
            // decrypted.
            string primaryKey = this.hiddenAtendimentoPrimaryKey.StatelessValue.FormatString();
            if (string.IsNullOrEmpty(primaryKey))
            {
                return null;
            }

            return primaryKey.Decrypt();
        }

        #endregion GetAtendimentoPrimaryKey

        #region GetConferencia

        /// <summary>
        /// Carrega a Conferencia.
        /// </summary>
        /// <param name="primaryKey">Chave primária da conferência.</param>
        /// <param name="expressions">Expressoes com campos a serem preenchidos.</param>
        private ConferenciaVO GetConferencia(string primaryKey, ICollection<Expression<Func<object>>> expressions = null)
        {
            // Its only caller, GridProduto_PrepareGridFilters, passes the same three fields this
            // default would use.
            if (expressions == null)
            {
                ConferenciaVO conferenciaVO = new ConferenciaVO();
                expressions = ExpressionList.New(() => conferenciaVO.Operacao.Id, () => conferenciaVO.Atendimento.Id, () => conferenciaVO.Atendimento.Empresa.Id);
            }

            return EntityUtils.FillEntity(new ConferenciaVO(), primaryKey, expressions);
        }

        #endregion GetConferencia

        #region CarregarAtendimento

        /// <summary>
        /// Carrega dados.
        /// </summary>
        private void CarregarAtendimento()
        {
            // The panel is disabled first, so it stays disabled whenever there is no atendimento
            // or no open conference.
            this.EnablePanels(false);

            string primaryKey = this.GetAtendimentoPrimaryKey();

            // Without an atendimento key, nothing is loaded and every field stays empty.
            if (string.IsNullOrEmpty(primaryKey))
            {
                return;
            }

            AtendimentoVO atendimentoVO = new AtendimentoVO();
            AtendimentoVO atendimento = EntityUtils.FillEntity<AtendimentoVO>(atendimentoVO, primaryKey, ExpressionList.New(
                () => atendimentoVO.Id,
                () => atendimentoVO.DataHora,
                () => atendimentoVO.Empresa.Id,
                () => atendimentoVO.Cliente.Id,
                () => atendimentoVO.Cliente.Pessoa.Id,
                () => atendimentoVO.Cliente.Pessoa.NomeRazao,
                () => atendimentoVO.Vendedor.Id,
                () => atendimentoVO.Vendedor.PessoaFisica.Pessoa.Id,
                () => atendimentoVO.Vendedor.PessoaFisica.Pessoa.NomeRazao));

            this.txtPessoa.SearchEntity(atendimento.Cliente.Pessoa);
            this.txtVendedor.SearchEntity(atendimento.Vendedor);

            this.txtCodigoAtendimento.SetTextValue(atendimento.Id);
            this.txtDataAtendimento.SetTextValue(atendimento.DataHora);

            // A conference key from the query string is passed as the conference to look for;
            // without one, null is passed.
            ConferenciaVO conferencia = null;
            string conferenciaKey = this.GetConferenciaPrimaryKey();
            if (!string.IsNullOrEmpty(conferenciaKey))
            {
                conferencia = new ConferenciaVO();
                conferencia.SetPrimaryKey(conferenciaKey);
            }

            ConferenciaVO conferenciaVO = new ConferenciaVO();
            // A null result means no open conference exists. The start button then stays enabled
            // and the panel stays disabled.
            conferencia = ConferenciaBusiness.GetConferenciaAberta(atendimento, conferencia, ExpressionList.New(() => conferenciaVO.Operacao.Id, () => conferenciaVO.Operacao.Data));
            if (conferencia != null)
            {
                // The key is stored again from the returned entity, encrypted, so the later
                // handlers read the conference that was actually found.
                this.hiddenConferenciaPrimaryKey.StatelessValue = conferencia.PrimaryKey.Encrypt();

                this.txtCodigoConferencia.SetTextValue(conferencia.Operacao.Id);
                this.txtDataConferencia.SetTextValue(conferencia.Operacao.Data);

                this.btnIniciarConferencia.Disabled = true;

                // The grid does not load by itself, so it is reloaded explicitly once the
                // conference key is in place.
                this.gridProduto.Reload();
                this.CalcularTotal(conferencia);

                EnablePanels(true);
            }
        }

        #endregion CarregarAtendimento

        #region CalcularTotal

        /// <summary>
        /// Calcula os totais de quantidades dos produtos.
        /// </summary>
        /// <param name="conferencia">Entidade de conferencia que está sendo editada.</param>
        private void CalcularTotal(ConferenciaVO conferencia)
        {
            decimal totalQuantidadeResgistrada, totalQuantidadeEsperada;

            // Both totals are read through a separate entity manager with no transaction, since
            // nothing is written here.
            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                totalQuantidadeResgistrada = ConferenciaBusiness.GetTotalQuantidadeRegistrada(entityManager, conferencia);
                totalQuantidadeEsperada = ConferenciaBusiness.GetTotalQuantidadeEsperada(entityManager, conferencia);
            }

            // "0.00##" shows at least two and at most four decimals: 12.5 becomes "12.50" and
            // 1.23456 becomes "1.2346". The decimal separator follows the current culture.
            this.lblTotalQuantidadeResgistrada.Text = totalQuantidadeResgistrada.ToString("0.00##");
            this.lblTotalQuantidadeEsperada.Text = totalQuantidadeEsperada.ToString("0.00##");
            this.lblTotalQuantidadeDiferenca.Text = (totalQuantidadeResgistrada - totalQuantidadeEsperada).ToString("0.00##");

            // Nothing registered yet always shows black, even when the difference is not zero:
            // registered 0 and expected 10 shows -10.00 in black. Registered 10 and expected 10 is
            // green; registered 8 and expected 10 shows -2.00 in red.
            if(totalQuantidadeResgistrada == 0)
            {
                this.lblTotalQuantidadeDiferenca.Cls = "css-class-TextBlack35px";
            }
            else if((totalQuantidadeResgistrada - totalQuantidadeEsperada) == 0)
            {
                this.lblTotalQuantidadeDiferenca.Cls = "css-class-TextGreen35pxBold";
            }
            else
            {
                this.lblTotalQuantidadeDiferenca.Cls = "css-class-TextRed35pxBold";
            }
        }

        #endregion CalcularTotal

        #endregion Functions

        #region GridProduto

        #region GridProduto_Bind

        /// <summary>
        /// Método que adiciona os pré-filtros da grid de produtos.
        /// </summary>
        private void GridProduto_PrepareGridFilters()
        {
            string conferenciaChave = this.GetConferenciaPrimaryKey();
            // Before a conference has been started, no pre-filter is added.
            if (string.IsNullOrEmpty(conferenciaChave))
            {
                return;
            }

            ConferenciaVO conferenciaVO = new ConferenciaVO();
            ConferenciaVO conferencia = this.GetConferencia(conferenciaChave, ExpressionList.New(() => conferenciaVO.Operacao.Id,
                () => conferenciaVO.Atendimento.Id, () => conferenciaVO.Atendimento.Empresa.Id));

            ConferenciaItemVO entityInstance = new ConferenciaItemVO();
            // The items are restricted to this conference's operation, its atendimento and the
            // atendimento's company.
            this.gridProduto.AddPreFilter(() => entityInstance.Conferencia.Operacao.Id, conferencia.Operacao.Id);
            this.gridProduto.AddPreFilter(() => entityInstance.Conferencia.Atendimento.Id, conferencia.Atendimento.Id);
            this.gridProduto.AddPreFilter(() => entityInstance.Conferencia.Atendimento.Empresa.Id, conferencia.Atendimento.Empresa.Id);
        }

        #endregion GridProduto_Bind

        #region GridProduto_PrepareGrid

        /// <summary>
        /// Evento de preparação dos dados da grid.
        /// Habilita e/ou desabilita a paginação e seta a quantidade de registros.
        /// Define também as colunas que serão exibidas na grid.
        /// Ajusta também a ordenação da grid.
        /// </summary>
        /// <param name="args">Argumentos padronizados de pesquisa.</param>
        private void GridProduto_PrepareGrid(ConsultaEventArgs args)
        {
            ConferenciaItemVO entityInstance = new ConferenciaItemVO();

            args.GridPanel.SearchConfig.Title = string.Empty;
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();

            // AutoLoad is off, so the grid only fills when Reload is called after a load, a
            // confirmation or a delete. Paging is off, so every item of the conference appears in
            // one list.
            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.HasPagination = false;
            // Rows are ordered by the item id.
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Id);
            args.GridPanel.FooterToolBar.Visible = false;

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Id, new ColumnMetaData { Sortable = true, Header = "Embalagem", Width = 100, Alignment = Alignment.Left, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Ean, new ColumnMetaData { Sortable = true, Header = "Ean", Width = 105, Alignment = Alignment.Left, Renderer = new TextRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Descricao, new ColumnMetaData { Sortable = true, Header = "Descrição", Width = 300, Alignment = Alignment.Center, Renderer = new TextRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.ProdutoUnidade.Sigla, new ColumnMetaData { Sortable = true, Header = "UN", Width = 45, Alignment = Alignment.Left, Renderer = new TextRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.QuantidadeRegistrada, new ColumnMetaData { Sortable = true, Header = "Quantidade", Width = 160, Alignment = Alignment.Left, Renderer = new DecimalFlexRenderer() });
        }

        #endregion GridProduto_PrepareGrid

        #endregion GridProduto

        #region Master

        /// <summary>
        /// Master Page acesso.
        /// </summary>
        public Gui.Master.Pages.WMGenericBase Master
        {
            // The cast throws InvalidCastException if the page runs under a master page of any
            // other type.
            get { return (Gui.Master.Pages.WMGenericBase)base.Master; }
        }

        #endregion
    }
}
