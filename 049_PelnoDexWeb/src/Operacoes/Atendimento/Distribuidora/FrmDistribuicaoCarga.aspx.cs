/*
 * Lists distribution records (DistribuicaoCargaVO) in a grid and adds action menu items that work
 * on the selected row. "New", "Edit" and "Detail" open the operation page in a new tab. "Finalize"
 * validates and saves the record in a transaction. "Print" opens the print page. Page_Load
 * attaches callbacks to GridConsulta so the grid can request its columns (ConsultaFrmLoad), its
 * filters (consulta_PrepareGridFilters) and the selected row's operation (GetOperacaoVO). Every
 * handler reads the current selection from GridConsulta; the TabId sent to opened pages is always
 * the encrypted client ID of the grid's tab panel.
 */
using System;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao.Atendimento.Distribuidora;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Master.Pages.Sistema;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Extension;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Business.Operacoes.Atendimento.Distribuidora;
using PelnoDex.Domain.Enums.Atendimento.Distribuidora;
using PelnoDex.Web.Util;

namespace PelnoDex.Web.Operacoes.Atendimento.Distribuidora
{
    public class FrmDistribuicaoCarga : WPGenerica
    {
        /// <summary>
        /// Grid control whose selection every menu handler reads; its callbacks are attached in
        /// Page_Load on each request.
        /// </summary>
        protected UcConsulta GridConsulta;
		/// <summary>
		/// Handed to the grid panel in Page_Load as its pre-filter holder.
		/// </summary>
		protected PHidden HiddenPreFilters;

		#region Eventos

        /// <summary>
        /// Calls UcGridPanel.SetLockingGridView with the current HTTP context, after the base
        /// pre-init and before any control initialisation.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            UcGridPanel.SetLockingGridView(this.Context);
        }

        /// <summary>
        /// Builds the five action items, each with an ID, text, icon class and a server-side direct
        /// click handler, and adds them to the grid's actions menu. They are created during init so
        /// the controls and their handlers exist when a later direct event is dispatched.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            var menu_editar = new PMenuItem();
            menu_editar.ID = "menuNovaDistribuicao";
            menu_editar.Text = "Nova Distribuição";
            menu_editar.IconCls = "css-class-btnIncluir";
            menu_editar.DirectEvents.Click.Event += menuNovaDistribuicao_DirectClick;
            GridConsulta.AddMenuItemAcoes(menu_editar);

            var menu_Editar_Distribuicao = new PMenuItem();
            menu_Editar_Distribuicao.ID = "menuEditarDistribuicao";
            menu_Editar_Distribuicao.Text = "Editar Distribuicao";
            menu_Editar_Distribuicao.IconCls = "css-class-btnEditar";
            menu_Editar_Distribuicao.DirectEvents.Click.Event += menuEditarDistribuicao_DirectClick;
            GridConsulta.AddMenuItemAcoes(menu_Editar_Distribuicao);

            var menu_finalizar_distribuicao = new PMenuItem();
            menu_finalizar_distribuicao.ID = "menuFinalizarDistribuicao";
            menu_finalizar_distribuicao.Text = "Finalizar Distribuicao";
            menu_finalizar_distribuicao.IconCls = "css-class-confirmar-estoque";
            menu_finalizar_distribuicao.DirectEvents.Click.Event += menuFinalizarDistribuicao_DirectClick;
            GridConsulta.AddMenuItemAcoes(menu_finalizar_distribuicao);

            var menu_Detalhar_Distribuicao = new PMenuItem();
            menu_Detalhar_Distribuicao.ID = "menuDetalharDistribuicao";
            menu_Detalhar_Distribuicao.Text = "Detalhar Distribuicao";
            menu_Detalhar_Distribuicao.IconCls = "css-class-btnDetalhar";
            menu_Detalhar_Distribuicao.DirectEvents.Click.Event += menuDetalharDistribuicao_DirectClick;
            GridConsulta.AddMenuItemAcoes(menu_Detalhar_Distribuicao);

            // Unlike the other four items, this one is a plain Ext.Net MenuItem rather than a
            // PMenuItem.
            var menu_imprimir_Distribuicao = new MenuItem();
            menu_imprimir_Distribuicao.ID = "menuImprimirDistribuicao";
            menu_imprimir_Distribuicao.Text = "Imprimir Distribuicao";
            menu_imprimir_Distribuicao.IconCls = "css-class-icon-print-relatorio";
            menu_imprimir_Distribuicao.DirectEvents.Click.Event += menuImprimirDistribuicao_DirectClick;
            GridConsulta.AddMenuItemAcoes(menu_imprimir_Distribuicao);

