/*
 * Sets up the client search screen on a shared registration master. PageLoadLogic hooks this
 * class's handlers onto Master.CadastroConsulta, which then calls back to build the grid columns
 * and sort order, to add fixed pre-filters and user filters, and to react to row commands and menu
 * clicks. AfterPrepareGrid adds an "infos" image command. Clicking it reaches
 * CadastroConsulta_Command with the row's primaryKey, which opens a widgets tab. The include, edit
 * and detail menus all go through MenuOperacao, which hands the operation, the client entity and
 * the two form URLs to CadastroUtils.MenuOperacaoPessoaFisicaJuridica.
 */
using System.Web;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Business.Preferencias.Usuario.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Web.Consultas;
using PelnoDex.Web.Gui.Controls;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using System;
using System.Linq.Expressions;

namespace PelnoDex.Web.Cadastros.Cliente.Consultas
{
    public class ConsultaPadrao_ClienteConsulta : ConsultaCadastroPadrao
    {
        public ConsultaPadrao_ClienteConsulta(WPCadastro page, Gui.Master.Pages.WMCadastro master)
            : base(page, master)
        { }

        /// <summary>
        /// Only registers handlers; each one takes effect when CadastroConsulta raises the matching
        /// event.
        /// </summary>
        public override void PageLoadLogic()
        {
            Master.CadastroConsulta.AferPrepareGrid += AfterPrepareGrid;

            Master.CadastroConsulta.PrepareGridFiltersAfterXml += PrepareGridFiltersAfterXml;

            Master.CadastroConsulta.PrepareGridFilters += PrepareGridFilters;

            Master.CadastroConsulta.GridPanel.DirectEvents.Command.Event += CadastroConsulta_Command;

            // Raw mode sends record.data.primaryKey as a client expression, so the value is the
            // clicked row's key. CadastroConsulta_Command reads it under the same "primaryKey"
            // name, so both strings must match.
            Master.CadastroConsulta.GridPanel.DirectEvents.Command.ExtraParams.Add(new Ext.Net.Parameter("primaryKey", "record.data.primaryKey", Ext.Net.ParameterMode.Raw));

            // Called before the menu handlers below are attached, so whatever it clears cannot
            // remove them.
            Master.CadastroConsulta.ClearMenuEvents();

            // Listeners hold client-side script. MenuIncluirListener_Click runs now, at page load,
            // and the script text it returns is appended to the handler, so the include dialog is
            // built before any click.
            Master.CadastroConsulta.MenuIncluir.Listeners.Click.Handler += MenuIncluirListener_Click();

            // Edit and detail are direct events that run on the server at click time. The returned
            // string is discarded, and any failure is shown as a notification inside MenuOperacao.
            Master.CadastroConsulta.MenuEditar.DirectEvents.Click.Event += (s, e) => MenuOperacao(OperacaoTipoEnum.Editar, null, false);

            Master.CadastroConsulta.MenuDetalhar.DirectEvents.Click.Event += (s, e) => MenuOperacao(OperacaoTipoEnum.Detalhar, null, false);
        }

        /// <summary>
        /// Builds a confirmation script with three labels. MenuOperacao is called twice with
        /// isScript true to get the include scripts for "F" and "J", and those two scripts fill the
        /// options array.
        /// </summary>
        private string MenuIncluirListener_Click()
        {
            return MessageUtils.ConfirmThreeOptions("Incluir Cliente",
                "Deseja incluir cliente pessoa física ou pessoa jurídica?",
                new string[] { MenuOperacao(OperacaoTipoEnum.Incluir, "F", true), 
                               MenuOperacao(OperacaoTipoEnum.Incluir, "J", true) },
                new string[] { "Pessoa Física", "Pessoa Jurídica", "Cancelar" });
        }

