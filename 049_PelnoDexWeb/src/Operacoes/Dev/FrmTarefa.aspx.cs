/*
 * Builds the task list screen: a query grid with filters and columns, plus an actions menu that
 * opens task pages in tabs or changes a task's activity state. OnInit adds the menu items, and
 * some of them depend on the logged user's developer preferences. Page_Load then hooks
 * ConsultaFrmLoad, consulta_PrepareGridFilters and consulta_AlterCriteria onto the shared consulta
 * control, which raises them when it sets up and runs the grid search. Every click handler works
 * on the row selected in consulta's grid. Handlers that open pages add a tab to consulta's
 * TabPanel with encrypted query string values. The state handlers load the task, check its state
 * and call TarefaBusiness. They then log notifications and reload the grid.
 */
namespace PelnoDex.Web.Operacoes.Dev
{
    using PelnoDex.Web.UI.Utils;
using System;
    using Ext.Net;

    using Veltatec.Base.Utils;
    using Veltatec.Data.Framework.Criteria;
    using Veltatec.Data.Framework.SqlCommand;
    using Veltatec.Domain.Contracts.Contracts;
    using Veltatec.Data.Utils;

    using PelnoDex.Core;
    using PelnoDex.Web.UI.Entity.Controls;
    using PelnoDex.Web.UI.Entity.Controls.Grids;
    using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
    using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
    using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
    using PelnoDex.Web.Gui.Master.Pages;
    using PelnoDex.Web.Gui.Enumeradores;
    using PelnoDex.Web.Gui.Web.Pages;
    using PelnoDex.Web.UI.Rendering;
    using UI.Entity.Controls.Utils;
    using UI.Utils;
    using Business.Operacoes.Dev;
    using Business.Operacoes.Notificacao;
    using Business.Preferencias.Usuario.Dev;
    using Domain.Entities.Dev;
    using Domain.Enums.Dev;
    using Domain.Entities.Cadastro.Seguranca;
    using Domain.Entities.Cadastro.Projeto;
    using Domain.Entities.Sistema;
    using Veltatec.Data.Framework.Filtering;
    using Veltatec.Data.Framework.Enum;

    /// <summary>
    /// Code-behind for the task list. All handlers share the consulta control for row selection,
    /// the tab panel and grid reloads.
    /// </summary>
    public class FrmTarefa : WPGenerica
    {
        protected Ext.Net.BorderLayout layoutPrincipal1;
        protected PPanel PPanel1;
        /// <summary>
        /// Query control that holds the grid, its filters, the actions menu and the tab panel.
        /// Every handler here reads the selected row from it or adds tabs to it.
        /// </summary>
        protected UcConsulta consulta;

        /// <summary>
        /// Menu items and their DirectEvent handlers are built here on every request, so the
        /// controls exist when Ext.Net dispatches a click back to this page.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Read once and reused for the three preference checks that decide whether Incluir,
            // Editar and Anexar Arquivo appear.
            UsuarioVO usuarioLogado = PageUtils.GetUsuarioLogado(Page);

            //------------------------------------------------------------------------------------------
            // Incluir Tarefa
            //------------------------------------------------------------------------------------------
            if (PreferenciaUsuarioDeveloperBusiness.IsIncluirTarefa(PageUtils.GetEmpresaLogada(Page), usuarioLogado))
            {
                // Added only when the developer preference IsIncluirTarefa is true for the logged
                // company and user.
                PMenuItem menuIncluir = new PMenuItem();
                menuIncluir.ID = "menuIncluir";
                menuIncluir.Text = "Incluir";
                menuIncluir.IconCls = "css-class-btnIncluir";
                menuIncluir.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuIncluir_DirectClick);
                consulta.AddMenuItemAcoes(menuIncluir);
            }