		    GridConsulta.SetMenuUpload();
        }

        /// <summary>
        /// Finalises the selected record. The record is loaded inside a transaction and checked
        /// against the rules below; its Data is set to the current time and its Estado to
        /// Finalizada, and only those two fields are saved. The print screen opens once the
        /// transaction call returns. Any exception, including each rule failure, ends in a message
        /// box carrying its text.
        /// </summary>
        private void menuFinalizarDistribuicao_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                var primaryKey = this.GridConsulta.GetSelectedId;
                // An empty selected key stops the handler before any database work.
                if (StringUtils.IsEmpty(primaryKey))
                    throw new Exception("Selecione uma distribuição de carga.");

                // Declared outside the lambda so the record loaded inside the transaction is still
                // available to AbrirTelaImpressao afterwards.
                var distribuicaoCarga = new DistribuicaoCargaVO();
                EntityManagerExtensions.DoTransaction(typeof(PelnoDexEntity), (em) =>
                {
                    // The expression list limits the load to Id, Empresa.Id, Data, Veiculo.Id,
                    // Entregador.Id and Estado, keyed by the selected primary key.
                    distribuicaoCarga = em.GetEntity(distribuicaoCarga, ExpressionList.New(
                    () => distribuicaoCarga.Id,
                    () => distribuicaoCarga.Empresa.Id,
                    () => distribuicaoCarga.Data,
                    () => distribuicaoCarga.Veiculo.Id,
                    () => distribuicaoCarga.Entregador.Id,
                    () => distribuicaoCarga.Estado
                ), DetachedCriteria.NewFromKeys(distribuicaoCarga, primaryKey));

                    // The checks run in this order, so the first failing rule is the one reported.
                    // A finalised or cancelled record is rejected before vehicle, driver and sales
                    // are looked at.
                    if (distribuicaoCarga.Estado == DistribuicaoCargaEstadoEnum.Finalizada)
                        throw new Exception("Esta distribuição de carga já está finalizada.");

                    if (distribuicaoCarga.Estado == DistribuicaoCargaEstadoEnum.Cancelado)
                        throw new Exception("Esta distribuição de carga está cancelada.");

                    // Vehicle and driver must both be set before a record can be finalised.
                    if (distribuicaoCarga.Veiculo == null)
                        throw new Exception("Não é possível finalizar uma distribuição de carga sem veículo.");

                    if (distribuicaoCarga.Entregador == null)
                        throw new Exception("Não é possível finalizar uma distribuição de carga sem entregador.");

                    // Both counts take the same entity manager, so they are read inside this
                    // transaction. A record needs at least one sale and no cancelled sale: for
                    // example, 3 sales with 1 cancelled is rejected.
                    if (DistribuidoraBusiness.GetCountVendas(em, distribuicaoCarga) == 0)
                        throw new Exception("Não é possível finalizar uma distribuição de carga sem vendas.");

                    if (DistribuidoraBusiness.GetCountVendasCanceladas(em, distribuicaoCarga) > 0)
                        throw new Exception("Não é possível finalizar uma distribuição de carga com vendas canceladas.");

                    // The record's date is replaced with the moment of finalisation, not kept from
                    // creation.
                    distribuicaoCarga.Data = System.DateTime.Now;
                    distribuicaoCarga.Estado = DistribuicaoCargaEstadoEnum.Finalizada;

                    em.Save(distribuicaoCarga, () => distribuicaoCarga.Estado, () => distribuicaoCarga.Data);
                });
                // TabId is passed as read from the request, together with the record just saved.
                FrmDistribuicaoCargaOperacao.AbrirTelaImpressao(this, Request["TabId"], distribuicaoCarga);
                ControlUtils.ShowMessageBox("Distribuição de carga finalizada com sucesso.");
                // Runs the script returned by GetDestroyParentControl after the success message.
                ControlUtils.Call(ControlUtils.GetDestroyParentControl());
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Opens the operation page with only the encrypted TabId and no PrimaryKey, so it starts
        /// without an existing record; the tab title is the same one used for editing.
        /// </summary>
        private void menuNovaDistribuicao_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                var qsa = QueryStringArray.New(
                    QueryString.New("TabId", EncryptUtils.Encrypt(this.GridConsulta.TabPanel.ClientID))
                );

                // Page is looked up in Core.Repository.Paginas by its app-relative path, and its
                // Url is used for the tab.
                PageVO fr_page = Core.Repository.Paginas["~/Operacoes/Atendimento/Distribuidora/FrmDistribuicaoCargaOperacao.aspx"];
                ControlUtils.AddTab(this.Page, this.GridConsulta.TabPanel.ClientID, null, "Editar Distribuição de Carga", fr_page.Url, qsa);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }

        }

        /// <summary>
        /// Edits the selected row. SelectedIndex below zero means no row is selected. Only Id,
        /// Empresa.Id and Estado are loaded for the state check, and the operation page receives
        /// the encrypted TabId and PrimaryKey.
        /// </summary>
        private void menuEditarDistribuicao_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel sm = this.GridConsulta.GridPanel.SelectionModel[0] as RowSelectionModel;
                if (sm.SelectedIndex < 0)
                    throw new Exception("É necessário selecionar uma linha do grid!");

                var Distribuidora = new DistribuicaoCargaVO();
                Distribuidora = EntityUtils.GetEntityByCriteria(Distribuidora, ExpressionList.New(
                () => Distribuidora.Id,
                () => Distribuidora.Empresa.Id,
				() => Distribuidora.Estado
                ), DetachedCriteria.NewFromKeys(Distribuidora, sm.SelectedRecordID));

                // Any state other than Aberto, such as Finalizada or Cancelado, blocks editing.
                if (Distribuidora.Estado != DistribuicaoCargaEstadoEnum.Aberto)
                    throw new Exception("Só é possivel editar distribuições com o estado incompleto.");

                var qsa = QueryStringArray.New(
                    QueryString.New("TabId", EncryptUtils.Encrypt(this.GridConsulta.TabPanel.ClientID)),
                    QueryString.New("PrimaryKey", EncryptUtils.Encrypt(sm.SelectedRecordID))
                );

                PageVO fr_page = Core.Repository.Paginas["~/Operacoes/Atendimento/Distribuidora/FrmDistribuicaoCargaOperacao.aspx"];
                ControlUtils.AddTab(this.Page, this.GridConsulta.TabPanel.ClientID, null, "Editar Distribuição de Carga", fr_page.Url, qsa);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Opens the selected row read-only by adding OperacaoTipo=Detalhar to the query string.
        /// There is no state check, so finalised and cancelled records can be viewed. With no
        /// selection it shows a message and returns instead of throwing.
        /// </summary>
        private void menuDetalharDistribuicao_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel sm = this.GridConsulta.GridPanel.SelectionModel[0] as RowSelectionModel;
                if (sm.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                var qsa = QueryStringArray.New(
                    QueryString.New("TabId", EncryptUtils.Encrypt(this.GridConsulta.TabPanel.ClientID)),
                    QueryString.New("PrimaryKey", EncryptUtils.Encrypt(sm.SelectedRecordID)),
                    QueryString.New("OperacaoTipo", EncryptUtils.Encrypt(FormaterUtils.FormatString(OperacaoTipoEnum.Detalhar)))
                );

                PageVO fr_page = Core.Repository.Paginas["~/Operacoes/Atendimento/Distribuidora/FrmDistribuicaoCargaOperacao.aspx"];
                ControlUtils.AddTab(this.Page, this.GridConsulta.TabPanel.ClientID, null, "Detalhar Distribuição de Carga", fr_page.Url, qsa);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Opens the print page for exactly one selected row: a selection of 0 or 2 rows fails
        /// here. Every state except Cancelado can be printed, Aberto included.
        /// </summary>
        private void menuImprimirDistribuicao_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                if (this.GridConsulta.GetSelectedCount != 1)
                    throw new Exception("É necessário selecionar apenas uma linha do grid!");

                var DistribuicaoCarga = new DistribuicaoCargaVO();
                DistribuicaoCarga = this.GridConsulta.GetSelectedEntity<DistribuicaoCargaVO>(ExpressionList.New(
                    () => DistribuicaoCarga.Id,
                    () => DistribuicaoCarga.Empresa.Id
                    , () => DistribuicaoCarga.Estado
                ));
                // GetSelectedEntity can still return null, so the same message is repeated here.
                if (DistribuicaoCarga == null)
                    throw new Exception("É necessário selecionar uma linha do grid!");

                if (DistribuicaoCarga.Estado == DistribuicaoCargaEstadoEnum.Cancelado)
                    throw new Exception("Esta distribuição de carga está cancelada.");

                string url = "~/Operacoes/Impressoes/Distribuidora/FrmDistribuicaoCargaImpressoes.aspx";
                QueryStringArray qs = QueryStringArray.New(QueryString.New("DistribuicaoCargaPrimaryKey", EncryptUtils.Encrypt(DistribuicaoCarga.PrimaryKey)));

                // The page title, the grid's tab panel ID, the print URL and the encrypted key are
                // passed, along with two false flags.
                WMImpressoes.AbrirPaginaImpressoes(this.Page, "Impressões de Distribuição de Carga", this.GridConsulta.TabPanel.ClientID, url, qs, false, false);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }
        #endregion

        #region Eventos WPGenerica

        /// <summary>
        /// Attaches the grid callbacks after the base load, on every request. Errors here go to the
        /// application error display rather than a message box.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                // Master is the typed property declared at the end of the class, so Master.Master
                // is the master page one level above it.
                this.GridConsulta.Master = (System.Web.UI.MasterPage)Master.Master;
                this.GridConsulta.PrepareGrid += ConsultaFrmLoad;
                this.GridConsulta.PrepareGridFilters += consulta_PrepareGridFilters;

                this.GridConsulta.GridPanel.HiddenPreFilters = HiddenPreFilters;
                this.GridConsulta.GetOperacaoVO += GetOperacaoVO;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Supplies the grid with the Operacao of the single selected row, loading only that
        /// property. If no row or more than one row is selected, it shows an error notification and
        /// returns null instead of throwing.
        /// </summary>
        private OperacaoVO GetOperacaoVO()
        {
            try
            {
                RowSelectionModel sm = this.GridConsulta.GridPanel.SelectionModel[0] as RowSelectionModel;
                if (sm.SelectedRows.Count < 1)
                    throw new Exception("É necessário selecionar uma linha do grid!");
                if (sm.SelectedRows.Count > 1)
                    throw new Exception("Selecione apenas uma linha do grid.");

                var DistribuicaoVO = new DistribuicaoCargaVO();
                var DistribuicaoCarga = EntityUtils.GetEntityByCriteria(DistribuicaoVO, ExpressionList.New(
                    () => DistribuicaoVO.Operacao
                ), DetachedCriteria.NewFromKeys(DistribuicaoVO, sm.SelectedRecordID));

                return DistribuicaoCarga.Operacao;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// InitFilters must receive the entity instance before any AddFilter call, because each
        /// filter is an expression on that same instance. The filters are Id, Operacao.Empresa,
        /// Estado and a date range on Data (BetweenDateStart, under "DtCondic"). The per-user
        /// company control is applied after all the filters are added.
        /// </summary>
        private void consulta_PrepareGridFilters()
        {
            #region Definição de filtros

            var instance = new DistribuicaoCargaVO();

            this.GridConsulta.GridPanel.InitFilters(instance);

            GridConsulta.GridPanel.AddFilter(() => instance.Id, "Código");
            GridConsulta.GridPanel.AddFilter(() => instance.Operacao.Empresa, "Empresa", true, null, "Empresa", false, null, true);
            this.GridConsulta.GridPanel.AddFilter(() => instance.Estado, "Estado");
            GridConsulta.GridPanel.AddFilter(() => instance.Data, Veltatec.Data.Framework.Enum.OperatorEnum.BetweenDateStart, "Data", false, null, "DtCondic");

            EmpresaUtils.ControleGridUsuarioPorEmpresa(this.GridConsulta.GridPanel);

            #endregion
        }

        /// <summary>
        /// Configures the search grid: a fresh entity instance, automatic loading, no pagination,
        /// and rows sorted by Id descending, so higher codes come first. It then adds the
        /// attachment, code, company, state and date columns in display order.
        /// </summary>
        private void ConsultaFrmLoad(ConsultaEventArgs args)
        {
            #region Configurando Grid

            DistribuicaoCargaVO entityInstance = new DistribuicaoCargaVO();
            args.GridPanel.SearchConfig.Title = "Distribuição de Carga";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.StorePrimary.AutoLoad = true;
            args.GridPanel.HasPagination = false;
            args.GridPanel.SearchConfig.Order = Veltatec.Data.Framework.SqlCommand.OrderByDesc.NewList(() => entityInstance.Id);

            // Narrow, fixed, unsortable column with no header text. A camera icon is shown when
            // PrimeiroAnexo is not null; otherwise the cell is empty.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PrimeiroAnexo, new ColumnMetaData()
            {
                Sortable = false,
                Header = "",
                ConfigLabel = "Primeiro Anexo",
                Fixed = true,
                Width = 25,
                Renderer = new UI.Rendering.ConditionalRenderer(new UI.Rendering.ImageRenderer() { ImageClass = "css-class-icon-Camera", Renderer = new UI.Rendering.EmptyRenderer() }, new UI.Rendering.EmptyRenderer(), (x) => x != null),
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Código",
                Width = 70,
                Renderer = new UI.Rendering.IntegerRenderer()
            });

            // Shows the company Id of the related Operacao, not Empresa.Id of the record itself.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Operacao.Empresa.Id, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Empresa",
                Width = 70,
                Renderer = new UI.Rendering.IntegerRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Estado, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Estado",
                Width = 150,
                Renderer = new UI.Rendering.EnumRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Data, new ColumnMetaData()
            {
                Width = 150,
                Header = "Data",
                Renderer = new UI.Rendering.DateRenderer()
            });

            // The master page title follows the grid's search title.
            Master.Title = args.GridPanel.SearchConfig.Title;
            #endregion
        }
        #endregion

        #region Propriedades

        /// <summary>
        /// Uses "as", so it is null when the page's master is not a WMGenericDefault.
        /// </summary>
        public WMGenericDefault Master { get { return this.Page.Master as WMGenericDefault; } }
        #endregion
    }
}
