/*
 * Lists GNRE guides in the `consulta` grid and opens the GNRE operation form in a tab for
 * including, editing or viewing a guide. OnInit adds the three action menu items with their click
 * handlers. Page_Load subscribes three handlers to `consulta`: one builds the columns and sort
 * order, one builds the filters, and one turns the selected row into its `OperacaoVO`. The edit
 * and view handlers pass the selected record's encrypted ID in the query string. Any error is
 * shown in a message box or an application error instead of being rethrown.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using Ext.Net;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Gnre;
using PelnoDex.Core;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Gnre
{
    public partial class FrmGnreGuia : Gui.Web.Pages.WPGenerica
    {
        /// <summary>
        /// Hides the base `Master` with a typed cast. ConsultaFrmLoad uses it to set the page
        /// title, and Page_Load passes its own master on to `consulta`.
        /// </summary>
        public new Gui.Master.Pages.WMGenericDefault Master => (Gui.Master.Pages.WMGenericDefault)base.Master;

        /// <summary>
        /// The menu items are built and wired on every request, during init. Dynamically added
        /// controls need this so that their direct click events can still be matched to the
        /// handlers.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);


            MenuItem menuLancarGnre = new();
            menuLancarGnre.ID = "menuLancarGnre";
            menuLancarGnre.Text = "Incluir";
            menuLancarGnre.IconCls = "css-class-btnIncluir";
            menuLancarGnre.DirectEvents.Click.Event += menuLancarGnre_DirectClick;
            consulta.AddMenuItemAcoes(menuLancarGnre);



            // Editar and Detalhar both act on the grid's current selection and open the same
            // target form as Incluir.
            MenuItem _btnEditar = new();
            _btnEditar.ID = "btnEditar";
            _btnEditar.Text = "Editar";
            _btnEditar.IconCls = "css-class-btnEditar";
            _btnEditar.DirectEvents.Click.Event += menuEditar_DirectClick;
            consulta.AddMenuItemAcoes(_btnEditar);

            MenuItem _btnDetalhar = new();
            _btnDetalhar.ID = "btnDetalhar";
            _btnDetalhar.Text = "Detalhar";
            _btnDetalhar.IconCls = "css-class-btnDetalhar";
            _btnDetalhar.DirectEvents.Click.Event += menuDetalhar_DirectClick;
            consulta.AddMenuItemAcoes(_btnDetalhar);

            consulta.SetMenuUpload();

        }


        /// <summary>
        /// `consulta` calls this through the delegate set in Page_Load. It needs exactly one
        /// selected row and returns the `Operacao` of the matching GNRE guide. With zero or several
        /// selected rows, a failed lookup or any other exception, it shows the message and returns
        /// null.
        /// </summary>
        private OperacaoVO GetOperacaoVO()
        {
            try
            {
                // The `as` cast gives null if the first selection model isn't a RowSelectionModel.
                // The next line then throws, and the catch below reports it.
                var selModel = consulta.GridPanel.SelectionModel[0] as RowSelectionModel;
                if (selModel.SelectedRows.Count < 1)
                {
                    throw new Exception("É necessário selecionar uma linha do grid!");
                }

                if (selModel.SelectedRows.Count > 1)
                {
                    throw new Exception("Selecione apenas uma linha do grid.");
                }

                GnreGuiaVO entityVO = new GnreGuiaVO();
                // Loads the guide whose keys come from the selected record ID. `Operacao` is named
                // in the expression list so that the property can be read right after.
                GnreGuiaVO currentGnre = EntityUtils.GetEntityByCriteria<GnreGuiaVO>(entityVO, ExpressionList.New(() => entityVO.Operacao), DetachedCriteria.NewFromKeys<GnreGuiaVO>(entityVO, selModel.SelectedRecordID));
                OperacaoVO operacaoVO = currentGnre.Operacao;
                return operacaoVO;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
                return null;
            }

        }

        /// <summary>
        /// Opens the operation form with no query string, so no existing record key reaches it.
        /// </summary>
        private void menuLancarGnre_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                var page = Repository.Paginas["~/Operacoes/NotaFiscal/Gnre/FrmGnreGuiaOperacao.aspx"];

                ControlUtils.ShowTabCadOperacao(
                consulta.TabPanel.ClientID,
                                   null,
                                   "Lançar Gnre",
                                   this.Page,
                                   page.Url,
                                   true);
            }
            catch (Exception)
            {
                // The caught exception is dropped, and the user sees only this fixed text.
                PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowApplicationError("Não foi possível chamar tela de lançamento de Gnre");
            }
        }

        private void menuEditar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                var selModel = consulta.GridPanel.SelectionModel[0] as RowSelectionModel;

                // A negative SelectedIndex means nothing is selected. Only that case is checked
                // here; a multiple selection isn't rejected as it is in GetOperacaoVO.
                if (selModel.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                var page = Repository.Paginas["~/Operacoes/NotaFiscal/Gnre/FrmGnreGuiaOperacao.aspx"];

                // The selected record ID is encrypted before it goes into the `PrimaryKey` query
                // parameter, from which the target form gets the record to edit.
                ControlUtils.ShowTabCadOperacao(
                consulta.TabPanel.ClientID,
                                       null,
                                          "Editar GNRE",
                                          this.Page,
                                          string.Format("{0}?PrimaryKey={1}", page.Url, Veltatec.Base.Utils.EncryptUtils.Encrypt(selModel.SelectedRecordID)),
                                          true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        private void menuDetalhar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                var selModel = consulta.GridPanel.SelectionModel[0] as RowSelectionModel;

                // Same check as in the edit handler. This call also passes an explicit null second
                // argument.
                if (selModel.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!", null);

                    return;
                }

                var page = Repository.Paginas["~/Operacoes/NotaFiscal/Gnre/FrmGnreGuiaOperacao.aspx"];

                // The URL matches the edit handler's plus `Detalhar=1`. That flag and the tab
                // title are the only differences between the two tabs.
                ControlUtils.ShowTabCadOperacao(
                    consulta.TabPanel.ClientID,
                                       null,
                                       "Detalhar GNRE",
                                       this.Page,
                                       string.Format("{0}?PrimaryKey={1}&Detalhar=1", page.Url, Veltatec.Base.Utils.EncryptUtils.Encrypt(selModel.SelectedRecordID)),
                                       true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// The base load runs first, then `consulta` gets its master and the three handlers. A
        /// failure here is shown as an application error, and the page keeps rendering.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                // `consulta` receives the outer master, the master of this page's own master.
                consulta.Master = (System.Web.UI.MasterPage)this.Master.Master;
                consulta.PrepareGrid += ConsultaFrmLoad;
                consulta.PrepareGridFilters += consulta_PrepareGridFilter;
                consulta.GetOperacaoVO += GetOperacaoVO;

            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Runs when `consulta` prepares its filters. InitFilters is called first with the same
        /// instance that the filter lambdas point at. Then Empresa (with its extra options set) and
        /// Código are added, before the company-based grid control is applied.
        /// </summary>
        private void consulta_PrepareGridFilter()
        {
            GnreGuiaVO entityInstance = new GnreGuiaVO();

            //init filters
            consulta.GridPanel.InitFilters(entityInstance);

            //add filters
            consulta.GridPanel.AddFilter(() => entityInstance.Empresa, "Empresa", true, null, "Empresa", false, null, true);
            consulta.GridPanel.AddFilter(() => entityInstance.Id, "Código", true, null, null, false, null, false);
            Web.Util.EmpresaUtils.ControleGridUsuarioPorEmpresa(consulta.GridPanel);

        }

        /// <summary>
        /// Runs when `consulta` prepares the grid. It sets the entity, turns pagination off, sorts
        /// by Id descending, adds the columns in display order and copies the title to the master.
        /// With ids 3, 7 and 5, the rows come out as 7, 5, 3. The first column is 25 wide, fixed
        /// and unsortable. It shows a camera icon when `PrimeiroAnexo` is not null and nothing
        /// otherwise.
        /// </summary>
        private void ConsultaFrmLoad(ConsultaEventArgs args)
        {
            GnreGuiaVO entityInstance = new GnreGuiaVO();
            args.GridPanel.SearchConfig.Title = "GNRE" ;

            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.HasPagination = false;
            args.GridPanel.SearchConfig.Order = OrderByDesc.NewList(() => entityInstance.Id);

              //add columns
            ControlUtils.AddColumn(
                args.GridPanel.SearchConfig,
                () => entityInstance.PrimeiroAnexo,
                new ColumnMetaData
                {
                    Sortable = false,
                    Header = "",
                    Fixed = true,
                    Width = 25,
                    Renderer = new ConditionalRenderer(
                            new ImageRenderer
                            {
                                ImageClass = "css-class-icon-Camera",
                                Renderer = new EmptyRenderer()
                            },
                            new EmptyRenderer(),
                            x => x != null
                        )
                });

            // Shows the company's Id as an integer, not a company name.
            ControlUtils.AddColumn(
                args.GridPanel.SearchConfig,
                () => entityInstance.Empresa.Id,
                new ColumnMetaData
                {
                    Alignment = Alignment.Left,
                    Sortable = true,
                    Header = "Empresa",
                    Width = 15,
                    Renderer = new IntegerRenderer()
                });

            // Código is rendered as text even though it is the same Id used for sorting.
            ControlUtils.AddColumn(
                args.GridPanel.SearchConfig,
                () => entityInstance.Id,
                new ColumnMetaData
                {
                    Sortable = true,
                    Header = "Código",
                    Width = 15,
                    Renderer = new TextRenderer()
                });

            ControlUtils.AddColumn(
                args.GridPanel.SearchConfig,
                () => entityInstance.CodAutenticacao,
                new ColumnMetaData
                {
                    Sortable = true,
                    Header = "Cód Autenticação",
                    Width = 15,
                    Renderer = new TextRenderer()
                });

            // ValorTotal uses the double renderer, so the value is shown as a number.
            ControlUtils.AddColumn(
                args.GridPanel.SearchConfig,
                () => entityInstance.ValorTotal,
                new ColumnMetaData
                {
                    Sortable = true,
                    Header = "Valor Total",
                    Width = 15,
                    Renderer = new DoubleRenderer()
                });

            // The due date and the payment date both use the date renderer.
            ControlUtils.AddColumn(
                args.GridPanel.SearchConfig,
                () => entityInstance.DataVencimento,
                new ColumnMetaData
                {
                    Sortable = true,
                    Header = "Data Vencimento",
                    Width = 15,
                    Renderer = new DateRenderer()
                });

            ControlUtils.AddColumn(
                args.GridPanel.SearchConfig,
                () => entityInstance.DataPagamento,
                new ColumnMetaData
                {
                    Sortable = true,
                    Header = "Data Pagamento",
                    Width = 15,
                    Renderer = new DateRenderer()
                });

            ControlUtils.AddColumn(
                args.GridPanel.SearchConfig,
                () => entityInstance.Observacao,
                new ColumnMetaData
                {
                    Sortable = true,
                    Header = "Observações",
                    Width = 15,
                    Renderer = new TextRenderer()
                });
            // Set last, so the master shows the "GNRE" title assigned above.
            Master.Title = args.GridPanel.SearchConfig.Title;

        }


    }
}
