/*
 * Builds a per-user settings dialog for one configured page, identified by the PageConfigId query
 * parameter. The dialog covers which filters are visible, default values for entity-typed filters,
 * which grid columns appear in the normal and in the "Consulta" grid, and the default sort column.
 * OnInit calls LoadControls, which reads the page's JSON filter and grid definitions plus the
 * logged user's saved JSON settings, then creates one checkbox per entry (and, for entity-typed
 * filters, a search field) and records them in the component lists. The Confirm handler reads
 * those same lists, serializes the choices back to JSON and saves the user's filter and grid
 * records in one transaction.
 */
using Veltatec.Base.Enums;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Cfg;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Veltatec.Serialization.Enums;
using Veltatec.Serialization.Serializers;
using Ext.Net;
using PelnoDex.Business.Sistema;
using PelnoDex.Core;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Entities.Sistema.Usuario;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using PPanel = PelnoDex.Web.UI.Entity.Controls.PPanel;
using PTabPanel = PelnoDex.Web.UI.Entity.Controls.PTabPanel;

namespace PelnoDex.Web.Sistema
{
    public class FrmUsuarioFiltroConfig : WPGenerica
    {
        /// <summary>
        /// Visibility checkboxes of the Filters tab; each checkbox ID is the raw filter key, which
        /// the Confirm handler stores as is in the user's filter set.
        /// </summary>
        private List<Ext.Net.Checkbox> componentCheckBoxList;
        /// <summary>
        /// Search fields created only for filters whose column is a class (entity reference); their
        /// selected entity becomes the saved default value.
        /// </summary>
        private List<CompositeItens> componentEntitySearchList;
        /// <summary>
        /// Checkboxes for the normal grid, with IDs of the form "GRID_" + column key; filled in the
        /// same loop and order as componentListGridConsulta, so both hold the same keys.
        /// </summary>
        private List<Ext.Net.Checkbox> componentListGrid;
        private List<Ext.Net.Checkbox> componentListGridConsulta;
        private PButton btnConfirmar;
        private PButton btnCancelar;
        /// <summary>
        /// Page record whose filter and grid configuration is edited; Convert.ToInt32 yields 0 when
        /// the query string has other keys but no PageConfigId.
        /// </summary>
        public int PageConfigId { get; set; }
        /// <summary>
        /// Guard flag set by LoadControls so a second call does not add duplicate controls to the
        /// panels.
        /// </summary>
        public bool IsControlsLoaded { get; set; }

        /// <summary>
        /// Prefix of normal-column checkbox IDs; the Confirm handler strips exactly its length (5
        /// characters) to recover the column key.
        /// </summary>
        private const string SUFIX_GRID = "GRID_";
        /// <summary>
        /// Prefix of lookup-column checkbox IDs; it also starts with "GRID_", so each list must be
        /// stripped with its own prefix length (13 here): "GRID_CONSULTACliente" gives "Cliente",
        /// while stripping 5 would give "CONSULTACliente".
        /// </summary>
        private const string SUFIX_GRID_CONSULTA = "GRID_CONSULTA";

        protected BorderLayout BorderLayout1;
        protected PPanel panel;
        protected Toolbar toolbar;
        protected PTabPanel tabPanel;
        protected PPanel tab1;
        protected PPanel pnlFiltro;
        protected PPanel tab2;
        protected PPanel PPanel1;
        protected PComboBox cmbOrdenacaoPadrao;
        protected PPanel pnlGrid;

