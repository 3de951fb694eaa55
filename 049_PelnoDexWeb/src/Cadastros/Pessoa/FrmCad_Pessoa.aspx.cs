/*
 * Drives a people lookup screen hosted in the CadastroConsulta panel of the WMCadastro master.
 * Page_Load turns off the panel's operations and hooks two callbacks that the panel calls while
 * building its grid. PrepareGridFiltersAfterXml defines the filter fields, and AfterPrepareGrid
 * sets the entity type, ordering, paging and columns, all over PessoaVO. OnInit adds an Editar
 * action whose click handler takes the single selected person and finds the first role record
 * linked to it: client or supplier, individual or company, or seller. It then opens that record's
 * edit page in a tab, with GetCadastroUrl packing the target entity, key, operation and the ids of
 * the calling grid, tab panel and page into the query string.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.Fornecedor.Views;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using System;

namespace PelnoDex.Web.Cadastros.Pessoa
{
    public class FrmCad_Pessoa : WPCadastro
    {
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            // Runs in PreInit with the current HTTP context, after the base page's own PreInit
            // work and before any control is initialized.
            UcGridPanel.SetLockingGridView(this.Context);
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Recreated on every request, not only the first, so the menu item and its server
            // click handler exist when the Ext.Net direct event posts back.
            PMenuItem item = new PMenuItem()
            {
                ID = "menuEditar",
                Text = "Editar",
                IconCls = "css-class-btnEditar"
            };

            item.DirectEvents.Click.Event += menuEditar_DirectClick;
            // Placed in the actions menu of the consultation panel supplied by the master page.
            this.Master.CadastroConsulta.AddMenuItemAcoes(item);
        }

        private void menuEditar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                // Only the first selection model of the grid is read. The checks below require
                // exactly one selected row: zero rows or three rows both stop with a message and
                // open nothing.
                var selectionModel = this.Master.CadastroConsulta.GridPanel.SelectionModel[0] as RowSelectionModel;

                if (selectionModel.SelectedRows.Count < 1)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!", null);
                    return;
                }
                else if (selectionModel.SelectedRows.Count > 1)
                {
                    ControlUtils.ShowMessageBox("Selecione apenas uma linha do grid.", null);
                    return;
                }

                // Loads only the Id of the PessoaVO whose key matches the selected record id; that
                // Id is the join value for every role lookup below.
                PessoaVO pesssoaVO = new PessoaVO();
                PessoaVO pessoa = EntityUtils.GetEntityByCriteria<PessoaVO>(pesssoaVO,
                        ExpressionList.New(() => pesssoaVO.Id),
                        DetachedCriteria.NewFromKeys(pesssoaVO, selectionModel.SelectedRecordID));

                {
                    // The role lookups run in a fixed order: client PF, client PJ, supplier PF,
                    // supplier PJ, seller. The first one that finds a record linked to this person
                    // opens its edit tab and returns, so a person who is both client and supplier
                    // opens as client. Reaching the seller case costs six queries, counting the
                    // person lookup.
                    ClientePessoaFisicaVW clientePessoaFisicaVW = new ClientePessoaFisicaVW();
                    ClientePessoaFisicaVW cliente = EntityUtils.GetEntityByCriteria<ClientePessoaFisicaVW>(clientePessoaFisicaVW,
                        ExpressionList.New(() => clientePessoaFisicaVW.Id),
                        DetachedCriteria.New(() => clientePessoaFisicaVW.PessoaFisica.Pessoa.Id == pessoa.Id));
                    if (cliente != null)
                    {
                        // Type name and primary key are encrypted here, before GetCadastroUrl,
                        // which puts them in the query string as given.
                        String url = GetCadastroUrl(
                        "~/Cadastros/Cliente/FrmCad_ClientePessoaFisicaOperacao.aspx",
                        EncryptUtils.Encrypt(cliente.GetType().FullName),
                        EncryptUtils.Encrypt(cliente.PrimaryKey),
                        OperacaoTipoEnum.Editar,
                        this.Master.CadastroConsulta.GridPanel.ClientID,
                        this.Master.CadastroConsulta.TabPanel.ClientID,
                        ((WPGenerica)this.Page).PageId);

                        // The tab id is always tabCadOperacao_1, the same for every role; the tab
                        // title carries the role and the found record's Id.
                        ControlUtils.ShowTabCadOperacao(Master.CadastroConsulta.TabPanel.ClientID, "tabCadOperacao_" + 1, "Edição Cliente PF - " + cliente.Id, this.Page, url, true);
                        return;
                    }
                }

                {
                    // Same pattern as the individual client case, but joined through
                    // PessoaJuridica and opening the company client form.
                    ClientePessoaJuridicaVW clientePessoaJuridicaVW = new ClientePessoaJuridicaVW();
                    ClientePessoaJuridicaVW cliente = EntityUtils.GetEntityByCriteria<ClientePessoaJuridicaVW>(clientePessoaJuridicaVW,
                        ExpressionList.New(() => clientePessoaJuridicaVW.Id),
                        DetachedCriteria.New(() => clientePessoaJuridicaVW.PessoaJuridica.Pessoa.Id == pessoa.Id));
                    if (cliente != null)
                    {
                        String url = GetCadastroUrl(
                        "~/Cadastros/Cliente/FrmCad_ClientePessoaJuridicaOperacao.aspx",
                        EncryptUtils.Encrypt(cliente.GetType().FullName),
                        EncryptUtils.Encrypt(cliente.PrimaryKey),
                        OperacaoTipoEnum.Editar,
                        this.Master.CadastroConsulta.GridPanel.ClientID,
                        this.Master.CadastroConsulta.TabPanel.ClientID,
                        ((WPGenerica)this.Page).PageId);

                        ControlUtils.ShowTabCadOperacao(Master.CadastroConsulta.TabPanel.ClientID, "tabCadOperacao_" + 1, "Edição Cliente PJ - " + cliente.Id, this.Page, url, true);
                        return;
                    }
                }

                {
                    // Supplier lookups follow the same pattern and are reached only when the
                    // person is not a client of either kind.
                    FornecedorPessoaFisicaVW fornecedorPessoaFisicaVW = new FornecedorPessoaFisicaVW();
                    FornecedorPessoaFisicaVW fornecedorPessoaFisica = EntityUtils.GetEntityByCriteria<FornecedorPessoaFisicaVW>(fornecedorPessoaFisicaVW,
                        ExpressionList.New(() => fornecedorPessoaFisicaVW.Id),
                        DetachedCriteria.New(() => fornecedorPessoaFisicaVW.PessoaFisica.Pessoa.Id == pessoa.Id));
                    if (fornecedorPessoaFisica != null)
                    {
                        String url = GetCadastroUrl(
                        "~/Cadastros/Fornecedor/FrmCad_FornecedorPessoaFisicaOperacao.aspx",
                        EncryptUtils.Encrypt(fornecedorPessoaFisica.GetType().FullName),
                        EncryptUtils.Encrypt(fornecedorPessoaFisica.PrimaryKey),
                        OperacaoTipoEnum.Editar,
                        this.Master.CadastroConsulta.GridPanel.ClientID,
                        this.Master.CadastroConsulta.TabPanel.ClientID,
                        ((WPGenerica)this.Page).PageId);

                        ControlUtils.ShowTabCadOperacao(Master.CadastroConsulta.TabPanel.ClientID, "tabCadOperacao_" + 1, "Edição Fornecedor PF - " + fornecedorPessoaFisica.Id, this.Page, url, true);
                        return;
                    }
                }

                {
                    FornecedorPessoaJuridicaVW fornecedorPessoaJuridicaVW = new FornecedorPessoaJuridicaVW();
                    FornecedorPessoaJuridicaVW fornecedor = EntityUtils.GetEntityByCriteria<FornecedorPessoaJuridicaVW>(fornecedorPessoaJuridicaVW,
                        ExpressionList.New(() => fornecedorPessoaJuridicaVW.Id),
                        DetachedCriteria.New(() => fornecedorPessoaJuridicaVW.PessoaJuridica.Pessoa.Id == pessoa.Id));
                    if (fornecedor != null)
                    {
                        String url = GetCadastroUrl(
                        "~/Cadastros/Fornecedor/FrmCad_fornecedorPessoaJuridicaOperacao.aspx",
                        EncryptUtils.Encrypt(fornecedor.GetType().FullName),
                        EncryptUtils.Encrypt(fornecedor.PrimaryKey),
                        OperacaoTipoEnum.Editar,
                        this.Master.CadastroConsulta.GridPanel.ClientID,
                        this.Master.CadastroConsulta.TabPanel.ClientID,
                        ((WPGenerica)this.Page).PageId);

                        ControlUtils.ShowTabCadOperacao(Master.CadastroConsulta.TabPanel.ClientID, "tabCadOperacao_" + 1, "Edição Fornecedor PJ - " + fornecedor.Id, this.Page, url, true);
                        return;
                    }
                }

                {
                    // Seller is matched through PessoaFisica only. If no role matches, the method
                    // ends with no message and no tab opens.
                    VendedorVO vendedorVO = new VendedorVO();
                    VendedorVO vendedor = EntityUtils.GetEntityByCriteria<VendedorVO>(vendedorVO,
                        ExpressionList.New(() => vendedorVO.Id),
                        DetachedCriteria.New(() => vendedorVO.PessoaFisica.Pessoa.Id == pessoa.Id));
                    if (vendedor != null)
                    {
                        String url = GetCadastroUrl(
                        "~/Cadastros/Atendimento/FrmCad_VendedorOperacao.aspx",
                         EncryptUtils.Encrypt(vendedor.GetType().FullName),
                        EncryptUtils.Encrypt(vendedor.PrimaryKey),
                        OperacaoTipoEnum.Editar,
                        this.Master.CadastroConsulta.GridPanel.ClientID,
                        this.Master.CadastroConsulta.TabPanel.ClientID,
                        ((WPGenerica)this.Page).PageId);

                        ControlUtils.ShowTabCadOperacao(Master.CadastroConsulta.TabPanel.ClientID, "tabCadOperacao_" + 1, "Edição Vendedor - " + vendedor.Id, this.Page, url, true);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in the selection, the queries or the URL building is shown as an
                // application error carrying only the exception message.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Builds the edit-page URL from seven query parameters. entityFullName and entityKeyValues
        /// must arrive already encrypted. The operation is sent as its integer value and
        /// fatherPageId is formatted as an integer. ActivePanel is always the encrypted name
        /// adicionalItens, and the grid and tab panel ids are passed as given.
        /// </summary>
        public static string GetCadastroUrl(string url, string entityFullName, string entityKeyValues, OperacaoTipoEnum operacao, string gridPanelId, string tabPanelId, Int32 fatherPageId)
        {
            QueryStringArray queryStrings =
                    QueryStringArray.New(
                        QueryString.New("EntityFullName", entityFullName),
                        QueryString.New("EntityKeyValues", entityKeyValues),
                        QueryString.New("Operacao", FormaterUtils.FormatInteger(((Int32)operacao))),
                        QueryString.New("GridPanel", gridPanelId),
                        QueryString.New("TabPanel", tabPanelId),
                        QueryString.New("FatherPageId", FormaterUtils.FormatInteger(fatherPageId)),
                        QueryString.New("ActivePanel", EncryptUtils.Encrypt("adicionalItens"))
                    );
            return queryStrings.Url(url, false);
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // Operations are turned off for this panel; editing is reached through the Editar menu
            // item added in OnInit.
            this.Master.CadastroConsulta.HasOperacoes = false;
            // Handlers are attached on each load so the panel can call them when it builds the
            // grid during this request.
            this.Master.CadastroConsulta.PrepareGridFiltersAfterXml += PrepareGridFiltersAfterXml;
            this.Master.CadastroConsulta.AferPrepareGrid += AfterPrepareGrid;
        }


        private void PrepareGridFiltersAfterXml()
        {
            try
            {
                PessoaVO entityInstance = new PessoaVO();
                // Filters are set up on the same PessoaVO instance whose properties the lambdas
                // below select.
                this.Master.CadastroConsulta.GridPanel.InitFilters(entityInstance, false, false, false);
                this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Id, "Código");
                this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.NomeRazao, "Nome/Razão");
                this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.CpfCnpj, "CPF/CNPJ");
                this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.RgIe, "RG/IE");
                // Inativo is given the initial value false, and IsConsiderOnFilterAll is set to
                // true for this filter.
                this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Inativo, "Inativo", false, new Object[] { false },
                      "Inativo", false, new Veltatec.Data.Framework.Filtering.FilterConfig() { IsConsiderOnFilterAll = true }, false, 0);
            }
            catch (Exception ex)
            {
                // Errors here go to a notification rather than the error dialog used by the Editar
                // handler.
                PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowNotificationError(ex);
            }
        }

        private void AfterPrepareGrid(ConsultaEventArgs args)
        {
            try
            {
                PessoaVO entityInstance = new PessoaVO();

                // The title is set on the outer master, two levels up.
                this.Master.Master.Title = "Consulta de Fornecedor (PF)";

                // Results are ordered by Id and paged at 100 rows per page. The entity instance
                // and type set here are the same PessoaVO type used for the filters.
                args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Id);
                args.GridPanel.SearchConfig.EntityInstance = entityInstance;
                args.GridPanel.EntityType = entityInstance.GetType();
                args.GridPanel.HasPagination = true;
                args.GridPanel.PageSize = 100;

                // A narrow column, width 25 and no header. The renderer casts each Inativo value
                // to Boolean to draw the red cross.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig
                   , () => entityInstance.Inativo
                   , new ColumnMetaData() { Sortable = false, Header = "", Fixed = true, Width = 25, Renderer = RendererUtils.RedCross((x) => (Boolean)x) });

                // The remaining columns are Id, the two name fields, CPF/CNPJ with its own
                // renderer, and RG/IE.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig
                   , () => entityInstance.Id
                   , new ColumnMetaData() { Header = "Código", Width = 75, Alignment = Alignment.Left, Renderer = new IntegerRenderer() });

                ControlUtils.AddColumn(args.GridPanel.SearchConfig
                   , () => entityInstance.NomeRazao
                   , new ColumnMetaData() { Header = "Nome/Razão", Width = 330, Renderer = new TextRenderer() });

                ControlUtils.AddColumn(args.GridPanel.SearchConfig
                   , () => entityInstance.ApelidoFantasia
                   , new ColumnMetaData() { Header = "Apelido/Fantasia", Width = 330, Renderer = new TextRenderer() });

                ControlUtils.AddColumn(args.GridPanel.SearchConfig
                   , () => entityInstance.CpfCnpj
                   , new ColumnMetaData() { Header = "Cpf/Cnpj", Width = 120, Renderer = new CpfCnpjRenderer() });

                ControlUtils.AddColumn(args.GridPanel.SearchConfig
                   , () => entityInstance.RgIe
                   , new ColumnMetaData() { Header = "RG/IE", Width = 100, Renderer = new TextRenderer() });

            }
            catch (Exception ex)
            {
                // As in the filter setup, failures become a notification and leave the grid as far
                // as it was configured.
                PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// Hides the base Master with a typed view; the cast throws InvalidCastException if the
        /// page runs under any other master type.
        /// </summary>
        public new PelnoDex.Web.Gui.Master.Pages.WMCadastro Master
        {
            get { return (PelnoDex.Web.Gui.Master.Pages.WMCadastro)base.Master; }
        }
    }
}
