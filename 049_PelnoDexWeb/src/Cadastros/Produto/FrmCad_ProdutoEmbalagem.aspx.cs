/*
 * Runs the product-packaging query page: it sets up the search grid's filters and columns, adds
 * action menu items by user permission, and opens other pages in tabs for the packaging row the
 * user selected. It also inactivates, in bulk, packaging rows without stock movement and
 * reactivates them later; both actions wait behind a supervisor-release control and only run once
 * that release is accepted. State that must survive between Ext.Net requests is kept in hidden
 * fields. hiddenLiberacaoOperacao records which bulk action is pending, and the two category and
 * packaging key fields carry keys across confirmation dialogs. OnInit must build the release
 * control before Page_Load connects its hidden fields and its accepted handler. The grid hooks
 * attached in Page_Load fire later, when the master's query control builds the grid.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Serialization.Serializers;
using Ext.Net;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Business.Extensions;
using PelnoDex.Business.Operacoes.Estoque;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Business.Operacoes.Supervisao;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Business.Preferencias.Usuario.Cadastro;
using PelnoDex.Business.Sistema;
using PelnoDex.Core;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Domain.Entities.Operacao.Supervisao;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Web.Gui.Controls.Operacao.Supervisao;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Rendering;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Business;
using PelnoDex.Web.Gui.Controls;
using System.Linq.Expressions;
using PelnoDex.Web.Gui.Enumeradores;

namespace PelnoDex.Web.Cadastros.Produto
{
    public partial class FrmCad_ProdutoEmbalagem : Gui.Web.Pages.WPCadastro
    {
        /// <summary>
        /// Marker stored in hiddenLiberacaoOperacao while an inactivation release is pending. On
        /// later requests, Page_Load compares against it to reattach
        /// InativarProdutosSemMovimentacao to LiberacaoAceita.
        /// </summary>
        private const String INATIVAR = "INATIVAR";
        /// <summary>
        /// Marker for a pending reactivation release. Page_Load matches it to attach the
        /// parameterless ReativarProdutosSemMovimentacao overload to LiberacaoAceita.
        /// </summary>
        private const String REATIVAR = "REATIVAR";

        /// <summary>
        /// Typed access to the master page. Every grid, menu and tab call goes through its
        /// CadastroConsulta. The cast throws if the page runs under a different master type.
        /// </summary>
        public Gui.Master.Pages.WMCadastro Master
        {
            get
            {
                return (Gui.Master.Pages.WMCadastro)this.Page.Master;
            }
        }

        /// <summary>
        /// Supervisor-release control that gates the bulk inactivate and reactivate actions. It is
        /// built in code in OnInit, not declared in the markup.
        /// </summary>
        protected UcOperacaoLiberacao OperacaoLiberacaoControl { get; set; }

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            // Runs after the base PreInit and before any controls are built, so the locking
            // grid-view setting on this request context is in place when the grid is created.
            UI.Entity.Controls.Grids.UcGridPanel.SetLockingGridView(this.Context);
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // The control is created on every request, during init. This keeps it in the control
            // tree before load, so its own direct events can be routed back to it on postbacks.
            this.OperacaoLiberacaoControl = new UcOperacaoLiberacao();
            // A fixed ID keeps the control's client-side identifiers the same on every request, so
            // events raised by the browser find the same control again.
            this.OperacaoLiberacaoControl.ID = "OperacaoLiberacaoControl";
            this.OperacaoLiberacaoControl.PreencherDadosLiberacao += this.PreencherDadosLiberacao;
            // Adding the control to the page's own Controls collection puts it in the tree.
            // Without this, its events and rendering would not take part in the page lifecycle.
            this.Controls.Add(this.OperacaoLiberacaoControl);
        }

        /// <summary>
        /// Called by the release control whenever it fills in a release request. It is used for
        /// both bulk actions, so the reactivation path also gets the observation text set here.
        /// </summary>
        private void PreencherDadosLiberacao(SupervisorOperacaoLiberacaoVO operacaoLiberacao)
        {
            operacaoLiberacao.Observacao = "Inativar Produtos";
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            // The handlers are attached again on every load because delegates are not kept between
            // requests. If a handler is missing, the grid is built without this page's filters,
            // columns or reference search.
            this.Master.CadastroConsulta.PrepareGridFiltersAfterXml += new Action(this.PrepareGridFiltersAfterXml);
            this.Master.CadastroConsulta.AferPrepareGrid += new UI.Entity.Controls.Grids.Delegates.ConsultaEventHandler(this.AfterPrepareGrid);

            this.Master.CadastroConsulta.GridPanel.AlterCriteriaFilterAll += new Action<IEntityManager, IEntity, Disjunction>(this.AlterCriteriaFilterAll);

            this.Master.CadastroConsulta.GridPanel.DirectEvents.Command.Event += new ComponentDirectEvent.DirectEventHandler(this.CadastroConsulta_Command);
            // The value is sent raw, so the browser evaluates record.data.primaryKey for the
            // clicked row. CadastroConsulta_Command reads it from ExtraParams under the name
            // primaryKey.
            this.Master.CadastroConsulta.GridPanel.DirectEvents.Command.ExtraParams.Add(new Parameter("primaryKey", "record.data.primaryKey", ParameterMode.Raw));

            UsuarioVO usuarioLogado = this.Page.GetUsuarioLogado();
            EmpresaVW empresaVWLogada = PageUtils.GetEmpresaVWLogada(Page);

            // Passing the hidden fields to the release control lets its keys and grid pre-filters
            // round-trip through the browser between the request that asks for a release and the
            // one that accepts it.
            this.OperacaoLiberacaoControl.HiddenLiberacaoKey = hiddenLiberacaoKeys;
            this.OperacaoLiberacaoControl.GridPanel.HiddenPreFilters = hiddenLiberacaoPreFilters;
            // Reattaches the pending action's handler from the stored marker. A release accepted
            // on a later request then still runs the right bulk action. When the marker is null or
            // empty, no handler is attached and acceptance does nothing on this page.
            if (this.hiddenLiberacaoOperacao.StatelessValue != null && !StringUtils.IsEmpty(this.hiddenLiberacaoOperacao.StatelessValue.ToString()))
            {
                if (this.hiddenLiberacaoOperacao.StatelessValue.ToString() == INATIVAR)
                {
                    this.OperacaoLiberacaoControl.LiberacaoAceita += InativarProdutosSemMovimentacao;
                }
                else if (this.hiddenLiberacaoOperacao.StatelessValue.ToString() == REATIVAR)
                {
                    this.OperacaoLiberacaoControl.LiberacaoAceita += ReativarProdutosSemMovimentacao;
                }
            }

            // This one permission gates Kardex, Etiquetas, both attachment items, inactivate,
            // reactivate, Clonar Produto and the restaurant-only Adicionais item.
            Boolean isUsuarioEditar = PreferenciaUsuarioCadastroBusiness.IsCadastroEditar(PageUtils.GetEmpresaLogada(Page), usuarioLogado);


            #region MenuItem FORMAÇÃO DE PREÇO

            // The price-formation items need their own stock permission, separate from the edit
            // permission. The generic item is always added under that permission, and at most one
            // variant item is added after it.
            if (PreferenciaUsuarioEstoqueBusiness.IsFormarPreco(PageUtils.GetEmpresaLogada(Page), usuarioLogado))
            {
                PMenuItem menuFormacaoPreco = new PMenuItem();
                menuFormacaoPreco.ID = "menuFormacaoPreco";
                menuFormacaoPreco.Text = "Formação de Preço";
                menuFormacaoPreco.IconCls = "css-class-btnEditar";
                menuFormacaoPreco.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuFormacaoPreco_Click);
                this.Master.CadastroConsulta.AddMenuItemAcoes(menuFormacaoPreco);

                FormacaoPrecoTipoEnum formacaoPrecoTipo = PreferenciaEmpresaEstoqueBusiness.GetFormacaoPrecoTipo(empresaVWLogada);
                // The company's price-formation type picks the extra item. Simples adds the
                // simple-form item, and SimplificadaTabelaDois adds the table-two item. Any other
                // type gets only the generic item added above.
                if (formacaoPrecoTipo == FormacaoPrecoTipoEnum.Simples)
                {
                    PMenuItem menuFormacaoPrecoSimples = new PMenuItem();
                    menuFormacaoPrecoSimples.ID = "menuFormacaoPrecoSimples";
                    menuFormacaoPrecoSimples.Text = "Formação de Preço Simples";
                    menuFormacaoPrecoSimples.IconCls = "css-class-btnEditar";
                    menuFormacaoPrecoSimples.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuFormacaoPrecoSimples_Click);
                    this.Master.CadastroConsulta.AddMenuItemAcoes(menuFormacaoPrecoSimples);
                }
                else if (formacaoPrecoTipo == FormacaoPrecoTipoEnum.SimplificadaTabelaDois)
                {
                    PMenuItem menuFormulacaoPrecoSimplificada = new PMenuItem();
                    menuFormulacaoPrecoSimplificada.ID = "menuFormulacaoPrecoSimplificada";
                    menuFormulacaoPrecoSimplificada.Text = "Formação de Preço Tabela Dois";
                    menuFormulacaoPrecoSimplificada.IconCls = "css-class-btnEditar";
                    menuFormulacaoPrecoSimplificada.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuFormacaoPrecoSimplificada_Click);
                    this.Master.CadastroConsulta.AddMenuItemAcoes(menuFormulacaoPrecoSimplificada);
                }
            }

            #endregion

            #region MenuItem KARDEX

            if (isUsuarioEditar)
            {
                PMenuItem menuKardex = new PMenuItem();
                menuKardex.ID = "menuKardex";
                menuKardex.Text = "Kardex";
                menuKardex.IconCls = "css-class-icon-Ficha-Tecnica";
                menuKardex.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuKardex_Click);
                this.Master.CadastroConsulta.AddMenuItemAcoes(menuKardex);

                PMenuItem menuEtiqueta = new PMenuItem();
                menuEtiqueta.ID = "menuEtiqueta";
                menuEtiqueta.Text = "Etiquetas";
                menuEtiqueta.IconCls = "css-class-icon-exportar-etiqueta";
                // This item has no server click event. A client-side yes/no confirm calls the
                // menuEtiqueta_click direct method with the user's answer, so the warning about
                // erasing the user's labels is shown before any server work.
                menuEtiqueta.Listeners.Click.Handler = MessageUtils.ConfirmYesNoConfigure("Atenção", "Essa ação irá apagar todas as etiquetas lançadas para esse usuário, deseja continuar?", menuEtiqueta_click);
                this.Master.CadastroConsulta.AddMenuItemAcoes(menuEtiqueta);
            }

            #endregion

            #region MenuItem AJUSTAR ESTOQUE

            // Stock adjustment is gated by its own stock preference, not by the edit permission,
            // so a user may see this item without the editing items.
            if (PreferenciaUsuarioEstoqueBusiness.IsAjustarEstoque(PageUtils.GetEmpresaLogada(Page), usuarioLogado))
            {
                PMenuItem menuAjustarEstoque = new PMenuItem();
                menuAjustarEstoque.ID = "menuAjustarEstoque";
                menuAjustarEstoque.Text = "Ajustar Estoque";
                menuAjustarEstoque.IconCls = "css-class-btnEditar";
                menuAjustarEstoque.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuAjustarEstoque_Click);
                this.Master.CadastroConsulta.AddMenuItemAcoes(menuAjustarEstoque);
            }

            #endregion

            #region MenuItem UPLOAD

            if (isUsuarioEditar)
            {
                PMenuItem menuAnexar = new PMenuItem();
                menuAnexar.ID = "menuAnexar";
                menuAnexar.Text = "Anexar Docs e Imagens";
                menuAnexar.IconCls = "css-class-icon-anexar";
                menuAnexar.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(this.menuAnexar_DirectClick);
                this.Master.CadastroConsulta.AddMenuItemAcoes(menuAnexar);

                PMenuItem menuExibirAnexos = new PMenuItem();
                menuExibirAnexos.ID = "menuExibirAnexos";
                menuExibirAnexos.Text = "Exibir Arquivos";
                menuExibirAnexos.IconCls = "css-class-icon-exibir-anexo";
                menuExibirAnexos.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(this.menuExibirAnexos_DirectClick);
                this.Master.CadastroConsulta.AddMenuItemAcoes(menuExibirAnexos);
            }

            #endregion

            #region MenuItem INATIVAR PRODUTOS SEM MOVIMENTAÇÃO

            if (isUsuarioEditar)
            {
                PMenuItem menuInativarProdutosSemMovimentacao = new PMenuItem();
                menuInativarProdutosSemMovimentacao.ID = "menuInativarProdutosSemMovimentacao";
                menuInativarProdutosSemMovimentacao.Text = "Inativar Produtos Sem Movimentação";
                menuInativarProdutosSemMovimentacao.IconCls = "css-class-btnEditar";
                menuInativarProdutosSemMovimentacao.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuInativarProdutosSemMovimentacao_Click);
                this.Master.CadastroConsulta.AddMenuItemAcoes(menuInativarProdutosSemMovimentacao);
            }

            #endregion

            #region MenuItem REATIVAR PRODUTOS SEM MOVIMENTAÇÃO

            if (isUsuarioEditar)
            {
                PMenuItem menuReativarProdutosSemMovimentacao = new PMenuItem();
                menuReativarProdutosSemMovimentacao.ID = "menuReativarProdutosSemMovimentacao";
                menuReativarProdutosSemMovimentacao.Text = "Reativar Produtos Sem Motivamentação";
                menuReativarProdutosSemMovimentacao.IconCls = "css-class-btnEditar";
                menuReativarProdutosSemMovimentacao.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuReativarProdutosSemMovimentacao_Click);
                this.Master.CadastroConsulta.AddMenuItemAcoes(menuReativarProdutosSemMovimentacao);
            }

            #endregion

            #region MenuItem Duplicar

            if (isUsuarioEditar)
            {
                PMenuItem menuDuplicar = new PMenuItem();
                menuDuplicar.ID = "menuDuplicar";
                menuDuplicar.Text = "Clonar Produto";
                menuDuplicar.IconCls = "css-class-icon-Duplicar";
                menuDuplicar.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(this.menuDuplicar_DirectClick);
                // ConfirmaDuplicacao is a raw JavaScript call, confirmaDuplicacao, made with the
                // grid's client ID. Its result is evaluated in the browser and sent with the
                // click. menuDuplicar_DirectClick parses it as a Boolean and stops when it is
                // false.
                menuDuplicar.DirectEvents.Click.ExtraParams.Add(new Parameter("ConfirmaDuplicacao", String.Format("confirmaDuplicacao('{0}')", this.Master.CadastroConsulta.GridPanel.ClientID), ParameterMode.Raw));
                this.Master.CadastroConsulta.AddMenuItemAcoes(menuDuplicar);

                // The Adicionais item is added only when the company has the restaurant module and
                // the user also has the edit permission, because the check sits inside that block.
                if (ModuloBusiness.HasModuloRestaurante(PageUtils.GetEmpresaLogada(Page)))
                {
                    PMenuItem menuCategoriaAdicionais = new PMenuItem();
                    menuCategoriaAdicionais.ID = "menuCategoriaAdicionais";
                    menuCategoriaAdicionais.Text = "Adicionais";
                    menuCategoriaAdicionais.IconCls = "css-class-icon-categoria";
                    menuCategoriaAdicionais.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuCategoriaAdicionais_Click);
                    this.Master.CadastroConsulta.AddMenuItemAcoes(menuCategoriaAdicionais);
                }
            }

            #endregion

            #region ButtonEvents

            // Confirming the inactivation window goes to the server and starts the release flow.
            // Cancelling is purely client-side: the Click handler only hides the window and sends
            // no request.
            this.btnConfirmarInativarProdutos.DirectClick += new ComponentDirectEvent.DirectEventHandler(this.btnConfirmarInativarProdutos_Click);
            this.btnCancelarInativarProdutos.Listeners.Click.Handler += ExtHelper.Hide(this.windowInativarProdutos);

            #endregion
        }

        /// <summary>
        /// Direct method called by the Etiquetas confirm dialog. A false answer returns at once.
        /// Missing selections and load errors end up in the error notification.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Cadastros.Produto", ShowMask = true)]
        public void menuEtiqueta_click(Boolean value)
        {
            try
            {
                if (!value)
                {
                    return;
                }

                // GetSelectedId is null when no row is selected. The exception then becomes the
                // notification in the catch below.
                String primaryKey = this.Master.CadastroConsulta.GetSelectedId;

                if (primaryKey == null)
                    throw new Exception("É necessário selecionar um produto.");

                ProdutoCadastroTabelaPadraoVW produtoCadastro = new ProdutoCadastroTabelaPadraoVW();
                // Loads the query view row for the grid key, selecting only the packaging Id. The
                // tab title and the URL are built from the packaging Id and key reached through
                // it.
                produtoCadastro = EntityUtils.GetEntityByCriteria<ProdutoCadastroTabelaPadraoVW>(produtoCadastro, ExpressionList.New(() => produtoCadastro.ProdutoEstoque.ProdutoEmbalagem.Id), DetachedCriteria.NewFromKeys(produtoCadastro, primaryKey));
                String tabId = this.Master.CadastroConsulta.TabPanel.ClientID;

                // The label page is looked up in the page repository to get its registered URL.
                // The packaging key is encrypted in the query string, and the tab ID is passed as
                // it is.
                PageVO page = Core.Repository.Paginas["~/Cadastros/Estoque/FrmEtiqueta.aspx"];

                ControlUtils.ShowTabCadOperacao(
                    this.Master.CadastroConsulta.TabPanel.ClientID,
                    "Etiquetas Embalagem [" + produtoCadastro.ProdutoEstoque.ProdutoEmbalagem.Id.ToString() + "]",
                    "Etiquetas",
                    Page,
                    String.Format("{0}?EmbalagemPrimaryKey={1}&TabId={2}", page.Url, EncryptUtils.Encrypt(produtoCadastro.ProdutoEstoque.ProdutoEmbalagem.PrimaryKey), tabId),
                    true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// Runs when a pending inactivation release is accepted. The threshold is read again from
        /// txtDiasSemMovimentacao, so the window's value at acceptance time is the one applied.
        /// </summary>
        private void InativarProdutosSemMovimentacao()
        {
            try
            {
                // The anonymous object gives the criteria lambdas below a single captured holder
                // for both the threshold and the entity instance, whose property paths define the
                // query.
                var dontDelete = new
                {
                    dias = this.txtDiasSemMovimentacao.GetIntegerValue(),
                    produtoConsultaVW = new ProdutoConsultaVW()
                };

                // Selects packaging rows that are still active and whose days without movement
                // reach the threshold, or have never moved (null). With 365: 400 days is selected,
                // 200 is not, and null is selected.
                IList<ProdutoConsultaVW> produtoConsultaVWList = EntityUtils.GetAll(dontDelete.produtoConsultaVW, ExpressionList.New(
                    () => dontDelete.produtoConsultaVW.ProdutoEmbalagem.Id,
                    () => dontDelete.produtoConsultaVW.ProdutoEmbalagem.Produto.Id,
                    () => dontDelete.produtoConsultaVW.EstoqueAtual
                ), DetachedCriteria.New(() => dontDelete.produtoConsultaVW.ProdutoEmbalagem.IsInativo == false).AndDisjunction
                    (
                        () => dontDelete.produtoConsultaVW.DiasSemMovimentacao >= dontDelete.dias,
                        () => dontDelete.produtoConsultaVW.DiasSemMovimentacao == null
                    )
                );


                // The packaging updates and the product update below share one transaction. Any
                // failure rolls back all of them, so no packaging row is left inactive without its
                // product being checked.
                using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        em.BeginTransaction();

                        UsuarioVO usuarioLogado = Page.GetUsuarioLogado();

                        // Each selected packaging row is marked inactive with the time and the
                        // logged user. The save writes only those three fields and leaves the rest
                        // of the row as stored.
                        foreach (ProdutoConsultaVW produtoConsulta in produtoConsultaVWList)
                        {
                            produtoConsulta
                                .ProdutoEmbalagem
                                .IsInativo = true;

                            produtoConsulta
                                .ProdutoEmbalagem
                                .DataInativo = DateTime.Now;

                            produtoConsulta
                                .ProdutoEmbalagem
                                .UsuarioInativo = usuarioLogado;

                            em.Save(produtoConsulta.ProdutoEmbalagem, () => produtoConsulta.ProdutoEmbalagem.IsInativo, () => produtoConsulta.ProdutoEmbalagem.DataInativo, () => produtoConsulta.ProdutoEmbalagem.UsuarioInativo);
                        }

                        ProdutoVO produtoVO = new ProdutoVO();
                        ProdutoEmbalagemVO produtoEmbalagem = new ProdutoEmbalagemVO();
                        
                        // Product-level update, run after the packaging saves so that it sees
                        // their new flags inside the same transaction. An active product is set
                        // inactive only when its total packaging count equals its inactive
                        // packaging count. With 3 packagings and 2 inactive, 3 is not 2 and the
                        // product stays active. Once all 3 are inactive it is set inactive.
                        DBUpdateQuery updateQuery = DBQuery
                            .Update(produtoVO.TableAttribute.Name)
                            .Set(DBField.Field(() => produtoVO.Ativo), DBConst.Int32(false))
                            .AndSet(DBField.Field(() => produtoVO.DataInativo), DBConst.DateTime(DateTime.Now))
                            .AndSet(DBField.Field(() => produtoVO.UsuarioInativo), DBConst.Int32(usuarioLogado.Id))
                            .Where(DBField.Field(() => produtoVO.Ativo), Compare.Equal, DBConst.Int32(true))
                            .AndWhere(DBQuery.Select(true).Count().From(produtoEmbalagem).As("PE").Where("PE", "cProduto", Compare.Equal, produtoVO.TableAttribute.Name, "cProduto"), Compare.Equal,
                                      DBQuery.Select(true).Count().From(produtoEmbalagem).As("PE").Where("PE", "cProduto", Compare.Equal, produtoVO.TableAttribute.Name, "cProduto").AndWhere("PE", "IsInativo", Compare.Equal, DBConst.Int32(true)));

                        // The query is rendered to SQL by the entity manager's own builder, so the
                        // statement matches the connected database's dialect. It then runs inside
                        // the open transaction.
                        String sql = updateQuery.ToSQLString(em.DatabaseSqlBuilder());
                        em.ExecuteStatement(sql);

                        em.CommitTransaction();
                    }
                    catch
                    {
                        em.RollbackTransaction();
                        // Rethrowing after the rollback lets the outer catch clear the pending
                        // marker, and the error then reaches the release control that raised the
                        // event.
                        throw;
                    }
                }

                this.windowInativarProdutos.Hide();
                // The total shown is the number of packaging rows returned by the selection query,
                // not the number of products whose status changed in the SQL update.
                ControlUtils.ShowMessageBox(String.Format("Produtos e embalagens com mais de {0} dias sem movimentação inativados com sucesso ({1} produtos no total).", dontDelete.dias, produtoConsultaVWList.Count));
                // Clears the marker after success so that later Page_Loads do not attach the
                // inactivation handler again. The catch below clears it on failure too.
                hiddenLiberacaoOperacao.SetValueCall(String.Empty);
            }
            catch
            {
                hiddenLiberacaoOperacao.SetValueCall(String.Empty);
                throw;
            }
        }

        /// <summary>
        /// Validates the threshold and opens a release request for it. The actual inactivation
        /// waits until the release control raises LiberacaoAceita.
        /// </summary>
        private void btnConfirmarInativarProdutos_Click(object sender, DirectEventArgs e)
        {
            try
            {
                Int32 dias = this.txtDiasSemMovimentacao.GetIntegerValue();
                // Zero, negative or empty input is rejected. For example, 0 focuses the field and
                // shows the message, and no release is requested.
                if (dias <= 0)
                {
                    this.txtDiasSemMovimentacao.Focus();
                    throw new Exception("Insira a quantidade de dias.");
                }

                // The marker is stored before the release starts, so a request that later accepts
                // the release can rebuild the handler in Page_Load.
                this.hiddenLiberacaoOperacao.SetValueCall(INATIVAR);

                // Page_Load ran before the marker existed on this request, so the handler is
                // attached directly here for the case where acceptance happens during this same
                // request.
                this.OperacaoLiberacaoControl.LiberacaoAceita += this.InativarProdutosSemMovimentacao;

                // Clears releases left from an earlier request, so only this inactivation request
                // is checked.
                this.OperacaoLiberacaoControl.ClearOperacaoLiberacao();
                this.OperacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.InativarProdutosSemMovimentacao(dias));
                this.OperacaoLiberacaoControl.OnVerificarLiberacoes();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        private void menuInativarProdutosSemMovimentacao_Click(object sender, DirectEventArgs e)
        {
            try
            {
                ControlUtils.LimpaTodosOsCamposNoContainer(this.windowInativarProdutos);

                this.windowInativarProdutos.Show();

                this.txtDiasSemMovimentacao.SetTextValue(365, false);
                this.txtDiasSemMovimentacao.Focus();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// First step of reactivation. It checks that the selected product has packaging rows that
        /// were inactivated, then asks for confirmation. The confirm dialog carries the date and
        /// count on to the direct method.
        /// </summary>
        public void menuReativarProdutosSemMovimentacao_Click(object sender, DirectEventArgs e)
        {
            try
            {
                String primaryKey = this.Master.CadastroConsulta.GetSelectedId;

                if (primaryKey == null)
                {
                    throw new Exception("É necessário selecionar um produto.");
                }

                // The helper returns the selected product's inactivated packaging rows. A null or
                // empty list means there is nothing to reactivate, and the user is told so.
                List<ProdutoEmbalagemVO> produtoEmbalagemVO = ProdutoBusiness.GetProdutoEmbalagemInativados(primaryKey);

                if (produtoEmbalagemVO == null || produtoEmbalagemVO.Count == 0)
                {
                    throw new Exception("O produto selecionado não foi inativado por dias sem movimentação.");
                }

                // The first row's inactivation time is used for the whole batch, falling back to
                // the current time when that row has none.
                DateTime dataInativo = produtoEmbalagemVO.FirstOrDefault()?.DataInativo ?? DateTime.Now;
                Int32 quantidade = produtoEmbalagemVO.Count;
                // Date and count are serialized, encrypted and passed through the confirm dialog.
                // The direct method can then build the release without querying again, and the
                // values are not sent to the browser in readable form.
                String json = JsonSerializer.ToJson(new { dataInativo = dataInativo, quantidade = quantidade });

                // Example: 4 rows yield a message with 4, the date as dd/MM/yyyy and the time as
                // HH:mm of the first row's inactivation.
                String message = $"{quantidade} produto(s) foram inativados no dia {FormaterUtils.FormatDate(dataInativo, "dd/MM/yyyy")} no período das {FormaterUtils.FormatDate(dataInativo, "HH:mm")}, deseja realmente reativar os produtos?";
                MessageUtils.ConfirmYesNoJson("Atenção", message, this.ReativarProdutosSemMovimentacao, EncryptUtils.Encrypt(json));
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// Direct method called by the reactivation confirm with the answer and the encrypted JSON.
        /// A false answer returns without touching the marker or the release control.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Cadastros.Produto", ShowMask = true)]
        public void ReativarProdutosSemMovimentacao(Boolean value, String json)
        {
            if (!value)
            {
                return;
            }

            // The decrypted JSON is read as a dynamic object. Its quantidade and dataInativo
            // members are cast below to the types the release factory expects.
            dynamic param = JsonSerializer.ToObject<dynamic>(EncryptUtils.Decrypt(json));
            
            // Same pattern as inactivation: store the marker for later requests, attach the
            // handler for this one, reset the control, add the release and start the check.
            hiddenLiberacaoOperacao.SetValueCall(REATIVAR);

            this.OperacaoLiberacaoControl.LiberacaoAceita += this.ReativarProdutosSemMovimentacao;

            this.OperacaoLiberacaoControl.ClearOperacaoLiberacao();
            this.OperacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.ReativarProdutosSemMovimentacao((int)param.quantidade, (DateTime)param.dataInativo));
            this.OperacaoLiberacaoControl.OnVerificarLiberacoes();
        }

        /// <summary>
        /// Runs when the reactivation release is accepted. It reads the selection again at that
        /// moment instead of trusting the earlier dialog values.
        /// </summary>
        public void ReativarProdutosSemMovimentacao()
        {
            try
            {
                String primaryKey = this.Master.CadastroConsulta.GetSelectedId;

                if (primaryKey == null)
                {
                    throw new Exception("É necessário selecionar um produto.");
                }

                // The list is fetched again so that the rows reactivated are those inactivated at
                // acceptance time, not those counted when the dialog opened.
                List<ProdutoEmbalagemVO> produtoEmbalagemVO = ProdutoBusiness.GetProdutoEmbalagemInativados(primaryKey);

                if (produtoEmbalagemVO == null || produtoEmbalagemVO.Count == 0)
                {
                    throw new Exception("O produto selecionado não foi inativado por dias sem movimentação.");
                }

                using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        em.BeginTransaction();
                        // Both the packaging row and its product are marked loaded before the
                        // flags change. Only IsInativo and Ativo are written, so the inactivation
                        // date and user fields stay as stored.
                        foreach (ProdutoEmbalagemVO produtoEmbalagem in produtoEmbalagemVO)
                        {
                            produtoEmbalagem.MakeLoaded();
                            produtoEmbalagem.Produto.MakeLoaded();
                            produtoEmbalagem.IsInativo = false;
                            produtoEmbalagem.Produto.Ativo = true;
                                
                            // Packaging rows that share a product save the same product flag once
                            // per row. The repeated writes are harmless because each one stores
                            // true.
                            em.Save(produtoEmbalagem.Produto, () => produtoEmbalagem.Produto.Ativo);
                            em.Save(produtoEmbalagem, () => produtoEmbalagem.IsInativo);
                        }

                        em.CommitTransaction();
                    }
                    catch
                    {
                        em.RollbackTransaction();
                        throw;
                    }
                }

                // Date and count come from the list read before the saves, so the message
                // describes the batch that was just reactivated.
                DateTime dataInativo = produtoEmbalagemVO.FirstOrDefault()?.DataInativo ?? DateTime.Now;
                Int32 quantidade = produtoEmbalagemVO.Count;

                String message = $"{quantidade} produto(s) que foram inativados no dia {FormaterUtils.FormatDate(dataInativo, "dd/MM/yyyy")} no período das {FormaterUtils.FormatDate(dataInativo, "HH:mm")} foram reativados";
                ControlUtils.ShowMessageBox(message);

                // The grid is reloaded so that the default active-only filters now include the
                // reactivated rows.
                this.Master.CadastroConsulta.GridPanel.Reload();
            }
            finally
            {
                // The finally block clears the pending marker whether reactivation succeeds or
                // fails. Errors still propagate to the caller.
                hiddenLiberacaoOperacao.SetValueCall(String.Empty);
            }
        }

        /// <summary>
        /// Clones the selected product and opens the clone for editing in a new tab. The client
        /// confirm result arrives as the ConfirmaDuplicacao parameter.
        /// </summary>
        private void menuDuplicar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                Boolean confirma = Convert.ToBoolean(e.ExtraParams["ConfirmaDuplicacao"]);

                if (!confirma)
                {
                    return;
                }

                RowSelectionModel sm = this.Master.CadastroConsulta.GridPanel.SelectionModel.Primary as RowSelectionModel;
                // Exactly one selected row is required. Zero rows, or two or more, show the
                // message and stop before any clone is made.
                if (sm.SelectedRows.Count != 1)
                {
                    ControlUtils.ShowMessageBox("Selecione apenas uma linha do grid.");
                    return;
                }

                String primaryKey = this.Master.CadastroConsulta.GetSelectedId;

                if (primaryKey == null)
                    throw new Exception("É necessário selecionar um produto.");

                ProdutoCadastroTabelaPadraoVW produtoCadastro = new ProdutoCadastroTabelaPadraoVW();
                produtoCadastro = EntityUtils.GetEntityByCriteria<ProdutoCadastroTabelaPadraoVW>(produtoCadastro,
                    ExpressionList.New(
                        () => produtoCadastro.ProdutoEstoque.ProdutoEmbalagem.Id,
                        () => produtoCadastro.ProdutoEstoque.ProdutoEmbalagem.Produto.Id
                    ), DetachedCriteria.NewFromKeys(produtoCadastro, primaryKey));

                // The product Id is read with null-conditional access, so a row whose view, stock
                // or packaging link is missing ends in the selection message, not a null
                // reference.
                Double? produtoId = produtoCadastro?.ProdutoEstoque?.ProdutoEmbalagem?.Produto?.Id;

                if (!produtoId.HasValue)
                    throw new Exception("É necessário selecionar um produto.");

                // The business layer creates the copy and returns it. The key and type name used
                // below are the clone's, not the selected row's.
                ProdutoVO produtoDuplicado = ProdutoBusiness.DuplicarProduto((Double)produtoId);

                OperacaoTipoEnum operacao = OperacaoTipoEnum.Editar;
                String entityFullName = produtoDuplicado.GetType().FullName;
                String tabPanel = this.Master.CadastroConsulta.TabPanel.ClientID;
                String gridPanel = this.Master.CadastroConsulta.GridPanel.ClientID;
                // primaryKey now holds the clone's key, so the edit page opens the new product,
                // not the original.
                primaryKey = produtoDuplicado.PrimaryKey;

                PageVO page = Core.Repository.Paginas["~/Cadastros/Produto/FrmCad_Produto.aspx"];
                // The parent page ID comes from the registered FrmCad_Produto page, so the edit
                // tab is tied to that page, not to this one.
                String cadastroOperacaoUrl = UcCadastroConsulta.GetCadastroUrl("~/Cadastros/Produto/FrmCad_ProdutoOperacao.aspx", EncryptUtils.Encrypt(entityFullName), EncryptUtils.Encrypt(primaryKey), operacao, gridPanel, tabPanel, page.Id.ToInteger());
                UcCadastroConsulta.SetCadastroOperacao(tabPanel, Page, cadastroOperacaoUrl, operacao, primaryKey);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Opens the add-on category of the selected packaging. If the packaging has none, it
        /// offers to create one. Keys are kept in hidden fields because the follow-up runs in a
        /// separate direct method.
        /// </summary>
        private void menuCategoriaAdicionais_Click(object sender, DirectEventArgs e)
        {
            try
            {
                String primaryKey = this.Master.CadastroConsulta.GetSelectedId;

                if (primaryKey == null)
                    throw new Exception("É necessário selecionar um produto.");

                ProdutoCadastroTabelaPadraoVW produtoCadastro = new ProdutoCadastroTabelaPadraoVW();
                produtoCadastro = EntityUtils.GetEntityByCriteria<ProdutoCadastroTabelaPadraoVW>(produtoCadastro,
                    ExpressionList.New(
                        () => produtoCadastro.ProdutoEstoque.ProdutoEmbalagem.Id,
                        () => produtoCadastro.ProdutoEstoque.ProdutoEmbalagem.ProdutoAdicionalCategoria.Id,
                        () => produtoCadastro.ProdutoEstoque.ProdutoEmbalagem.Descricao
                    ), DetachedCriteria.NewFromKeys(produtoCadastro, primaryKey));

                if (produtoCadastro.ProdutoEstoque.ProdutoEmbalagem.ProdutoAdicionalCategoria != null)
                {
                    ProdutoEmbalagemVO embalagemCategoriaAdicionais = new ProdutoEmbalagemVO();
                    // Counts the packaging rows that point to the same category. A count of 1
                    // means only this packaging uses it, so it opens without asking.
                    Int32 qtdEmbalagensComAdicionais = EntityUtils.Count(embalagemCategoriaAdicionais, ExpressionList.New(() => embalagemCategoriaAdicionais.ProdutoAdicionalCategoria.Id), DetachedCriteria.New(() => embalagemCategoriaAdicionais.ProdutoAdicionalCategoria.Id == produtoCadastro.ProdutoEstoque.ProdutoEmbalagem.ProdutoAdicionalCategoria.Id));

                    // The category key is stored before either branch, because AbrirCategoria
                    // reads it whether it is called directly or through the confirm dialog.
                    this.hiddenCategoriaPrimaryKey.SetValueCall(produtoCadastro.ProdutoEstoque.ProdutoEmbalagem.ProdutoAdicionalCategoria.PrimaryKey);

                    if (qtdEmbalagensComAdicionais == 1)
                    {
                        this.AbrirCategoria(true);
                    }
                    else
                    {
                        // With more than one user of the category, for example 3 packagings, the
                        // user confirms first, since edits affect all of them.
                        MessageUtils.ConfirmYesNo("Atenção", "Existe mais de uma Embalagem usando esta Categoria de Adicionais, deseja realmente abrir esta Categoria?", this.AbrirCategoria, MessageBox.Icon.QUESTION);
                    }
                }
                else
                {
                    // The packaging key is stored for CriarCategoria, which runs on a later
                    // request after the dialog answer.
                    this.hiddenProdutoEmbalagemPrimaryKey.SetValueCall(produtoCadastro.ProdutoEstoque.ProdutoEmbalagem.PrimaryKey);
                    MessageUtils.ConfirmYesNo("Atenção", "Não foi encontrado uma categoria para essa Embalagem, deseja criar uma Categoria?", CriarCategoria, MessageBox.Icon.QUESTION);
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// Creates a category for the packaging saved in the hidden field and opens it right away.
        /// A false answer does nothing and leaves the hidden key as it was.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Cadastros.Produto", ShowMask = true)]
        public void CriarCategoria(Boolean value)
        {
            if (value)
            {
                if (this.hiddenProdutoEmbalagemPrimaryKey.StatelessValue == null)
                {
                    throw new Exception("Chave de Categoria Inválida");
                }

                ProdutoEmbalagemVO produtoEmbalagemVO = new ProdutoEmbalagemVO();
                // Loads only Id and Descricao of the packaging. The business call gets just those
                // loaded fields to build the new category from.
                produtoEmbalagemVO = EntityUtils.GetEntityByCriteria<ProdutoEmbalagemVO>(produtoEmbalagemVO, ExpressionList.New(
                        () => produtoEmbalagemVO.Id,
                        () => produtoEmbalagemVO.Descricao
                    ), DetachedCriteria.NewFromKeys(produtoEmbalagemVO, this.hiddenProdutoEmbalagemPrimaryKey.StatelessValue.ToString().FormatString()));

                ProdutoAdicionalCategoriaVO categoria = ProdutoAdicionalBusiness.CriarCategoriaParaEmbalagem(produtoEmbalagemVO);
                // Storing the new category's key lets AbrirCategoria work the same way as the
                // existing-category path.
                this.hiddenCategoriaPrimaryKey.SetValueCall(categoria.PrimaryKey);
                this.AbrirCategoria(true);
            }
        }

        /// <summary>
        /// Opens the category in edit mode in a tab. It works from the hidden key alone, so it runs
        /// unchanged after a direct call, a confirm or a creation.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Cadastros.Produto", ShowMask = true)]
        public void AbrirCategoria(Boolean value)
        {
            if (value)
            {
                if (this.hiddenCategoriaPrimaryKey.StatelessValue == null)
                {
                    throw new Exception("Chave de Categoria Inválida");
                }

                ProdutoAdicionalCategoriaVO categoria = new ProdutoAdicionalCategoriaVO();
                // A new, empty category instance only holds the key. Its type name and key are
                // encrypted into the edit page URL without loading the record.
                ManagedEntityUtils.SetPrimaryKey(categoria, this.hiddenCategoriaPrimaryKey.StatelessValue.ToString().FormatString());

                String tabPanel = this.Master.CadastroConsulta.TabPanel.ClientID;
                OperacaoTipoEnum operacao = OperacaoTipoEnum.Editar;
                // Uses this page's own GetCadastroUrl, which adds the ActivePanel value, with this
                // page's ID as the parent page.
                String cadastroOperacaoUrl = GetCadastroUrl("~/Cadastros/Atendimento/FrmCad_ProdutoAdicionalCategoriaOperacao.aspx", EncryptUtils.Encrypt(categoria.GetType().FullName), EncryptUtils.Encrypt(categoria.PrimaryKey), operacao, this.Master.CadastroConsulta.GridPanel.ClientID, tabPanel, PageId);
                ControlUtils.ShowTabCadOperacao(tabPanel, "tabCadOperacao_" + ((int)operacao).ToString(), "Edição Adicionais - " + categoria.Id.ToString(), this.Page, cadastroOperacaoUrl, true);

                // Both hidden keys are cleared after the tab opens, so a later click starts with
                // no key left over from this one.
                this.hiddenProdutoEmbalagemPrimaryKey.SetValueCall(String.Empty);
                this.hiddenCategoriaPrimaryKey.SetValueCall(String.Empty);
            }
        }

        /// <summary>
        /// Builds the edit page URL from the query-string pairs. Operacao and FatherPageId are
        /// formatted as integers, and the other values are used as passed. Callers encrypt entity
        /// name and key themselves. ActivePanel always holds the encrypted text adicionalItens.
        /// </summary>
        public static String GetCadastroUrl(String url, String entityFullName, String entityKeyValues, OperacaoTipoEnum operacao, String gridPanelId, String tabPanelId, Int32 fatherPageId)
        {
            QueryStringArray queries = QueryStringArray.New(
                        QueryString.New("EntityFullName", entityFullName),
                        QueryString.New("EntityKeyValues", entityKeyValues),
                        QueryString.New("Operacao", FormaterUtils.FormatInteger(operacao.ToInteger())),
                        QueryString.New("GridPanel", gridPanelId),
                        QueryString.New("TabPanel", tabPanelId),
                        QueryString.New("FatherPageId", FormaterUtils.FormatInteger(fatherPageId)),
                        QueryString.New("ActivePanel", EncryptUtils.Encrypt("adicionalItens"))
                    );
            return queries.Url(url);
        }

        /// <summary>
        /// Opens the upload page for the selected product's attachments, creating the operation
        /// record that groups them if it does not exist yet.
        /// </summary>
        private void menuAnexar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel sm = this.Master.CadastroConsulta.GridPanel.SelectionModel.Primary as RowSelectionModel;
                // Zero and many selected rows get different messages. Only a single-row selection
                // continues.
                if (sm.SelectedRows.Count < 1)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                if (sm.SelectedRows.Count > 1)
                {
                    ControlUtils.ShowMessageBox("Selecione apenas uma linha do grid.");
                    return;
                }

                String primaryKey = this.Master.CadastroConsulta.GetSelectedId;

                if (primaryKey == null)
                    throw new Exception("É necessário selecionar um produto.");

                ProdutoCadastroTabelaPadraoVW produtoCadastro = new ProdutoCadastroTabelaPadraoVW();
                produtoCadastro = EntityUtils.GetEntityByCriteria<ProdutoCadastroTabelaPadraoVW>(produtoCadastro,
                    ExpressionList.New(
                        () => produtoCadastro.ProdutoEstoque.ProdutoEmbalagem.Id,
                        () => produtoCadastro.ProdutoEstoque.ProdutoEmbalagem.Produto.Id
                    ), DetachedCriteria.NewFromKeys(produtoCadastro, primaryKey));

                // The grid key belongs to the view row. It is replaced by the product Id as a
                // string, because attachments are looked up by product, not by packaging.
                primaryKey = produtoCadastro.ProdutoEstoque.ProdutoEmbalagem.Produto.Id.ToString();

                // The menu ID from the query string is the function number stored on the operation
                // record, so each menu entry keeps its own attachment group.
                Int32 funcao = Request.QueryString[QUERY_STRING_MENU_ID].ToInteger();
                Int32 tipoOperacao = OperacaoTipoEnum.Incluir.ToInteger();
                OperacaoCadastroVO operacaoCadastroVO = new OperacaoCadastroVO();
                // Looks for an insert-type operation record matching product and function. When a
                // match exists it is reused, so repeated uploads for a product land in the same
                // group.
                OperacaoCadastroVO operacaoCadastroVOQuery = EntityUtils.GetAll(operacaoCadastroVO, new Expression<Func<Boolean>>[]
                    {
                        () => operacaoCadastroVO.TipoOperacao == tipoOperacao,
                        () => operacaoCadastroVO.IdCadastro == primaryKey.ToDouble(),
                        () => operacaoCadastroVO.Funcao == funcao
                    }).FirstOrDefault();

                if (operacaoCadastroVOQuery == null)
                {
                    // No record exists yet, so one is created with the logged company and user.
                    // The URL below then always has an operation key.
                    operacaoCadastroVOQuery = OperacaoBusiness.SaveOperacaoUpload(
                        produtoCadastro.ProdutoEstoque.ProdutoEmbalagem.Produto,
                        OperacaoTipoEnum.Incluir.ToInteger(),
                        this.Page.GetEmpresaLogada(),
                        this.Page.GetUsuarioLogado(),
                        funcao
                    );
                }

                String url = String.Format("~/Operacoes/Upload/FrmUpload.aspx?cOperacao={0}", EncryptUtils.Encrypt(operacaoCadastroVOQuery.Operacao.PrimaryKey));
                ControlUtils.ShowTabCadOperacao(
                    this.Master.CadastroConsulta.TabPanel.ClientID,
                    null,
                    "Anexar Docs e Imagens",
                    this.Page,
                    url, true
                );
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Shows the attachments of the selected product. It uses the same record lookup as
        /// menuAnexar but never creates one.
        /// </summary>
        private void menuExibirAnexos_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel sm = this.Master.CadastroConsulta.GridPanel.SelectionModel.Primary as RowSelectionModel;
                if (sm.SelectedRows.Count < 1)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                if (sm.SelectedRows.Count > 1)
                {
                    ControlUtils.ShowMessageBox("Selecione apenas uma linha do grid.");
                    return;
                }

                String primaryKey = this.Master.CadastroConsulta.GetSelectedId;

                if (primaryKey == null)
                    throw new Exception("É necessário selecionar um produto.");

                ProdutoCadastroTabelaPadraoVW produtoCadastro = new ProdutoCadastroTabelaPadraoVW();
                produtoCadastro = EntityUtils.GetEntityByCriteria<ProdutoCadastroTabelaPadraoVW>(produtoCadastro,
                    ExpressionList.New(
                        () => produtoCadastro.ProdutoEstoque.ProdutoEmbalagem.Id,
                        () => produtoCadastro.ProdutoEstoque.ProdutoEmbalagem.Produto.Id
                    ), DetachedCriteria.NewFromKeys(produtoCadastro, primaryKey));

                primaryKey = produtoCadastro.ProdutoEstoque.ProdutoEmbalagem.Produto.Id.ToString();

                if (primaryKey != null)
                {
                    Int32 funcao = Request.QueryString[QUERY_STRING_MENU_ID].ToInteger();
                    Int32 tipoOperacao = OperacaoTipoEnum.Incluir.ToInteger();
                    OperacaoCadastroVO operacaoCadastroVO = new OperacaoCadastroVO();
                    // Same product, function and insert-type match as in menuAnexar. The first
                    // match found is the one opened.
                    IList<OperacaoCadastroVO> operacaoCadastroVOList = EntityUtils.GetAll(operacaoCadastroVO, new Expression<Func<Boolean>>[]
                        {
                            () => operacaoCadastroVO.TipoOperacao == tipoOperacao,
                            () => operacaoCadastroVO.IdCadastro == primaryKey.ToDouble(),
                            () => operacaoCadastroVO.Funcao == funcao
                        });

                    // An empty result means nothing was ever uploaded for this product and menu,
                    // so the user is notified and no tab opens.
                    if (operacaoCadastroVOList.Count < 1)
                    {
                        ControlUtils.ShowNotificationError("O produto não contém anexos");
                        return;
                    }

                    PageVO page = Core.Repository.Paginas["~/Operacoes/Upload/FrmUploadRetorno.aspx"];
                    // Operation key, tag and tab ID are encrypted. The page ID is passed as it is,
                    // and the tag combines the fixed word cliente with the product Id.
                    String url = String.Format("~/Operacoes/Upload/FrmUploadRetorno.aspx?cOperacao={0}&PageId={1}&tag={2}&tabId={3}",
                        EncryptUtils.Encrypt(operacaoCadastroVOList[0].Operacao.PrimaryKey),
                        page.Id,
                        EncryptUtils.Encrypt("cliente " + primaryKey),
                        EncryptUtils.Encrypt(this.Master.CadastroConsulta.TabPanel.ClientID));

                    ControlUtils.ShowTabCadOperacao(
                        this.Master.CadastroConsulta.TabPanel.ClientID,
                        null,
                        "Exibir Arquivos",
                        this.Page,
                        url, true);
                }
                else
                {
                    ControlUtils.ShowMessageBox("Usuario selecionado não encontrado!");
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Opens the Kardex page for the selected packaging. The tab ID includes the packaging Id,
        /// so each packaging gets its own tab ID.
        /// </summary>
        private void menuKardex_Click(object sender, DirectEventArgs e)
        {
            try
            {
                String primaryKey = this.Master.CadastroConsulta.GetSelectedId;

                if (primaryKey == null)
                    throw new Exception("É necessário selecionar um produto.");

                ProdutoCadastroTabelaPadraoVW produtoCadastro = new ProdutoCadastroTabelaPadraoVW();
                produtoCadastro = EntityUtils.GetEntityByCriteria<ProdutoCadastroTabelaPadraoVW>(produtoCadastro, ExpressionList.New(() => produtoCadastro.ProdutoEstoque.ProdutoEmbalagem.Id), DetachedCriteria.NewFromKeys(produtoCadastro, primaryKey));
                // The key sent to the Kardex page is the packaging key reached through the view,
                // not the view row's own key.
                primaryKey = produtoCadastro.ProdutoEstoque.ProdutoEmbalagem.PrimaryKey;

                PageVO page = Core.Repository.Paginas["~/Operacoes/Estoque/FrmKardex.aspx"];
                ControlUtils.ShowTabCadOperacao(
                    this.Master.CadastroConsulta.TabPanel.ClientID,
                    "Kardex" + produtoCadastro.ProdutoEstoque.ProdutoEmbalagem.Id.ToString(),
                    "Kardex - " + produtoCadastro.ProdutoEstoque.ProdutoEmbalagem.Id.ToString(),
                    this.Page,
                    String.Format("{0}?EmbalagemPrimaryKey={1}&TabId={2}",
                                    page.Url,
                                    EncryptUtils.Encrypt(produtoCadastro.ProdutoEstoque.ProdutoEmbalagem.PrimaryKey),
                                    EncryptUtils.Encrypt(this.Master.CadastroConsulta.TabPanel.ClientID)
                                ),
                    true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Opens the stock-adjustment page for the selected packaging. The tab ID is the fixed text
        /// AjustarEstoque whatever the packaging, while the title carries the packaging key.
        /// </summary>
        private void menuAjustarEstoque_Click(object sender, DirectEventArgs e)
        {
            try
            {
                String primaryKey = this.Master.CadastroConsulta.GetSelectedId;

                if (primaryKey == null)
                    throw new Exception("É necessário selecionar um produto.");

                ProdutoCadastroTabelaPadraoVW produtoCadastro = new ProdutoCadastroTabelaPadraoVW();
                produtoCadastro = EntityUtils.GetEntityByCriteria<ProdutoCadastroTabelaPadraoVW>(produtoCadastro, ExpressionList.New(() => produtoCadastro.ProdutoEstoque.ProdutoEmbalagem.Id), DetachedCriteria.NewFromKeys(produtoCadastro, primaryKey));
                primaryKey = produtoCadastro.ProdutoEstoque.ProdutoEmbalagem.PrimaryKey;

                PageVO page = Core.Repository.Paginas["~/Operacoes/Estoque/FrmAjustarEstoqueOperacao.aspx"];

                ControlUtils.ShowTabCadOperacao(
                    this.Master.CadastroConsulta.TabPanel.ClientID,
                    "AjustarEstoque",
                    "Ajustar Estoque - " + primaryKey,
                    this.Page,
                    String.Format("{0}?PrimaryKey={1}&TabId={2}", page.Url, EncryptUtils.Encrypt(primaryKey), EncryptUtils.Encrypt(this.Master.CadastroConsulta.TabPanel.ClientID)),
                    true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Opens the table-two price page through a client-side addTabById call, not a server tab
        /// helper.
        /// </summary>
        private void menuFormacaoPrecoSimplificada_Click(object sender, DirectEventArgs e)
        {
            try
            {
                String primaryKey = this.Master.CadastroConsulta.GetSelectedId;

                if (primaryKey == null)
                    throw new Exception("É necessário selecionar uma linha do grid.");

                ProdutoCadastroTabelaPadraoVW produtoCadastro = new ProdutoCadastroTabelaPadraoVW();
                produtoCadastro = EntityUtils.GetEntityByCriteria<ProdutoCadastroTabelaPadraoVW>(produtoCadastro, ExpressionList.New(() => produtoCadastro.ProdutoEstoque.ProdutoEmbalagem.Id), DetachedCriteria.NewFromKeys(produtoCadastro, primaryKey));
                primaryKey = produtoCadastro.ProdutoEstoque.ProdutoEmbalagem.PrimaryKey;

                PMenuItem parametrosMenuItem = (PMenuItem)sender;
                // Example of the format: the tab ID becomes the menu item ID followed by 1, and
                // the title is 'Formação de Preço - 1'. The doubled braces produce the literal
                // JavaScript object holding the encrypted key.
                String fn = String.Format("addTabById('{0}', '{1}{2}', 'Formação de Preço - {2}', 'FrmCad_FormacaoPrecoSimplificadaOperacao.aspx', true, false, {{ PrimaryKey:'{3}' }});", this.Master.CadastroConsulta.TabPanel.ClientID, parametrosMenuItem.ID, 1, EncryptUtils.Encrypt(primaryKey));
                ControlUtils.Call(fn);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Opens the general price-formation page for the selected row's product and packaging,
        /// each passed encrypted in the query string.
        /// </summary>
        private void menuFormacaoPreco_Click(object sender, DirectEventArgs e)
        {
            try
            {
                String primaryKey = this.Master.CadastroConsulta.GetSelectedId;

                if (primaryKey == null)
                    throw new Exception("É necessário selecionar uma linha do grid.");

                ProdutoCadastroTabelaPadraoVW produtoCadastro = new ProdutoCadastroTabelaPadraoVW();
                // The projection loads the price-formation and packaging links the page needs.
                // Product and packaging are read from the stock side of the view.
                produtoCadastro = EntityUtils.GetEntityByCriteria<ProdutoCadastroTabelaPadraoVW>(produtoCadastro, ExpressionList.New(() => produtoCadastro.FormacaoPreco.TabelaPreco.Id, () => produtoCadastro.FormacaoPreco.ProdutoEmbalagem.Id, () => produtoCadastro.ProdutoEstoque.ProdutoEmbalagem.Id, () => produtoCadastro.ProdutoEstoque.ProdutoEmbalagem.Produto.Id), DetachedCriteria.NewFromKeys(produtoCadastro, primaryKey));


                ProdutoVO produto = produtoCadastro.ProdutoEstoque.ProdutoEmbalagem.Produto;
                ProdutoEmbalagemVO embalagem = produtoCadastro.ProdutoEstoque.ProdutoEmbalagem;

                QueryStringArray parametros = QueryStringArray.New(
                    QueryString.New("Produto", EncryptUtils.Encrypt(FormaterUtils.FormatInteger(produto.Id))),
                    QueryString.New("ProdutoEmbalagemPrimaryKey", EncryptUtils.Encrypt(embalagem.PrimaryKey))
                );

                // The tab ID is formarpreco followed by the product key. The format {0:0} prints
                // the Double Id with no decimals, so 1234.0 shows as 1234.
                ControlUtils.ShowTabCadOperacao(
                    this.Master.CadastroConsulta.TabPanel.ClientID,
                    "formarpreco" + produto.PrimaryKey,
                    String.Format("Formação de Preço - {0:0}", produto.Id),
                    this.Page,
                    parametros.Url("~/Cadastros/Produto/FrmCad_FormacaoPrecoOperacao.aspx"), true
                );
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Opens the selected row's price-formation record in edit mode on the simple price page,
        /// using the standard query helpers.
        /// </summary>
        private void menuFormacaoPrecoSimples_Click(object sender, DirectEventArgs e)
        {
            try
            {
                String primaryKey = this.Master.CadastroConsulta.GetSelectedId;

                if (primaryKey == null)
                    throw new Exception("É necessário selecionar uma linha do grid.");

                ProdutoCadastroTabelaPadraoVW produtoCadastro = new ProdutoCadastroTabelaPadraoVW();
                produtoCadastro = EntityUtils.GetEntityByCriteria<ProdutoCadastroTabelaPadraoVW>(
                        produtoCadastro, ExpressionList.New(
                        () => produtoCadastro.FormacaoPreco.TabelaPreco.Id,
                        () => produtoCadastro.FormacaoPreco.ProdutoEmbalagem.Id),
                        DetachedCriteria.NewFromKeys(produtoCadastro, primaryKey)
                    );

                String url = "~/Cadastros/Produto/FrmCad_FormacaoPrecoSimplesOperacao.aspx";
                // The entity type name and key come from the view's FormacaoPreco object, so the
                // edit page loads that record, not the product or packaging.
                String cadastroUrl = UcCadastroConsulta.GetCadastroUrl(url, EncryptUtils.Encrypt(produtoCadastro.FormacaoPreco.GetType().FullName), EncryptUtils.Encrypt(produtoCadastro.FormacaoPreco.PrimaryKey),
                    OperacaoTipoEnum.Editar, this.Master.CadastroConsulta.GridPanel.ClientID, this.Master.CadastroConsulta.TabPanel.ClientID, this.PageId);

                UcCadastroConsulta.SetCadastroOperacao(this.Master.CadastroConsulta.TabPanel.ClientID, this.Page, cadastroUrl, OperacaoTipoEnum.Editar, produtoCadastro.FormacaoPreco.PrimaryKey);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Called by the query control after its XML configuration, to register this grid's
        /// filters. An exception stops the remaining filters from being added and shows the
        /// message.
        /// </summary>
        private void PrepareGridFiltersAfterXml()
        {
            try
            {
                ProdutoCadastroTabelaPadraoVW entityInstance = new ProdutoCadastroTabelaPadraoVW();
                this.Master.CadastroConsulta.GridPanel.InitFilters(entityInstance, false, false, false);

                EmpresaVO empresa = Page.GetEmpresaLogada();

                // When the page is opened from a menu, which puts a menu ID in the query string, a
                // default price table is required. Without one, the error is shown and no filters
                // below are added.
                if (Request.QueryString[QUERY_STRING_MENU_ID] != null)
                {
                    TabelaPrecoVO tabelaPreco = PreferenciaEmpresaEstoqueBusiness.GetTabelaPrecoPadrao(empresa);

                    if (tabelaPreco == null)
                    {
                        throw new Exception("Tabela de preço padrão não configurada.");
                    }
                }

                // The pre-filter limits every query to stock rows of the logged company, whatever
                // filters the user chooses.
                this.Master.CadastroConsulta.AddPreFilter(() => entityInstance.ProdutoEstoque.Empresa.Id, empresa.Id);

                // AddFilter entries are main filters, and AddFilterExtra entries are additional
                // ones. The text values are the labels shown, and Descrição uses Like matching.
                this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.ProdutoEstoque.ProdutoEmbalagem.Produto, "Produto");
                this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.ProdutoEstoque.ProdutoEmbalagem.Id, OperatorEnum.Equal, "Embalagem");
                this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.ProdutoEstoque.ProdutoEmbalagem.Descricao, OperatorEnum.Like, "Descrição", true, null, "Descricao");
                this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.ProdutoEstoque.ProdutoEmbalagem.Ean, OperatorEnum.Like, "EAN");
                this.Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.ProdutoEstoque.ProdutoEmbalagem.ProdutoUnidade, "Unidade");
                this.Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.ProdutoEstoque.ProdutoEmbalagem.RegraTributaria, "Regra Tr.");
                this.Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.ProdutoEstoque.ProdutoEmbalagem.Produto.Marca, "Marca");
                this.Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.ProdutoEstoque.ProdutoEmbalagem.Produto.Grupo, "Grupo");
                this.Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.ProdutoEstoque.ProdutoEmbalagem.Produto.SubGrupo, "SubGrupo");
                this.Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.ProdutoEstoque.ProdutoEmbalagem.Produto.Secao, "Seção");
                this.Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.ProdutoEstoque.ProdutoEmbalagem.Produto.Familia, "Família");
                this.Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.ProdutoEstoque.ProdutoEmbalagem.Produto.Linha, "Linha");
                this.Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.ProdutoEstoque.ProdutoEmbalagem.Produto.Modelo, "Modelo");
                this.Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.ProdutoEstoque.ProdutoEmbalagem.Produto.Cor, "Cor");
                this.Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.ProdutoEstoque.ProdutoEmbalagem.Produto.NCM, "NCM");

                // Grade filters are registered only for companies with the restaurant module.
                if (ModuloBusiness.HasModuloRestaurante(PageUtils.GetEmpresaLogada(Page)))
                {
                    this.Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.ProdutoEstoque.ProdutoEmbalagem.GradeColuna.Grade, "Grade");
                    this.Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.ProdutoEstoque.ProdutoEmbalagem.GradeColuna, "Grade Coluna");
                    this.Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.ProdutoEstoque.ProdutoEmbalagem.GradeLinha, "Grade Linha");
                }

                this.Master.CadastroConsulta.GridPanel.AddFilterExtra(()=> entityInstance.ProdutoEmbalagemPreferencia.Localizacao, "Localização");

                this.Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.ProdutoEstoque.ProdutoEmbalagem.RegraTributaria.CstIcmsSaida, "CST ICMS");
                this.Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.ProdutoEstoque.ProdutoEmbalagem.RegraTributaria.CstPisSaida, "CST PIS");
                this.Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.ProdutoEstoque.ProdutoEmbalagem.RegraTributaria.CstCofinsSaida, "CST COFINS");

                // Defaults to true and takes part in the filter-all search. Together with the next
                // filter, the grid starts with active products whose packaging is not inactive.
                this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.ProdutoEstoque.ProdutoEmbalagem.Produto.Ativo, "Prod. Ativo", false, new object[] { true }, "ProdAtivo", false, 
                    new FilterConfig() 
                    { 
                        IsConsiderOnFilterAll = true 
                    });

                // IsInativo defaults to false, hiding inactive packaging until the user changes
                // the filter. Reactivation reloads the grid so the default still applies.
                this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.ProdutoEstoque.ProdutoEmbalagem.IsInativo, "Emb. Inativa", false, new object[] { false }, "EmbAtivo", false, 
                    new FilterConfig() 
                    { 
                        IsConsiderOnFilterAll = true 
                    });

                this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.IsPromocaoAtiva, "Em Promoção", false);

                this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.HasImagem, "Possui Foto", false);

            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Extends the grid's filter-all search: products whose reference description starts with
        /// the typed text are added as OR alternatives.
        /// </summary>
        private void AlterCriteriaFilterAll(IEntityManager em, IEntity entityInstance, Disjunction disjunction)
        {
            try
            {
                // Texts shorter than three characters skip the extra query. For example, ab adds
                // nothing while abc runs it.
                if (this.Master.CadastroConsulta.GridPanel.TxtFiltroTodos.Text != null && this.Master.CadastroConsulta.GridPanel.TxtFiltroTodos.Text.Length >= 3)
                {
                    ProdutoCadastroTabelaPadraoVW entity = (ProdutoCadastroTabelaPadraoVW)entityInstance;

                    ProdutoReferenciaVO produtoReferencia = new ProdutoReferenciaVO();
                    // MatchMode.Start makes this a prefix match. It uses the same entity manager
                    // the grid search uses.
                    QueryCommand query = QueryCommand.Of(em, produtoReferencia).Select(() => produtoReferencia.Produto.Id).Where(DetachedCriteria.New(() => produtoReferencia.Descricao.IsLike(this.Master.CadastroConsulta.GridPanel.TxtFiltroTodos.Text, MatchMode.Start)));
                    IList<ProdutoReferenciaVO> produtoReferenciaVOList = query.ToList<ProdutoReferenciaVO>();

                    foreach (ProdutoReferenciaVO item in produtoReferenciaVOList)
                    {
                        // Each match adds one OR clause on product Id. The foreach variable is a
                        // fresh variable on each iteration, so each lambda captures its own item.
                        disjunction.Add(() => entity.ProdutoEstoque.ProdutoEmbalagem.Produto.Id == item.Produto.Id);
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        #region Events

        /// <summary>
        /// Handles the grid's image command, the consulta button registered in AfterPrepareGrid. It
        /// loads the widgets page for the clicked row in the infos tab.
        /// </summary>
        private void CadastroConsulta_Command(object sender, DirectEventArgs e)
        {
            // The key comes from the primaryKey parameter that Page_Load attached to the Command
            // event, not from the grid's current selection.
            String primaryKey = e.ExtraParams["primaryKey"];

            ProdutoCadastroTabelaPadraoVW produtoCadastro = new ProdutoCadastroTabelaPadraoVW();
            produtoCadastro = EntityUtils.GetEntityByCriteria<ProdutoCadastroTabelaPadraoVW>(produtoCadastro, ExpressionList.New(() => produtoCadastro.ProdutoEstoque.ProdutoEmbalagem.Id), DetachedCriteria.NewFromKeys(produtoCadastro, primaryKey));


            ControlUtils.LoadTabPage(this.Master.CadastroConsulta.TabPanel, "infos", "Informações", "~/Sistema/FrmExibirWidgets.aspx",
                QueryStringArray.New(
                    QueryString.New("WidgetPageId", FormaterUtils.FormatInteger(this.PageId)),
                    QueryString.New("PrimaryKey", EncryptUtils.Encrypt(produtoCadastro.ProdutoEstoque.ProdutoEmbalagem.PrimaryKey))));
        }

        #endregion

        /// <summary>
        /// Configures the grid when the query control prepares it. It sets ordering, paging, the
        /// client-side data endpoint, the visible and extra columns, and the fields loaded without
        /// a column.
        /// </summary>
        private void AfterPrepareGrid(ConsultaEventArgs args)
        {
            try
            {
                ProdutoCadastroTabelaPadraoVW entityInstance = new ProdutoCadastroTabelaPadraoVW();
                this.Master.Master.Title = "Consulta de Produtos";
                // Rows are ordered by packaging Id, and the grid shows 100 rows per page.
                args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.ProdutoEstoque.ProdutoEmbalagem.Id);
                args.GridPanel.SearchConfig.EntityInstance = entityInstance;
                args.GridPanel.EntityType = entityInstance.GetType();
                args.GridPanel.HasPagination = true;
                args.GridPanel.PageSize = 100;
                args.GridPanel.SearchConfig.UseClientSideRenderer = true;
                // With client-side rendering on, the grid loads its rows from this REST endpoint.
                args.GridPanel.SearchConfig.RestUrl = "/api/ProdutoEmbalagem/GetGridData";

                // The camera column has a blank header. It renders an icon only when HasImagem
                // holds, and its tooltip service is CadastroProdutoImagem.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.HasImagem,
                        new ColumnMetaData()
                        {
                            Sortable = false,
                            Header = "",
                            ConfigLabel = "Câmera Bullet",
                            Fixed = true,
                            Width = 25,
                            Renderer = new ConditionalJavascriptRenderer(ImageJavaScriptRenderer.GetInstance("css-class-icon-Camera")),
                            CustomConfig = new List<ConfigItem>()  
                            {  
                                new ConfigItem("tooltipService", "CadastroProdutoImagem", ParameterMode.Value)  
                            }
                        }
                    );

                // Shows a red cross only for inactive packaging rows, because the renderer is
                // conditional on IsInativo.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEstoque.ProdutoEmbalagem.IsInativo,
                        new ColumnMetaData()
                        {
                            Header = "Ina.",
                            ConfigLabel = "Ativo Bullet",
                            Width = 40,
                            Renderer = new ConditionalJavascriptRenderer(ImageJavaScriptRenderer.GetInstance("css-class-icon-RedCross")),
                            Alignment = Alignment.Center
                        }
                    );

                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEstoque.ProdutoEmbalagem.Id,
                        new ColumnMetaData()
                        {
                            Header = "Embalagem",
                            Width = 100
                        }
                    );

                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEstoque.ProdutoEmbalagem.Produto.Id,
                        new ColumnMetaData()
                        {
                            Header = "Produto",
                            Width = 80
                        }
                    );

                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEstoque.ProdutoEmbalagem.Ean,
                        new ColumnMetaData()
                        {
                            Header = "Ean",
                            Width = 120
                        }
                    );

                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoReferencia.Descricao,
                        new ColumnMetaData()
                        {
                            Header = "Referência",
                            Width = 100
                        }
                    );

                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEstoque.ProdutoEmbalagem.Descricao,
                        new ColumnMetaData()
                        {
                            Header = "Descrição",
                            Width = 300
                        }
                    );

                // Stock uses the client function rendererProdutoEmbalagemEstoque, and its tooltip
                // service is EstoquePorEmpresaTabelaPadrao.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEstoque.EstoqueAtual,
                        new ColumnMetaData()
                        {
                            Header = "Estoque",
                            Width = 80,
                            Renderer = new CustomFnJavaScriptRenderer("rendererProdutoEmbalagemEstoque"),
                            Alignment = Alignment.Left,
                            CustomConfig = new List<ConfigItem>()
                            {
                                new ConfigItem("tooltipService", "EstoquePorEmpresaTabelaPadrao", ParameterMode.Value)
                            }
                        }
                    );

                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEstoque.ProdutoEmbalagem.ProdutoUnidade.Sigla,
                        new ColumnMetaData()
                        {
                            Header = "UN",
                            Width = 60
                        }
                    );

                // AddColumnExtra entries are registered apart from the AddColumn ones, while
                // AddColumn entries form the main column set.
                ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEstoque.ProdutoEmbalagem.Produto.Modelo,
                        new ColumnMetaData()
                        {
                            Header = "Modelo",
                            Width = 100
                        }
                    );

                ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEstoque.ProdutoEmbalagem.Produto.Cor,
                        new ColumnMetaData()
                        {
                            Header = "Cor",
                            Width = 100
                        }
                    );

                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEstoque.ProdutoEmbalagem.Produto.NCM.Id,
                        new ColumnMetaData()
                        {
                            Header = "NCM",
                            Width = 80
                        }
                    );

                ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEstoque.ProdutoEmbalagem.Produto.Marca.Descricao,
                        new ColumnMetaData()
                        {
                            Header = "Marca",
                            Width = 100
                        }
                    );

                ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagemPreferencia.Localizacao,
                        new ColumnMetaData()
                        {
                            Header = "Localização",
                            Width = 110
                        }
                    );

                // In the pattern, the zero before 0.00 forces a leading digit, 0.00 forces two
                // decimals, and the eight # allow up to ten. So 5 shows as 5.00.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEstoque.ProdutoEmbalagem.PrecoCompra,
                        new ColumnMetaData()
                        {
                            Header = "Pr. Compra",
                            Width = 100,
                            Renderer = new DecimalFlexRenderer("###,###,###,###,##0.00########", null),
                            Alignment = Alignment.Left
                        }
                    );

                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.FormacaoPreco.PrecoCusto,
                        new ColumnMetaData()
                        {
                            Header = "Pr. Custo",
                            Width = 80,
                            Renderer = new DecimalFlexRenderer("###,###,###,###,##0.00########", null),
                            Alignment = Alignment.Left
                        }
                    );

                ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => entityInstance.FormacaoPreco.PrecoAtacado,
                        new ColumnMetaData()
                        {
                            Header = "Pr. Atacado",
                            Width = 100,
                            Renderer = new DecimalFlexRenderer("###,###,###,###,##0.00########", null),
                            Alignment = Alignment.Left
                        }
                    );

                // The sale price uses the client function rendererProdutoEmbalagemPrecoVenda, not
                // the decimal pattern used by the other price columns.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.FormacaoPreco.PrecoVenda,
                        new ColumnMetaData()
                        {
                            Header = "Preço",
                            Width = 100,
                            Alignment = Alignment.Left,
                            Renderer = new CustomFnJavaScriptRenderer("rendererProdutoEmbalagemPrecoVenda")
                        }
                    );

                ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEstoque.ProdutoEmbalagem.GradeColuna.Grade.Descricao,
                        new ColumnMetaData()
                        {
                            Header = "Grade",
                            Width = 100
                        }
                    );

                ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEstoque.ProdutoEmbalagem.GradeColuna.Descricao,
                        new ColumnMetaData()
                        {
                            Header = "Coluna",
                            Width = 100
                        }
                    );

                ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEstoque.ProdutoEmbalagem.GradeLinha.Descricao,
                        new ColumnMetaData()
                        {
                            Header = "Linha",
                            Width = 100
                        }
                    );

                ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEstoque.ProdutoEmbalagem.RegraTributaria.Id,
                        new ColumnMetaData()
                        {
                            Header = "Regra",
                            Width = 50
                        }
                    );

                ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEstoque.ProdutoEmbalagem.Produto.Peso,
                        new ColumnMetaData()
                        {
                            Header = "Peso",
                            Width = 80,
                            Alignment = Alignment.Left
                        }
                    );

                ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEstoque.ProdutoEmbalagem.ZeDeliveryProdutoId,
                        new ColumnMetaData()
                        {
                            Header = "Produto Zé",
                            Width = 80
                        }
                    );

                // A 20-pixel, centered image column with a blank header. Clicking its consulta
                // command raises the grid's Command direct event, which CadastroConsulta_Command
                // handles.
                ImageCommandColumn command = ControlUtils.AddImageCommandColumn(
                    args.GridPanel,
                    "",
                    "consultas",
                    20,
                    false,
                    Alignment.Center
                );
                ControlUtils.AddImageCommand(command, "css-class-iconPesquisar", "consulta");
                // These expressions are loaded with each row without being columns, so the row
                // data on the client also holds them.
                args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.IsPromocaoAtiva);
                args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.ProdutoEstoque.ProdutoEmbalagem.Produto.Descricao);
                args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.ProdutoEstoque.ProdutoEmbalagem.Produto.EstoqueMinimo);
                args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.ProdutoEstoque.ProdutoEmbalagem.Produto.EstoqueMaximo);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }
    }
}
