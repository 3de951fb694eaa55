/*
 * Adds Incluir, Editar, Detalhar and Excluir actions to a search grid that is driven by a
 * page-level XML search configuration. The constructor hooks SetButtonsDefault so the base can
 * create the four menu items. OnLoad attaches the grid-preparation handlers, wires row
 * double-click and hides items the user may not use. InitGrid lazily decrypts the page's
 * configuration into the searchConfigXml field and the grid's SearchConfig, which ConfigureSearch
 * and ItemToolbar_DirectClick then read. A menu click either deletes the selected record and
 * reloads the grid, or builds a query-string URL and opens the form in a tab through
 * SetCadastroOperacao.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Web.UI;
using System.Web;
using Veltatec.Domain.Contracts.Contracts;
using Ext.Net;
using PelnoDex.Business.Preferencias.Usuario.Cadastro;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Utils;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Cfg;
using Veltatec.Data.Framework.Criteria;

using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;

using PelnoDex.Core;

namespace PelnoDex.Web.Gui.Controls
{
    /// <summary>
    /// ParseChildren(true) with PersistChildren(false) makes nested markup inside this control be
    /// read as property values rather than as child controls.
    /// </summary>
    [ParseChildren(true), PersistChildren(false)]
    public class UcCadastroConsulta : PelnoDex.Web.UI.Entity.Controls.Grids.UcConsulta
    {
        /// <summary>
        /// XML de configuração da consulta
        /// </summary>
        private SearchConfigXml searchConfigXml;

        /// <summary>
        /// Indica se a pesquisa possui operações para (Incluir, Editar e Excluir)
        /// </summary>  
        public bool HasOperacoes { get; set; }

        /// <summary>
        /// Botão de Detalhar registros no grid
        /// </summary>
        public PMenuItem MenuDetalhar { get; set; }

        /// <summary>
        /// Botão de Editar registros no grid
        /// </summary>
        public PMenuItem MenuEditar { get; set; }

        /// <summary>
        /// Botão de Excluir registros no grid
        /// </summary>
        public PMenuItem MenuExcluir { get; set; }

        /// <summary>
        /// Botão de Incluir nova na consulta
        /// </summary>
        public PMenuItem MenuIncluir { get; set; }

        /// <summary>
        /// Evento disparado após a inicialização das configurações do grid tanto em Builder como Xml
        /// </summary>  
        public event ConsultaEventHandler AferPrepareGrid;

        /// <summary>
        /// Invocado quando um botão do tipo Página está sendo clicado
        /// </summary>
        public event Func<string> OnDefineOperacaoUrl;
        
        /// <summary>
        /// Construtor
        /// </summary>
        public UcCadastroConsulta() : base()
        {
            // MenuIncluir, MenuEditar, MenuDetalhar and MenuExcluir are only assigned in
            // SetButtonsDefault when the base raises SetToolbarButtons; OnLoad,
            // ConfigureButtonsOnPrepare and ClearMenuEvents dereference them, so that event has to
            // have fired before those run.
            SetToolbarButtons += SetButtonsDefault;
            ConfigureSearchOnly += Cadastro_ConfigureSearchOnly;

            // Defaults to true; setting it false on the page hides all four items and removes
            // Editar from double-click.
            HasOperacoes = true;
        }

        /// <summary>
        /// Raised by CadastroPrepareGridFilters only after filters have been built from the XML,
        /// and never in manual configuration.
        /// </summary>
        public event Action PrepareGridFiltersAfterXml;

        private void OnPrepareGridFiltersAfterXml()
        {
            PrepareGridFiltersAfterXml?.Invoke();
        }

        protected override void OnLoad(EventArgs e)
        {
            // Attached before base.OnLoad so that both handlers are already in place if the base
            // load raises PrepareGrid or PrepareGridFilters.
            PrepareGrid += CadastroPrepareGrid;
            PrepareGridFilters += CadastroPrepareGridFilters;

            base.OnLoad(e);

            UsuarioVO usuario = PageUtils.GetUsuarioLogado(Page);

            // Without a confirm button the grid is a plain list, so a double-click opens the row;
            // the screen is blocked while the server request runs and unblocked when it completes.
            if (GridPanel.BtnConfirmarConsulta == null)
            {
                GridPanel.DirectEvents.RowDblClick.Before += ExtHelper.BlockScreen();

                // Double-click opens the row for editing when the user's preference allows it and
                // operations are on, otherwise it opens it read-only through Detalhar.
                if (PreferenciaUsuarioCadastroBusiness.IsCadastroEditar(PageUtils.GetEmpresaLogada(Page), usuario) && HasOperacoes)
                {
                    GridPanel.DirectEvents.RowDblClick.Event += (x, ev) => ItemToolbar_DirectClick(MenuEditar, ev); ;
                }
                else
                {
                    GridPanel.DirectEvents.RowDblClick.Event += (x, ev) => ItemToolbar_DirectClick(MenuDetalhar, ev);
                }

                GridPanel.DirectEvents.RowDblClick.Complete += ExtHelper.UnblockScreen();
            }

            // Button visibility is only decided on the first request.
            if (!IsPostBack)
            {
                // With a confirm button the grid is being used to pick a record, so a client-side
                // double-click just clicks that button.
                if (GridPanel.BtnConfirmarConsulta != null)
                {
                    GridPanel.Listeners.RowDblClick.Handler = string.Format("{0}.fireEvent('click');", GridPanel.BtnConfirmarConsulta.ClientID);
                }

                // Each item is hidden when the user's preference denies it or HasOperacoes is
                // false; Detalhar has no preference check and depends only on HasOperacoes.
                if (!PreferenciaUsuarioCadastroBusiness.IsCadastroIncluir(PageUtils.GetEmpresaLogada(Page), usuario) || !HasOperacoes)
                {
                    MenuIncluir.Visible = false;
                }

                if (!PreferenciaUsuarioCadastroBusiness.IsCadastroEditar(PageUtils.GetEmpresaLogada(Page), usuario) || !HasOperacoes)
                {
                    MenuEditar.Visible = false;
                }

                if (!PreferenciaUsuarioCadastroBusiness.IsCadastroExcluir(PageUtils.GetEmpresaLogada(Page), usuario) || !HasOperacoes)
                {
                    MenuExcluir.Visible = false;
                }

                if (!HasOperacoes)
                {
                    MenuDetalhar.Visible = false;
                }
            }
        }

        /// <summary>
        /// Instancia a entidade e a coleção da pesquisa do usuário
        /// </summary>
        private void InitGrid()
        {
            // Runs once per instance: it does nothing in manual configuration or once
            // EntityInstance is set, so being called from both prepare handlers is harmless.
            if (!IsManualConfig && GridPanel.SearchConfig.EntityInstance == null)
            {
               PageVO pagina = Repository.PaginasById[GridPanel.PageId];

                if (!string.IsNullOrEmpty(pagina.SearchConfig))
                {
                    // The page stores its configuration encrypted; it is decrypted, deserialized
                    // and kept in both the field and the grid, which ConfigureSearch and
                    // ItemToolbar_DirectClick read later.
                    searchConfigXml = SearchConfigXml.Deserialize(EncryptUtils.Decrypt(pagina.SearchConfig));
                    GridPanel.SearchConfigXml = searchConfigXml;

                    // The entity named in the XML is instantiated by full type name, and its
                    // runtime type becomes the grid's EntityType.
                    PelnoDexEntity newObj = EntityUtils.InitializeEntity<PelnoDexEntity>(searchConfigXml.EntityFullName);
                    GridPanel.SearchConfig.EntityInstance = newObj;
                    GridPanel.EntityType = newObj.GetType();
                    GridPanel.SearchConfig.Title = searchConfigXml.Title;

                    // With no operation URL there is no form to open, so the actions button is
                    // hidden.
                    if(StringUtils.IsEmpty(searchConfigXml.OperationUrl))
                    {
                        btnAcoes.Visible = false;
                    }
                }
                else
                {
                    // A page without XML is accepted only when it is marked specific or the grid
                    // is the default consultation; anything else throws.
                    if (!pagina.IsSpecific && !GridPanel.IsConsultaPadrao)
                        throw new Exception("Esta página não possui um XML de configuração e não está marcada como Específica.");
                }
            }
        }

        private void CadastroPrepareGridFilters()
        {
            // InitGrid must come first because the filters are built from
            // GridPanel.SearchConfig.EntityInstance.
            InitGrid();

            if (!IsManualConfig)
            {
                GridPanel.InitFiltersFromXml(GridPanel.SearchConfig.EntityInstance, false);
                OnPrepareGridFiltersAfterXml();
            }
        }

        private void CadastroPrepareGrid(ConsultaEventArgs args)
        {
            // Order matters: InitGrid loads the XML, ConfigureSearch copies its URL into
            // SearchConfig, ConfigureButtonsOnPrepare then checks that URL, and AferPrepareGrid
            // lets the page adjust the finished setup.
            InitGrid();

            ConfigureSearch();
            ConfigureButtonsOnPrepare();

            if (AferPrepareGrid != null)
            {
                AferPrepareGrid(args);
            }
        }

        private void ConfigureButtonsOnPrepare()
        {
            // Only a null URL hides the items; an empty OperationUrl copied by ConfigureSearch
            // leaves them visible, although InitGrid hides btnAcoes in that case.
            if (GridPanel?.SearchConfig?.UrlCadastroOperacao == null)
            {
                MenuIncluir.Hidden = true;
                MenuEditar.Hidden = true;
                MenuDetalhar.Hidden = true;
                MenuExcluir.Hidden = true;
            }
        }

        public void ConfigureSearch()
        {
            // Checks the grid's copy but reads the field; InitGrid assigns both from the same
            // deserialized object.
            if (!IsManualConfig && GridPanel.SearchConfigXml != null)
            {
                GridPanel.SearchConfig.Title = searchConfigXml.Title;
                GridPanel.SearchConfig.UrlCadastroOperacao = searchConfigXml.OperationUrl;
                GridPanel.SearchConfig.AutoExpandColumn = ManagedEntityUtils.GetColumnAttribute(searchConfigXml.AutoExpandColumnAccessPath);

                // The XML's Desc flag chooses descending or ascending on DefaultOrder; columns are
                // then added in the order the XML lists its fields.
                GridPanel.SearchConfig.Order = searchConfigXml.OrderConfig.Desc ? OrderByDesc.NewList(searchConfigXml.OrderConfig.DefaultOrder) : OrderBy.NewList(searchConfigXml.OrderConfig.DefaultOrder);

                foreach (var field in searchConfigXml.FieldConfig.Fields)
                {
                    ControlUtils.AddColumn(GridPanel.SearchConfig, field.AccessPath, field.GetColumnMetaData());
                }
            }
        }

        void Cadastro_ConfigureSearchOnly(object sender, EventArgs e)
        {
        }

        private void SetButtonsDefault(object sender, EventArgs e)
        {
            // All four items share ItemToolbar_DirectClick, which tells them apart through
            // CadastroUtils.GetOperacao on their Text, so changing a Text changes which operation
            // runs.
            MenuIncluir = new PMenuItem { ID = "btnIncluir", Text = "Incluir", IconCls = "css-class-btnIncluir" };
            MenuIncluir.DirectEvents.Click.Event += ItemToolbar_DirectClick;

            MenuEditar = new PMenuItem { ID = "btnEditar", Text = "Editar", IconCls = "css-class-btnEditar" };
            MenuEditar.DirectEvents.Click.Event += ItemToolbar_DirectClick;

            MenuDetalhar = new PMenuItem { ID = "btnDetalhar", Text = "Detalhar", IconCls = "css-class-btnDetalhar" };
            MenuDetalhar.DirectEvents.Click.Event += ItemToolbar_DirectClick;

            MenuExcluir = new PMenuItem { ID = "btnExcluir", Text = "Excluir", IconCls = "css-class-btnExcluir" };
            // The delete item carries a client expression, confirmaExclusao, that is evaluated
            // before sending the request; its handler deletes only when it is true.
            MenuExcluir.DirectEvents.Click.ExtraParams.Add(new Parameter("confirmaExclusao", string.Format("confirmaExclusao('{0}')", GridPanel.ClientID), ParameterMode.Raw));
            MenuExcluir.DirectEvents.Click.Event += ItemToolbar_DirectClick;

            AddMenuItemAcoes(MenuIncluir);
            AddMenuItemAcoes(MenuEditar);
            AddMenuItemAcoes(MenuDetalhar);
            AddMenuItemAcoes(MenuExcluir);
        }

        /// <summary>
        /// For Editar and Detalhar, values is a pipe-separated key with a trailing separator and
        /// must not be empty or null: "10|20|" becomes "10:20:" and then "10:20", giving the title
        /// "Edição - 10:20" and tab id "tabCadOperacao_&lt;operation number&gt;_10:20".
        /// </summary>
        public static void SetCadastroOperacao(string tabId, Page page, string url, OperacaoTipoEnum operacaoTipoEnum, string values)
        {
            string titulo = "";
            string operacao = "tabCadOperacao_" + ((int)operacaoTipoEnum);

            string key = null;
            if (operacaoTipoEnum.Equals(OperacaoTipoEnum.Editar) || operacaoTipoEnum.Equals(OperacaoTipoEnum.Detalhar))
            {
                key = values.Replace('|', ':');
                key = key.Substring(0, key.Length - 1);
            }

            switch (operacaoTipoEnum)
            {
                case OperacaoTipoEnum.Incluir:
                    titulo = "Inclusão";
                    break;
                case OperacaoTipoEnum.Editar:
                    titulo = "Edição - " + key;
                    break;
                case OperacaoTipoEnum.Detalhar:
                    titulo = "Detalhe - " + key;
                    break;
            }

            // Adding the key makes each record get its own tab id for a given operation, while
            // Incluir uses just the operation number.
            if (!operacaoTipoEnum.Equals(OperacaoTipoEnum.Incluir))
            {
                operacao = operacao + "_" + key;
            }

            ControlUtils.ShowTabCadOperacao(tabId, operacao, titulo, page, url, true);
        }

        /// <summary>
        /// Entry point for code outside the grid: the entity type name is encrypted, a null or
        /// empty key is passed through unencrypted, and the tab title uses the plain key.
        /// </summary>
        public static void ShowCadastroOperacao(string tabId, Page page, IEntity entity, string primaryKey, string url, OperacaoTipoEnum operacaoTipoEnum, int pageId, string gridId = null)
        {
            string newUrl = GetCadastroUrl(url, EncryptUtils.Encrypt(entity.GetType().FullName), string.IsNullOrEmpty(primaryKey) ? primaryKey : EncryptUtils.Encrypt(primaryKey), operacaoTipoEnum, gridId, tabId, pageId);
            SetCadastroOperacao(tabId, page, newUrl, operacaoTipoEnum, primaryKey);
        }

        protected void ItemToolbar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                GridPanel.PrepareDataControls();

                // A double-click passes MenuEditar or MenuDetalhar as sender, so it follows
                // exactly the same path as a menu click.
                OperacaoTipoEnum operacaoEnum = CadastroUtils.GetOperacao(((MenuItem)sender).Text);
                // entityInstance is a fresh, empty entity of the grid's type, used below as the
                // template when the key has to be looked up.
                string entityFullName = GridPanel.SearchConfig.EntityInstance.GetType().FullName;
                PelnoDexEntity entityInstance = EntityUtils.InitializeEntity<PelnoDexEntity>(entityFullName);

                // When the XML names a primary-key path, the form is opened for the type of the
                // property at that path's declaring part instead of the grid's entity type.
                if (searchConfigXml?.PrimaryKeyAccessPath != null)
                {
                    entityFullName = ManagedEntityUtils.GetColumnAttribute(ManagedEntityUtils.ParseDeclaringPath(searchConfigXml.PrimaryKeyAccessPath)).Property.PropertyType.FullName;
                }

                string action = "";
                string url = GridPanel.SearchConfig.UrlCadastroOperacao;

                // A subscriber can replace the configured URL; with several subscribers only the
                // last one's return value is used.
                if (OnDefineOperacaoUrl != null)
                    url = OnDefineOperacaoUrl();

                string selectedId = GetSelectedId;

                if (operacaoEnum.Equals(OperacaoTipoEnum.Editar) || operacaoEnum.Equals(OperacaoTipoEnum.Detalhar) || operacaoEnum.Equals(OperacaoTipoEnum.Excluir))
                {
                    if (GetSelectedId == null)
                    {
                        ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid.", null);
                        return;
                    }

                    // The XML path takes precedence over SearchConfig.PrimaryKeyExpression; either
                    // one replaces selectedId with the key of the entity the form will open.
                    if (searchConfigXml?.PrimaryKeyAccessPath != null)
                    {
                        GetSearchConfigPrimaryKeyAccessPath(searchConfigXml.PrimaryKeyAccessPath, ref entityInstance, ref selectedId);
                    }
                    else if (GridPanel.SearchConfig?.PrimaryKeyExpression != null)
                    {
                        GetSearchConfigPrimaryKeyAccessPath(GridPanel.SearchConfig.PrimaryKeyExpression, ref entityInstance, ref selectedId);
                    }

                    // Excluir deletes the selected record, the one the form would open, once the
                    // user has confirmed, and reloads the grid.
                    if (operacaoEnum.Equals(OperacaoTipoEnum.Excluir))
                    {
                        // The parameter holds the text of the client-side confirmation result;
                        // text other than a boolean makes Convert.ToBoolean throw, which the catch
                        // below reports.
                        if (Convert.ToBoolean(e.ExtraParams["confirmaExclusao"]))
                        {
                            // A list over a view (query only) deletes through the entity the view extends.
                            Type tipo = EntityUtils.InitializeEntity<PelnoDexEntity>(entityFullName).GetType();
                            if (((Veltatec.Data.Framework.Attributes.TableAttribute)Attribute.GetCustomAttribute(tipo, typeof(Veltatec.Data.Framework.Attributes.TableAttribute), false))?.IsView == true)
                                tipo = tipo.BaseType;
                            EntityUtils.InitializeEntity<PelnoDexEntity>(tipo).SetPrimaryKey(selectedId).DeleteSingleOperation();
                            ReloadGrid();
                        }
                        // Excluir returns here whether or not it was confirmed, so it never opens
                        // a tab.
                        return;
                    }

                    // The entity type and key travel encrypted; the cast assumes the hosting page
                    // is a WPGenerica, and any other page throws into the catch.
                    action = GetCadastroUrl(url, EncryptUtils.Encrypt(entityFullName),
                        EncryptUtils.Encrypt(selectedId), operacaoEnum, GridPanel.ClientID, TabPanel.ClientID, ((WPGenerica)Page).PageId);
                }
                else
                {
                    // Incluir sends an empty key; a selected row's id may still be passed on, but
                    // SetCadastroOperacao ignores it for Incluir.
                    action = GetCadastroUrl(url, EncryptUtils.Encrypt(entityFullName), "", operacaoEnum, GridPanel.ClientID, TabPanel.ClientID, ((WPGenerica)Page).PageId);
                }

                SetCadastroOperacao(TabPanel.ClientID, Page, action, operacaoEnum, selectedId);
            }
            catch (Exception ex)
            {
                // Any failure while resolving, deleting or building the URL is shown to the user
                // as an application error instead of propagating.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Converts the expression into its dotted access path and defers to the string overload.
        /// </summary>
        private void GetSearchConfigPrimaryKeyAccessPath(Expression<Func<object>> primaryKeyExpression,
            ref PelnoDexEntity entityInstance,
            ref string selectedId)
        {
            string primaryKeyAccessPath = ExpressionProcessor.GetFullQualifiedAccessPath(primaryKeyExpression);
            GetSearchConfigPrimaryKeyAccessPath(primaryKeyAccessPath, ref entityInstance, ref selectedId);
        }

        private void GetSearchConfigPrimaryKeyAccessPath(string primaryKeyAccessPath,
            ref PelnoDexEntity entityInstance,
            ref string selectedId)
        {
            // Creates the EntityManager instance
            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                // A path that does not end in PrimaryKey names a single column, which is read from
                // the row matching the selected key.
                if (ManagedEntityUtils.ParsePropertyName(primaryKeyAccessPath) != "PrimaryKey")
                {
                    entityInstance = (PelnoDexEntity)entityManager.Query(entityInstance, new[] { primaryKeyAccessPath }, DetachedCriteria.NewFromKeys(entityInstance, selectedId)).ToList().FirstOrDefault();
                }
                else
                {
                    // A path ending in PrimaryKey points at a related entity, so it is expanded
                    // into one path for each of that entity's key properties, which also covers
                    // composite keys.
                    string tableAccessPath = ManagedEntityUtils.ParseDeclaringPath(primaryKeyAccessPath);

                    Type entityType = ManagedEntityUtils.GetColumnAttribute(tableAccessPath).Property.PropertyType;

                    string[] pks = ManagedEntityUtils.GetAccessPathsPrimaryKey(EntityUtils.InitializeEntity<PelnoDexEntity>(entityType));

                    var accessPatchs = new List<string>();
                    foreach (string pk in pks)
                    {
                        // Each path joins the related entity's path and the key property name with
                        // the dialect's internal alias separator.
                        accessPatchs.Add(tableAccessPath + ConfigurationEnvironment.UniversalDialect.InternalAliasSeparator + ManagedEntityUtils.ParsePropertyName(pk));
                    }

                    // FirstOrDefault yields null when no row matches the selected key.
                    entityInstance = (PelnoDexEntity)entityManager.Query(entityInstance, accessPatchs, DetachedCriteria.NewFromKeys(entityInstance, selectedId)).ToList().FirstOrDefault();
                }

                // Set the new selected Id
                selectedId = Convert.ToString(ManagedEntityUtils.GetPropertyValue(entityInstance, primaryKeyAccessPath));
            }
        }

        /// <summary>
        /// Builds the form URL from six query-string parameters, with the operation as integer
        /// text; callers pass the type name and key already encrypted.
        /// </summary>
        public static string GetCadastroUrl(string url, string entityFullName, string entityKeyValues, OperacaoTipoEnum operacao, string gridPanelId, string tabPanelId, int fatherPageId)
        {
            //params
            QueryStringArray paremters = QueryStringArray.New(
                                QueryString.New("EntityFullName", entityFullName),
                                QueryString.New("EntityKeyValues", entityKeyValues),
                                QueryString.New("Operacao", FormaterUtils.FormatInteger(operacao.ToInteger())),
                                QueryString.New("GridPanel", gridPanelId),
                                QueryString.New("TabPanel", tabPanelId),
                                QueryString.New("FatherPageId", FormaterUtils.FormatInteger(fatherPageId))
            );

            return paremters.Url(url);
        }

        /// <summary>
        /// Limpa os eventos dos Botões do Grid (Incluir, Editar, Excluir)
        /// </summary>
        public void ClearMenuEvents()
        {
            // Removing a new delegate for the same method and instance detaches the earlier
            // subscription, since delegates compare by target and method; after this the four
            // items no longer run ItemToolbar_DirectClick.
            MenuIncluir.DirectEvents.Click.Event -= new ComponentDirectEvent.DirectEventHandler(ItemToolbar_DirectClick);
            MenuEditar.DirectEvents.Click.Event -= new ComponentDirectEvent.DirectEventHandler(ItemToolbar_DirectClick);
            MenuDetalhar.DirectEvents.Click.Event -= new ComponentDirectEvent.DirectEventHandler(ItemToolbar_DirectClick);
            MenuExcluir.DirectEvents.Click.Event -= new ComponentDirectEvent.DirectEventHandler(ItemToolbar_DirectClick);
        }
    }
}
