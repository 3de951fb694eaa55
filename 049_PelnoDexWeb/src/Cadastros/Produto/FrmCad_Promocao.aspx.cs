/*
 * Drives the promotion list page: a paged grid of promotions with an action menu whose items each
 * act on the single selected row. Editing, viewing and creating open the operation page in a new
 * tab, starting and cancelling call PromocaoBusiness directly, and label generation writes label
 * rows in one transaction before opening the label page. Duplicating and changing dates share one
 * modal window. The menu handler stores a mode string in hiddenWindowOperacao and the promotion
 * key in DuplicarPromocaoPreFilters, and the confirm button reads both back to choose the business
 * call. Page_Load attaches the grid events and the window's hide handler on every request.
 */
using System;
using Ext.Net;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Web.UI.Entity.Controls;
using m = PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Domain.Enums.Promocao;
using PelnoDex.Core;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Domain.Contracts;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Domain.Entities.Cadastro.Estoque;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Web.Util;
using Veltatec.Base.Utils;

namespace PelnoDex.Web.Cadastros.Produto
{
    public partial class FrmCad_Promocao : Gui.Web.Pages.WPGenerica
    {
        /// <summary>
        /// Sobrecarga do metodo de inicialização da página
        /// </summary>
        protected override void OnInit(System.EventArgs e)
        {
            base.OnInit(e);

            #region Add Items Menu Grid Principal
            // Each action item is built, bound to its server-side click handler and added to the
            // grid's action menu, in the order written here.
            PMenuItem menuIncluir = new PMenuItem
            {
                ID = "menuIncluir",
                Text = "Incluir",
                IconCls = "css-class-btnIncluir",
            };
            menuIncluir.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(MenuIncluir_Click);
            consulta.AddMenuItemAcoes(menuIncluir);

            PMenuItem menuEditar = new PMenuItem
            {
                ID = "btnEditar",
                Text = "Editar",
                IconCls = "css-class-btnEditar",
            };
            menuEditar.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(MenuEditar_DirectClick);
            consulta.AddMenuItemAcoes(menuEditar);

            PMenuItem menuDetalhar = new PMenuItem
            {
                ID = "btnDetalhar",
                Text = "Detalhar",
                IconCls = "css-class-btnDetalhar",
            };
            menuDetalhar.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(MenuDetalhar_DirectClick);
            consulta.AddMenuItemAcoes(menuDetalhar);

            PMenuItem menuAlterarDatas = new PMenuItem
            {
                ID = "menuAlterarDatas",
                Text = "Alterar Datas",
                IconCls = "css-class-btnEditar",
            };
            menuAlterarDatas.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(MenuAlterarDatas_DirectClick);
            consulta.AddMenuItemAcoes(menuAlterarDatas);

            PMenuItem menuDuplicar = new PMenuItem
            {
                ID = "menuDuplicar",
                Text = "Duplicar Promoção",
                IconCls = "css-class-icon-Duplicar",
            };
            menuDuplicar.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(MenuDuplicar_DirectClick);
            consulta.AddMenuItemAcoes(menuDuplicar);

            PMenuItem menuIniciar = new PMenuItem
            {
                ID = "menuIniciar",
                Text = "Iniciar Promoção",
                IconCls = "css-class-icon-Play",
            };
            menuIniciar.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(MenuIniciar_DirectClick);
            consulta.AddMenuItemAcoes(menuIniciar);

            PMenuItem menuEtiquetaProduto = new PMenuItem
            {
                ID = "menuEtiquetaProduto",
                Text = "Gerar Etiquetas",
                IconCls = "css-class-icon-exportar-etiqueta"
            };
            // Label generation does not start at once: the click first asks a yes/no/cancel
            // question, and the answer reaches MenuEtiquetaProduto_Click as a nullable flag.
            menuEtiquetaProduto.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(this.MenuEtiquetaProduto_Confirm);

            consulta.AddMenuItemAcoes(menuEtiquetaProduto);

            PMenuItem menuCancelar = new PMenuItem
            {
                ID = "menuCancelar",
                Text = "Cancelar",
                IconCls = "css-class-btnCancelar",
            };
            menuCancelar.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(MenuCancelar_DirectClick);
            consulta.AddMenuItemAcoes(menuCancelar);
            #endregion Add Items Menu Grid Principal
        }

