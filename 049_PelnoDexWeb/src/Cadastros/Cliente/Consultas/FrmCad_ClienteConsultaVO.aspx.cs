/*
 * Runs the client search as its own page on the WMCadastro master. Page_Load lets the base page
 * load first, then hooks PrepareGridFilters to the grid's not-postback filter event and replaces
 * the include, edit and detail menu actions. The include menu gets a three-option confirmation
 * script built from two MenuOperacao calls. Edit and detail call MenuOperacao on the server, which
 * passes the selected or new client to CadastroUtils to reach the physical or legal person form.
 */
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Business.Preferencias.Usuario.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Web.Gui.Controls;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Utils;
using System;

namespace PelnoDex.Web.Cadastros.Cliente.Consultas
{
    public class FrmCad_ClienteConsultaVO : WPCadastro
    {
        /// <summary>
        /// Casts base.Master on every access; a master page of any other type makes the cast throw
        /// InvalidCastException.
        /// </summary>
        public new WMCadastro Master
        {
            get { return (WMCadastro)base.Master; }
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            Master.CadastroConsulta.PrepareGridFiltersNotPostBack += PrepareGridFilters;

            Master.CadastroConsulta.ClearMenuEvents();

            // Assigned with =, which replaces any script already on the include menu with the
            // confirmation built now, at page load.
            Master.CadastroConsulta.MenuIncluir.Listeners.Click.Handler = MenuIncluirListener_Click();

            // Runs on the server at click time; the string MenuOperacao returns is ignored here.
            Master.CadastroConsulta.MenuEditar.DirectEvents.Click.Event += (s, ev) => MenuOperacao(OperacaoTipoEnum.Editar);

            Master.CadastroConsulta.MenuDetalhar.DirectEvents.Click.Event += (s, ev) => MenuOperacao(OperacaoTipoEnum.Detalhar);
        }

        private string MenuIncluirListener_Click()
        {
            return MessageUtils.ConfirmThreeOptions("Incluir Cliente",
                "Deseja incluir cliente pessoa física ou pessoa jurídica?",
                new string[] { MenuOperacao(OperacaoTipoEnum.Incluir, "F", true), 
                               MenuOperacao(OperacaoTipoEnum.Incluir, "J", true) },
                new string[] { "Pessoa Física", "Pessoa Jurídica", "Cancelar" });
        }

        /// <summary>
        /// Returns the CadastroUtils result. On any exception, such as edit or detail with no
        /// selected row, it shows a notification and returns null. For Incluir the fresh ClienteVW
        /// is passed together with tipoPessoaFornecedor as TipoPessoa.
        /// </summary>
        private string MenuOperacao(OperacaoTipoEnum operacao, string tipoPessoaFornecedor = null, bool isScript = false)
        {
            string result;

            try
            {
                ClienteVW cliente = new ClienteVW();

                if ((operacao == OperacaoTipoEnum.Editar) || (operacao == OperacaoTipoEnum.Detalhar))
                {
                    // Loads the selected row together with Pessoa.TipoPessoa; the lambda only
                    // names that member path from the local cliente.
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
                    Page = this.Page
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
        /// Adds route, region and active-only pre-filters in that order. The expressions are rooted
        /// on a ClienteVO, and the company comes from the page. Route and region apply only when
        /// the user preference asks for them. A missing route or region shows a message, destroys
        /// the parent control and returns, so no later filter is added.
        /// </summary>
        private void PrepareGridFilters()
        {
            ClienteVO dummyCliente = new ClienteVO();
            UsuarioVO usuario = PageUtils.GetUsuarioLogado(this.Page);

            if (PreferenciaUsuarioClienteBusiness.IsClienteApenasPorRota(PageUtils.GetEmpresaLogada(Page), usuario))
            {
                ClienteRotaVO rota = PreferenciaUsuarioClienteBusiness.GetUsuarioRota(PageUtils.GetEmpresaLogada(Page), usuario);

                if (rota == null)
                {
                    ControlUtils.ShowMessageBox("Rota de cliente inválida para este usuário.");
                    ControlUtils.Call(ControlUtils.GetDestroyParentControl());

                    return;
                }

                Master.CadastroConsulta.AddPreFilter(() => dummyCliente.Rota.Id, rota.Id);
            }

            if (PreferenciaUsuarioClienteBusiness.IsClienteApenasPorRegiao(PageUtils.GetEmpresaLogada(Page), usuario))
            {
                ClienteRegiaoVO regiao = PreferenciaUsuarioClienteBusiness.GetUsuarioRegiao(PageUtils.GetEmpresaLogada(Page), usuario);

                if (regiao == null)
                {
                    ControlUtils.ShowMessageBox("Região de cliente inválida para este usuário.");
                    ControlUtils.Call(ControlUtils.GetDestroyParentControl());

                    return;
                }

                Master.CadastroConsulta.AddPreFilter(() => dummyCliente.Regiao.Id, regiao.Id);
            }

            // Reached only when no route or region check returned early, so inactive clients are
            // excluded.
            Master.CadastroConsulta.AddPreFilter(() => dummyCliente.Inativo, false);
        }
    }
}