        /// <summary>
        /// Returns whatever CadastroUtils produces for the operation. If anything throws, it shows
        /// a notification and returns null; this includes edit or detail chosen with no grid row
        /// selected. For Incluir the client stays a fresh ClienteVW and tipoPessoaFornecedor is
        /// passed on as TipoPessoa. For Editar and Detalhar the selected row replaces it.
        /// </summary>
        private string MenuOperacao(OperacaoTipoEnum operacao, string tipoPessoaFornecedor = null, bool isScript = false)
        {
            string result;

            try
            {
                ClienteVW cliente = new ClienteVW();

                if ((operacao == OperacaoTipoEnum.Editar) || (operacao == OperacaoTipoEnum.Detalhar))
                {
                    // The expression list asks for Pessoa.TipoPessoa along with the selected row;
                    // the lambda uses the local cliente only as the root of that member path.
                    cliente = Master.CadastroConsulta.GridPanel.GetSelectedEntity<ClienteVW>(ExpressionList.New(() => cliente.Pessoa.TipoPessoa));

                    if (cliente == null)
                        throw new Exception("É necessário selecionar uma linha do grid!");
                }

                result = CadastroUtils.MenuOperacaoPessoaFisicaJuridica(new OperacaoPessoaFisicaJuridicaArgs()
                {
                    OperacaoTipo = operacao,
                    Entity = cliente,
                    EntityFisica = new ClientePessoaFisicaVO(),
                    EntityJuridica = new ClientePessoaJuridicaVO(),
                    UrlFisica = "~/Cadastros/Cliente/FrmCad_ClientePessoaFisicaOperacao.aspx",
                    UrlJuridica = "~/Cadastros/Cliente/FrmCad_ClientePessoaJuridicaOperacao.aspx",
                    Pessoa = cliente.Pessoa,
                    TipoPessoa = tipoPessoaFornecedor,
                    GridPanelId = Master.CadastroConsulta.GridPanel.ClientID,
                    TabPanelId = Master.CadastroConsulta.TabPanel.ClientID,
                    Page = Page
                }, isScript);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);

                result = null;
            }

            return result;
        }

        /// <summary>
        /// Adds fixed pre-filters in order: route, then region, then active-only. Route and region
        /// apply only when the user preference for the logged-in company says so. A missing route
        /// or region shows a message, destroys the parent control and returns at once, so later
        /// filters, including Inativo = false, are not added.
        /// </summary>
        private void PrepareGridFilters()
        {
            // Used only as the root of the member expressions passed to AddPreFilter.
            ClienteVW dummyCliente = new ClienteVW();
            UsuarioVO usuario = PageUtils.GetUsuarioLogado(Page);
            
            // Each of the four preference calls reads the company from the current HTTP session.
            if (PreferenciaUsuarioClienteBusiness.IsClienteApenasPorRota(PageUtils.GetEmpresaLogada(HttpContext.Current.Session), usuario))
            {
                ClienteRotaVO rota = PreferenciaUsuarioClienteBusiness.GetUsuarioRota(PageUtils.GetEmpresaLogada(HttpContext.Current.Session), usuario);

                if (rota == null)
                {
                    ControlUtils.ShowMessageBox("Rota de cliente inválida para este usuário.");
                    ControlUtils.Call(ControlUtils.GetDestroyParentControl());

                    return;
                }

                Master.CadastroConsulta.AddPreFilter(() => dummyCliente.Rota.Id, rota.Id);
            }

            if (PreferenciaUsuarioClienteBusiness.IsClienteApenasPorRegiao(PageUtils.GetEmpresaLogada(HttpContext.Current.Session), usuario))
            {
                ClienteRegiaoVO regiao = PreferenciaUsuarioClienteBusiness.GetUsuarioRegiao(PageUtils.GetEmpresaLogada(HttpContext.Current.Session), usuario);

                if (regiao == null)
                {
                    ControlUtils.ShowMessageBox("Região de cliente inválida para este usuário.");
                    ControlUtils.Call(ControlUtils.GetDestroyParentControl());

                    return;
                }

                Master.CadastroConsulta.AddPreFilter(() => dummyCliente.Regiao.Id, regiao.Id);
            }

            // Applied whenever neither check returned early, so inactive clients are excluded.
            Master.CadastroConsulta.AddPreFilter(() => dummyCliente.Inativo, false);
        }

