/*
 * Lists individual-person client records in the master page's consultation grid, and adds grid
 * columns, filters and row actions to it. OnInit builds the action menu on every request: the
 * print item is added unconditionally, block/unblock only when the user has menu access 211, and
 * the attach and show-files items only when the company has GED. Page_Load subscribes this page's
 * handlers to the consultation's grid-preparation and filter events, and to the grid's Command
 * event, which carries the row's key in a client-evaluated parameter. Each menu handler requires
 * exactly one selected row and looks up the client. It then opens the block control, a printed
 * form, or an upload tab keyed by an encrypted operation key. Any exception is shown in a message
 * box instead of propagating.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Business.Operacoes.Generic;
using Veltatec.Business.Cadastros.Seguranca;
using PelnoDex.Business.Preferencias.Usuario.Cadastro.Cliente;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.UserControls.Cadastros.Cliente;
using PelnoDex.Web.Relatorios.Operacoes.Cliente;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using System;
using System.Linq;

namespace PelnoDex.Web.Cadastros.Cliente
{
    /// <summary>
    /// Client-registration page whose grid, tabs and menu all live on the WMCadastro master,
    /// reached through the Master property.
    /// </summary>
    public class FrmCad_ClientePessoaFisica : Gui.Web.Pages.WPCadastro
    {
        /// <summary>
        /// Block/unblock control opened by MenuBloqueio_Click; Page_Load subscribes to its OnClose
        /// so the grid reloads after the control is closed.
        /// </summary>
        protected UcClienteBloqueio ucClienteBloqueio;

        /// <summary>
        /// Hides the base Master with a cast to WMCadastro, so every access throws
        /// InvalidCastException if the page runs under a different master type.
        /// </summary>
        public new WMCadastro Master
        {
            get { return (WMCadastro)base.Master; }
        }

        /// <summary>
        /// Menu items are rebuilt and their DirectEvents handlers reattached on every request,
        /// postbacks included, so a click posted back from the browser finds its handler.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            var empresaLogada = PageUtils.GetEmpresaLogada(this.Page);
            var usuarioLogado = PageUtils.GetUsuarioLogado(this.Page);

            var mnuImprimirFicha = new UI.Entity.Controls.PMenuItem()
            {
                ID = "menuImprimirFicha",
                Text = "Imprimir Ficha Cadastral",
                IconCls = "css-class-icon-print"
            };

            mnuImprimirFicha.DirectEvents.Click.Event += MenuImprimirFicha_Click;

            this.Master.CadastroConsulta.AddMenuItemAcoes(mnuImprimirFicha);

            // The block/unblock action is offered only when HasMenuAcesso passes for the logged
            // company and user with menu id 211.
            if (UsuarioBusiness.HasMenuAcesso(empresaLogada, usuarioLogado, 211))
            {
                var menuBloqueio = new UI.Entity.Controls.PMenuItem()
                {
                    ID = "menuBloqueio",
                    Text = "Bloquear/Desbloquear",
                    IconCls = "css-class-icon-Check-Black"
                };

                menuBloqueio.DirectEvents.Click.Event += MenuBloqueio_Click;

                Master.CadastroConsulta.AddMenuItemAcoes(menuBloqueio);
            }

            // Attach and show-files are added together, so the GED check either shows both items
            // or neither.
            if (Repository.HasGED(PageUtils.GetEmpresaLogada(this.Page)))
            {
                var mnuUploadImagens = new UI.Entity.Controls.PMenuItem()
                {
                    ID = "menuAnexar",
                    Text = "Anexar Docs e Imagens",
                    IconCls = "css-class-icon-anexar"
                };

                mnuUploadImagens.DirectEvents.Click.Event += MenuAnexar_DirectClick;

                Master.CadastroConsulta.AddMenuItemAcoes(mnuUploadImagens);

                // Exibir arquivos
                var mnuExibirArquivos = new UI.Entity.Controls.PMenuItem()
                {
                    ID = "menuExibirAnexos",
                    Text = "Exibir Arquivos",
                    IconCls = "css-class-icon-exibir-anexo"
                };

                mnuExibirArquivos.DirectEvents.Click.Event += MenuExibirAnexos_DirectClick;

                Master.CadastroConsulta.AddMenuItemAcoes(mnuExibirArquivos);
            }
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // Subscriptions are made on every load, so the master raises these events for this
            // page on each request that prepares the grid or its filters.
            Master.CadastroConsulta.PrepareGrid += PrepareGrid;
            Master.CadastroConsulta.AferPrepareGrid += AfterPrepareGrid;
            Master.CadastroConsulta.PrepareGridFiltersNotPostBack += PrepareGridFilters;
            Master.CadastroConsulta.PrepareGridFiltersAfterXml += PrepareGridFiltersAfterXml;

            Master.CadastroConsulta.GridPanel.DirectEvents.Command.Event += CadastroConsulta_Command;

            // ParameterMode.Raw sends the expression as JavaScript, so the browser evaluates
            // record.data.primaryKey and CadastroConsulta_Command receives the clicked row's key,
            // not the literal text.
            Master.CadastroConsulta.GridPanel.DirectEvents.Command.ExtraParams.Add(
                new Parameter("primaryKey", "record.data.primaryKey", ParameterMode.Raw));

            ucClienteBloqueio.OnClose += UcClienteBloqueio_OnClose;
        }

        /// <summary>
        /// Reloads the grid after the block control closes so the Bloqueado icon column shows the
        /// new state.
        /// </summary>
        void UcClienteBloqueio_OnClose()
        {
            Master.CadastroConsulta.ReloadGrid();
        }

        #region Events
        void MenuBloqueio_Click(object sender, DirectEventArgs e)
        {
            try
            {
                var rowSelection = this.Master.CadastroConsulta.GridPanel.SelectionModel[0] as RowSelectionModel;

                // Zero rows and more than one row are rejected with separate messages; only a
                // single selection reaches the lookup.
                if (rowSelection.SelectedRows.Count < 1)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid.");
                    return;
                }
                else if (rowSelection.SelectedRows.Count > 1)
                {
                    ControlUtils.ShowMessageBox("Selecione apenas uma linha do grid.");
                    return;
                }

                var c = new ClienteVW();

                // Loads only Id and Pessoa.NomeRazao for the key of the selected row, which is
                // enough for the block control to identify and name the client.
                var cliente = c.GetEntityByCriteria(
                    ExpressionList.New(() => c.Id, () => c.Pessoa.NomeRazao),
                    DetachedCriteria.NewFromKeys<ClienteVW>(c, rowSelection.SelectedRecordID));

                if (null != cliente)
                {
                    ucClienteBloqueio.Open(cliente);
                }
                else
                {
                    ControlUtils.ShowMessageBox("Usuario selecionado não encontrado.");
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Same single-row rule as the other actions, but reported as notifications rather than
        /// message boxes.
        /// </summary>
        void MenuImprimirFicha_Click(object sender, DirectEventArgs e)
        {
            try
            {
                var selectionModel = this.Master.CadastroConsulta.GridPanel.SelectionModel[0] as RowSelectionModel;

                if (selectionModel.SelectedRows.Count < 1)
                {
                    ControlUtils.ShowNotificationError("É necessário selecionar uma linha do grid.");
                    return;
                }
                else if (selectionModel.SelectedRows.Count > 1)
                {
                    ControlUtils.ShowNotificationError("Selecione apenas uma linha do grid.");
                    return;
                }

                var c = new ClienteVO();

                // Reads the selected row as a ClienteVO carrying only Id, which PrintClienteTab
                // uses to open the form in the consultation tab panel.
                var cliente = this.Master.CadastroConsulta.GridPanel.GetSelectedEntity<ClienteVO>(ExpressionList.New(() => c.Id));

                ClienteReportUtils.PrintClienteTab(this.Page, this.Master.CadastroConsulta.TabPanel.ClientID, cliente);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Finds or creates the upload operation for the selected client and opens the upload page
        /// for it in a new tab.
        /// </summary>
        void MenuAnexar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                var rowSelection = this.Master.CadastroConsulta.GridPanel.SelectionModel[0] as RowSelectionModel;

                if (rowSelection.SelectedRows.Count < 1)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid.");
                    return;
                }

                if (rowSelection.SelectedRows.Count > 1)
                {
                    ControlUtils.ShowMessageBox("Selecione apenas uma linha do grid.");
                    return;
                }

                var usuarioVO = new ClienteVO();

                var cliente = usuarioVO.GetEntityByKeys(rowSelection.SelectedRecordID);

                // Funcao is the menu id from the page's query string, so operations are scoped to
                // the menu this page was opened from as well as to the client.
                var Funcao = ConvertibleUtils.ToInteger(this.Request.QueryString[QUERY_STRING_MENU_ID]);
                int TipoOperacao = ConvertibleUtils.ToInteger(Gui.Enumeradores.OperacaoTipoEnum.Incluir);

                var buscaOperacao = new OperacaoCadastroVO();

                // Matches operations of type Incluir whose IdCadastro equals the client id
                // converted to double and whose Funcao equals the menu id; only the first match is
                // used.
                var operacao = buscaOperacao.GetAll(() => buscaOperacao.TipoOperacao == TipoOperacao,
                                                          () => buscaOperacao.IdCadastro == ConvertibleUtils.ToDouble(cliente.Id),
                                                          () => buscaOperacao.Funcao == Funcao).FirstOrDefault();
                // When no operation exists yet, one is saved for this client, company, user and
                // menu, so repeated attaches for one client reuse that one operation.
                if (operacao == null)
                {
                    operacao = OperacaoBusiness.SaveOperacaoUpload(cliente, ConvertibleUtils.ToInteger(Gui.Enumeradores.OperacaoTipoEnum.Incluir),
                        PageUtils.GetEmpresaLogada(this.Page), PageUtils.GetUsuarioLogado(this.Page), Funcao);
                }

                // The operation's primary key is encrypted before it goes into the cOperacao query
                // parameter of the upload page.
                var uploadRetornoUrl = String.Format("~/Operacoes/Upload/FrmUpload.aspx?cOperacao={0}", EncryptUtils.Encrypt(operacao.Operacao.PrimaryKey));

                ControlUtils.ShowTabCadOperacao(Master.CadastroConsulta.TabPanel.ClientID, null, "Anexar Docs e Imagens", this.Page, uploadRetornoUrl, true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Opens the uploaded files of the selected client using the same operation lookup as
        /// MenuAnexar_DirectClick, but never creates an operation.
        /// </summary>
        void MenuExibirAnexos_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                var rowSelection = this.Master.CadastroConsulta.GridPanel.SelectionModel[0] as RowSelectionModel;

                if (rowSelection.SelectedRows.Count < 1)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid.");
                    return;
                }

                if (rowSelection.SelectedRows.Count > 1)
                {
                    ControlUtils.ShowMessageBox("Selecione apenas uma linha do grid.");
                    return;
                }

                var usuario = new ClienteVO();

                var clienteId = usuario.GetEntityByKeys(rowSelection.SelectedRecordID).Id;

                if (clienteId != null)
                {
                    var Funcao = ConvertibleUtils.ToInteger(this.Request.QueryString[QUERY_STRING_MENU_ID]);
                    var TipoOperacao = ConvertibleUtils.ToInteger(Gui.Enumeradores.OperacaoTipoEnum.Incluir);

                    var buscaOperacao = new OperacaoCadastroVO();

                    var operacao = buscaOperacao.GetAll(() => buscaOperacao.TipoOperacao == TipoOperacao,
                                                              () => buscaOperacao.IdCadastro == ConvertibleUtils.ToDouble(clienteId),
                                                              () => buscaOperacao.Funcao == Funcao);

                    // No matching operation means nothing was ever attached for this client under
                    // this menu, so the user is told and no tab opens.
                    if (operacao.Count < 1)
                    {
                        ControlUtils.ShowNotificationError("Cliente não contém anexos.");
                        return;
                    }

                    // The page id of FrmUploadRetorno comes from Repository.Paginas and is passed
                    // unencrypted as PageId.
                    PageVO pagina = Repository.Paginas["~/Operacoes/Upload/FrmUploadRetorno.aspx"];

                    // The tag is the encrypted text "cliente " plus the id; for client id 57 it is
                    // the encryption of "cliente 57", next to the encrypted key of the first
                    // operation found.
                    var uploadRetornoUrl = String.Format("~/Operacoes/Upload/FrmUploadRetorno.aspx?cOperacao={0}&PageId={1}&tag={2}",
                        EncryptUtils.Encrypt(operacao[0].Operacao.PrimaryKey), pagina.Id,
                        EncryptUtils.Encrypt("cliente " + clienteId));

                    ControlUtils.ShowTabCadOperacao(Master.CadastroConsulta.TabPanel.ClientID, null, "Exibir Arquivos", this.Page, uploadRetornoUrl, true);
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
        /// Rebuilds the grid filters from ClientePessoaFisicaVW with all three InitFilters flags
        /// false, then adds the Bloqueado and Inativo filters.
        /// </summary>
        void PrepareGridFiltersAfterXml()
        {
            var clienteVO = new ClientePessoaFisicaVW();

            Master.CadastroConsulta.GridPanel.InitFilters(clienteVO, false, false, false);

            Master.CadastroConsulta.GridPanel.AddFilter(() => clienteVO.IsBloqueado, "Bloqueado");
            // The Inativo filter is given false as its value, and
            // FilterConfig.IsConsiderOnFilterAll makes it count when all filters are applied.
            Master.CadastroConsulta.GridPanel.AddFilter(() => clienteVO.Inativo, "Inativo", false,
                new object[] { false }, "Inativo", false,
                new FilterConfig() { IsConsiderOnFilterAll = true },
                false, 0, false, null);
        }

        /// <summary>
        /// Runs for any command from the grid without checking the command name; the only command
        /// column added here is "infos".
        /// </summary>
        void CadastroConsulta_Command(object sender, DirectEventArgs e)
        {
            var primaryKey = e.ExtraParams["primaryKey"];

            // Opens or loads the "infos" tab on the widgets page with widget page id 200 and the
            // row key encrypted in the PrimaryKey parameter.
            ControlUtils.LoadTabPage(Master.CadastroConsulta.TabPanel, "infos", "Informações", "~/Sistema/FrmExibirWidgets.aspx",
                QueryStringArray.New(
                    QueryString.New("WidgetPageId", FormaterUtils.FormatInteger(200)),
                    QueryString.New("PrimaryKey", EncryptUtils.Encrypt(primaryKey))));
        }

        #endregion

        #region Grid
        /// <summary>
        /// Adds two fixed 25-pixel icon columns with empty headers; ConfigLabel gives their names
        /// in grid configuration.
        /// </summary>
        void PrepareGrid(ConsultaEventArgs args)
        {
            var clienteMostraVO = new ClientePessoaFisicaVW();

            // The value is cast to bool to choose between the red-circle and blue-circle images;
            // EmptyRenderer suppresses the raw true/false text beside the icon.
            args.GridPanel.SearchConfig.AddColumn(() => clienteMostraVO.IsBloqueado,
                new ColumnMetaData
                {
                    Sortable = false,
                    Header = "",
                    ConfigLabel = "Bloqueado",
                    Fixed = true,
                    Width = 25,
                    Renderer =  new ConditionalRenderer(
                                    new ImageRenderer() { ImageClass = "css-class-icon-RedCircle", Renderer = new EmptyRenderer() },
                                    new ImageRenderer() { ImageClass = "css-class-icon-BlueCircle", Renderer = new EmptyRenderer() },
                                    x => (bool)x)
                });

            // Inativo is drawn with RendererUtils.RedCross, driven by the same bool cast.
            args.GridPanel.SearchConfig.AddColumn(() => clienteMostraVO.Inativo,
                new ColumnMetaData
                {
                    Sortable = false,
                    Header = "",
                    ConfigLabel = "Inativo",
                    Fixed = true,
                    Width = 25,
                    Renderer = RendererUtils.RedCross(x => (bool)x)
                }
                );
        }

        /// <summary>
        /// Runs after the grid is prepared and appends three extra 100-pixel columns for the
        /// descriptions of Regiao, Rota and Tipo.
        /// </summary>
        void AfterPrepareGrid(ConsultaEventArgs args)
        {
            var clienteMostraVO = new ClientePessoaFisicaVW();

            args.GridPanel.SearchConfig.AddColumnExtra(() => clienteMostraVO.Regiao.Descricao,
                new ColumnMetaData
                {
                    Sortable = false,
                    Header = "Região",
                    Fixed = true,
                    Width = 100
                });

            args.GridPanel.SearchConfig.AddColumnExtra(() => clienteMostraVO.Rota.Descricao,
                new ColumnMetaData
                {
                    Sortable = false,
                    Header = "Rota",
                    Fixed = true,
                    Width = 100
                });

            args.GridPanel.SearchConfig.AddColumnExtra(() => clienteMostraVO.Tipo.Descricao,
                new ColumnMetaData
                {
                    Sortable = false,
                    Header = "Tipo",
                    Fixed = true,
                    Width = 100
                });

            // The right-aligned "infos" image command column, with its search icon, raises the
            // grid Command event that CadastroConsulta_Command handles.
            var cmdColumn = ControlUtils.AddImageCommandColumn(args.GridPanel, "", "infos", 20, false, Alignment.Right);

            ControlUtils.AddImageCommand(cmdColumn, "css-class-iconPesquisar", "infos");
        }

        /// <summary>
        /// Restricts the grid by the user's route preference, region preference, or both; the two
        /// checks are independent, so a user with both preferences sees only clients matching both.
        /// </summary>
        void PrepareGridFilters()
        {
            var clienteMostraVO = new ClientePessoaFisicaVW();

            var usuarioLogado = PageUtils.GetUsuarioLogado(this.Page);

            if (PreferenciaUsuarioClienteBusiness.IsClienteApenasPorRota(PageUtils.GetEmpresaLogada(Page), usuarioLogado))
            {
                var rotaUsuario = PreferenciaUsuarioClienteBusiness.GetUsuarioRota(PageUtils.GetEmpresaLogada(Page), usuarioLogado);
                // If the preference is set but no route is returned, no pre-filter is added and
                // the grid is not narrowed by route.
                if (null != rotaUsuario)
                    Master.CadastroConsulta.AddPreFilter(() => clienteMostraVO.Rota.Id, rotaUsuario.Id, true);
            }

            if (PreferenciaUsuarioClienteBusiness.IsClienteApenasPorRegiao(PageUtils.GetEmpresaLogada(Page), usuarioLogado))
            {
                var regiaoUsuario = PreferenciaUsuarioClienteBusiness.GetUsuarioRegiao(PageUtils.GetEmpresaLogada(Page), usuarioLogado);
                // Same rule for region: a null region leaves the grid unrestricted by region.
                if (null != regiaoUsuario)
                    Master.CadastroConsulta.AddPreFilter(() => clienteMostraVO.Regiao.Id, regiaoUsuario.Id, true);
            }
        }

        #endregion
    }
}
