/*
 * Builds the search page for comanda printers on top of a shared consultation grid. Page_Load
 * points the grid at the edit page, hooks the filter and grid-preparation callbacks, and wires
 * delete behind a yes/no confirmation. It also adds a "Produtos" action and, only for users with
 * an access row for menu 408, a "Configurar Serviço" action. The grid callbacks define the
 * filters, columns, ordering and paging over ImpressoraComandaVO. Delete runs as a client-callable
 * direct method and is refused while products are still linked to the printer.
 */
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Sistema.Usuario;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Utils;
using System;
using Veltatec.Base.Utils;
using Ext.Net;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using System.Web.UI;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Domain.Entities.Sistema;

namespace PelnoDex.Web.Cadastros.Atendimento
{
    public class FrmCad_ImpressoraComanda : WPCadastro
    {
        /// <summary>
        /// Holds the TabId query-string value read in Page_Load; the service action uses it to
        /// address the parent tab panel.
        /// </summary>
        public string TabPanelId { get; set; }
        protected override void Page_Load(Object sender, EventArgs e) {

            // Runs the base page setup before any consultation controls are configured.
            base.Page_Load(sender, e);

            Master.CadastroConsulta.GridPanel.SearchConfig.UrlCadastroOperacao = "~/Cadastros/Atendimento/FrmCad_ImpressoraComandaOperacao.aspx";
            // The grid raises these callbacks while it prepares, so filters and columns are
            // defined here instead of at load time.
            Master.CadastroConsulta.PrepareGridFiltersAfterXml += PrepareGridFiltersAfterXml;
            Master.CadastroConsulta.AferPrepareGrid += this.AfterPrepareGrid;
            ((MenuItem)Master.CadastroConsulta.MenuExcluir).Listeners.Click.Handler = MessageUtils
                .ConfirmYesNoConfigure("Atenção", "Deseja realmente excluir a impressora?", menuExcluir_Click);

            //////Processos
            PMenuItem menuImpressoraProduto =  new PMenuItem() { 
                ID = "menuImpressoraProduto",
                Text = "Produtos"
                ,
                IconCls = "css-class-btnEditar"
            };
            ((MenuItem)menuImpressoraProduto).DirectEvents.Click.Event += menuImpressoraProduto_Click;
            // The item is added to the grid's actions menu; the button only works after a grid row
            // is selected.
            Master.CadastroConsulta.AddMenuItemAcoes(menuImpressoraProduto);

            var usuario = PageUtils.GetUsuarioLogado(this.Page);
            // The instance serves as a template for the lambda expressions and is replaced by the
            // lookup result, loading only the menu Id.
            UsuarioAcessoMenuVO usuarioAcessoServico = new UsuarioAcessoMenuVO();
            //Eliminação dos processos que não são do seu acesso permitido
            usuarioAcessoServico = EntityUtils.GetEntityByCriteria<UsuarioAcessoMenuVO>(usuarioAcessoServico, ExpressionList.New(() => usuarioAcessoServico.Menu.Id), DetachedCriteria.New(() => usuarioAcessoServico.Menu.Id == 408, () => usuarioAcessoServico.Usuario.Id == usuario.Id));
            // A null result means the user has no access row for menu 408, so the service action
            // is not offered.
            if (usuarioAcessoServico != null)
            {



                PMenuItem menuConfigurarServico = new PMenuItem()
                {
                    ID = "menuConfigurarServiço",
                    Text = "Configurar Serviço"
                    ,
                    IconCls = "css-class-btnEditar"
                };
                ((MenuItem)menuConfigurarServico).DirectEvents.Click.Event += menuConfigurarServico_DirectClick;
                Master.CadastroConsulta.AddMenuItemAcoes(menuConfigurarServico);
            }

            // Without TabId, the service tab is addressed with an empty key in the parent lookup.
            this.TabPanelId = Request.QueryString["TabId"];
            
        }

