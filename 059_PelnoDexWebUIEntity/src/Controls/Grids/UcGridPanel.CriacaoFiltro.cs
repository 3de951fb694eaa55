/*
 * Builds one entry of the grid's 'Filters' menu and registers it with the search configuration.
 * AddFilter derives a filterKey from the running component index and a collection index. That key
 * names the server controls, the primary store's base parameters and the dictionary entries. The
 * input control is chosen first by the configured FilterType and then by the column's property
 * type: date, bool, enum, entity or plain text. Each visible control appends client script to
 * BtnFilters, adds a raw JavaScript base parameter to StorePrimary and, for most types, joins the
 * profile button and ComponentsPerfil. BtnFilters, StorePrimary and SearchConfig must exist before
 * any call. Each call advances currentComponentIndex, so filters added in sequence get distinct
 * keys.
 */
using Veltatec.Base.Enums;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Dialect;
using Veltatec.Data.Framework.Enum;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.Util;
using Ext.Net;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Web.UI;
using Veltatec.Data.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Domain.Entities.Sistema;
using Cfg = Veltatec.Data.Framework.Cfg;

namespace PelnoDex.Web.UI.Entity.Controls.Grids
{
    public partial class UcGridPanel : PGridPanel
    {
        /// <summary>
        /// Adiciona um filtro para ser adicionado em o botão 'Filtros'
        /// </summary>
        /// <param name="filterColumn">Coluna de filtro</param>
        /// <param name="accessPath">Caminho de acesso(c.Id, c.Nome, c.Contratante.Id)</param>
        /// <param name="compareOperator">Operador de comparação</param>
        /// <param name="filterCollectionIndex">Índice da coleção de filtros que é utilizada para filtro em collection</param>
        /// <param name="header">Título que será exibido para o campo/label</param>
        /// <param name="isAddToFilterAll">Se trata da propiedade FilterAll</param>
        /// <param name="initialValues">Valores iniciais para os campos de filtro</param>
        /// <param name="filterName">Nome do controle do filtro</param>
        /// <param name="required">Se campo é requerido</param>
        /// <param name="url">URL de busca da entidade</param>
        /// <param name="isFixed">Indica que o filtro é fixo(Ex.: Filtro PFA-Contrato)</param>
        /// <param name="isCustom">Indica que o filtro recebe tratamento customizado na FnChildStoreBeforeLoad</param>
        /// <param name="entityType">Tipo da entidade, caso não informado será utilizado o tipo da entidade da coluna</param>
        public Filter AddFilter(ColumnAttribute filterColumn, string accessPath, OperatorEnum compareOperator,
            int? filterCollectionIndex = null, string header = null,
            bool isAddToFilterAll = false, object[] initialValues = null, string filterName = null,
            bool required = false, string url = null, FilterConfig filterConfig = null, bool isFixed = false, bool isCustom = false, Type entityType = null)
        {
            // The matching catch only rethrows with throw;, so any exception from building the
            // filter reaches the caller with its original stack.
            try
            {
                // On a postback the initial values are dropped before anything reads them. No
                // control is reseeded, InitialBaseParam gets nothing, and the returned Filter has
                // a null InitialValue and no Value.
                if (Page.IsPostBack)
                {
                    initialValues = null;
                }

                // A default config is built only when none is passed. A caller-supplied config
                // keeps its own IsAddOnFilterAll here, though it is forced to true further down
                // when isAddToFilterAll is set.
                if (filterConfig == null)
                {
                    filterConfig = new FilterConfig(FilterConfigEnum.Show){IsAddOnFilterAll = isAddToFilterAll};
                }

                ComponentMenuItem menuItem = new ComponentMenuItem();
                // An explicit header wins over the column's own header. Note that filter.Name
                // below takes header as given, so it stays null when the column header was used.
                menuItem.FieldLabel = header ?? filterColumn.Header;
                menuItem.LabelWidth = FiltersLabelWidth;
                // This attribute comes from accessPath, not from filterColumn. It decides the
                // assembly used for the date format lookup and the Filter.FilterType at the end,
                // while filterColumn decides which control is built.
                var columnAttr = ManagedEntityUtils.GetColumnAttribute(accessPath);
                // The assembly's simple name is the key into ConfigurationsByAssembly when the
                // date range parameters pick their dialect date format.
                var namespaceProject = columnAttr.Table.Type.Assembly.GetName().Name;

                // The key is "_" + component index + separator + collection index. For example, on
                // the fourth call (index 3) with no filterCollectionIndex, it falls back to
                // curretFilterCollectionIndex and becomes "_3", the separator, then that index.
                var filterKey = "_"
                                + currentComponentIndex
                                + Cfg.ConfigurationEnvironment.UniversalDialect.InternalAliasSeparator
                                + (filterCollectionIndex ?? curretFilterCollectionIndex); //IndiceSequencial
                // The result replaces the raw key and is used from here on as the base of every
                // control ID, store parameter name and Filters dictionary key for this filter.
                filterKey = FilterUtils.GetFilterAccessPath(accessPath, filterKey);

                var componentNotVisible = false;

                // Without an explicit name the filter key doubles as the value control's ID and as
                // the key in FiltersByName.
                filterName = filterName ?? filterKey;

                // The plain access path recovered from the key identifies this filter in both the
                // saved-config collection and the user's saved profile.
                var pureAccessPath = FilterUtils.ParseAccessPathFromFilter(filterKey, "___");

                // Every filter, visible or not, is recorded with its config and header when a
                // collection for saving is being gathered.
                if (FilterConfigToSave != null)
                    FilterConfigToSave.Add(pureAccessPath, new FilterConfig(filterConfig.Config, header));

                #region Filtro salvo

                // A saved user profile takes precedence. A filter missing from it is hidden unless
                // isFixed, and the static Hidden setting is then not consulted at all. Only
                // without a profile does filterConfig.Config decide visibility.
                if (UsuarioFilterConfig != null)
                {
                    if (!UsuarioFilterConfig.Contains(pureAccessPath) && !isFixed)
                    {
                        menuItem.Hidden = true;
                        componentNotVisible = true;
                    }
                }
                else  //Se não existir perfil salvo, usa do acessPath do estatico
                {
                    if (filterConfig.Config == FilterConfigEnum.Hidden)
                    {
                        menuItem.Hidden = true;
                        componentNotVisible = true;
                    }
                }

                #endregion

                // The menu item ID is set even for hidden filters, so it follows the same
                // key-based pattern in every case.
                menuItem.ID = filterKey + Cfg.ConfigurationEnvironment.UniversalDialect.InternalAliasSeparator + "ComponentMenuItem";

                Field filterValueComponent = null; //Recebe o componente de valor a ser filtrado

                // Hidden filters get no menu entry, control, store parameter or client script.
                // They still reach the registration below, with a null Control.
                if (!componentNotVisible)
                {
                    // New items go before the menu's trailing items: two of them when a profile
                    // button exists, otherwise one. For example, a 5-item menu with BtnPerfil
                    // inserts at index 3. The menu must already hold at least that many items, or
                    // the negative index makes Insert throw.
                    if (BtnPerfil != null)
                    {
                        BtnFilters.Menu.Primary.Items.Insert(BtnFilters.Menu.Primary.Items.Count - 2, menuItem);
                    }
                    else
                    {
                        BtnFilters.Menu.Primary.Items.Insert(BtnFilters.Menu.Primary.Items.Count - 1, menuItem);
                    }

                    // An explicit Select or IsNull type wins over the column's data type. It gives a
                    // three-state combo whose "null" value means no filtering (IsNull: "false" is null).
                    if (filterConfig.FilterType == FilterTypeEnum.Select || filterConfig.FilterType == FilterTypeEnum.IsNull)
                    {
                        // An explicit Select or IsNull FilterType takes this three-state combo
                        // branch regardless of the property's actual type.
                        var field = new CompositeField { Width = 150, LabelSeparator = "" };
                        field.ID = filterKey + Cfg.ConfigurationEnvironment.UniversalDialect.InternalAliasSeparator + "CompositeField";

                        PComboBox combo = new PComboBox();
                        combo.Width = 100;
                        combo.ID = filterName;
                        combo.Editable = false;
                        // View state is off, so the selection is not restored from view state
                        // between requests.
                        combo.ViewStateMode = ViewStateMode.Disabled;

                        // After a value is picked, showMenu is called on the filter button so the
                        // menu is shown again instead of staying closed.
                        combo.Listeners.Select.Handler += string.Format("{0}.showMenu();", BtnFilters.ClientID);

                        combo.Items.Add(new ListItem { Text = "Todos", Value = "null" });
                        combo.Items.Add(new ListItem { Text = "Não", Value = "false" });
                        combo.Items.Add(new ListItem { Text = "Sim", Value = "true" });

                        // The first initial value is normalised with FormatBoolean, and the same
                        // string both selects the combo item and seeds the server-side initial
                        // parameter.
                        if (initialValues != null && !Page.IsPostBack)
                        {
                            combo.SetValue(FormaterUtils.FormatBoolean(initialValues[0]));
                            InitialBaseParam.Add(new Parameter(filterKey, FormaterUtils.FormatBoolean(initialValues[0])));
                        }

                        field.Items.Add(combo);
                        menuItem.Component.Add(field);

                        filterValueComponent = combo;

                        // The snippet is appended rather than assigned, so one button click runs
                        // the snippets of every filter added so far. Each snippet tags its
                        // control's element with the menu ID and binds tabByEnter on keyup.
                        BtnFilters.Listeners.Click.Handler +=
                                string.Format("{0}.el.dom.parentMenuId = '{1}'; $('#{0}').on('keyup', tabByEnter);",
                                    filterValueComponent.ClientID, BtnFilters.Menu.Primary.ClientID);

                        // ParameterMode.Raw sends the string as a JavaScript expression evaluated
                        // on each store load. The "|| ''" turns an empty, null or false value into
                        // an empty string.
                        StorePrimary.BaseParams.Add(new Parameter(filterKey,
                            string.Format("{0}.getValue() || ''", combo.ClientID), ParameterMode.Raw));
                    }
                    else if (filterColumn.Property.PropertyType.GetPureType() == typeof(DateTime))
                    {
                        // Any of the four range operators builds two date boxes. Every other
                        // operator on a DateTime property gets a single box.
                        if (compareOperator.Equals(OperatorEnum.Between) ||
                            compareOperator.Equals(OperatorEnum.NotBetween) ||
                            compareOperator.Equals(OperatorEnum.DateBetween) ||
                            compareOperator.Equals(OperatorEnum.DateNotBetween))
                        {
                            //Monta componente de data
                            var field = new CompositeField { Width = 400, LabelSeparator = ":" };
                            field.ID = filterKey + Cfg.ConfigurationEnvironment.UniversalDialect.InternalAliasSeparator + "CompositeField";

                            PDateBox txtDate1 = new PDateBox();
                            txtDate1.Width = 100;
                            // The ___0 and ___1 suffixes mark the lower and upper bound. The store
                            // parameters use the same suffixes on filterKey, so each bound travels
                            // under its own name.
                            txtDate1.ID = filterName + "___0";
                            txtDate1.IgnoreBlurInitValue = true;
                            txtDate1.ViewStateMode = ViewStateMode.Disabled;

                            var labelAnd = new PLabel();
                            labelAnd.Text = " _ ";

                            PDateBox txtDate2 = new PDateBox();
                            txtDate2.Width = 100;
                            txtDate2.ID = filterName + "___1";
                            txtDate2.IgnoreBlurInitValue = true;
                            txtDate2.ViewStateMode = ViewStateMode.Disabled;

                            field.Items.Add(txtDate1);
                            field.Items.Add(labelAnd);
                            field.Items.Add(txtDate2);
                            menuItem.Component.Add(field);

                            // With a single initial value, both bounds take it. For example, [d]
                            // gives the range d to d, and [d1, d2] gives d1 to d2. An empty array
                            // fails at initialValues[0].
                            if (initialValues != null && !Page.IsPostBack)
                            {
                                txtDate1.SetValue(initialValues[0]);
                                if (initialValues.Length > 1)
                                {
                                    txtDate2.SetValue(initialValues[1]);
                                }
                                else
                                {
                                    txtDate2.SetValue(initialValues[0]);
                                }
                                // Server-side initial bounds go through ToDateTime and FormatDate,
                                // whereas the client-side parameters below format with the
                                // dialect's date pattern.
                                InitialBaseParam.Add(new Parameter(filterKey + "___0", FormaterUtils.FormatDate(ConvertibleUtils.ToDateTime(initialValues[0]))));
                                InitialBaseParam.Add(new Parameter(filterKey + "___1", FormaterUtils.FormatDate(ConvertibleUtils.ToDateTime(initialValues.Length > 1 ? initialValues[1] : initialValues[0]))));
                            }

                            BtnFilters.Listeners.Click.Handler +=
                               string.Format("{0}.el.dom.parentMenuId = '{1}'; $('#{0}').on('keyup', tabByEnter);",
                                   txtDate1.ClientID, BtnFilters.Menu.Primary.ClientID);

                            BtnFilters.Listeners.Click.Handler +=
                               string.Format("{0}.el.dom.parentMenuId = '{1}'; $('#{0}').on('keyup', tabByEnter);",
                                   txtDate2.ClientID, BtnFilters.Menu.Primary.ClientID);

                            // Each bound is formatted in the browser with the date format of the
                            // dialect configured for the entity's assembly, converted to a
                            // JavaScript pattern. An empty box yields ''.
                            StorePrimary.BaseParams.Add(new Parameter(filterKey + "___0", string.Format("Ext.util.Format.date({0}.getValue(), '{1}') || ''", txtDate1.ClientID, Cfg.ConfigurationEnvironment.ConfigurationsByAssembly[namespaceProject].Dialect.GetDateFormat.ToJavaScriptDateFormat()), ParameterMode.Raw));
                            StorePrimary.BaseParams.Add(new Parameter(filterKey + "___1", string.Format("Ext.util.Format.date({0}.getValue(), '{1}') || ''", txtDate2.ClientID, Cfg.ConfigurationEnvironment.ConfigurationsByAssembly[namespaceProject].Dialect.GetDateFormat.ToJavaScriptDateFormat()), ParameterMode.Raw));
                        }
                        else
                        {
                            // Single-date filter: one box named exactly filterName, keyed by the
                            // unsuffixed filterKey.
                            var field = new CompositeField { Width = 110, LabelSeparator = ":" };
                            field.ID = filterKey + Cfg.ConfigurationEnvironment.UniversalDialect.InternalAliasSeparator + "CompositeField";

                            PDateBox txtDate = new PDateBox();
                            txtDate.Width = 100;
                            txtDate.ID = filterName;
                            txtDate.IgnoreBlurInitValue = true;
                            txtDate.ViewStateMode = ViewStateMode.Disabled;

                            if (initialValues != null && !Page.IsPostBack)
                            {
                                txtDate.SetValue(initialValues[0]);
                                InitialBaseParam.Add(new Parameter(filterKey, FormaterUtils.FormatDate(ConvertibleUtils.ToDateTime(initialValues[0]))));
                            }

                            field.Items.Add(txtDate);
                            menuItem.Component.Add(field);

                            filterValueComponent = txtDate;

                            BtnFilters.Listeners.Click.Handler +=
                                string.Format("{0}.el.dom.parentMenuId = '{1}'; $('#{0}').on('keyup', tabByEnter);",
                                    filterValueComponent.ClientID, BtnFilters.Menu.Primary.ClientID);

                            // Unlike the range bounds, this value is sent as getValue() without
                            // dialect formatting.
                            StorePrimary.BaseParams.Add(new Parameter(filterKey,
                                string.Format("{0}.getValue() || ''", txtDate.ClientID), ParameterMode.Raw));
                        }
                    }
                    else if (filterColumn.Property.PropertyType.GetPureType() == typeof(bool))
                    {
                        var field = new CompositeField { Width = 150, LabelSeparator = "" };
                        field.ID = filterKey + Cfg.ConfigurationEnvironment.UniversalDialect.InternalAliasSeparator + "CompositeField";
                        // A bool property without Select or IsNull becomes a checkbox only when
                        // CheckBox is configured. Otherwise it becomes a three-state combo.
                        if (filterConfig.FilterType == FilterTypeEnum.CheckBox)
                        {
                            var checkBox = new PCheckBox();
                            checkBox.Width = 100;
                            checkBox.Height = 22;
                            checkBox.ID = filterName;

                            if (initialValues != null && !Page.IsPostBack)
                            {
                                checkBox.Checked = ConvertibleUtils.ToBoolean(initialValues[0]);
                                // The control receives ToBoolean of the initial value, while the
                                // initial parameter receives the FormatBoolean string of the same
                                // value.
                                InitialBaseParam.Add(new Parameter(filterKey, FormaterUtils.FormatBoolean(initialValues[0])));
                            }

                            field.Items.Add(checkBox);
                            menuItem.Component.Add(field);

                            filterValueComponent = checkBox;

                            BtnFilters.Listeners.Click.Handler +=
                               string.Format("{0}.el.dom.parentMenuId = '{1}'; $('#{0}').on('keyup', tabByEnter);",
                                   filterValueComponent.ClientID, BtnFilters.Menu.Primary.ClientID);

                            // An unchecked box returns false, which "|| ''" turns into an empty
                            // string. In this form a checkbox can only send true or no filter,
                            // never false.
                            StorePrimary.BaseParams.Add(new Parameter(filterKey,
                                string.Format("{0}.getValue() || ''", checkBox.ClientID), ParameterMode.Raw));

                            // The profile button's direct event carries the current value under
                            // the control's client ID, so saving a profile can read what is
                            // selected.
                            if (BtnPerfil != null)
                            {
                                BtnPerfil.DirectEvents.Click.ExtraParams.Add(new Parameter(checkBox.ClientID,
                                string.Format("{0}.getValue()", checkBox.ClientID), ParameterMode.Raw));
                            }

                            // Only controls in ComponentsPerfil take part in profile handling.
                            // Text and date boxes are never added to it.
                            ComponentsPerfil.Add(checkBox);
                        }
                        else
                        {
                            PComboBox combo = new PComboBox();
                            combo.Width = 100;
                            combo.ID = filterName;
                            combo.Editable = false;
                            combo.ViewStateMode = ViewStateMode.Disabled;

                            // Here "Sim" precedes "Não", the reverse of the Select/IsNull combo
                            // above, although the values are the same.
                            combo.Items.Add(new ListItem { Text = "Todos", Value = "null" });
                            combo.Items.Add(new ListItem { Text = "Sim", Value = "true" });
                            combo.Items.Add(new ListItem { Text = "Não", Value = "false" });

                            if (!Page.IsPostBack)
                            {
                                if (initialValues != null)
                                {
                                    combo.SetValue(FormaterUtils.FormatBoolean(initialValues[0]));
                                    InitialBaseParam.Add(new Parameter(filterKey, FormaterUtils.FormatBoolean(initialValues[0])));
                                }
                                else
                                {
                                    combo.SetValue("null");
                                }
                            }

                            field.Items.Add(combo);
                            menuItem.Component.Add(field);

                            filterValueComponent = combo;

                            BtnFilters.Listeners.Click.Handler +=
                                string.Format("{0}.el.dom.parentMenuId = '{1}'; $('#{0}').on('keyup', tabByEnter);",
                                    filterValueComponent.ClientID, BtnFilters.Menu.Primary.ClientID);

                            // "false" and "null" are non-empty strings, so both reach the store
                            // unchanged. Only an empty selection becomes ''.
                            StorePrimary.BaseParams.Add(new Parameter(filterKey,
                                string.Format("{0}.getValue() || ''", combo.ClientID), ParameterMode.Raw));

                            if (BtnPerfil != null)
                            {
                                BtnPerfil.DirectEvents.Click.ExtraParams.Add(new Parameter(combo.ClientID,
                                string.Format("{0}.getValue()", combo.ClientID), ParameterMode.Raw));
                            }

                            ComponentsPerfil.Add(combo);
                        }
                    }
                    else if (filterColumn.Property.PropertyType.GetPureType().IsEnum)
                    {
                        var field = new CompositeField { Width = 150, LabelSeparator = "" };
                        field.ID = filterKey + Cfg.ConfigurationEnvironment.UniversalDialect.InternalAliasSeparator + "CompositeField";
                        PComboBox combo = new PComboBox();
                        combo.Width = 147;
                        combo.ID = filterName;
                        combo.Editable = false;
                        combo.ViewStateMode = ViewStateMode.Disabled;

                        field.Items.Add(combo);
                        menuItem.Component.Add(field);

                        combo.Listeners.Select.Handler += string.Format("{0}.showMenu();", BtnFilters.ClientID);

                        // The items and any initial value are set only on the first request, and
                        // the combo has view state disabled.
                        if (!Page.IsPostBack)
                        {
                            if (filterConfig.FilterType != FilterTypeEnum.SelectRequired)
                            {
                                combo.Items.Add(new ListItem { Text = "Todos", Value = "false" });
                            }

                            combo.FillFromEnum(filterColumn.Property.PropertyType.GetPureType());

                            if (initialValues != null)
                            {
                                combo.SetValue(initialValues[0]);
                                // The initial parameter is the enum value converted to an integer.
                                // For example, a member with value 2 is sent as "2" through
                                // FormatInteger.
                                InitialBaseParam.Add(new Parameter(filterKey, FormaterUtils.FormatInteger(ConvertibleUtils.ToInteger(initialValues[0]))));
                            }
                        }

                        filterValueComponent = combo;

                        StorePrimary.BaseParams.Add(new Parameter(filterKey,
                                string.Format("{0}.getValue() || ''", combo.ClientID), ParameterMode.Raw));

                        BtnFilters.Listeners.Click.Handler +=
                                string.Format("{0}.el.dom.parentMenuId = '{1}'; $('#{0}').on('keyup', tabByEnter);",
                                    filterValueComponent.ClientID, BtnFilters.Menu.Primary.ClientID);

                        if (BtnPerfil != null)
                        {
                            BtnPerfil.DirectEvents.Click.ExtraParams.Add(new Parameter(combo.ClientID,
                            string.Format("{0}.getValue()", combo.ClientID), ParameterMode.Raw));
                        }

                        ComponentsPerfil.Add(combo);
                    }
                    else
                    {
                        // Remaining types default to a text box. A property whose type is an
                        // entity class gets an entity search field instead.
                        Type inputComponent = typeof(PTextBox);
                        if (DbTypeUtils.IsEntityClass(filterColumn.Property.PropertyType)) inputComponent = typeof(PEntitySearchField);

                        if (inputComponent == typeof(PTextBox))
                        {
                            PTextBox text = new PTextBox();
                            text.Width = 100;
                            text.ID = filterName;
                            text.IgnoreBlurInitValue = true;
                            text.TipoDeDado = DataType.Text;
                            text.ViewStateMode = ViewStateMode.Disabled;

                            if (initialValues != null && !Page.IsPostBack)
                            {
                                text.SetValue(initialValues[0]);
                                InitialBaseParam.Add(new Parameter(filterKey, FormaterUtils.FormatString(initialValues[0])));
                            }

                            // Only string properties widen to 355. Numbers and other non-entity
                            // types keep width 100.
                            if (filterColumn.Property.PropertyType == typeof(string))
                            {
                                text.Width = 355;
                            }

                            // The text box goes straight into the menu item, without the
                            // CompositeField wrapper the other branches use.
                            menuItem.Component.Add(text);
                            StorePrimary.BaseParams.Add(new Parameter(filterKey,
                                string.Format("{0}.getValue() || ''", text.ClientID), ParameterMode.Raw));

                            filterValueComponent = text;

                            BtnFilters.Listeners.Click.Handler +=
                                string.Format("{0}.el.dom.parentMenuId = '{1}'; $('#{0}').on('keyup', tabByEnter);",
                                    filterValueComponent.ClientID, BtnFilters.Menu.Primary.ClientID);
                        }
                        else if (inputComponent == typeof(PEntitySearchField))
                        {
                            // An instance of the referenced entity type is created to read its key
                            // property, pre-filters and type.
                            IEntity entityManaged;
                            try
                            {
                                entityManaged = EntityUtils.InitializeEntity<IEntity>(filterColumn.Property.PropertyType.Assembly,
                                    filterColumn.Property.PropertyType.FullName);
                            }
                            catch
                            {
                                // Any failure to create the entity surfaces as this message with
                                // the type's full name, and the inner exception is not kept.
                                throw new Exception(String.Format("Tabela inexistente [{0}].", filterColumn.Property.PropertyType.FullName));
                            }

                            var field = new CompositeField { Width = 400, LabelSeparator = ":" };
                            field.ID = filterKey + Cfg.ConfigurationEnvironment.UniversalDialect.InternalAliasSeparator + "CompositeField";

                            // A disabled companion box, set as DefaultTextControl, sits beside the
                            // search field in the composite.
                            PTextBox txtControleValor = new PTextBox();
                            txtControleValor.ControleDeDado = DataControl.ControledByFrontEnd;
                            txtControleValor.Disabled = true;
                            txtControleValor.Width = 250;
                            txtControleValor.ID = filterName + "DefaultTextControl";
                            txtControleValor.ViewStateMode = ViewStateMode.Disabled;

                            PEntitySearchField psfEntitySearch = new PEntitySearchField();
                            psfEntitySearch.IgnoreBlurInitValue = true;
                            psfEntitySearch.TipoDeDado = DataType.Inteiro;

                            // The search field's data type follows the first key property: Inteiro
                            // by default, Text when that key is a string.
                            var keyProperty = entityManaged.GetFirstKeyProperty();
                            if (keyProperty.PropertyType == typeof(string))
                            {
                                psfEntitySearch.TipoDeDado = DataType.Text;
                            }

                            psfEntitySearch.TriggerIcon = TriggerIcon.Search;
                            psfEntitySearch.Width = 100;
                            psfEntitySearch.ID = filterName;
                            psfEntitySearch.DefaultTextControl = txtControleValor;
                            psfEntitySearch.ViewStateMode = ViewStateMode.Disabled;

                            // An explicit entityType replaces the created entity's type for the
                            // page lookup below.
                            Type entitySearchFieldType = entityType ?? entityManaged.GetType();

                            if (StringUtils.IsEmpty(url))
                            {
                                // Without a url, the search page is found by the MD5 hash of the
                                // entity type's full name. That page's EntityTypeConsulta, when
                                // present, replaces entityManaged, so its type and pre-filters
                                // drive the search field.
                                PageVO dataAccess = Core.Repository.PaginasByEntityMd5[EncryptUtils.EncryptMd5(entitySearchFieldType.FullName)];
                                psfEntitySearch.ConsultaUrl = dataAccess.Url;
                                if (dataAccess.EntityTypeConsulta != null)
                                {
                                    entityManaged = EntityUtils.InitializeEntity<IEntity>(dataAccess.EntityTypeConsulta);
                                    entitySearchFieldType = entityManaged.GetType();
                                }

                            }
                            else
                            {
                                psfEntitySearch.ConsultaUrl = url;
                            }

                            // EntityType and EntityFullName come from entityManaged after any
                            // replacement above, not from entitySearchFieldType.
                            psfEntitySearch.EntityType = entityManaged.GetType();
                            psfEntitySearch.EntityFullName = entityManaged.GetType().FullName;

                            //Adiciona Filtros a consulta
                            var preFilterExpressions = entityManaged.PreFilterExpressions;
                            // Each pre-filter expression declared by the entity is passed to the
                            // search field, narrowing what the lookup page can return.
                            if (preFilterExpressions != null)
                            {
                                foreach (var expressions in preFilterExpressions)
                                {
                                    psfEntitySearch.AddPreFilter(expressions);
                                }
                            }

                            // A trigger click and a special key both raise direct events handled
                            // by the shared handlers in UserControlsExtension.
                            psfEntitySearch.DirectEvents.TriggerClick.Event +=
                                UserControlsExtension.TriggerFieldConsultaClick_Event;
                            psfEntitySearch.DirectEvents.SpecialKey.Event +=
                                UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                            filterValueComponent = psfEntitySearch;

                            field.Items.Add(psfEntitySearch);
                            field.Items.Add(txtControleValor);
                            menuItem.Component.Add(field);

                            // The store receives the selected entity's DefaultId from the
                            // client-side field, or '' when nothing is chosen.
                            StorePrimary.BaseParams.Add(new Parameter(filterKey,
                                string.Format("{0}.Entity.DefaultId || ''", psfEntitySearch.ClientID), ParameterMode.Raw));

                            BtnFilters.Listeners.Click.Handler +=
                                string.Format("{0}.el.dom.parentMenuId = '{1}'; $('#{0}').on('keyup', tabByEnter);",
                                    psfEntitySearch.ClientID, BtnFilters.Menu.Primary.ClientID);

                            if (BtnPerfil != null)
                            {
                                BtnPerfil.DirectEvents.Click.ExtraParams.Add(new Parameter(psfEntitySearch.ClientID,
                                string.Format("{0}.Entity.DefaultId", psfEntitySearch.ClientID), ParameterMode.Raw));
                            }

                            ComponentsPerfil.Add(psfEntitySearch);

                            // An initial value here must be an IEntity, because the cast throws
                            // otherwise. Its PrimaryKey is reduced to alphanumeric characters for
                            // the initial parameter.
                            if (initialValues != null && !Page.IsPostBack)
                            {
                                entityManaged = (IEntity)initialValues[0];
                                psfEntitySearch.SearchEntity(entityManaged);
                                InitialBaseParam.Add(new Parameter(filterKey, entityManaged.PrimaryKey.OnlyAlphaNumericChars()));
                            }

                            #region Define valores iniciais por filtro salvo

                            // Saved user defaults apply only on the first request. They are looked
                            // up by the name Filter.GetEntitySearchFieldName derives from
                            // accessPath.
                            if (!componentNotVisible && UsuarioFilterDefaultConfig != null && UsuarioFilterDefaultConfig.Count > 0 &&
                                 !Page.IsPostBack)
                            {
                                var entitySearchFieldName = Filter.GetEntitySearchFieldName(accessPath);
                                if (UsuarioFilterDefaultConfig.ContainsKey(entitySearchFieldName))
                                {
                                    var filterDefaultConfig = UsuarioFilterDefaultConfig[entitySearchFieldName];
                                    // The entity filled here is entityManaged, which may already
                                    // be the initial-value entity from above. It is shown through
                                    // SearchEntityWithoutSearch rather than SearchEntity.
                                    IEntity entityFilled = EntityUtils.FillEntity(entityManaged, filterDefaultConfig.DefaultValue);
                                    psfEntitySearch.SearchEntityWithoutSearch(entityFilled);
                                }
                            }

                            #endregion
                        }
                    }
                }

                // A Filter is created and registered for every call, including hidden ones, so
                // saved or initial values stay reachable by name and key.
                var filter = new Filter("", null, null, compareOperator);
                filter.InitialValue = initialValues;
                // The type stored here comes from the accessPath attribute, which can differ from
                // filterColumn's type used to pick the control.
                filter.FilterType = columnAttr.Property.PropertyType;
                filter.Name = header;
                filter.Required = required;
                filter.FilterConfig = filterConfig;
                filter.CustomName = filterName;
                filter.FilterKey = filterKey;
                filter.Control = filterValueComponent;
                filter.IsCustom = isCustom;

                // Value is set only when at least one initial value exists. An empty array still
                // lands in InitialValue.
                if (initialValues != null && initialValues.Length > 0)
                {
                    filter.Value = initialValues;
                }

                // The same object is stored under the control name and under the store parameter
                // key, so a lookup through either dictionary returns the same filter.
                this.SearchConfig.FiltersByName.AddOverride(filterName, filter);
                this.SearchConfig.Filters.AddOverride<string, Filter>(filterKey, filter);

                // The index moves on only after the key was built, and hidden filters consume one
                // too. A second call therefore never reuses "_3..." from the first.
                currentComponentIndex++;

                // With isAddToFilterAll, the raw access path goes into FiltersAll, and the flag is
                // forced on even for a caller-supplied config.
                if (isAddToFilterAll)
                {
                    this.SearchConfig.FiltersAll.AddUnique(accessPath);
                    filter.FilterConfig.IsAddOnFilterAll = true;
                }

                // FilterParams points at the store's base parameter collection itself, so it
                // reflects every parameter added by all filters so far.
                FilterParams = StorePrimary.BaseParams;
                IsFilterInitialized = true;

                // AutoRender is set last, after the menu item's components are in place.
                menuItem.AutoRender = true;

                return filter;
            }
            catch
            {
                // Rethrowing with a bare throw keeps the original exception and stack trace.
                throw;
            }
        }
    }
}