        /// <summary>
        /// Resets the user filters with InitFilters on a fresh ClienteVW, then adds four filters
        /// over Pessoa fields, each under the given label.
        /// </summary>
        private void PrepareGridFiltersAfterXml()
        {
            ClienteVW dummyCliente = new ClienteVW();

            Master.CadastroConsulta.GridPanel.InitFilters(dummyCliente, false, false, false);

            Master.CadastroConsulta.GridPanel.AddFilter(() => dummyCliente.Pessoa.Id, "Código");
            Master.CadastroConsulta.GridPanel.AddFilter(() => dummyCliente.Pessoa.NomeRazao, "Nome/Razão");
            Master.CadastroConsulta.GridPanel.AddFilter(() => dummyCliente.Pessoa.ApelidoFantasia, "Apelido/Fantasia");
            Master.CadastroConsulta.GridPanel.AddFilter(() => dummyCliente.Pessoa.CpfCnpj, "CPF/CNPJ");
        }

        /// <summary>
        /// Opens the "infos" tab with FrmExibirWidgets for this page id. The row key goes into the
        /// query string encrypted, not as the raw value read from the extra params.
        /// </summary>
        private void CadastroConsulta_Command(object sender, Ext.Net.DirectEventArgs e)
        {
            string primaryKey = e.ExtraParams["primaryKey"];

            ControlUtils.LoadTabPage(
                Master.CadastroConsulta.TabPanel,
                "infos",
                "Informações",
                "~/Sistema/FrmExibirWidgets.aspx",
                QueryStringArray.New(
                    Web.UI.Entity.Controls.Utils.QueryString.New("WidgetPageId", FormaterUtils.FormatInteger(Page.PageId)),
                    Web.UI.Entity.Controls.Utils.QueryString.New("PrimaryKey", EncryptUtils.Encrypt(primaryKey))
                )
            );
        }

        /// <summary>
        /// Sets the title, the default sort by Pessoa.NomeRazao, paging and the column set. Any
        /// exception is shown as an application error with its message, and the grid keeps whatever
        /// was set before the failure.
        /// </summary>
        private void AfterPrepareGrid(UI.Entity.Controls.Grids.Delegates.Arguments.ConsultaEventArgs args)
        {
            try
            {
                ClienteVW dummyClienteVW = new ClienteVW();

                Master.Master.Title = "Consulta de Clientes";

                args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => dummyClienteVW.Pessoa.NomeRazao);
                // EntityInstance and EntityType both come from the same ClienteVW, so the search
                // and the column expressions refer to one type.
                args.GridPanel.SearchConfig.EntityInstance = dummyClienteVW;

                args.GridPanel.EntityType = dummyClienteVW.GetType();
                args.GridPanel.HasPagination = true;

                // Fixed 25-wide status column with an empty header and sorting off.
                // ConditionalRenderer picks between a red and a blue circle icon by casting the
                // IsBloqueado value to bool.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => dummyClienteVW.IsBloqueado, new ColumnMetaData()
                {
                    Sortable = false,
                    Header = "",
                    Fixed = true,
                    Width = 25,
                    Renderer = new ConditionalRenderer(
                                new ImageRenderer { ImageClass = "css-class-icon-RedCircle", Renderer = new EmptyRenderer() },
                                new ImageRenderer { ImageClass = "css-class-icon-BlueCircle", Renderer = new EmptyRenderer() },
                                x => (bool)x)
                });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => dummyClienteVW.Id, new ColumnMetaData { Header = "Código", Width = 10 });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => dummyClienteVW.Pessoa.Id, new ColumnMetaData { Header = "Pessoa", Width = 10 });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => dummyClienteVW.Pessoa.ApelidoFantasia, new ColumnMetaData { Header = "Apelido/Fantasia", Width = 30 });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => dummyClienteVW.Pessoa.NomeRazao, new ColumnMetaData { Header = "Nome/Razão", Width = 30 });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => dummyClienteVW.Pessoa.CpfCnpj, new ColumnMetaData { Header = "CPF/CNPJ", Width = 20 });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => dummyClienteVW.Pessoa.RgIe, new ColumnMetaData { Header = "RG/IE", Width = 20 });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => dummyClienteVW.Endereco.Municipio.Nome, new ColumnMetaData { Header = "Cidade", Width = 20 });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => dummyClienteVW.Fone.Fone, new ColumnMetaData { Header = "Fone", Width = 20 });

                // The command column and its search icon both use "infos".
                // CadastroConsulta_Command handles every grid command without checking that name.
                var colCommand = ControlUtils.AddImageCommandColumn(args.GridPanel, "", "infos");

                ControlUtils.AddImageCommand(colCommand, "css-class-iconPesquisar", "infos");
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }
    }
}