        /// <summary>
        /// Controls are built during OnInit on every request that carries a query string, including
        /// the Confirm direct event, so the dynamic controls exist with the same IDs before posted
        /// values are loaded and the handler reads their Checked state.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            
            try
            {
                if (Page.Request.QueryString.Count > 0)
                {
                    var request = Page.Request.QueryString;
                    PageConfigId = Convert.ToInt32(request["PageConfigId"]);

                    LoadControls();
                    ConfigureButtons();
                }
            }
            catch (Exception ex)
            {
                // Any failure while reading configuration or building controls is shown as an
                // application error instead of breaking the page; in that case the buttons may not
                // have been added.
                PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Filters are loaded before grids; both append to panels declared on the page, and the
        /// flag makes the method idempotent.
        /// </summary>
        public void LoadControls()
        {
            if (IsControlsLoaded) return;

            LoadFilters();
            LoadGrids();

            IsControlsLoaded = true;
        }

        /// <summary>
        /// Fills the Filters tab: the page definition supplies the list of filters and their
        /// defaults, and the user's saved record overrides which are checked and which entity
        /// values are preset.
        /// </summary>
        private void LoadFilters()
        {
            var filterConfigJsonCollection = new FilterConfigJsonCollection();
            var serializer = SerializerFactory.CreateSerializer(SerializationType.Json);

            // Busca dados da configuração de filtros
            var pageConfig = new PageVO();
            // Only the Id and FilterConfig columns are fetched; when the page is not found or
            // FilterConfig is empty, the collection stays empty and no filter rows are created.
            pageConfig = EntityUtils.GetEntityByCriteria(
                new PageVO(),
                ExpressionList.New(() => pageConfig.Id, () => pageConfig.FilterConfig),
                EntityUtils.GetCriteria(() => pageConfig.Id == this.PageConfigId));

            if (pageConfig?.FilterConfig.IsEmpty() == false)
            {
                filterConfigJsonCollection = serializer.Deserialize<FilterConfigJsonCollection>(pageConfig.FilterConfig);
            }

            // Empty defaults mean "no saved user preference"; they are replaced only when a user
            // record exists.
            HashSet<string> filterToShowSet = new HashSet<string>();
            FilterConfigDefaultJsonCollection filterDefaultConfigJsonCollection = new FilterConfigDefaultJsonCollection();

            // Busca configuração salva do usuário
            var usuarioFiltroConfigVO = UsuarioFiltroConfigBusiness.GetFilterConfig(this.Page.GetUsuarioLogado(), PageConfigId);

            if (usuarioFiltroConfigVO != null)
            {
                // The user's FilterConfig is a JSON set of filter keys to show, the same set the
                // Confirm handler writes from checked checkbox IDs.
                filterToShowSet = serializer.Deserialize<HashSet<string>>(usuarioFiltroConfigVO.FilterConfig);
                if (usuarioFiltroConfigVO.FilterDefaultConfig != null)
                    filterDefaultConfigJsonCollection = serializer.Deserialize<FilterConfigDefaultJsonCollection>(usuarioFiltroConfigVO.FilterDefaultConfig);
            }

            // Configura os componentes para cada filtro
            componentCheckBoxList = new List<Ext.Net.Checkbox>();
            componentEntitySearchList = new List<CompositeItens>();

            foreach (var filter in filterConfigJsonCollection)
            {
                // One composite row per filter; the row holds a label, the visibility checkbox
                // and, for entity filters, the search trigger plus its description box.
                var compositeField = new CompositeField
                {
                    ID = Filter.GetCompositeFieldName(filter.Key),
                    Width = 530
                };

                var lblDescription = new PLabel
                {
                    Text = filter.Value.Title + ":",
                    Width = Unit.Pixel(150),
                    ControlAlignment = TextAlignment.Right
                };
                compositeField.Items.Add(lblDescription);

                var chbIsVisible = new PCheckBox
                {
                    ID = Convert.ToString(filter.Key),
                    Width = Unit.Pixel(20)
                };
                compositeField.Items.Add(chbIsVisible);

                // A non-empty saved set fully decides visibility; an empty set falls back to the
                // page default (FilterConfigEnum.Show), so saving with no filter checked shows the
                // page defaults next time.
                if (filterToShowSet.Count > 0)
                {
                    if (filterToShowSet.Contains(filter.Key))
                        chbIsVisible.Checked = true;
                }
                else
                {
                    if (filter.Value.Config == FilterConfigEnum.Show)
                        chbIsVisible.Checked = true;
                }

                // The column attribute of the filter key decides whether the filter refers to an
                // entity; only then is a default-value search field added.
                ColumnAttribute fields = ManagedEntityUtils.GetColumnAttribute(filter.Key);
                if (fields.IsClass)
                {
                    // Creates an empty instance of the referenced entity type by its full name; it
                    // is used for the key type, the lookup URL and as the target that FillEntity
                    // fills with a saved default.
                    PelnoDexEntity entityToSearch = EntityUtils.InitializeEntity<PelnoDexEntity>(fields.Property.PropertyType.FullName);

                    var txtEntitySearchDescription = new PTextBox
                    {
                        ControleDeDado = DataControl.ReadOnly,
                        Disabled = true,
                        Width = Unit.Pixel(345),
                        ID = Filter.GetDefaultTextControlName(filter.Key),
                        ViewStateMode = ViewStateMode.Disabled
                    };

                    // Data type starts as Entity and switches to String when the entity's first
                    // key property is a string, matching how the key is typed in the field.
                    var pEntitySearchField = new PEntitySearchField
                    {
                        IgnoreBlurInitValue = true,
                        TipoDeDado = DataType.Entity
                    };

                    var propInfo = ManagedEntityUtils.GetFirstKeyProperty(entityToSearch);
                    if (propInfo.PropertyType == typeof(string))
                        pEntitySearchField.TipoDeDado = DataType.String;

                    pEntitySearchField.TriggerIcon = TriggerIcon.Search;
                    // The search field itself gets zero width; the read-only description box next
                    // to it shows the selected entity's text.
                    pEntitySearchField.Width = Unit.Pixel(0);
                    pEntitySearchField.ID = Filter.GetEntitySearchFieldName(filter.Key);
                    pEntitySearchField.EntityType = entityToSearch.GetType();
                    pEntitySearchField.EntityFullName = entityToSearch.GetType().FullName;
                    pEntitySearchField.DefaultTextControl = txtEntitySearchDescription;
                    pEntitySearchField.ViewStateMode = ViewStateMode.Disabled;

                    // The lookup page URL is found by the MD5 of the entity's full type name in
                    // the repository's page index.
                    pEntitySearchField.ConsultaUrl = Core.Repository.PaginasByEntityMd5[EncryptUtils.EncryptMd5(entityToSearch.GetType().FullName)].Url;

                    // Eventos
                    ((TriggerField)pEntitySearchField).DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                    ((TriggerField)pEntitySearchField).DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                    compositeField.Items.Add(pEntitySearchField);
                    compositeField.Items.Add(txtEntitySearchDescription);

                    // Valores padrão - Aba: Filtros
                    componentEntitySearchList.Add(new CompositeItens(pEntitySearchField));

                    // Grava valores padrão na tela para o usuário
                    if (filterDefaultConfigJsonCollection?.Count > 0 && filterDefaultConfigJsonCollection.ContainsKey(pEntitySearchField.ID))
                    {
                        // Saved defaults are keyed by the search field ID, the same key the
                        // Confirm handler uses when writing them; the stored primary key is loaded
                        // into the entity and set without running a search.
                        var value = filterDefaultConfigJsonCollection[pEntitySearchField.ID].DefaultValue;
                        var v = EntityUtils.FillEntity<PelnoDexEntity>(entityToSearch, value);

                        pEntitySearchField.SearchEntityWithoutSearch(v);                    
                    }
                }

                // The row is added to the panel whether or not it has a search field, and its
                // checkbox is tracked so Confirm can read it.
                pnlFiltro.Items.Add(compositeField);

                // Controles dos checkbox - Aba: Filtros
                componentCheckBoxList.Add(chbIsVisible);
            }
        }

        /// <summary>
        /// Fills the Grid tab and the default-sort combo: the page definition lists the columns,
        /// and the user's saved metadata overrides both visibility flags and the sort selection.
        /// </summary>
        private void LoadGrids()
        {
            var gridConfigPageJsonCollection = new GridConfigPageJsonCollection();
            var serializer = SerializerFactory.CreateSerializer(SerializationType.Json);

            // Busca dados da configuração de grids
            var pageConfig = new PageVO();
            // Same fetch pattern as for filters, but reading only the GridConfig column; a missing
            // page or empty config yields no column rows.
            pageConfig = EntityUtils.GetEntityByCriteria(
                new PageVO(),
                ExpressionList.New(() => pageConfig.Id, () => pageConfig.GridConfig),
                EntityUtils.GetCriteria(() => pageConfig.Id == this.PageConfigId));

            if (pageConfig?.GridConfig.IsEmpty() == false)
            {
                gridConfigPageJsonCollection = serializer.Deserialize<GridConfigPageJsonCollection>(pageConfig.GridConfig);
            }

            GridConfigUsuarioJsonCollection gridConfigUsuarioJsonCollection = new GridConfigUsuarioJsonCollection();

            // Busca configuração salva do usuário
            var usuarioGridConfigVO = UsuarioGridConfigBusiness.GetGridConfig(this.Page.GetUsuarioLogado(), PageConfigId);

            // User metadata maps column keys to a normal and a lookup visibility flag; without it
            // the page defaults are used.
            if (usuarioGridConfigVO?.GridConfigMetaData != null)
            {
                gridConfigUsuarioJsonCollection = serializer.Deserialize<GridConfigUsuarioJsonCollection>(usuarioGridConfigVO.GridConfigMetaData);
            }

            // First combo entry has an empty value, so saving with it selected stores an empty
            // sort path.
            this.cmbOrdenacaoPadrao.Items.Add(new Ext.Net.ListItem("----------------", ""));

            // Configura os componentes para cada coluna
            componentListGrid = new List<Ext.Net.Checkbox>();
            componentListGridConsulta = new List<Ext.Net.Checkbox>();

            // Two identical "Normal"/"Consulta" header rows of width 300 are added, matching two
            // 300-wide column rows side by side in the panel.
            var labelComposite = new CompositeField { Width = 300 };

            var lblHead1 = new PLabel
            {
                Text = "Normal",
                Width = Unit.Pixel(210),
                ControlAlignment = TextAlignment.Right
            };
            labelComposite.Items.Add(lblHead1);

            var lblHead2 = new PLabel
            {
                Text = "Consulta",
                Width = Unit.Pixel(60),
                ControlAlignment = TextAlignment.Right
            };
            labelComposite.Items.Add(lblHead2);
            
            pnlGrid.Items.Add(labelComposite);

            labelComposite = new CompositeField { Width = 300 };
            

            var lblHead3 = new PLabel
            {
                Text = "Normal",
                Width = Unit.Pixel(210),
                ControlAlignment = TextAlignment.Right
            };
            labelComposite.Items.Add(lblHead3);

            var lblHead4 = new PLabel
            {
                Text = "Consulta",
                Width = Unit.Pixel(60),
                ControlAlignment = TextAlignment.Right
            };
            labelComposite.Items.Add(lblHead4);

            pnlGrid.Items.Add(labelComposite);

            // Empty 600-pixel display field spanning both header rows, so the column rows start
            // below it.
            var labelCompositeAux = new PDisplayField();
            labelCompositeAux.Width = Unit.Pixel(600);
            pnlGrid.Items.Add(labelCompositeAux);

            foreach (KeyValuePair<string, GridConfigPage> kvp in gridConfigPageJsonCollection)
            {
                // Row ID combines the column key, the dialect's internal alias separator and a
                // fixed suffix.
                var compositeField = new CompositeField
                {
                    ID = kvp.Key + ConfigurationEnvironment.UniversalDialect.InternalAliasSeparator + "CompositeField_GRID",
                    Width = 300
                };

                // The combo value is the key parsed from the column key, while visibility entries
                // keep using the unparsed key; the saved SortAccessPath therefore matches combo
                // values, not column keys.
                var key = FilterUtils.ParseFilterKeyFromFilter(kvp.Key);
                var title = kvp.Value.Title;
                // Columns without a title still get a label and a combo entry, using a fixed
                // placeholder text.
                if (StringUtils.IsEmpty(title))
                    title = "<< Sem título >>";

                this.cmbOrdenacaoPadrao.Items.Add(new Ext.Net.ListItem(title, key));

                var lblDescription = new PLabel
                {
                    Text = title + ":",
                    Width = Unit.Pixel(150),
                    ControlAlignment = TextAlignment.Right
                };
                compositeField.Items.Add(lblDescription);

                var chbIsVisible = new PCheckBox
                {
                    ID = SUFIX_GRID + Convert.ToString(kvp.Key),
                    Width = Unit.Pixel(20),
                    Cls = "left-182"
                };
                compositeField.Items.Add(chbIsVisible);

                // When any user metadata exists, a column missing from it starts unchecked; only
                // with no metadata at all does the page's ConfigVisible decide.
                if (gridConfigUsuarioJsonCollection.Count > 0)
                {
                    if (gridConfigUsuarioJsonCollection.ContainsKey(kvp.Key) && 
                        gridConfigUsuarioJsonCollection[kvp.Key].ConfigVisible == GridConfigVisibleEnum.Show)
                    {
                        chbIsVisible.Checked = true;
                    }
                }
                else
                {
                    if (kvp.Value.ConfigVisible == GridConfigVisibleEnum.Show)
                        chbIsVisible.Checked = true;
                }

                // The lookup checkbox uses the "GRID_CONSULTA" prefix and a different CSS class so
                // it lines up under the "Consulta" header.
                var chbIsVisibleConsulta = new PCheckBox
                {
                    ID = SUFIX_GRID_CONSULTA + Convert.ToString(kvp.Key),
                    Width = Unit.Pixel(20),
                    Cls = "left-242"
                };
                compositeField.Items.Add(chbIsVisibleConsulta);

                if (gridConfigUsuarioJsonCollection.Count > 0)
                {
                    if (gridConfigUsuarioJsonCollection.ContainsKey(kvp.Key) &&
                        gridConfigUsuarioJsonCollection[kvp.Key].ConfigVisibleConsulta == GridConfigVisibleEnum.Show)
                    {
                        chbIsVisibleConsulta.Checked = true;
                    }
                }
                else
                {
                    // Without user metadata the lookup checkbox defaults from the same page
                    // ConfigVisible flag as the normal checkbox.
                    if (kvp.Value.ConfigVisible == GridConfigVisibleEnum.Show)
                        chbIsVisibleConsulta.Checked = true;
                }

                // Controles dos checkbox - Aba: Grid
                componentListGrid.Add(chbIsVisible);
                componentListGridConsulta.Add(chbIsVisibleConsulta);

                pnlGrid.Items.Add(compositeField);
            }

            // Usa a configuração salva do usuário para marcar a opção de ordenação padrão
            if (usuarioGridConfigVO != null && !usuarioGridConfigVO.SortAccessPath.IsEmpty())
            {
                // Setting the value and firing select restores the user's saved sort column; a
                // path not among the combo values is passed through unchanged.
                this.cmbOrdenacaoPadrao.SetValueAndFireSelect(usuarioGridConfigVO.SortAccessPath);
            }
        }

        /// <summary>
        /// Confirm posts back to the server through a direct event, while Cancel only runs a
        /// client-side handler that destroys the parent control, so nothing is saved.
        /// </summary>
        private void ConfigureButtons()
        {
            btnConfirmar = new PButton();
            btnConfirmar.Width = 70;
            btnConfirmar.ID = "btnConfirmar";
            btnConfirmar.Text = "Confirmar";
            btnConfirmar.IconCls = "css-class-btnConfirmar";
            btnConfirmar.DirectClick += new ComponentDirectEvent.DirectEventHandler(btnConfirmar_DirectClick);
            toolbar.Items.Add(btnConfirmar);

            btnCancelar = new PButton();
            btnCancelar.Width = 70;
            btnCancelar.ID = "btnCancelar";
            btnCancelar.Text = "Cancelar";
            btnCancelar.IconCls = "css-class-btnCancelar";
            btnCancelar.Listeners.Click.Handler = UI.Entity.Controls.Utils.ControlUtils.GetDestroyParentControl("");
            toolbar.Items.Add(btnCancelar);
        }

        /// <summary>
        /// Validates that each grid keeps at least one visible column, then saves the filter record
        /// and the grid record inside one entity-manager transaction, rolling back on any
        /// exception.
        /// </summary>
        private void btnConfirmar_DirectClick(object sender, DirectEventArgs e)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                try
                {
                    // Validation runs after the transaction starts; the early returns leave before
                    // any Save call.
                    em.BeginTransaction();

                    // Verifica se o usuário marcou pelo menos um checkbox
                    if (!this.componentListGrid.Exists(component => component.Checked))
                    {
                        PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowMessageBox("Favor selecione pelo menos uma coluna!");
                        return;
                    }

                    // Verifica se o usuário marcou pelo menos um checkbox para consulta
                    if (!this.componentListGridConsulta.Exists(component => component.Checked))
                    {
                        PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowMessageBox("Favor selecione pelo menos uma coluna de Consulta!");
                        return;
                    }

                    // The saved filter set is rebuilt from scratch from checked boxes, replacing
                    // whatever was stored before.
                    var serializer = SerializerFactory.CreateSerializer(SerializationType.Json);
                    HashSet<string> filterToShowSet = new HashSet<string>();
                    foreach (Ext.Net.Checkbox checkBox in this.componentCheckBoxList)
                    {
                        if (checkBox.Checked)
                        {
                            filterToShowSet.Add(checkBox.ID);
                        }
                    }

                    // Only search fields with a selected entity produce a default; cleared fields
                    // are dropped, since the collection is rebuilt and not merged.
                    FilterConfigDefaultJsonCollection filterDefaultConfigJsonCollection = new FilterConfigDefaultJsonCollection();
                    foreach (var item in this.componentEntitySearchList)
                    {
                        var entity = item.PEntitySearchField.GetEntity<PelnoDexEntity>();
                        if (entity != null)
                        {
                            filterDefaultConfigJsonCollection.Add(
                                item.PEntitySearchField.ID,
                                new FilterDefaultConfig(entity.PrimaryKey));
                        }
                    }

                    var usuarioFiltroConfigVO = UsuarioFiltroConfigBusiness.GetFilterConfig(this.Page.GetUsuarioLogado(), PageConfigId);

                    // A new record is tied to the logged user and to a PageVO carrying only the
                    // id, marked loaded so it acts as a reference without fetching the page.
                    if (usuarioFiltroConfigVO == null)
                    {
                        usuarioFiltroConfigVO = new UsuarioFiltroConfigVO();
                        usuarioFiltroConfigVO.Usuario = this.Page.GetUsuarioLogado();
                        usuarioFiltroConfigVO.Page = new PageVO();
                        usuarioFiltroConfigVO.Page.SetEntityId(PageConfigId);
                        usuarioFiltroConfigVO.Page.MakeLoaded();
                    }

                    // Both JSON columns are written from the collections built above, using the
                    // same formats that LoadFilters reads.
                    usuarioFiltroConfigVO.FilterConfig = serializer.Serialize(filterToShowSet);
                    usuarioFiltroConfigVO.FilterDefaultConfig = serializer.Serialize(filterDefaultConfigJsonCollection);
                    em.Save(usuarioFiltroConfigVO);



                    // Unlike the filter set, grid metadata is merged: existing entries for keys
                    // not shown in this dialog are kept, and only the keys present here are
                    // updated or added.
                    var usuarioGridConfigVO = UsuarioGridConfigBusiness.GetGridConfig(this.Page.GetUsuarioLogado(), PageConfigId);
                    GridConfigUsuarioJsonCollection gridConfigUsuarioJsonCollection;

                    // Cria caso não tenha
                    if (usuarioGridConfigVO == null)
                    {
                        usuarioGridConfigVO = new UsuarioGridConfigVO();
                        usuarioGridConfigVO.Usuario = this.Page.GetUsuarioLogado();
                        usuarioGridConfigVO.Page = new PageVO();
                        usuarioGridConfigVO.Page.SetEntityId(PageConfigId);
                        usuarioGridConfigVO.Page.MakeLoaded();

                        gridConfigUsuarioJsonCollection = new GridConfigUsuarioJsonCollection();
                    }
                    else
                    {
                        // Null metadata or a null deserialization result both fall back to an
                        // empty collection, so the loops below can always add entries.
                        gridConfigUsuarioJsonCollection = (usuarioGridConfigVO.GridConfigMetaData != null
                            ? serializer.Deserialize<GridConfigUsuarioJsonCollection>(usuarioGridConfigVO.GridConfigMetaData)
                            : null) ?? new GridConfigUsuarioJsonCollection();
                    }

                    // The normal loop runs first, so every column key gets an entry with
                    // ConfigVisible set before the lookup loop updates ConfigVisibleConsulta on
                    // the same keys.
                    foreach (Checkbox component in this.componentListGrid)
                    {
                        // "GRID_Cliente" minus the 5-character prefix gives "Cliente", the key
                        // used in the metadata dictionary.
                        var columnKey = component.ID.Substring(SUFIX_GRID.Length);

                        // Atualiza
                        if (gridConfigUsuarioJsonCollection.ContainsKey(component.ID.Substring(SUFIX_GRID.Length)))
                        {
                            gridConfigUsuarioJsonCollection[component.ID.Substring(SUFIX_GRID.Length)].ConfigVisible =
                                component.Checked ? GridConfigVisibleEnum.Show : GridConfigVisibleEnum.Hidden;
                        }
                        // Cria novo
                        else
                        {
                            gridConfigUsuarioJsonCollection.Add(
                                component.ID.Substring(SUFIX_GRID.Length),
                                new GridConfigUsuario(component.Checked ? GridConfigVisibleEnum.Show : GridConfigVisibleEnum.Hidden, false));
                        }
                    }

                    // Marcação para a Grid de Consulta
                    foreach (Checkbox component in this.componentListGridConsulta)
                    {
                        // The 13-character "GRID_CONSULTA" prefix is removed, giving the same
                        // column key as its normal-grid counterpart.
                        var columnKey = component.ID.Substring(SUFIX_GRID_CONSULTA.Length);

                        // Atualiza
                        if (gridConfigUsuarioJsonCollection.ContainsKey(columnKey))
                        {
                            gridConfigUsuarioJsonCollection[columnKey].ConfigVisibleConsulta =
                                component.Checked ? GridConfigVisibleEnum.Show : GridConfigVisibleEnum.Hidden;
                        }
                        // Cria novo
                        else
                        {
                            gridConfigUsuarioJsonCollection.Add(
                                columnKey,
                                new GridConfigUsuario(
                                    component.Checked ? GridConfigVisibleEnum.Show : GridConfigVisibleEnum.Hidden, true));
                        }
                    }

                    // The combo value is formatted to a string; the empty first entry saves an
                    // empty sort path, which LoadGrids then skips restoring.
                    usuarioGridConfigVO.SortAccessPath = FormaterUtils.FormatString(this.cmbOrdenacaoPadrao.Value);
                    usuarioGridConfigVO.GridConfigMetaData = serializer.Serialize(gridConfigUsuarioJsonCollection);
                    em.Save(usuarioGridConfigVO);

                    // Commit happens only after both Save calls succeed; the message tells the
                    // user the previous page must be reopened to see the new settings.
                    em.CommitTransaction();
                    PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowMessageBox("Configurações de filtro alteradas com sucesso.\nÉ necessário abrir a página anterior novamente.");
                    // Closes the dialog through the parent's destroy handler once the settings are
                    // committed.
                    PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.Call(PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.GetDestroyParentControl("parent"));
                }
                catch (Exception ex)
                {
                    // Any exception from either save or from serialization undoes both records and
                    // shows the exception text.
                    em.RollbackTransaction();
                    PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowMessageBox(ex.Message);
                }
            }
        }

        /// <summary>
        /// Hides the base Master property to expose the master page typed as WMGenericDefault; the
        /// cast throws if a different master is used.
        /// </summary>
        public new WMGenericDefault Master
        {
            get { return (WMGenericDefault)base.Master; }
        }

        #region Classes

        /// <summary>
        /// Wraps one search field so the Confirm handler can read its selected entity and ID.
        /// </summary>
        private sealed class CompositeItens
        {
            public PEntitySearchField PEntitySearchField { get; }

            public CompositeItens(PEntitySearchField pEntitySearchField)
            {
                PEntitySearchField = pEntitySearchField;
            }
        }

        #endregion
    }
}
