/*
 * Runs the product-group search screen. It points the shared search master at ProdutoGrupoVO, sets
 * the page that edits a selected row, and fills in the grid's filters, columns, order and paging
 * through two master events it subscribes to. When the logged company has document management, it
 * adds two action menu items: one attaches files to the selected group and one lists them. Both
 * menu handlers follow the same path: require exactly one selected row, reload the group by its
 * key, then look up the upload operation stored for that group, menu function and Incluir type
 * before opening a tab.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using Veltatec.Domain;
using Veltatec.Mobile.Coletor.Domain;
using PelnoDex.Domain;
using Ext.Net;
using PelnoDex.Business;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Business.Sistema;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using ColumnMetaData = PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData;
using Image = Ext.Net.Image;
using FastReport;
using FastReport.Web;

namespace PelnoDex.Web.Cadastros.Produto.Tabelas
{
    public partial class FrmCad_ProdutoGrupo : WPCadastro
    {
        #region Propriedades

        /// <summary>
        /// Gives typed access to the search master so the handlers can reach CadastroConsulta. The
        /// cast throws InvalidCastException if a different master type hosts the page.
        /// </summary>
        public new WMCadastro Master
        {
            get { return (WMCadastro) base.Master; }
        }

        #endregion

        #region Eventos de Página

        /// <summary>
        /// In the ASP.NET life cycle, PreInit runs before the master page and controls are built.
        /// The grid view mode is therefore set from the request context before any of them exist,
        /// after the base pre-init has run.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            UcGridPanel.SetLockingGridView(Context);
        }

        /// <summary>
        /// Nothing here checks IsPostBack. The edit URL, both event subscriptions and the menu
        /// items are set up again on every request, postbacks included, on a new page instance each
        /// time.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // Row operations from the search grid open this page. It is
            // FrmCad_ProdutoGrupoOperacao, which binds the group's fields.
            Master.CadastroConsulta.GridPanel.SearchConfig.UrlCadastroOperacao = "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoGrupoOperacao.aspx";
            Master.CadastroConsulta.PrepareGridFiltersAfterXml += PrepareGridFiltersAfterXml;
            Master.CadastroConsulta.AferPrepareGrid += AfterPrepareGrid;

            // The attach and list items are added only when HasGED is true for the logged company.
            // Without it, the screen offers no file actions.
            if (Repository.HasGED(PageUtils.GetEmpresaLogada(Page)))
            {
                PMenuItem menuAnexar = new PMenuItem();
                menuAnexar.ID = "menuAnexar";
                menuAnexar.Text = "Anexar Docs e Imagens";
                menuAnexar.IconCls = "css-class-icon-anexar";
                menuAnexar.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuAnexar_DirectClick);
                Master.CadastroConsulta.AddMenuItemAcoes(menuAnexar);

                PMenuItem menuExibirAnexos = new PMenuItem();
                menuExibirAnexos.ID = "menuExibirAnexos";
                menuExibirAnexos.Text = "Exibir Arquivos";
                menuExibirAnexos.IconCls = "css-class-icon-exibir-anexo";
                menuExibirAnexos.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuExibirAnexos_DirectClick);
                Master.CadastroConsulta.AddMenuItemAcoes(menuExibirAnexos);
            }
        }

        /// <summary>
        /// Opens the upload tab for the one selected group. It reuses the first upload operation
        /// already stored for this group, menu function and Incluir type. It creates one through
        /// SaveOperacaoUpload only when none exists, so repeated clicks attach to the same
        /// operation. Any exception, including the one thrown for a null id, is shown as an
        /// application error.
        /// </summary>
        private void menuAnexar_DirectClick(Object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel sm = Master.CadastroConsulta.GridPanel.SelectionModel[0] as RowSelectionModel;
                // Exactly one selected row is required. Zero rows, or two or more, show a message
                // and return before any lookup.
                if (sm.SelectedRows.Count < 1)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }
                else if (sm.SelectedRows.Count > 1)
                {
                    ControlUtils.ShowMessageBox("Selecione apenas uma linha do grid.");
                    return;
                }

                String selectedId = Master.CadastroConsulta.GetSelectedId;
                if (selectedId == null)
                    throw new Exception("É necessário selecionar um produto.");

                ProdutoGrupoVO produtoGrupoVO = new ProdutoGrupoVO();
                // Loads the group by the selected key, fetching only its Id column. The id used
                // afterwards comes from the loaded entity, not from the raw grid string.
                produtoGrupoVO = EntityUtils.GetEntityByCriteria<ProdutoGrupoVO>(produtoGrupoVO, ExpressionList.New(() => produtoGrupoVO.Id),
                                                                                        DetachedCriteria.NewFromKeys<ProdutoGrupoVO>(produtoGrupoVO, selectedId));

                selectedId = produtoGrupoVO.Id.ToString();

                // The menu id from the query string becomes the function number, so one group has
                // a separate upload operation per menu entry. Example: menu id 57 and group 12
                // look for Funcao 57, IdCadastro 12.0 and the Incluir type value.
                Int32 funcao = ConvertibleUtils.ToInteger(Request.QueryString[WPCadastro.QUERY_STRING_MENU_ID]);
                Int32 tipoOperacao = ConvertibleUtils.ToInteger(OperacaoTipoEnum.Incluir);
                OperacaoCadastroVO operacaoCadastroVOTatual = new OperacaoCadastroVO();
                OperacaoCadastroVO operacaoCadastroVO = EntityUtils.GetAll<OperacaoCadastroVO>(operacaoCadastroVOTatual,
                                                                                               () => operacaoCadastroVOTatual.TipoOperacao == tipoOperacao,
                                                                                               () => operacaoCadastroVOTatual.IdCadastro == ConvertibleUtils.ToDouble(selectedId),
                                                                                               () => operacaoCadastroVOTatual.Funcao == funcao).FirstOrDefault();

                // A newly created operation takes the place of a found one, so the URL below is
                // built the same way in both cases.
                if (operacaoCadastroVO == null)
                {
                    operacaoCadastroVO = OperacaoBusiness.SaveOperacaoUpload(produtoGrupoVO, 
                                                                             ConvertibleUtils.ToInteger(OperacaoTipoEnum.Incluir), 
                                                                             PageUtils.GetEmpresaLogada(Page), 
                                                                             PageUtils.GetUsuarioLogado(Page), 
                                                                             funcao);
                }

                // The operation's primary key travels encrypted in cOperacao. The page opens as a
                // tab in the master's tab panel, titled like the menu item.
                String url = String.Format("~/Operacoes/Upload/FrmUpload.aspx?cOperacao={0}", EncryptUtils.Encrypt(operacaoCadastroVO.Operacao.PrimaryKey));
                ControlUtils.ShowTabCadOperacao(Master.CadastroConsulta.TabPanel.ClientID, null, "Anexar Docs e Imagens", this.Page, url, true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Opens the file list for the one selected group. Unlike attaching, it never creates an
        /// operation. With no match for the group, menu function and Incluir type, it shows a
        /// notification and stops; with several matches, it uses the first.
        /// </summary>
        private void menuExibirAnexos_DirectClick(Object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel sm = Master.CadastroConsulta.GridPanel.SelectionModel[0] as RowSelectionModel;
                if (sm.SelectedRows.Count < 1)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }
                else if (sm.SelectedRows.Count > 1)
                {
                    ControlUtils.ShowMessageBox("Selecione apenas uma linha do grid.");
                    return;
                }

                String selectedId = Master.CadastroConsulta.GetSelectedId;
                if (selectedId == null)
                    throw new Exception("É necessário selecionar um produto.");

                ProdutoGrupoVO produtoGrupoVO = new ProdutoGrupoVO();
                produtoGrupoVO = EntityUtils.GetEntityByCriteria<ProdutoGrupoVO>(produtoGrupoVO, ExpressionList.New(() => produtoGrupoVO.Id),
                                                                                        DetachedCriteria.NewFromKeys<ProdutoGrupoVO>(produtoGrupoVO, selectedId));

                selectedId = produtoGrupoVO.Id.ToString();

                if (selectedId != null)
                {
                    Int32 funcao = ConvertibleUtils.ToInteger(Request.QueryString[WPCadastro.QUERY_STRING_MENU_ID]);
                    Int32 tipoOperacao = ConvertibleUtils.ToInteger(OperacaoTipoEnum.Incluir);
                    OperacaoCadastroVO operacaoCadastroVOTatual = new OperacaoCadastroVO();
                    IList<OperacaoCadastroVO> operacaoCadastroVOLista = EntityUtils.GetAll<OperacaoCadastroVO>(operacaoCadastroVOTatual,
                                                                                                                () => operacaoCadastroVOTatual.TipoOperacao == tipoOperacao,
                                                                                                                () => operacaoCadastroVOTatual.IdCadastro == ConvertibleUtils.ToDouble(selectedId),
                                                                                                                () => operacaoCadastroVOTatual.Funcao == funcao);

                    if (operacaoCadastroVOLista.Count < 1)
                    {
                        ControlUtils.ShowNotificationError("O produto não contém anexos");
                        return;
                    }

                    // PageId is the list page's id from the page repository. The tag is the word
                    // grupo plus the id, so group 12 sends the encrypted text "grupo 12".
                    PageVO pagina = Repository.Paginas["~/Operacoes/Upload/FrmUploadRetorno.aspx"];
                    String url = string.Format("~/Operacoes/Upload/FrmUploadRetorno.aspx?cOperacao={0}&PageId={1}&tag={2}", EncryptUtils.Encrypt(operacaoCadastroVOLista[0].Operacao.PrimaryKey), pagina.Id, EncryptUtils.Encrypt("grupo " + selectedId));

                    ControlUtils.ShowTabCadOperacao(Master.CadastroConsulta.TabPanel.ClientID, null, "Exibir Arquivos", this.Page, url, true);
                }
                else
                {
                    ControlUtils.ShowMessageBox("Grupo selecionado não encontrado!");
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Builds the search filters when the master raises its event. InitFilters gets a fresh
        /// group instance, and the lambdas on that instance only name properties, so it carries no
        /// data. Code and Descrição are always offered. The gourmet filter appears only with the
        /// Restaurante module, the same test used for the gourmet column.
        /// </summary>
        private void PrepareGridFiltersAfterXml()
        {
            try
            {
                ProdutoGrupoVO produtoGrupo = new ProdutoGrupoVO();
                Master.CadastroConsulta.GridPanel.InitFilters(produtoGrupo);

                Master.CadastroConsulta.GridPanel.AddFilter(() => produtoGrupo.Id, "Código", true);
                Master.CadastroConsulta.GridPanel.AddFilter(() => produtoGrupo.Descricao, "Descrição", true);
                if (ModuloBusiness.HasModulo(PageUtils.GetEmpresaLogada(Page), "Restaurante"))
                    Master.CadastroConsulta.GridPanel.AddFilter(() => produtoGrupo.IsGourmet, "Gorumet?", false);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Configures the result grid when the master prepares it: page title on the outer master,
        /// order by Id, entity instance and type, paging and columns. Columns appear in the order
        /// they are added.
        /// </summary>
        private void AfterPrepareGrid(ConsultaEventArgs args)
        {
            try
            {
                ProdutoGrupoVO produtoGrupo = new ProdutoGrupoVO();

                Master.Master.Title = "Consulta de Grupos de Produtos";

                args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => produtoGrupo.Id);
                args.GridPanel.SearchConfig.EntityInstance = produtoGrupo;
                args.GridPanel.EntityType = produtoGrupo.GetType();
                // With 100 rows a page, 250 groups show as pages of 100, 100 and 50.
                args.GridPanel.HasPagination = true;
                args.GridPanel.PageSize = 100;

                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => produtoGrupo.Id, new ColumnMetaData { Header = "Código", Width = 100, Renderer = new IntegerRenderer() });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => produtoGrupo.Descricao, new ColumnMetaData { Header = "Descrição", Width = 350, Renderer = new TextRenderer() });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => produtoGrupo.Comissao, new ColumnMetaData { Header = "Comissão", Width = 130, Renderer = new DecimalFlexRenderer() });
                // The gourmet column renders a green check from the value read as Boolean. It is
                // added under the same module test as its filter.
                if (ModuloBusiness.HasModulo(PageUtils.GetEmpresaLogada(Page), "Restaurante"))
                    ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => produtoGrupo.IsGourmet, new ColumnMetaData { Header = "Gourmet?", Width = 80, Renderer = RendererUtils.GreenCheck(x => (Boolean)x) });
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        #endregion Eventos de Página
    }
}
