/*
 * Code-behind for a grid-based listing page of legal-entity clients, built on the CadastroConsulta
 * control of a WMCadastro master page. OnInit adds action menu items to that control. Page_Load
 * hooks grid-building callbacks, pre-filters and a row command. Each menu handler first checks
 * that exactly one grid row is selected, then loads the client by that row's key and opens a tab,
 * a report or the block/unblock control. The attach and show-files handlers both look up the same
 * OperacaoCadastroVO, matched by client, Incluir type and the menu function taken from the query
 * string, so files attached through one are the files found by the other.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using System;
using System.Linq;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Manager;
using Ext.Net;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Domain.Contracts;
using PelnoDex.Business.Operacoes.Generic;
using Veltatec.Business.Cadastros.Seguranca;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Gui.UserControls.Cadastros.Cliente;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Business.Preferencias.Usuario.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Business.Cadastros.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Core;

namespace PelnoDex.Web.Cadastros.Cliente
{
    public class FrmCad_ClientePessoaJuridica : WPCadastro
    {
        /// <summary>
        /// Block/unblock control opened by MenuBloqueio_Click; its OnClose is subscribed in
        /// Page_Load so the grid reloads after it closes.
        /// </summary>
        protected UcClienteBloqueio ucClienteBloqueio;

        protected override void OnInit(EventArgs e)
        {
            // Base initialization runs before this page adds its items to the master's action
            // menu.
            base.OnInit(e);

            EmpresaVO empresaLogada = PageUtils.GetEmpresaLogada(Page);
            UsuarioVO usuarioLogado = PageUtils.GetUsuarioLogado(Page);

            // The print item is added for every user, with no permission check.
            var menuImprimirFicha = new PMenuItem { ID = "menuImprimirFicha", Text = "Imprimir Ficha Cadastral", IconCls = "css-class-icon-print" };
            menuImprimirFicha.DirectEvents.Click.Event += MenuImprimirFicha_Click;
            Master.CadastroConsulta.AddMenuItemAcoes(menuImprimirFicha);


            // Block/unblock is offered only when UsuarioBusiness.HasMenuAcesso grants menu 211 to
            // the logged user in the logged company.
            if (UsuarioBusiness.HasMenuAcesso(empresaLogada, usuarioLogado, 211))
            {
                var menu = new PMenuItem { ID = "menuBloqueio", Text = "Bloquear/Desbloquear", IconCls = "css-class-icon-Check-Black" };
                menu.DirectEvents.Click.Event += MenuBloqueio_Click;
                Master.CadastroConsulta.AddMenuItemAcoes(menu);
            }

            // Both file items appear only when Repository.HasGED is true for the logged company.
            if (Repository.HasGED(PageUtils.GetEmpresaLogada(Page)))
            {
                var menuAnexar = new PMenuItem { ID = "menuAnexar", Text = "Anexar Docs e Imagens", IconCls = "css-class-icon-anexar" };
                menuAnexar.DirectEvents.Click.Event += MenuAnexar_DirectClick;
                Master.CadastroConsulta.AddMenuItemAcoes(menuAnexar);

                var menuExibirAnexos = new PMenuItem { ID = "menuExibirAnexos", Text = "Exibir Arquivos", IconCls = "css-class-icon-exibir-anexo" };
                menuExibirAnexos.DirectEvents.Click.Event += MenuExibirAnexos_DirectClick;
                Master.CadastroConsulta.AddMenuItemAcoes(menuExibirAnexos);
            }
        }

        /// <summary>
        /// A new page instance is created on every request, so these subscriptions are repeated on
        /// each load, postbacks included, for the master to raise them on this instance.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            Master.CadastroConsulta.PrepareGrid += PrepareGrid;
            Master.CadastroConsulta.AferPrepareGrid += AfterPrepareGrid;
            Master.CadastroConsulta.PrepareGridFiltersNotPostBack += PrepareGridFilters;
            Master.CadastroConsulta.PrepareGridFiltersAfterXml += PrepareGridFiltersAfterXml;
            Master.CadastroConsulta.GridPanel.DirectEvents.Command.Event += CadastroConsulta_Command;
            // In Raw mode the value is sent as a client-side expression, so each command posts the
            // clicked record's primaryKey field, which CadastroConsulta_Command reads back under
            // the same name.
            Master.CadastroConsulta.GridPanel.DirectEvents.Command.ExtraParams.Add(new Parameter("primaryKey", "record.data.primaryKey", ParameterMode.Raw));
            // Reloading after the control closes refreshes the Bloqueado icon column with the new
            // status.
            ucClienteBloqueio.OnClose += UcClienteBloqueio_OnClose;
        }

        #region Eventos

        private void UcClienteBloqueio_OnClose(){
            Master.CadastroConsulta.ReloadGrid();
        }

        /// <summary>
        /// Opens the block/unblock control for the single selected client, with message boxes for a
        /// wrong selection or a missing record and an application error for any exception.
        /// </summary>
        private void MenuBloqueio_Click(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel sm = Master.CadastroConsulta.GridPanel.SelectionModel[0] as RowSelectionModel;
                if (sm.SelectedRows.Count < 1){                    
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid.");
                    return;
                }
                if (sm.SelectedRows.Count > 1){
                    ControlUtils.ShowMessageBox("Selecione apenas uma linha do grid.");
                    return;
                }

                var clienteView = new ClienteVW();
                // The client view is fetched with only Id and Pessoa.NomeRazao in the property
                // list, using criteria built from the selected record's keys.
                var cliente = EntityUtils.GetEntityByCriteria<ClienteVW>(clienteView, ExpressionList.New(() => clienteView.Id, () => clienteView.Pessoa.NomeRazao), DetachedCriteria.NewFromKeys(clienteView, sm.SelectedRecordID));

                if(cliente != null){
                    ucClienteBloqueio.Open(cliente);                    
                    return;
                }

                ControlUtils.ShowMessageBox("Usuario selecionado não encontrado.");

            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Prints the selected client's registration form into the master's tab panel; selection
        /// problems are shown as notifications here, not message boxes.
        /// </summary>
        private void MenuImprimirFicha_Click(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel sm = Master.CadastroConsulta.GridPanel.SelectionModel[0] as RowSelectionModel;
                if (sm.SelectedRows.Count < 1)
                {
                    ControlUtils.ShowNotificationError("É necessário selecionar uma linha do grid.");
                    return;
                }
                if (sm.SelectedRows.Count > 1)
                {
                    ControlUtils.ShowNotificationError("Selecione apenas uma linha do grid.");
                    return;
                }
                ClienteVO clienteView = new ClienteVO();
                // The entity is built from the grid's selected record with only Id requested, and
                // that is what PrintClienteTab receives.
                ClienteVO cliente = Master.CadastroConsulta.GridPanel.GetSelectedEntity<ClienteVO>(ExpressionList.New(() => clienteView.Id));
                PelnoDex.Web.Relatorios.Operacoes.Cliente.ClienteReportUtils.PrintClienteTab(Page, Master.CadastroConsulta.TabPanel.ClientID, cliente);
            }
            catch (Exception ex)
            {
                // Unlike the other handlers, errors here go to a plain message box.
                PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Opens the upload page for the selected client, reusing its existing upload operation or
        /// creating one.
        /// </summary>
        private void MenuAnexar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel sm = Master.CadastroConsulta.GridPanel.SelectionModel[0] as RowSelectionModel;
                if (sm.SelectedRows.Count < 1)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid.");
                    return;
                }
                if (sm.SelectedRows.Count > 1)
                {
                    ControlUtils.ShowMessageBox("Selecione apenas uma linha do grid.");
                    return;
                }
                var clienteView = new ClienteVO();
                var cliente = EntityUtils.GetEntityByKeys<ClienteVO>(clienteView, sm.SelectedRecordID);
                if(cliente != null){                    
                    // The function code comes from the menu id in the query string, so operations
                    // are kept apart per menu entry that opened the page.
                    int funcao = ConvertibleUtils.ToInteger(Request.QueryString[QUERY_STRING_MENU_ID]);
                    int tipoOperacao = (int)OperacaoTipoEnum.Incluir;
                    var op = new OperacaoCadastroVO();
                    var operacaoCadastroVO = EntityUtils.GetAll<OperacaoCadastroVO>(op, () => op.TipoOperacao == tipoOperacao, () => op.IdCadastro == ConvertibleUtils.ToDouble(cliente.Id), () => op.Funcao == funcao).FirstOrDefault();
                    // An operation is created only when none matches, so repeated attaches for the
                    // same client and function share one operation.
                    if(operacaoCadastroVO == null)
                        operacaoCadastroVO = OperacaoBusiness.SaveOperacaoUpload(cliente, (int)OperacaoTipoEnum.Incluir, PageUtils.GetEmpresaLogada(Page), PageUtils.GetUsuarioLogado(Page), funcao);
                    // The operation key is encrypted before it is placed in the URL.
                    var url = string.Format("~/Operacoes/Upload/FrmUpload.aspx?cOperacao={0}", EncryptUtils.Encrypt(operacaoCadastroVO.Operacao.PrimaryKey));
                    ControlUtils.ShowTabCadOperacao(Master.CadastroConsulta.TabPanel.ClientID, null, "Anexar Docs e Imagens", Page, url, true);                    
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
        /// Opens the stored-files page for the selected client's upload operation, or shows a
        /// notification when it has none.
        /// </summary>
        private void MenuExibirAnexos_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel sm = Master.CadastroConsulta.GridPanel.SelectionModel[0] as RowSelectionModel;
                if (sm.SelectedRows.Count < 1){
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid.");
                    return;
                }
                if (sm.SelectedRows.Count > 1){
                    ControlUtils.ShowMessageBox("Selecione apenas uma linha do grid.");
                    return;
                }
                var clienteView = new ClienteVO();
                var cliente = EntityUtils.GetEntityByKeys<ClienteVO>(clienteView, sm.SelectedRecordID);
                var idCliente = cliente.Id;

                int funcao = ConvertibleUtils.ToInteger(Request.QueryString[QUERY_STRING_MENU_ID]);
                int tipoOperacao = (int)OperacaoTipoEnum.Incluir;
                var op = new OperacaoCadastroVO();
                // Same filter as in MenuAnexar_DirectClick, so this finds the operation that
                // handler created or reused.
                var operacoesCadastroVO = EntityUtils.GetAll<OperacaoCadastroVO>(op, () => op.TipoOperacao == tipoOperacao, () => op.IdCadastro == ConvertibleUtils.ToDouble(idCliente), () => op.Funcao == funcao);

                // No matching operation means nothing was ever attached for this client and
                // function.
                if (operacoesCadastroVO.Count < 1)
                {
                    ControlUtils.ShowNotificationError("Cliente não contém anexos.");
                    return;
                }

                // The page record is looked up by its path to supply PageId in the URL.
                PageVO pageCarregarArquivo = Repository.Paginas["~/Operacoes/Upload/FrmUploadRetorno.aspx"];
                // Only the first matching operation is used; the tag is the text "cliente " plus
                // the id, encrypted, so a client with Id 42 yields the encrypted form of "cliente
                // 42".
                string url = string.Format("~/Operacoes/Upload/FrmUploadRetorno.aspx?cOperacao={0}&PageId={1}&tag={2}"
                    , EncryptUtils.Encrypt(operacoesCadastroVO[0].Operacao.PrimaryKey)
                    , pageCarregarArquivo.Id,
                    EncryptUtils.Encrypt("cliente " + idCliente));

                ControlUtils.ShowTabCadOperacao(Master.CadastroConsulta.TabPanel.ClientID, null, "Exibir Arquivos", Page, url, true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        #endregion

        #region Grid Operations

        /// <summary>
        /// Sets up the grid filters from the legal-entity client view and adds Bloqueado and
        /// Inativo filters; Inativo is given the value array { false } and a FilterConfig with
        /// IsConsiderOnFilterAll set.
        /// </summary>
        private void PrepareGridFiltersAfterXml()
        {
            var entityInstance = new ClientePessoaJuridicaVW();
            Master.CadastroConsulta.GridPanel.InitFilters(entityInstance);
            Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.IsBloqueado, "Bloqueado");
            Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Inativo, "Inativo", false, new object[] { false }, "Inativo", false, new FilterConfig() { IsConsiderOnFilterAll = true }, false, 0);
        }

        /// <summary>
        /// Handles the grid's row command; the only command this page adds is "infos", so each
        /// click opens the information tab for that row.
        /// </summary>
        private void CadastroConsulta_Command(object sender, DirectEventArgs e)
        {
            string primaryKey = e.ExtraParams["primaryKey"];
            // The widgets page receives the fixed WidgetPageId 200 and the row's primary key,
            // encrypted.
            ControlUtils.LoadTabPage(Master.CadastroConsulta.TabPanel, "infos", "Informações", "~/Sistema/FrmExibirWidgets.aspx",
                QueryStringArray.New(QueryString.New("WidgetPageId", FormaterUtils.FormatInteger(200)),
                                    QueryString.New("PrimaryKey", EncryptUtils.Encrypt(primaryKey))));
        }

        /// <summary>
        /// Preenche o Grid da página atual
        /// </summary>
        /// <param name="args"></param>
        private void PrepareGrid(ConsultaEventArgs args)
        {
            // The view instance is only used inside the lambdas, to name properties for the
            // columns; its values are never read.
            var entityInstance = new ClientePessoaJuridicaVW();
            // A fixed 25-pixel, unsortable, headerless icon column whose renderer casts the value
            // to bool to choose between a red-circle and a blue-circle image.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.IsBloqueado,
                new ColumnMetaData
                {
                    Sortable = false,
                    Header = "",
                    ConfigLabel = "Bloqueado",
                    Fixed = true,
                    Width = 25,
                    Renderer = new ConditionalRenderer(
                        new ImageRenderer() { ImageClass = "css-class-icon-RedCircle", Renderer = new EmptyRenderer() },
                        new ImageRenderer() { ImageClass = "css-class-icon-BlueCircle", Renderer = new EmptyRenderer() },
                        x => (bool)x
                    )
                }
            );
            // Inativo shows a red cross chosen by the same bool cast.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Inativo,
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

        private void AfterPrepareGrid(ConsultaEventArgs args)
        {
            // Runs after the master builds the grid, adding extra columns for the region, route
            // and type descriptions and the info button column.
            var entityInstance = new ClientePessoaJuridicaVW();

            ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => entityInstance.Regiao.Descricao,
                new ColumnMetaData
                {
                    Sortable = false,
                    Header = "Região",
                    Fixed = true,
                    Width = 100
                }
            );

            ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => entityInstance.Rota.Descricao,
                new ColumnMetaData
                {
                    Sortable = false,
                    Header = "Rota",
                    Fixed = true,
                    Width = 100
                }
            );

            ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => entityInstance.Tipo.Descricao,
                new ColumnMetaData
                {
                    Sortable = false,
                    Header = "Tipo",
                    Fixed = true,
                    Width = 100
                }
            );

            // The command column's name "infos" matches the command whose clicks
            // CadastroConsulta_Command turns into the information tab.
            var command = ControlUtils.AddImageCommandColumn((PGridPanel)args.GridPanel, "", "infos", 20);
            ControlUtils.AddImageCommand(command, "css-class-iconPesquisar", "infos");
        }

        private void PrepareGridFilters()
        {
            // Restricts the listing to the logged user's route and/or region when their client
            // preferences require it; both restrictions can apply at once.
            var entityInstance = new ClientePessoaJuridicaVW();
            UsuarioVO usuarioLogado = PageUtils.GetUsuarioLogado(Page);

            if (PreferenciaUsuarioClienteBusiness.IsClienteApenasPorRota(PageUtils.GetEmpresaLogada(Page), usuarioLogado))
            {
                ClienteRotaVO rota = PreferenciaUsuarioClienteBusiness.GetUsuarioRota(PageUtils.GetEmpresaLogada(Page), usuarioLogado);
                // When the preference is set but no route is returned, no route pre-filter is
                // added and the listing is not limited by route.
                if (rota != null) Master.CadastroConsulta.AddPreFilter(() => entityInstance.Rota.Id, rota.Id, true);
            }

            if (PreferenciaUsuarioClienteBusiness.IsClienteApenasPorRegiao(PageUtils.GetEmpresaLogada(Page), usuarioLogado))
            {
                ClienteRegiaoVO region = PreferenciaUsuarioClienteBusiness.GetUsuarioRegiao(PageUtils.GetEmpresaLogada(Page), usuarioLogado);
                // Same rule for region: a null region adds no filter.
                if (region != null)
                {
                    Master.CadastroConsulta.AddPreFilter(() => entityInstance.Regiao.Id, region.Id, true);
                }
            }
        }

        #endregion

        /// <summary>
        /// Hides Page.Master with a typed cast, so the page fails with InvalidCastException if
        /// placed under a master that is not a WMCadastro.
        /// </summary>
        public new WMCadastro Master { get { return (WMCadastro)base.Master; } }
    }
}