        /// <summary>
        /// The confirmation dialog passes the user's yes/no answer as value through this registered
        /// namespace.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Cadastros.Atendimento", ShowMask = true)]
        public void menuExcluir_Click(bool value) {
            
            try {
                // Answering "no" leaves everything untouched.
                if (!value) { return; }
                var impressora = new ImpressoraComandaVO();
                // Only the Id of the selected row is loaded, which is all the count and delete
                // need.
                var impressoraComanda = Master.CadastroConsulta.GetSelectedEntity<ImpressoraComandaVO>(ExpressionList.New(() => impressora.Id));
                if(impressoraComanda == null)
                {
                    throw new Exception("É necessário selecionar uma linha do grid.");
                }
                var impressoraComandaProdutoVO = new ImpressoraComandaProdutoVO();
                // Counts the product links for this printer. For example, with 2 linked products
                // the count is 2, the exception below is raised, and nothing is deleted.
                int countImpressoraProduto = EntityUtils.GetCountValue(impressoraComandaProdutoVO, DetachedCriteria.New(() => impressoraComandaProdutoVO.ImpressoraComanda.Id == impressoraComanda.Id));
                if(countImpressoraProduto != 0)
                {
                    throw new Exception("Não é possível excluir uma impressoa com produtos vinculados.");
                }                
                EntityUtils.DeleteSingleOperation(impressoraComanda);
                ControlUtils.ShowNotification("Impressora Excluida com sucesso.", Icon.Accept, 3500);
                // Reloads the grid so the deleted row disappears.
                Master.CadastroConsulta.ReloadGrid();
            } catch (Exception ex) {
                // Validation messages and data errors both reach the user as error notifications.
                ControlUtils.ShowNotificationError(ex);
            }
        }

        private void menuConfigurarServico_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                string url = ControlUtils.ResolveUrl(this.Page, "~/Operacoes/Servicos/Comanda/FrmImpressaoComandaAutomatico.aspx");
                // JavaScriptStringEncode with quotes turns a TabId of tab1 into parent["tab1"], so
                // odd characters cannot break the script.
                ControlUtils.Call(ControlUtils.AddTab("parent[" + System.Web.HttpUtility.JavaScriptStringEncode(TabPanelId, true) + "]", "Serviço de Impressão de Comanda", "Serviço de Impressão de Comanda", url));
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        private void menuImpressoraProduto_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // Null when no row is selected, which stops the action with a message.
                string idSelecionado = Master.CadastroConsulta.GetSelectedId;
                if (idSelecionado == null)
                {
                    throw new Exception("É necessário selecionar uma linha do grid.");
                }
                PMenuItem menu = (PMenuItem)sender;
                // The key is encrypted before it is placed in client script as PrimaryKey.
                var idEncrypt = Veltatec.Base.Utils.EncryptUtils.Encrypt(idSelecionado);
                // Tab id is menu ID plus title, e.g. "menuImpressoraProdutoImpressora Comanda -
                // Produtos", and the title fills {2} twice.
                var js = String.Format("addTabById('{0}', '{1}{2}', '{2}', '{3}', true, false, {4});",
                    Master.CadastroConsulta.TabPanel.ClientID, 
                    menu.ID, "Impressora Comanda - Produtos", "FrmCad_ImpressoraComandaProduto.aspx", "{ PrimaryKey:'" + idEncrypt + "' }");
                ControlUtils.Call(js);

            }
            catch (Exception ex) { ControlUtils.ShowApplicationError(ex.Message); }
        }

        void PrepareGridFiltersAfterXml() {
            try {
                var instance = new ImpressoraComandaVO();

                // Filters are initialised against the entity before individual fields are added.
                Master.CadastroConsulta.GridPanel.InitFilters(instance, false, false, false);
                
                // Code, description and path are the only filterable fields.
                Master.CadastroConsulta.GridPanel.AddFilter(() => instance.Id, "Código", true);
                Master.CadastroConsulta.GridPanel.AddFilter(() => instance.Descricao, "Descrição", true);
                Master.CadastroConsulta.GridPanel.AddFilter(() => instance.Caminho, "Caminho", true);

            } catch (Exception ex) {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        

        private void AfterPrepareGrid(ConsultaEventArgs args) {
            try {
                var instance = new ImpressoraComandaVO();
                
                Master.Master.Title = "Consulta de Impressoras de Comanda";
                // Rows are listed ordered by Id.
                args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => instance.Id);
                args.GridPanel.SearchConfig.EntityInstance = instance;
                args.GridPanel.EntityType = instance.GetType();
                args.GridPanel.HasPagination = true;
                // The grid pages at 100 rows, so larger result sets need navigation.
                args.GridPanel.PageSize = 100;
                // Widths are 20, 50 and 50 for code, description and path.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => instance.Id, new ColumnMetaData { Header = "Código", Width = 20 });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => instance.Descricao, new ColumnMetaData { Header = "Descrição", Width = 50 });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => instance.Caminho, new ColumnMetaData { Header = "Caminho", Width = 50 });

            } catch (Exception ex) {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Hides the base Master with the typed WMCadastro so CadastroConsulta is reachable without
        /// casts.
        /// </summary>
        public new WMCadastro Master {
            get { return (WMCadastro)base.Master; }
        }
    }
}
