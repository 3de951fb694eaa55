/*
 * Client search page. On every load it attaches handlers to the master page's search component,
 * because event subscriptions do not carry over between requests: grid columns, user filter
 * fields, fixed pre-filters, a row command that opens an info tab, and the include, edit and
 * detail menus. Pre-filters always keep only active clients. Depending on the user's preferences
 * they also restrict to the user's route and/or region. Include asks the user to choose individual
 * or company. Edit and detail read the selected grid row. All three hand off to CadastroUtils,
 * which picks the matching operation page.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Business.Preferencias.Usuario.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Web.Gui.Controls;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using System;

namespace PelnoDex.Web.Cadastros.Cliente.Consultas
{
    public class FrmCad_ClienteConsulta : WPCadastro
    {
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // Grid columns, ordering and pagination are set in AfterPrepareGrid. The editable
            // filter fields are set in PrepareGridFiltersAfterXml and the fixed pre-filters in
            // PrepareGridFilters.
            this.Master.CadastroConsulta.AferPrepareGrid += new ConsultaEventHandler(this.AfterPrepareGrid);
            this.Master.CadastroConsulta.PrepareGridFiltersAfterXml += new System.Action(this.PrepareGridFiltersAfterXml);
            this.Master.CadastroConsulta.PrepareGridFiltersNotPostBack += new System.Action(this.PrepareGridFilters);
            // The row command handler reads ExtraParams["primaryKey"], so the parameter added on
            // the next line must stay. In Raw mode the client sends the value of the JavaScript
            // expression record.data.primaryKey, not the literal text.
            this.Master.CadastroConsulta.GridPanel.DirectEvents.Command.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(this.CadastroConsulta_Command);
            this.Master.CadastroConsulta.GridPanel.DirectEvents.Command.ExtraParams.Add(new Ext.Net.Parameter("primaryKey", "record.data.primaryKey", Ext.Net.ParameterMode.Raw));
            // Menu events are cleared before the include, edit and detail handlers below are
            // attached. Moving this call after them would drop those handlers.
            this.Master.CadastroConsulta.ClearMenuEvents();
            // This URL points at the individual-person page. Include, edit and detail instead
            // choose between the individual and company pages in MenuOperacao.
            this.Master.CadastroConsulta.GridPanel.SearchConfig.UrlCadastroOperacao = "~/Cadastros/Cliente/FrmCad_ClientePessoaFisicaOperacao.aspx";
            // Include gets a client-side listener script built once here, so its confirmation
            // dialog opens without a server round trip. Edit and detail use direct events because
            // the server must read the selected row.
            this.Master.CadastroConsulta.MenuIncluir.Listeners.Click.Handler = this.MenuIncluir_Listener();
            this.Master.CadastroConsulta.MenuEditar.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(this.MenuEditar_Click);
            this.Master.CadastroConsulta.MenuDetalhar.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(this.MenuDetalhar_Click);
        }

        /// <summary>
        /// Método onde será chamado a janelas de pessoa física e jurídica do cliente
        /// Para assim escolher qual das duas será utilizada para fazer as operações do cliente
        /// </summary>
        /// <returns>Retorna um script para disparar no botão da interface</returns>
        private string MenuIncluir_Listener()
        {  
            // The first array holds one script per choice, built with isScript set for person type
            // "F" and then "J". Its order matches the first two labels; "Cancelar" has no script.
            return MessageUtils.ConfirmThreeOptions("Incluir Cliente", "Deseja incluir cliente pessoa física ou pessoa jurídica?",
                new string[] { MenuOperacao(OperacaoTipoEnum.Incluir, "F", true), MenuOperacao(OperacaoTipoEnum.Incluir, "J", true) }, new string[] { "Pessoa Física", "Pessoa Jurídica", "Cancelar" });
        }

        /// <summary>
        /// Builds the operation for include, edit or detail. For include the entity is a new, empty
        /// ClienteVW and the person type comes from tipoPessoaFornecedor. For edit and detail the
        /// entity is the selected row. Any failure, including no row selected, is shown as an error
        /// notification and the method returns null.
        /// </summary>
        private string MenuOperacao(OperacaoTipoEnum operacao, string tipoPessoaFornecedor = null, bool isScript = false)
        {
            try
            {
                ClienteVW cliente = new ClienteVW();

                if (operacao == OperacaoTipoEnum.Editar || operacao == OperacaoTipoEnum.Detalhar)
                {
                    // The expression list names Pessoa.TipoPessoa as a field to load with the
                    // selected row, so CadastroUtils can pick the individual or company page.
                    cliente = this.Master.CadastroConsulta.GridPanel.GetSelectedEntity<ClienteVW>(ExpressionList.New(
                              () => cliente.Pessoa.TipoPessoa));

                    // A null result means no row is selected. The throw goes to the catch below,
                    // which shows this message to the user.
                    if (cliente == null)
                    {
                        throw new Exception("É necessário selecionar uma linha do grid!");
                    }
                }

                // Both the individual and company URLs, plus empty VOs of each kind, are passed so
                // CadastroUtils can choose either. The grid and tab panel client IDs let the
                // resulting operation refer back to this page's controls.
                return CadastroUtils.MenuOperacaoPessoaFisicaJuridica(new OperacaoPessoaFisicaJuridicaArgs
                {
                    OperacaoTipo = operacao,
                    Entity = cliente,
                    EntityFisica = new ClientePessoaFisicaVO(),
                    EntityJuridica = new ClientePessoaJuridicaVO(),
                    UrlFisica = "~/Cadastros/Cliente/FrmCad_ClientePessoaFisicaOperacao.aspx",
                    UrlJuridica = "~/Cadastros/Cliente/FrmCad_ClientePessoaJuridicaOperacao.aspx",
                    Pessoa = ((ClienteVO)cliente).Pessoa,
                    TipoPessoa = tipoPessoaFornecedor,
                    GridPanelId = this.Master.CadastroConsulta.GridPanel.ClientID,
                    TabPanelId = this.Master.CadastroConsulta.TabPanel.ClientID,
                    Page = this.Page

                }, isScript);
            }
            catch (Exception ex)
            {
                // The edit and detail handlers discard the return value, so for them the
                // notification is the only visible effect.
                ControlUtils.ShowNotificationError(ex);
                return null;
            }

        }


        /// <summary>
        /// Adds fixed filters the user cannot edit. The route and region checks are independent, so
        /// both can apply. Example: a user limited to route 5 with no region preference gets
        /// Rota.Id = 5 and Inativo = false.
        /// </summary>
        private void PrepareGridFilters()
        {
            ClienteVW entityInstance = new ClienteVW();
            var usuario = PageUtils.GetUsuarioLogado(this.Page);

            if (PreferenciaUsuarioClienteBusiness.IsClienteApenasPorRota(PageUtils.GetEmpresaLogada(Page), usuario))
            {
                var rota = PreferenciaUsuarioClienteBusiness.GetUsuarioRota(PageUtils.GetEmpresaLogada(Page), usuario);

                // The preference is on but the user has no route. The message is shown, the parent
                // control is destroyed, and the early return also skips the Inativo filter below.
                if (rota == null)
                {
                   ControlUtils.ShowMessageBox("Rota de cliente inválida para este usuário.");
                   ControlUtils.Call(ControlUtils.GetDestroyParentControl(""));
                   return;
                }

                this.Master.CadastroConsulta.AddPreFilter(() => entityInstance.Rota.Id, rota.Id);

            }      


            if (PreferenciaUsuarioClienteBusiness.IsClienteApenasPorRegiao(PageUtils.GetEmpresaLogada(Page), usuario))
            {
                var regiao = PreferenciaUsuarioClienteBusiness.GetUsuarioRegiao(PageUtils.GetEmpresaLogada(Page), usuario);

                // The same early exit applies as for a missing route. Any route filter already
                // added stays in place.
                if (regiao == null)
                {
                    ControlUtils.ShowMessageBox("Região de cliente inválida para este usuário.");
                    ControlUtils.Call(ControlUtils.GetDestroyParentControl(""));
                    return;
                }

                this.Master.CadastroConsulta.AddPreFilter(() => entityInstance.Regiao.Id, regiao.Id);

            }

            // Added last, so it runs only when neither check above returned early.
            this.Master.CadastroConsulta.AddPreFilter(() => entityInstance.Inativo, false);
        }

       


        /// <summary>
        /// Defines the filter fields offered to the user. InitFilters must run on the ClienteVW
        /// instance before any AddFilter. Cidade and Fone differ from the others by a false third
        /// argument.
        /// </summary>
        private void PrepareGridFiltersAfterXml()
        {
            ClienteVW entityInstance = new ClienteVW();

            this.Master.CadastroConsulta.GridPanel.InitFilters(entityInstance);
            this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Pessoa.Id, "Código");
            this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Pessoa.NomeRazao, "Nome/Razão");
            this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Pessoa.ApelidoFantasia, "Apelido/Fantasia");
            this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Pessoa.CpfCnpj, "CPF/CNPJ");            
            this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Endereco.Municipio.Nome, "Cidade", false);
            this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Fone.Fone, "Fone", false);
        }       

        /// <summary>
        /// Handles the grid's row command by loading FrmExibirWidgets into the "infos" tab. It
        /// passes this page's id, formatted as an integer, and the row's primary key, encrypted
        /// with EncryptUtils.
        /// </summary>
        private void CadastroConsulta_Command(Object sender, Ext.Net.DirectEventArgs e)
        {

            string primaryKey = e.ExtraParams["primaryKey"];

            ControlUtils.LoadTabPage(this.Master.CadastroConsulta.TabPanel, "infos", "Informações", "~/Sistema/FrmExibirWidgets.aspx", QueryStringArray.New(QueryString.New("WidgetPageId", FormaterUtils.FormatInteger(this.PageId)),
                                                                                                                                                                      QueryString.New("PrimaryKey", EncryptUtils.Encrypt(primaryKey))));
                                                                                                                                                                     
         }

        /// <summary>
        /// Configures the grid. Rows are ordered by Pessoa.NomeRazao and paginated. Any exception
        /// is reported through ShowApplicationError instead of propagating.
        /// </summary>
        private void AfterPrepareGrid(ConsultaEventArgs args)
        {
            try
            {
                ClienteVW entityInstance = new ClienteVW();

                this.Master.Master.Title = "Consulta de Clientes";
                args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Pessoa.NomeRazao);
                args.GridPanel.SearchConfig.EntityInstance = entityInstance;
                args.GridPanel.EntityType = entityInstance.GetType();
                args.GridPanel.HasPagination = true;

                // Adds a status column that is icon-only, fixed, 25 wide and not sortable. The
                // IsBloqueado value is cast to bool to choose between the red-circle and
                // blue-circle image classes.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.IsBloqueado, new ColumnMetaData() 
                                                                                                                    { 
                                                                                                                        Sortable = false,
                                                                                                                        Header = "",
                                                                                                                        Fixed = true,
                                                                                                                        Width = 25,
                                                                                                                        Renderer = new ConditionalRenderer(new ImageRenderer() { ImageClass = "css-class-icon-RedCircle", Renderer = new EmptyRenderer() },
                                                                                                                                                           new ImageRenderer() { ImageClass = "css-class-icon-BlueCircle", Renderer = new EmptyRenderer() },
                                                                                                                                                           x => ((bool)x))                                                                                                                        
                                                                                                                    });
                

                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id, new ColumnMetaData() { Header = "Código", Width = 10 });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Pessoa.Id, new ColumnMetaData() { Header = "Pessoa", Width = 10 });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Pessoa.ApelidoFantasia, new ColumnMetaData() { Header = "Apelido/Fantasia", Width = 30 });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Pessoa.NomeRazao, new ColumnMetaData() { Header = "Nome/Razão", Width = 30 });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Pessoa.CpfCnpj, new ColumnMetaData() { Header = "CPF/CNPJ", Width = 20 });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Pessoa.RgIe, new ColumnMetaData() { Header = "RG/IE", Width = 20 });                          
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Endereco.Municipio.Nome, new ColumnMetaData() { Header = "Cidade", Width = 20 });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Fone.Fone, new ColumnMetaData() { Header = "Fone", Width = 20 });
                
                // This image command column uses the command name "infos", the same id as the tab
                // that CadastroConsulta_Command loads when the icon is clicked.
                var col = ControlUtils.AddImageCommandColumn((PGridPanel)args.GridPanel, "", "infos");
                ControlUtils.AddImageCommand(col, "css-class-iconPesquisar", "infos");

            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Casts the page's master to WMCadastro, which exposes CadastroConsulta. The cast throws
        /// InvalidCastException if the page uses a different master.
        /// </summary>
        public WMCadastro Master
        {
            get { return (WMCadastro)base.Master; }

        }

        /// <summary>
        /// The return value is not needed here. MenuOperacao works in non-script mode and reports
        /// its own errors.
        /// </summary>
        private void MenuEditar_Click(Object s, Ext.Net.DirectEventArgs ev)
        {
            MenuOperacao(OperacaoTipoEnum.Editar);
        }

        private void MenuDetalhar_Click(Object s, Ext.Net.DirectEventArgs ev)
        {
            MenuOperacao(OperacaoTipoEnum.Detalhar);
        }
    }
}