        /// <summary>
        /// Metodo utilizado para chamar o criar aba de inclusão
        /// </summary>
        protected void MenuIncluir_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // No key is passed, so the operation page opens with no promotion loaded; editing
                // and detailing go through AddTabOperacao instead, which adds an encrypted key,
                // operation type and tab id.
                ControlUtils.ShowTabCadOperacao(consulta.TabPanel.ClientID, null, "Promoção", this.Page, "~/Cadastros/Produto/FrmCad_PromocaoOperacao.aspx", true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Metodo utilizado para chamar o criar aba de edição
        /// </summary>
        protected void MenuEditar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                // Errors thrown in AddTabOperacao, such as an empty or multiple selection or a
                // closed promotion, come back here and are shown to the user.
                AddTabOperacao(OperacaoTipoEnum.Editar);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Metodo utilizado para chamar o criar aba de detalhar
        /// </summary>
        protected void MenuDetalhar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                // Detalhar skips the state check in AddTabOperacao, so a finished or cancelled
                // promotion can still be opened in detail mode.
                AddTabOperacao(OperacaoTipoEnum.Detalhar);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Metodo utilizado para alterar a data de agendamento e encerramento da promoção
        /// </summary>
        protected void MenuAlterarDatas_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                // Every selection-based action repeats this guard: zero rows and more than one row
                // each throw, so the code after it works on exactly one promotion.
                RowSelectionModel sm = this.consulta.GridPanel.SelectionModel.Primary as RowSelectionModel;

                if (sm.SelectedRows.Count < 1)
                {
                    throw new Exception("É necessário selecionar uma linha do grid!");
                }

                if (sm.SelectedRows.Count > 1)
                {
                    throw new Exception("Selecione apenas uma linha do grid.");
                }

                m.PromocaoVO promocaoVO = new m.PromocaoVO();
                // Only the listed properties are loaded for the selected row; the two dates are
                // needed to prefill the window.
                m.PromocaoVO promocao = this.consulta.GetSelectedEntity<m.PromocaoVO>(ExpressionList.New(() => promocaoVO.Id, () => promocaoVO.Estado, () => promocaoVO.DataAgendamento, () => promocaoVO.DataEncerramento));

                // When no entity comes back nothing happens and the window stays closed.
                if (promocao != null)
                {
                    // Encerrada and Cancelada promotions cannot have their dates changed; every
                    // other state passes.
                    if (promocao.Estado == PromocaoEstadoEnum.Encerrada || promocao.Estado == PromocaoEstadoEnum.Cancelada)
                    {
                        throw new Exception("Promoção já encerrada ou cancelada.");
                    }

                    // The mode and the promotion key go into hidden fields, which
                    // BtnConfirmarWindowPromocao_DirectClick reads on a later request to call
                    // EditarDatasPromocao.
                    hiddenWindowOperacao.StatelessValue = "menuAlterarDatas";
                    DuplicarPromocaoPreFilters.StatelessValue = promocao.PrimaryKey;
                    txtDataAgendamento.SetTextValue(promocao.DataAgendamento);
                    txtDataEncerramento.SetTextValue(promocao.DataEncerramento);

                    // A promotion already in the Valida state cannot have its start date moved;
                    // disabling the box also makes the confirm handler skip its past-date check.
                    // Hide_Event re-enables the box when the window closes.
                    if(promocao.Estado == PromocaoEstadoEnum.Valida)
                    {
                        txtDataAgendamento.Disabled = true;
                    }

                    windowDuplicarPromocao.Show();
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Metodo utilizado para mostrar a janela de duplicação de promoção
        /// </summary>
        protected void MenuDuplicar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel sm = this.consulta.GridPanel.SelectionModel.Primary as RowSelectionModel;

                if (sm.SelectedRows.Count < 1)
                {
                    throw new Exception("É necessário selecionar uma linha do grid!");
                }

                if (sm.SelectedRows.Count > 1)
                {
                    throw new Exception("Selecione apenas uma linha do grid.");
                }

                m.PromocaoVO promocaoVO = new m.PromocaoVO();
                // Estado is loaded but not checked here, so a promotion in any state, including a
                // finished or cancelled one, can be duplicated.
                m.PromocaoVO promocao = this.consulta.GetSelectedEntity<m.PromocaoVO>(ExpressionList.New(() => promocaoVO.Id, () => promocaoVO.Estado));

                if (promocao != null)
                {
                    // The window opens with empty date boxes, so both dates must be typed; the
                    // mode value "menuDuplicar" sends the confirm handler to DuplicarPromocao.
                    hiddenWindowOperacao.SetValueCall("menuDuplicar");
                    DuplicarPromocaoPreFilters.SetValueCall(promocao.PrimaryKey);
                    txtDataAgendamento.Clear();
                    txtDataEncerramento.Clear();

                    windowDuplicarPromocao.Show();
                }

                // The duplicate is created later, when the window is confirmed; this reload runs
                // right after the window is shown.
                consulta.ReloadGrid();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Metodo utilizado para iniciar a promoção
        /// </summary>
        protected void MenuIniciar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel sm = this.consulta.GridPanel.SelectionModel.Primary as RowSelectionModel;

                if (sm.SelectedRows.Count < 1)
                {
                    throw new Exception("É necessário selecionar uma linha do grid!");
                }

                if (sm.SelectedRows.Count > 1)
                {
                    throw new Exception("Selecione apenas uma linha do grid.");
                }

                m.PromocaoVO promocaoVO = new m.PromocaoVO();
                // Descricao, Observacoes and the company id are loaded, but only the key and the
                // observations are passed on to the business call.
                m.PromocaoVO promocao = this.consulta.GetSelectedEntity<m.PromocaoVO>(ExpressionList.New(() => promocaoVO.Id, () => promocaoVO.Estado, () => promocaoVO.Descricao, () => promocaoVO.Observacoes, () => promocaoVO.Operacao.Empresa.Id));

                // The closed-state check runs first so a finished or cancelled promotion gets its
                // own message; any other state except Aguardando, such as Valida, is then rejected
                // by the next check.
                if (promocao.Estado == PromocaoEstadoEnum.Encerrada || promocao.Estado == PromocaoEstadoEnum.Cancelada)
                {
                    throw new Exception("Promoção já encerrada ou cancelada.");
                }

                if (promocao.Estado != PromocaoEstadoEnum.Aguardando)
                {
                    throw new Exception("Não é possível iniciar uma promoção que não esteja no estado 'aguardando'.");
                }

                // The primary key is encrypted before being handed to
                // PromocaoBusiness.IniciarPromocao, together with the observations and the
                // logged-in user.
                PromocaoBusiness.IniciarPromocao(EncryptUtils.Encrypt(promocao.PrimaryKey), promocao.Observacoes, PageUtils.GetUsuarioLogado(this.Page));
                
                ControlUtils.ShowApplicationError("Promoção iniciada!");
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Metodo utilizado para cancelar os itens selecionados no grid
        /// </summary>
        protected void MenuCancelar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                // FinalizarPromocao performs the selection and state checks and reloads the grid
                // itself; an exception from it skips the success message and the second reload
                // below.
                FinalizarPromocao(PromocaoEstadoEnum.Cancelada);

                ControlUtils.ShowMessageBox("Promoção Cancelada");

                consulta.ReloadGrid();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Evento que permitirá gerar as etiquetas com base nas linhas selecionadas do Grid Principal
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Cadastros.Produto", ShowMask = true)]
        public void MenuEtiquetaProduto_Click(bool? apagarEtiquetas)
        {
            // The entity manager is opened before any check and disposed when the method leaves,
            // on the early return and on the error path as well.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                try
                {
                    // A null answer leaves the method before any selection check, delete or save.
                    if(apagarEtiquetas == null)
                    {
                        return;
                    }

                    RowSelectionModel sm = this.consulta.GridPanel.SelectionModel.Primary as RowSelectionModel;

                    if (sm.SelectedRows.Count < 1)
                    {
                        throw new Exception("É necessário selecionar uma linha do grid!");
                    }

                    if (sm.SelectedRows.Count > 1)
                    {
                        throw new Exception("Selecione apenas uma linha do grid.");
                    }

                    m.PromocaoVO promocaoVO = new m.PromocaoVO();
                    m.PromocaoVO promocao = this.consulta.GetSelectedEntity<m.PromocaoVO>(ExpressionList.New(() => promocaoVO.Id, () => promocaoVO.Estado, () => promocaoVO.TabelaPreco.Id, () => promocaoVO.Operacao.Empresa.Id));

                    // Labels are generated only for promotions in the Valida state.
                    if (promocao.Estado != PromocaoEstadoEnum.Valida)
                    {
                        throw new Exception("Somente promoções válidas podem gerar etiqueta.");
                    }

                    // The optional delete and every label insert share this transaction, so a
                    // failure on any item undoes the whole batch, the delete included.
                    em.BeginTransaction();

                    UsuarioVO usuario = PageUtils.GetUsuarioLogado(this.Page);

                    // When the user answered yes, that user's existing labels for the promotion's
                    // company are removed before new ones are written; answering no keeps them and
                    // appends the new labels.
                    if (ConvertibleUtils.ToBoolean(apagarEtiquetas))
                    {
                        EtiquetaProdutoVO etiquetaProdutoVO = new EtiquetaProdutoVO();

                        em.Delete(etiquetaProdutoVO, DetachedCriteria.New(() => etiquetaProdutoVO.ProdutoConsulta.Empresa.Id == promocao.Operacao.Empresa.Id,
                                                                          () => etiquetaProdutoVO.Usuario.Id == usuario.Id));
                    }

                    m.PromocaoItemVO promocaoItemVO = new m.PromocaoItemVO();

                    // Loads the items of the selected promotion whose promotion price table
                    // matches the selected one, reading only the packaging id, which is all the
                    // lookup below needs.
                    foreach (m.PromocaoItemVO promocaoItem in em.GetAllList(promocaoItemVO, ExpressionList.New(() => promocaoItemVO.ProdutoEmbalagem.Id), DetachedCriteria.New(() => promocaoItemVO.Promocao.Id == promocao.Id,
                                                                                                                                                                            () => promocaoItemVO.Promocao.TabelaPreco.Id == promocao.TabelaPreco.Id)))
                    {                        
                        var produtoConsultaVW = new m.ProdutoConsultaVW();

                        // Finds the product view row for the promotion's company, price table and
                        // the item's packaging; that row becomes the label's product reference.
                        // Example: a promotion of company 3 on price table 7 with items for
                        // packaging 10 and 11 yields two labels, one per packaging.
                        var produtoConsultaVWInstance = EntityUtils.GetEntityByCriteria(em, produtoConsultaVW, ExpressionList.New(() => produtoConsultaVW.Empresa.Id,
                                                                                                                                   () => produtoConsultaVW.TabelaPreco.Id,
                                                                                                                                   () => produtoConsultaVW.ProdutoEmbalagem.Id),
                                                                                                    DetachedCriteria.New(() => produtoConsultaVW.Empresa.Id == promocao.Operacao.Empresa.Id,
                                                                                                                         () => produtoConsultaVW.TabelaPreco.Id == promocao.TabelaPreco.Id,
                                                                                                                         () => produtoConsultaVW.ProdutoEmbalagem.Id == promocaoItem.ProdutoEmbalagem.Id));

                        var etiquetaProduto = new EtiquetaProdutoVO()
                        {
                            Usuario = usuario,
                            ProdutoConsulta = produtoConsultaVWInstance
                        };

                        em.Save(etiquetaProduto);
                    }

                    em.CommitTransaction();

                    // After the commit, the label page opens in a new tab titled with the
                    // promotion id, and receives the grid's tab panel id in its query string.
                    string tabId = this.consulta.TabPanel.ClientID;
                    var modulo = Repository.Paginas["~/Cadastros/Estoque/FrmEtiqueta.aspx"];
                    ControlUtils.ShowTabCadOperacao(tabId, "Etiquetas Promoção [" + promocao.Id + "]", "Etiquetas", Page, string.Format("{0}?TabId={1}", modulo.Url, tabId), true);
                }
                catch (Exception ex)
                {
                    // Any failure undoes the delete and the saved labels before the error is shown
                    // in a message box.
                    em.RollbackTransaction();
                    ControlUtils.ShowMessageBox(ex);
                }
            }
        }

        /// <summary>
        /// Metodo utilizado para criar a aba da operação passada
        /// </summary>
        /// <param name="operacao">Operacao</param>
        protected void AddTabOperacao(OperacaoTipoEnum operacao)
        {
            // Callers catch the exceptions thrown here and show their messages; the selection
            // checks match those of the menu handlers.
            RowSelectionModel sm = this.consulta.GridPanel.SelectionModel.Primary as RowSelectionModel;

            if (sm.SelectedRows.Count < 1)
            {
                throw new Exception("É necessário selecionar uma linha do grid!");
            }

            if (sm.SelectedRows.Count > 1)
            {
                throw new Exception("Selecione apenas uma linha do grid.");
            }

            m.PromocaoVO promocaoVO = new m.PromocaoVO();
            m.PromocaoVO promocao = this.consulta.GetSelectedEntity<m.PromocaoVO>(ExpressionList.New(() => promocaoVO.Id, () => promocaoVO.Estado));
            
            // Only Editar is blocked for Encerrada or Cancelada promotions; Detalhar passes for
            // every state.
            if (operacao == OperacaoTipoEnum.Editar)
            {
                if (promocao.Estado == PromocaoEstadoEnum.Encerrada || promocao.Estado == PromocaoEstadoEnum.Cancelada)
                {
                    throw new Exception("Promoção já encerrada ou cancelada.");
                }
            }

            // Key, operation type and tab id are each encrypted before going into the query string
            // of the operation page, the same page the inclusion menu opens.
            QueryStringArray querys =
                QueryStringArray.New(QueryString.New("PrimaryKey", EncryptUtils.Encrypt(promocao.PrimaryKey)),
                                     QueryString.New("OperacaoTipo", EncryptUtils.Encrypt(FormaterUtils.FormatString(operacao))),
                                     QueryString.New("TabId", EncryptUtils.Encrypt(consulta.TabPanel.ClientID)));

            ControlUtils.AddTab(this.Page, this.consulta.TabPanel.ClientID, null, "Promoção", "~/Cadastros/Produto/FrmCad_PromocaoOperacao.aspx", querys);
        }

        /// <summary>
        /// Finaliza promoção selecionada (acao = Encerrado ou Cancelado)
        /// </summary>
        protected void FinalizarPromocao(PromocaoEstadoEnum acao)
        {
            RowSelectionModel sm = this.consulta.GridPanel.SelectionModel.Primary as RowSelectionModel;

            if (sm.SelectedRows.Count < 1)
            {
                throw new Exception("É necessário selecionar uma linha do grid!");
            }

            if (sm.SelectedRows.Count > 1)
            {
                throw new Exception("Selecione apenas uma linha do grid.");
            }

            m.PromocaoVO promocaoVO = new m.PromocaoVO();
            m.PromocaoVO promocao = this.consulta.GetSelectedEntity<m.PromocaoVO>(ExpressionList.New(() => promocaoVO.Id, () => promocaoVO.Estado, () => promocaoVO.Descricao));

            // Both actions are refused on a promotion that is already Encerrada or Cancelada.
            if (promocao.Estado == PromocaoEstadoEnum.Encerrada || promocao.Estado == PromocaoEstadoEnum.Cancelada)
            {
                throw new Exception("Promoção já encerrada ou cancelada.");
            }

            // Closing also needs the promotion to be Valida; cancelling has no such rule, so an
            // Aguardando promotion can be cancelled but not closed.
            if (acao == PromocaoEstadoEnum.Encerrada)
            {
                if (promocao.Estado != PromocaoEstadoEnum.Valida)
                {
                    throw new Exception("Não é possível encerrar uma promoção não válida.");
                }

                PromocaoBusiness.DesativarPromocao(promocao,acao,PageUtils.GetUsuarioLogado(this.Page));
            }

            // Both branches call DesativarPromocao with the requested state and the logged-in
            // user; any other value of acao calls nothing and only reloads the grid.
            if (acao == PromocaoEstadoEnum.Cancelada)
            {
                PromocaoBusiness.DesativarPromocao(promocao, acao, PageUtils.GetUsuarioLogado(this.Page));
            }

            consulta.ReloadGrid();

            return;
        }

        /// <summary>
        /// Chamando a renderização da pagina
        /// </summary>
        protected override void Page_Load(object sender, System.EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                // The grid control is given the master of the page's master page.
                this.consulta.Master = this.Master.Master;
                // The grid handlers are attached on each request, because event subscriptions made
                // on one request do not carry over to the next.
                this.consulta.PrepareGrid += new PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.ConsultaEventHandler(ConsultaFrmLoad);
                this.consulta.GridPanel.AlterCriteria += AlterCriteria;
                this.consulta.PrepareGridFilters += Consulta_PrepareGridFilters;

                this.consulta.GridPanel.HiddenPreFilters = HiddenPreFilters;

                // Hide_Event is subscribed to the window's hide event so the date boxes are
                // re-enabled and cleared when the window closes.
                this.windowDuplicarPromocao.DirectEvents.Hide.Event += Hide_Event;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Ação ao fechar a janela de duplicação de promoção
        /// </summary>
        private void Hide_Event(object sender, DirectEventArgs e)
        {
            // Re-enabling matters because MenuAlterarDatas disables the start-date box for Valida
            // promotions; without this, a later duplicate would open with that box locked and its
            // past-date check skipped.
            txtDataAgendamento.Disabled = false;
            txtDataEncerramento.Disabled = false;
            txtDataAgendamento.Clear();
            txtDataEncerramento.Clear();
        }

        /// <summary>
        /// Metodo utilizado para Gerar os Controles de Filtro do Grid Principal
        /// </summary>
        protected void Consulta_PrepareGridFilters()
        {
            m.PromocaoVO entityInstance = new m.PromocaoVO();

            // Filters are set up on an empty PromocaoVO, with the general text filter and the
            // filter menu button hidden.
            consulta.GridPanel.InitFilters(entityInstance, isTxtFiltroTodosHide: true, isBtnMenuFiltroHide: true);

            consulta.GridPanel.AddFilter(() => entityInstance.Operacao.Empresa, "Empresa", true, null, "Empresa", false, null, true);

            consulta.GridPanel.AddFilter(() => entityInstance.Descricao, "Descrição");

            consulta.GridPanel.AddFilter(() => entityInstance.DataEncerramento, "Dt. Encerramento");

            // AlterCriteria reads this Estado filter to decide whether the default state
            // restriction applies.
            consulta.GridPanel.AddFilter(() => entityInstance.Estado, "Estado", true, null, "Estado");

            EmpresaUtils.ControleGridUsuarioPorEmpresa(this.consulta.GridPanel);
        }

        /// <summary>
        /// Metodo utilizado para configurar as colunas do Grid Principal
        /// </summary>
        protected void ConsultaFrmLoad(ConsultaEventArgs args)
        {
            m.PromocaoVO promocao = new m.PromocaoVO();

            // Rows are paged, loaded when the page opens and ordered by Id descending, so the
            // highest code comes first.
            args.GridPanel.SearchConfig.Title = "Promoções";
            args.GridPanel.SearchConfig.EntityInstance = promocao;
            args.GridPanel.StorePrimary.AutoLoad = true;
            args.GridPanel.HasPagination = true;
            args.GridPanel.SearchConfig.Order = OrderByDesc.NewList(() => promocao.Id);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => promocao.Id, new ColumnMetaData
            {
                Sortable = true,
                Header = "Código",
                Width = 10,
                Renderer = new IntegerRenderer()
            }, null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => promocao.Operacao.Empresa.Id, new ColumnMetaData
            {
                Alignment = Alignment.Left,
                Sortable = true,
                Header = "Empresa",
                Width = 10,
                Renderer = new IntegerRenderer()
            }, null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => promocao.Descricao, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Descrição",
                Width = 15,
                Renderer = new TextRenderer()
            }, null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => promocao.TabelaPreco.Descricao, new ColumnMetaData
            {
                Sortable = true,
                Header = "Tabela",
                Width = 15,
                Renderer = new TextRenderer()
            }, null);                     

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => promocao.DataAgendamento, new ColumnMetaData()
            {
                Width = 20,
                Header = "Dt. Agendamento",
                Renderer = new DateRenderer()
            }, null);
            
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => promocao.DataEncerramento, new ColumnMetaData()
            {
                Width = 20,
                Header = "Dt. Encerramento",
                Renderer = new DateRenderer()
            }, null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => promocao.Estado, new ColumnMetaData()
            {
                Width = 20,
                Header = "Estado",
                Renderer = new EnumRenderer()
            }, null);