            //------------------------------------------------------------------------------------------
            // Editar Tarefa
            //------------------------------------------------------------------------------------------
            if (PreferenciaUsuarioDeveloperBusiness.IsEditarTarefa(PageUtils.GetEmpresaLogada(Page), usuarioLogado))
            {
                PMenuItem menuEditar = new PMenuItem();
                menuEditar.ID = "menuEditar";
                menuEditar.Text = "Editar";
                menuEditar.IconCls = "css-class-btnEditar";
                menuEditar.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuEditar_DirectClick);
                consulta.AddMenuItemAcoes(menuEditar);
            }

            //------------------------------------------------------------------------------------------
            // Detalhar Tarefa
            //------------------------------------------------------------------------------------------
            PMenuItem menuDetalhar = new PMenuItem();
            // Detalhar, Iniciar Atividade, Encerrar Atividade, Concluir and Exibir Arquivos are
            // added for every user. Only Incluir, Editar and Anexar Arquivo depend on preferences.
            menuDetalhar.ID = "menuDetalhar";
            menuDetalhar.Text = "Detalhar";
            menuDetalhar.IconCls = "css-class-btnDetalhar";
            menuDetalhar.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuDetalhar_DirectClick);
            consulta.AddMenuItemAcoes(menuDetalhar);

            //------------------------------------------------------------------------------------------
            // Iniciar Atividade
            //------------------------------------------------------------------------------------------
            PMenuItem menuIniciarAtividade = new PMenuItem();
            menuIniciarAtividade.ID = "menuIniciarAtividade";
            menuIniciarAtividade.Text = "Iniciar Atividade";
            menuIniciarAtividade.IconCls = "css-class-btnEditar";
            menuIniciarAtividade.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuIniciarAtividade_DirectClick);
            consulta.AddMenuItemAcoes(menuIniciarAtividade);


            //------------------------------------------------------------------------------------------
            // Encerrar Atividade
            //------------------------------------------------------------------------------------------
            PMenuItem menuEncerrarAtividade = new PMenuItem();
            menuEncerrarAtividade.ID = "menuEncerrarAtividade";
            menuEncerrarAtividade.Text = "Encerrar Atividade";
            menuEncerrarAtividade.IconCls = "css-class-btnEditar";
            menuEncerrarAtividade.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuEncerrarAtividade_DirectClick);
            consulta.AddMenuItemAcoes(menuEncerrarAtividade);

            //------------------------------------------------------------------------------------------
            // Concluir Tarefa
            //------------------------------------------------------------------------------------------
            PMenuItem menuConcluir = new PMenuItem();
            menuConcluir.ID = "menuConcluir";
            menuConcluir.Text = "Concluir";
            menuConcluir.IconCls = "css-class-btnEditar";
            menuConcluir.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuConcluir_DirectClick);
            consulta.AddMenuItemAcoes(menuConcluir);

            // Only adding attachments depends on a preference. The Exibir Arquivos item after this
            // block is added either way.
            if (PreferenciaUsuarioDeveloperBusiness.IsAnexarArquivoTarefa(PageUtils.GetEmpresaLogada(Page), usuarioLogado))
            {
                //------------------------------------------------------------------------------------------
                // Anexar Arquivo
                //------------------------------------------------------------------------------------------
                PMenuItem menuAnexar = new PMenuItem();
                menuAnexar.ID = "menuAnexar";
                menuAnexar.Text = "Anexar Arquivo";
                menuAnexar.IconCls = "css-class-icon-anexar";
                menuAnexar.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuAnexar_DirectClick);
                consulta.AddMenuItemAcoes(menuAnexar);
            }
                //------------------------------------------------------------------------------------------
                // Exibir Arquivos
                //------------------------------------------------------------------------------------------
                PMenuItem menuExibirAnexos = new PMenuItem();
                menuExibirAnexos.ID = "menuExibirAnexos";
                menuExibirAnexos.Text = "Exibir Arquivos";
                menuExibirAnexos.IconCls = "css-class-icon-exibir-anexo";
                menuExibirAnexos.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuExibirAnexos_DirectClick);
                consulta.AddMenuItemAcoes(menuExibirAnexos);
            
        }

        /// <summary>
        /// Opens the upload return page for the selected task's operation in a new tab.
        /// </summary>
        void menuExibirAnexos_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel sm = this.consulta.GridPanel.RowSelecionModel;

                // Tests the selected rows collection rather than SelectedIndex, and shows a
                // message and stops when nothing is selected.
                if (sm.SelectedRows.Count < 1)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                TarefaVO tarefa = new TarefaVO();
                // Loads only the task's Operacao, the single field this handler needs, using the
                // key of the grid's selected row.
                tarefa = EntityUtils.GetEntityByCriteria<TarefaVO>(tarefa, ExpressionList.New(() => tarefa.Operacao), DetachedCriteria.NewFromKeys(tarefa, consulta.GetSelectedId));



                // The repository lookup is used only to get the page's Id for the PageId
                // parameter. The URL itself is the literal path.
                PageVO page = Repository.Paginas["~/Operacoes/Upload/FrmUploadRetorno.aspx"];

                // The operation key and the tag are encrypted. The tag is the text "tarefa "
                // followed by the task id as FormatInteger writes it, so task 42 gives an
                // encrypted form of "tarefa 42".
                string url = string.Format("{0}?cOperacao={1}&PageId={2}&tag={3}",
                    "~/Operacoes/Upload/FrmUploadRetorno.aspx",
                    EncryptUtils.Encrypt(tarefa.Operacao.PrimaryKey),
                    page.Id,
                    EncryptUtils.Encrypt("tarefa " + tarefa.Id.FormatInteger()));

                // Opens the URL as a new tab in consulta's TabPanel, titled "Exibir Arquivos".
                ControlUtils.ShowTabCadOperacao(consulta.TabPanel.ClientID, null, "Exibir Arquivos", Page, url, true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }


        /// <summary>
        /// Opens the upload page for the selected task's operation, so files are attached to that
        /// operation.
        /// </summary>
        void menuAnexar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel sm = this.consulta.GridPanel.RowSelecionModel;

                if (sm.SelectedRows.Count < 1)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                TarefaVO tarefa = new TarefaVO();
                tarefa = EntityUtils.GetEntityByCriteria<TarefaVO>(tarefa, ExpressionList.New(() => tarefa.Operacao), DetachedCriteria.NewFromKeys(tarefa, consulta.GetSelectedId));

                // Only the operation's primary key is passed, encrypted as cOperacao. No PageId or
                // tag is sent, unlike the Exibir Arquivos URL.
                String url = string.Format("~/Operacoes/Upload/FrmUpload.aspx?cOperacao={0}",
                    EncryptUtils.Encrypt(tarefa.Operacao.PrimaryKey)
                );

                ControlUtils.ShowTabCadOperacao(consulta.TabPanel.ClientID, null, "Anexar Docs e Imagens", Page, url, true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Starts work on the selected task. It rejects concluded, cancelled or unassigned tasks,
        /// moves the task to EmAtividade, logs notifications and reloads the grid.
        /// </summary>
        void menuIniciarAtividade_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel sm = this.consulta.GridPanel.RowSelecionModel;

                if (sm.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                TarefaVO tarefa = new TarefaVO();
                // Loads only the fields used below: state for the guard, developer for the
                // assignment check, delegating user for the notification, plus id and project.
                tarefa = EntityUtils.GetEntityByCriteria<TarefaVO>(tarefa, ExpressionList.New(() => tarefa.Id, () => tarefa.Estado, () => tarefa.UsuarioDelegador.Id, () => tarefa.UsuarioDelegador.Nome, () => tarefa.Desenvolvedor.Id, () => tarefa.Desenvolvedor.Usuario.Id, () => tarefa.Projeto.Id, () => tarefa.Projeto.Nome), DetachedCriteria.NewFromKeys(tarefa, consulta.GetSelectedId));

                // These errors are thrown on purpose. The catch at the end shows them to the user
                // as a message box.
                if (tarefa.Estado == TarefaEstadoEnum.Concluida || tarefa.Estado == TarefaEstadoEnum.Cancelada)
                {
                    throw new Exception("Esta tarefa já está concluída ou está cancelada.");
                }

                // Depends on the Desenvolvedor association coming back null when the task has no
                // developer.
                if (tarefa.Desenvolvedor == null)
                {
                    throw new Exception("Esta tarefa não possui desenvolvedor.");
                }

                UsuarioVO usuario = PageUtils.GetUsuarioLogado(Page);

                // The third argument is the state the task ends in. Encerrar Atividade and
                // Concluir pass other targets to the same business calls.
                TarefaBusiness.IniciarAtividade(tarefa, usuario, TarefaEstadoEnum.EmAtividade);

                usuario = new UsuarioVO();
                // Reloads the logged user with Nome filled in for the message text. The new
                // UsuarioVO only lets the lambda name the Nome property.
                usuario = EntityUtils.FillEntity<UsuarioVO>(PageUtils.GetUsuarioLogado(Page), ExpressionList.New(() => usuario.Nome));

                //Notifica para Desenvolvedor
                NotificacaoUsuarioLogBusiness.InserirNotificacaoUsuarioLog(usuario, usuario, string.Format("Tarefa [{0:0}] teve a Atividade Iniciada pelo usuário [{1}] em {2:dd/MM/yyyy HH:mm}.", tarefa.Id, usuario.Nome, DateTime.Now), 358);

                

                //Notifica para Atendente caso seja de outro atendente
                if (usuario.Id != tarefa.UsuarioDelegador.Id)
                {
                    // The delegating user gets a second copy only when someone else acted. If the
                    // delegator performs the action, only the self notification above is logged.
                    NotificacaoUsuarioLogBusiness.InserirNotificacaoUsuarioLog(usuario, tarefa.UsuarioDelegador, string.Format("Tarefa [{0:0}] teve a Atividade Iniciada pelo usuário [{1}] em {2:dd/MM/yyyy HH:mm}.", tarefa.Id, usuario.Nome, DateTime.Now), 358);
                }

                // Refreshes the grid so the new state and its status icon appear.
                consulta.ReloadGrid();
            }
            catch (Exception ex)
            {
                // Unlike the tab opening handlers, this shows the whole exception as a message
                // box, including the guard errors thrown above.
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Same checks and notifications as Iniciar Atividade, but ends the activity and puts the
        /// task in EmEspera.
        /// </summary>
        void menuEncerrarAtividade_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel sm = this.consulta.GridPanel.RowSelecionModel;

                if (sm.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                TarefaVO tarefa = new TarefaVO();
                tarefa = EntityUtils.GetEntityByCriteria<TarefaVO>(tarefa, ExpressionList.New(() => tarefa.Id, () => tarefa.Estado, () => tarefa.UsuarioDelegador.Id, () => tarefa.UsuarioDelegador.Nome, () => tarefa.Desenvolvedor.Id, () => tarefa.Desenvolvedor.Usuario.Id, () => tarefa.Projeto.Id, () => tarefa.Projeto.Nome), DetachedCriteria.NewFromKeys(tarefa, consulta.GetSelectedId));

                if (tarefa.Estado == TarefaEstadoEnum.Concluida || tarefa.Estado == TarefaEstadoEnum.Cancelada)
                {
                    throw new Exception("Esta tarefa já está concluída ou está cancelada.");
                }

                if (tarefa.Desenvolvedor == null)
                {
                    throw new Exception("Esta tarefa não possui desenvolvedor.");
                }

                UsuarioVO usuario = PageUtils.GetUsuarioLogado(Page);

                // EmEspera is the target state, so the task can later be started again or
                // concluded.
                TarefaBusiness.EncerrarAtividade(tarefa, usuario, TarefaEstadoEnum.EmEspera);

                usuario = new UsuarioVO();
                usuario = EntityUtils.FillEntity<UsuarioVO>(PageUtils.GetUsuarioLogado(Page), ExpressionList.New(() => usuario.Nome));

                //Notifica para Desenvolvedor
                NotificacaoUsuarioLogBusiness.InserirNotificacaoUsuarioLog(usuario, usuario, string.Format("Tarefa [{0:0}] teve a Atividade Encerrada pelo usuário [{1}] em {2:dd/MM/yyyy HH:mm}.", tarefa.Id, usuario.Nome, DateTime.Now), 358);



                //Notifica para Atendente caso seja de outro atendente
                if (usuario.Id != tarefa.UsuarioDelegador.Id)
                {
                    // The message text differs only by "Encerrada". The same numeric argument 358
                    // is passed to every notification in this page.
                    NotificacaoUsuarioLogBusiness.InserirNotificacaoUsuarioLog(usuario, tarefa.UsuarioDelegador, string.Format("Tarefa [{0:0}] teve a Atividade Encerrada pelo usuário [{1}] em {2:dd/MM/yyyy HH:mm}.", tarefa.Id, usuario.Nome, DateTime.Now), 358);
                }

                consulta.ReloadGrid();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Concludes the selected task with the same state and developer guards as the activity
        /// handlers. It then logs notifications and reloads the grid.
        /// </summary>
        void menuConcluir_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel sm = this.consulta.GridPanel.RowSelecionModel;

                if (sm.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                TarefaVO tarefa = new TarefaVO();
                tarefa = EntityUtils.GetEntityByCriteria<TarefaVO>(tarefa, ExpressionList.New(() => tarefa.Id, () => tarefa.Estado, () => tarefa.UsuarioDelegador.Id, () => tarefa.UsuarioDelegador.Nome, () => tarefa.Desenvolvedor.Id, () => tarefa.Desenvolvedor.Usuario.Id, () => tarefa.Projeto.Id, () => tarefa.Projeto.Nome), DetachedCriteria.NewFromKeys(tarefa, consulta.GetSelectedId));

                if (tarefa.Estado == TarefaEstadoEnum.Concluida || tarefa.Estado == TarefaEstadoEnum.Cancelada)
                {
                    throw new Exception("Esta tarefa já está concluída ou está cancelada.");
                }

                if (tarefa.Desenvolvedor == null)
                {
                    throw new Exception("Esta tarefa não possui desenvolvedor.");
                }

                UsuarioVO usuario = PageUtils.GetUsuarioLogado(Page);

                // A task already EmAtividade only needs its activity closed with Concluida as the
                // target state.
                if (tarefa.Estado == TarefaEstadoEnum.EmAtividade)
                {
                    TarefaBusiness.EncerrarAtividade(tarefa, usuario, TarefaEstadoEnum.Concluida);
                }
                else
                {
                    // For any other state, a start call that keeps the task's current state runs
                    // first. The Concluida close that follows therefore always comes after a start
                    // on this path too.
                    TarefaBusiness.IniciarAtividade(tarefa, usuario, tarefa.Estado);
                    TarefaBusiness.EncerrarAtividade(tarefa, usuario, TarefaEstadoEnum.Concluida);
                }

                usuario = new UsuarioVO();
                usuario = EntityUtils.FillEntity<UsuarioVO>(PageUtils.GetUsuarioLogado(Page), ExpressionList.New(() => usuario.Nome));

                //Notifica para Desenvolvedor
                NotificacaoUsuarioLogBusiness.InserirNotificacaoUsuarioLog(usuario, usuario, string.Format("Tarefa [{0:0}] concluída pelo usuário [{1}] em {2:dd/MM/yyyy HH:mm}.", tarefa.Id, usuario.Nome, DateTime.Now), 358);



                //Notifica para Atendente caso seja de outro atendente
                if (usuario.Id != tarefa.UsuarioDelegador.Id)
                {
                    // The delegating user is notified only when the concluding user is someone
                    // else, matching the other state handlers.
                    NotificacaoUsuarioLogBusiness.InserirNotificacaoUsuarioLog(usuario, tarefa.UsuarioDelegador, string.Format("Tarefa [{0:0}] concluída pelo usuário [{1}] em {2:dd/MM/yyyy HH:mm}.", tarefa.Id, usuario.Nome, DateTime.Now), 358);
                }

                consulta.ReloadGrid();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Opens the task inclusion page in a new tab. No row selection is needed.
        /// </summary>
        protected void menuIncluir_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                // Uses the repository entry's Url, so the tab opens whatever URL is registered for
                // that page path.
                PageVO page = Repository.Paginas["~/Operacoes/Dev/FrmTarefaIncluir.aspx"];
                ControlUtils.ShowTabCadOperacao(consulta.TabPanel.ClientID, null, "Incluir Tarefa", Page, string.Format("{0}", page.Url), true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Opens the task operation page in edit mode for the selected row.
        /// </summary>
        protected void menuEditar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel sm = this.consulta.GridPanel.RowSelecionModel;

                if (sm.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                PageVO page = Repository.Paginas["~/Operacoes/Dev/FrmTarefaOperacao.aspx"];

                // The tab title shows only the digits of the selected key. The key and the
                // OperacaoTipo Editar value, converted to an integer and formatted, are both
                // encrypted in the query string.
                ControlUtils.ShowTabCadOperacao(consulta.TabPanel.ClientID, null, "Tarefa - " + consulta.GetSelectedId.OnlyNumericChars(), Page,
                string.Format("{0}?PrimaryKey={1}&OperacaoTipo={2}",
                    page.Url,
                    EncryptUtils.Encrypt(consulta.GetSelectedId),
                    EncryptUtils.Encrypt(ConvertibleUtils.ToInteger(OperacaoTipoEnum.Editar).FormatInteger())), true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Opens the same operation page as Editar, but with OperacaoTipo Detalhar for read-only
        /// detail.
        /// </summary>
        protected void menuDetalhar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel sm = this.consulta.GridPanel.RowSelecionModel;

                if (sm.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                PageVO page = Repository.Paginas["~/Operacoes/Dev/FrmTarefaOperacao.aspx"];

                // Same URL shape as Editar. Only the encrypted OperacaoTipo value differs, so the
                // target page tells the two modes apart by that value alone.
                ControlUtils.ShowTabCadOperacao(consulta.TabPanel.ClientID, null, "Tarefa - " + consulta.GetSelectedId.OnlyNumericChars(), Page, string.Format("{0}?PrimaryKey={1}&OperacaoTipo={2}",
                    page.Url,
                    EncryptUtils.Encrypt(consulta.GetSelectedId),
                    EncryptUtils.Encrypt(ConvertibleUtils.ToInteger(OperacaoTipoEnum.Detalhar).FormatInteger())), true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Runs after OnInit. It gives consulta the outer master page and subscribes the three
        /// handlers it raises while building and querying the grid.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                //------------------------------------------------------------------------------------------
                // Begin Consulta
                //------------------------------------------------------------------------------------------
                this.consulta.Master = (System.Web.UI.MasterPage)Master.Master;
                // ConsultaFrmLoad sets up the search entity, ordering and columns when consulta
                // prepares its grid.
                this.consulta.PrepareGrid += new ConsultaEventHandler(ConsultaFrmLoad);
                // Filters are declared separately from the columns.
                consulta.PrepareGridFilters += consulta_PrepareGridFilters;
                // Runs when the grid builds its query. The handler only validates and never
                // changes the criteria.
                this.consulta.GridPanel.AlterCriteria += consulta_AlterCriteria;
                //------------------------------------------------------------------------------------------
                // End Begin Consulta
                //------------------------------------------------------------------------------------------
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// When the "Projeto" filter has a value, checks that the logged user may access that
        /// project and throws if not. The criteria and paging settings are left as they are.
        /// </summary>
        void consulta_AlterCriteria(Veltatec.Data.Framework.Manager.IEntityManager em, DetachedCriteria criteria, UI.Entity.Controls.Grids.PaginationConfig paginationConfig)
        {
            UsuarioVO usuario = PageUtils.GetUsuarioLogado(Page);

            //------------------------------------------------------------------------------------------
            // Se Informado o Projeto, valida permissões de acesso ao projeto informado no filtro
            //------------------------------------------------------------------------------------------
            double? codigoProjeto = this.consulta.GridPanel.GetFilterValue<Nullable<double>>("Projeto");
            // A null value means no project was filtered, so no access check is made.
            if (codigoProjeto != null)
            {
                ProjetoVO projetoFiltrado = new ProjetoVO();
                projetoFiltrado.SetEntityId(codigoProjeto);
                // Only the project id is set on this instance, and that is all that is passed to
                // IsProjetoUsuario.
                if (!DesenvolvimentoBusiness.IsProjetoUsuario(usuario, projetoFiltrado))
                {
                    throw new Exception("Este usuário não tem acesso ao projeto selecionado.");
                }
            }
        }

        /// <summary>
        /// Declares the grid filters on a blank TarefaVO. The project filter starts with the user's
        /// default project when one is set in the preferences.
        /// </summary>
        void consulta_PrepareGridFilters()
        {
            //------------------------------------------------------------------------------------------
            // Filtros do grid
            //------------------------------------------------------------------------------------------
            TarefaVO entityInstance = new TarefaVO();

            // Must run before the AddFilter calls below, which add to the filter set it
            // initialises.
            this.consulta.GridPanel.InitFilters(entityInstance, false, false, false);

            UsuarioVO usuario = PageUtils.GetUsuarioLogado(Page);

            Object[] values = null;
            // If the user has no default project, values stays null and the Projeto filter starts
            // empty.
            ProjetoVO projetoPadrao = PreferenciaUsuarioDeveloperBusiness.GetProjetoPadrao(PageUtils.GetEmpresaLogada(Page), usuario);
            if (projetoPadrao != null)
            {
                values = new object[] { projetoPadrao };
            }

            // The last argument "Projeto" is the name consulta_AlterCriteria reads back with
            // GetFilterValue.
            this.consulta.GridPanel.AddFilter(() => entityInstance.Projeto, "Projeto", true, values, "Projeto");
            this.consulta.GridPanel.AddFilter(() => entityInstance.Estado, "Estado");
            this.consulta.GridPanel.AddFilter(() => entityInstance.Desenvolvedor, "Desenvolvedor");
            this.consulta.GridPanel.AddFilter(() => entityInstance.UsuarioDelegador, "Atendente");
            // Keeps tasks whose DataPrazo is on or after the value entered. The grid column shows
            // DataHoraPrazo instead.
            this.consulta.GridPanel.AddFilter(() => entityInstance.DataPrazo, OperatorEnum.IsGreaterThanEqualsTo, "Prazo", false, null, "Prazo");
        }

        /// <summary>
        /// Configures the search on TarefaVO: no auto load, no paging, newest ids first, an
        /// attachment icon, a status icon and the data columns.
        /// </summary>
        private void ConsultaFrmLoad(ConsultaEventArgs args)
        {
            //------------------------------------------------------------------------------------------
            // Variáveis
            //------------------------------------------------------------------------------------------
            Domain.Entities.Dev.TarefaVO tarefa_template = new Domain.Entities.Dev.TarefaVO();

            //------------------------------------------------------------------------------------------
            // Search Config
            //------------------------------------------------------------------------------------------
            args.GridPanel.SearchConfig.Title = "Tarefa";
            args.GridPanel.SearchConfig.EntityInstance = tarefa_template;
            // With AutoLoad off the store does not fetch by itself, so rows appear only after a
            // search is run.
            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.HasPagination = false;
            // Descending by Id, so a higher task id shows above a lower one, such as 120 above 95.
            args.GridPanel.SearchConfig.Order = OrderByDesc.NewList(() => tarefa_template.Id);
            // Estado and DataHoraPrazo are loaded even apart from their columns, because the
            // status icon renderer reads both from the whole row object.
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => tarefa_template.DataHoraPrazo);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => tarefa_template.Estado);


            //------------------------------------------------------------------------------------------
            // Anexo
            //------------------------------------------------------------------------------------------
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => tarefa_template.PrimeiroAnexo, new ColumnMetaData
            {
                Sortable = false,
                Header = "",
                Fixed = true,
                Width = 25,
                Renderer = new ConditionalRenderer(new ImageRenderer { ImageClass = "css-class-icon-Camera", Renderer = new EmptyRenderer() }, new EmptyRenderer(), x => x != null)
            });

            // Like the attachment column before it, which draws a camera icon only when
            // PrimeiroAnexo is not null, this column is not queried itself (LoadInQuery false). It
            // renders from the whole task.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => tarefa_template, new ColumnMetaData
            {
                Header = "",
                LoadInQuery = false,
                Fixed = true,
                Width = 25,
                Renderer = new DelegateRenderer(arg =>
                {
                    // The cast relies on this column binding the whole tarefa_template expression,
                    // so the renderer receives a TarefaVO.
                    TarefaVO item = (TarefaVO)arg;

                    // Overdue is tested first, so an EmAtividade task past its deadline shows red
                    // rather than blue. A concluded or cancelled task is never red, whatever its
                    // deadline.
                    if (DateTime.Now >= item.DataHoraPrazo
                        && item.Estado != TarefaEstadoEnum.Concluida
                        && item.Estado != TarefaEstadoEnum.Cancelada)
                    {
                        return new ImageRenderer { ImageClass = "css-class-icon-RedCircle", Renderer = new EmptyRenderer() };
                    }
                    else if (item.Estado == TarefaEstadoEnum.Concluida)
                    {
                        return new ImageRenderer { ImageClass = "css-class-icon-GreenCircle", Renderer = new EmptyRenderer() };
                    }
                    else if (item.Estado == TarefaEstadoEnum.EmAtividade)
                    {
                        return new ImageRenderer { ImageClass = "css-class-icon-BlueCircle", Renderer = new EmptyRenderer() };
                    }
                    // Remaining cases, such as a cancelled task or one waiting before its
                    // deadline, show no icon.
                    return new EmptyRenderer();
                })
            });


            //------------------------------------------------------------------------------------------
            // Código
            //------------------------------------------------------------------------------------------
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => tarefa_template.Id, new ColumnMetaData { Sortable = true, Header = "Código", Width = 10, Renderer = new IntegerRenderer() });

            // Shows the project's Nome through the association. The Projeto filter above works on
            // the project itself.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => tarefa_template.Projeto.Nome, new ColumnMetaData { Sortable = true, Header = "Projeto", Width = 10 });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => tarefa_template.Estado, new ColumnMetaData { Sortable = true, Header = "Estado", Width = 10, Renderer = new EnumRenderer() });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => tarefa_template.Desenvolvedor.Nome, new ColumnMetaData { Sortable = true, Header = "Desenvolvedor", Width = 30 });

            // The Data column comes from the task's Operacao, not from the task.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => tarefa_template.Operacao.Data, new ColumnMetaData { Width = 10, Header = "Data", Renderer = new DateRenderer() });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => tarefa_template.DataHoraPrazo, new ColumnMetaData { Width = 15, Header = "D/H Prazo", Renderer = new DateTimeRenderer() });
            // Observacao gets the widest Width value, 50.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => tarefa_template.Observacao, new ColumnMetaData { Width = 50, Header = "Observação" });


            //------------------------------------------------------------------------------------------
            // Title
            //------------------------------------------------------------------------------------------
            this.Master.Title = args.GridPanel.SearchConfig.Title;
        }

        /// <summary>
        /// A instância da página máster
        /// </summary>
        public new WMGenericDefault Master
        {
            // Hides the base Master property with a typed version. The cast throws if the page's
            // master is not a WMGenericDefault, and both Page_Load and ConsultaFrmLoad use this
            // property.
            get { return (WMGenericDefault)base.Master; }
        }
    }
}