            // The grid title, "Promoções", is copied to the master page title.
            this.Master.Title = args.GridPanel.SearchConfig.Title;
        }

        /// <summary>
        /// Confirms the shared date window. The checks run in this order: start date present, end
        /// date present, dates different, start not before today, start not after end, promotion
        /// key present. The first failure focuses the relevant box and is shown as a message, and
        /// the window stays open.
        /// </summary>
        protected void BtnConfirmarWindowPromocao_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                // GetDateTime can return null for an empty box, so each date is checked for null
                // before any comparison.
                var DataAgendamento = txtDataAgendamento.GetDateTime();

                if (DataAgendamento == null)
                {
                    txtDataAgendamento.Focus();
                    throw new Exception("Insira a Data de Agendamento.");
                }

                var DataEncerramento = txtDataEncerramento.GetDateTime();

                if (DataEncerramento == null)
                {
                    txtDataEncerramento.Focus();
                    throw new Exception("Insira a Data de Encerramento.");
                }

                // Example: start 10 and end 10 fail here; start 11 and end 10 pass this check but
                // fail the start-after-end check below; start 10 and end 11 pass both.
                if (DataAgendamento == DataEncerramento)
                {
                    txtDataAgendamento.Focus();
                    throw new Exception("Data de Agendamento e Data de Encerramento não podem ser iguais.");
                }

                // The start date is compared with today's date at midnight, so a start date of
                // today is accepted. Any earlier day is rejected, unless the start-date box is
                // disabled because the promotion has already started.
                if (!txtDataAgendamento.Disabled && DataAgendamento < DateTime.Now.Date)
                {
                    txtDataAgendamento.Focus();
                    throw new Exception("Data de Agendamento Menor que Data Atual.");
                }

                if (DataAgendamento > DataEncerramento)
                {
                    txtDataAgendamento.Focus();
                    throw new Exception("Data de Agendamento não pode ser maior do que a Data de Encerramento.");
                }

                // An empty key, as left by the cancel button, stops here before any business call.
                if (DuplicarPromocaoPreFilters.StatelessValue.ToString().IsEmpty())
                {
                    throw new Exception("Promoção não selecionada.");
                }

                var msg = string.Empty;                

                // The mode string stored by the menu handler picks the call, and the key from
                // DuplicarPromocaoPreFilters is passed as a string.
                if (hiddenWindowOperacao.StatelessValue.ToString() == "menuDuplicar")
                {
                    // Duplicating also passes the logged-in user and company along with the new
                    // dates.
                    PromocaoBusiness.DuplicarPromocao(DuplicarPromocaoPreFilters.StatelessValue.ToString(), PageUtils.GetUsuarioLogado(this.Page), PageUtils.GetEmpresaLogada(this.Page), DataAgendamento, DataEncerramento);
                    msg = "Promoção duplicada com sucesso.";

                }

                if (hiddenWindowOperacao.StatelessValue.ToString() == "menuAlterarDatas")
                {
                    PromocaoBusiness.EditarDatasPromocao(DuplicarPromocaoPreFilters.StatelessValue.ToString(), DataAgendamento, DataEncerramento);
                    msg = "Datas alteradas com sucesso.";
                }

                // If the mode matched neither value, no call is made and no message is shown, but
                // the window still closes and the grid reloads.
                if (msg != string.Empty)
                {
                    ControlUtils.ShowMessageBox(msg);
                }

                windowDuplicarPromocao.Hide();


                consulta.ReloadGrid(); 
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        protected void BtnCancelarWindowPromocao_DirectClick(object sender, DirectEventArgs e)
        {
            // Clearing the key means nothing from this selection is reused; reopening the window
            // through either menu sets the key again.
            DuplicarPromocaoPreFilters.StatelessValue = string.Empty;
            windowDuplicarPromocao.Hide();
        }

        /// <summary>
        /// Alterando criteria padrão do grid consulta
        /// </summary>
        private void AlterCriteria(IEntityManager em, DetachedCriteria criteria, UI.Entity.Controls.Grids.PaginationConfig paginationConfig)
        {
            var promocao = new m.PromocaoVO();

            // When the Estado filter holds no PromocaoEstadoEnum value, an OR group limits rows to
            // Estado values 1, 5 or 2. Choosing a state in the filter removes this limit.
            object valueEstado = consulta.GridPanel.GetFilterValue<object>("Estado", 0);

            if (valueEstado ==  null || valueEstado.GetType() != typeof(PromocaoEstadoEnum))
            {
                Disjunction disjunction = Restrictions.Disjunction();
                disjunction.Add(() => (int)promocao.Estado == 1,
                                () => (int)promocao.Estado == 5,
                                () => (int)promocao.Estado == 2);
                criteria.Conjunction.Add(disjunction);
            }
        }

        /// <summary>
        /// Propriedade de acesso à página mestre
        /// </summary>
        public Gui.Master.Pages.WMGenericDefault Master
        {
            get
            {
                // The page's master is cast to WMGenericDefault; a master of any other type throws
                // InvalidCastException.
                return (Gui.Master.Pages.WMGenericDefault)this.Page.Master;
            }
        }        

        #region EtiquetaProduto
        /// <summary>
        /// Asks the yes/no/cancel question and names MenuEtiquetaProduto_Click, exposed as a direct
        /// method, as the callback that receives the answer.
        /// </summary>
        private void MenuEtiquetaProduto_Confirm(object sender, DirectEventArgs e) => MessageUtils.ConfirmYesNoCancel("Apagar Etiquetas", "Deseja apagar etiquetas já existentes?", this.MenuEtiquetaProduto_Click, MessageBox.Icon.QUESTION);
        #endregion
    }
}
