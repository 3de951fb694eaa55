/*
 * Shows an Analysis Services cube in a DevExpress pivot grid and lets the logged-in user save,
 * reload, delete and export named layouts of it. The cube key arrives encrypted in the "Cube"
 * query string on every request. On the first load, ConfigurePivotGrid walks the server metadata
 * and builds one grid field per measure and per dimension attribute. It shows only the fields
 * listed in the stored layout named by the encrypted "Analise" query string, then binds the grid
 * over OLAP. Choosing a layout or reprocessing the cube redirects back to this page, so a layout
 * takes effect through a fresh first load. Layouts are stored per user and cube as JSON keyed by
 * field name.
 */
#region Using

using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Veltatec.Serialization.Enums;
using Veltatec.Serialization.Serializers;
using DevExpress.Utils;
using DevExpress.Web.ASPxPivotGrid;
using DevExpress.XtraPivotGrid;
using DevExpress.XtraPivotGrid.Data;
using Ext.Net;
using Microsoft.AnalysisServices;
using PelnoDex.Domain.Contracts;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Util;
using System;
using System.Data.OleDb;
using System.Collections.Generic;
using PelnoDex.Domain.Entities.Sistema.Usuario;

#endregion

namespace PelnoDex.Web.Operacoes.BI
{
    public partial class FrmCubeViewer : WPGenerica
    {
        #region Propriedades
        /// <summary>
        /// Decrypted cube key from the "Cube" query string, set again on every Page_Load. It is the
        /// key into ConfigBI.Cubes and the cube filter on every stored-layout lookup, save and
        /// delete.
        /// </summary>
        public String NomeCubo { get; set; }
        #endregion

        #region Metodos
        /// <summary>
        /// Handlers are attached in code, so they are wired on every request, postbacks included,
        /// and NomeCubo is decoded before any handler runs. Only the first load builds the grid and
        /// fills the layout list.
        /// </summary>
        protected override void Page_Load(Object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            // Adds the script tags to the page head at run time, with each path resolved against
            // the application root.
            var htmlHeadAppender = new System.Web.UI.LiteralControl($@"
                <script src=""{ControlUtils.ResolveUrl(Page, $"~/Scripts/jquery.min.js")}""></script>
                <script src=""{ControlUtils.ResolveUrl(Page, $"~/Scripts/kendo/kendo.all.js")}""></script>
                <script src=""{ControlUtils.ResolveUrl(Page, "~/Scripts/PScript.1.2025.11.1.js")}""></script>
                <script src=""{ControlUtils.ResolveUrl(Page, "~/Scripts/ExtHelper.1.2025.11.1.js")}""></script>
            ");
            this.Page.Header.Controls.Add(htmlHeadAppender);
            this.btnSalvar.DirectClick += this.btnSalvar_Click;
            // IsUpload makes the export click post as a full form submit, so the exporter can
            // write the file into the response.
            btnSalvar.DirectEvents.Click.IsUpload = true;
            this.cmbAnalise.DirectSelect += this.cmbAnalise_Select;
            this.btnSalvarAnalise.DirectClick += this.btnSalvarAnalise_Click;
            this.btnExcluirAnalise.DirectClick += this.btnExcluirAnalise_Click;
            this.btnProcessar.DirectClick += this.btnProcessar_Click;
            this.NomeCubo = EncryptUtils.Decrypt(Request.QueryString["Cube"]);
            if (!this.IsPostBack)
            {
                this.pivotCustomization.Style.Add("background", "transparent");
                this.pivotCustomization.Visible = true;
                this.pivotGrid.Visible = true;
                this.lblTitulo.Show();
                // ConfigurePivotGrid reads "Analise" from the query string on its own, so the grid
                // is shaped before the combo selection below is set.
                this.ConfigurePivotGrid();
                // Starts with nothing selected. The loop below changes this only when a listed
                // layout name equals the decrypted "Analise" value.
                this.cmbAnalise.SelectedIndex = -1;
                var usuarioLogado = PageUtils.GetUsuarioLogado(Page);
                UsuarioCuboAnaliseVO cuboAnalise = new UsuarioCuboAnaliseVO();
                // Loads every layout this user saved for this cube. The counter i tracks the
                // position each name takes in the combo, so a match can be selected by index.
                var analises = EntityUtils.GetAll(cuboAnalise, () => cuboAnalise.Usuario.Id == usuarioLogado.Id, () => cuboAnalise.NomeCubo == NomeCubo);
                var i = 0;
                foreach (var analise in analises)
                {
                    this.cmbAnalise.Items.Add(new ListItem() { Text = analise.NomeAnalise, Value = analise.NomeAnalise });
                    if (Request.QueryString["Analise"] != null)
                    {
                        // The query value is decrypted again for each layout. If several layouts
                        // shared a name, the index of the last one would be kept.
                        if (EncryptUtils.Decrypt(Request.QueryString["Analise"]) == analise.NomeAnalise)
                        {
                            this.cmbAnalise.SelectedIndex = i;
                        }
                    }
                    i++;
                }
            }
        }
        /// <summary>
        /// Fully processes every dimension of the configured cube and then the cube itself, so the
        /// server rebuilds its data. Afterwards it redirects to this page with the current query
        /// values, so the grid is rebuilt against the processed cube. Any exception becomes a
        /// message box.
        /// </summary>
        private void btnProcessar_Click(Object sender, DirectEventArgs e)
        {
            try
            {
                using (Server server = ConfigBI.GetServer())
                {
                    foreach (Database database in server.Databases)
                    {
                        if (database.Name == ConfigBI.Database)
                        {
                            foreach (Cube cube in database.Cubes)
                            {
                                // Matches on the configured cube name from ConfigBI.Cubes, not on
                                // the raw NomeCubo key.
                                if (cube.Name == ConfigBI.Cubes[NomeCubo].Name)
                                {
                                    foreach (CubeDimension cubedimension in cube.Dimensions)
                                    {
                                        Dimension dimension = cubedimension.Dimension;
                                        dimension.Process(ProcessType.ProcessFull);
                                    }
                                    cube.Process(ProcessType.ProcessFull);
                                }
                            }
                        }
                    }
                    server.Disconnect();
                }
                var uri = Request.Url;
                // Rebuilds the query string from the current request values. The encrypted Cube
                // value is kept exactly as received, and Analise is carried only when present, so
                // the same layout reloads after processing.
                var queryStringArgs = QueryStringArray.New(
                    QueryString.New("Q", Request.QueryString["Q"]),
                    QueryString.New(QUERY_STRING_MENU_ID, Request.QueryString[QUERY_STRING_MENU_ID]),
                    QueryString.New(QUERY_STRING_PAGE_ID, Request.QueryString[QUERY_STRING_PAGE_ID]),
                    QueryString.New("TabId", Request.QueryString["TabId"]),
                    QueryString.New("Cube", Request.QueryString["Cube"])
                    );
                if (Request.QueryString["Analise"] != null)
                {
                    queryStringArgs.Add(QueryString.New("Analise", Request.QueryString["Analise"]));
                }

                // Redirects to the page's own absolute path with the rebuilt arguments, so the
                // next request is a first load and ConfigurePivotGrid runs again.
                Response.Redirect(queryStringArgs.Url($"{uri.Scheme}{Uri.SchemeDelimiter}{uri.Authority}{uri.AbsolutePath}"));
                ControlUtils.ShowMessageBox("Cubo processado com sucesso.");
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox($"{ex.Message}");
            }
        }

        /// <summary>
        /// Shows any failure while switching layout in a message box instead of an error page.
        /// </summary>
        private void cmbAnalise_Select(Object sender, DirectEventArgs e)
        {
            try
            {
                LoadAnalise();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox($"{ex.Message}");
            }
        }

        /// <summary>
        /// Looks up the selected layout for this user and cube. If it exists, redirects with its
        /// name encrypted in "Analise", and ConfigurePivotGrid applies it on that next load. A
        /// missing layout and any exception during lookup or redirect both come out as the same
        /// generic message.
        /// </summary>
        private void LoadAnalise()
        {
            try
            {
                var usuarioLogado = PageUtils.GetUsuarioLogado(Page);
                // Uses the selected item's value, which Page_Load and SalvarAnalise set equal to
                // the layout name.
                var nomeAnalise = this.cmbAnalise.SelectedItem.Value;
                UsuarioCuboAnaliseVO cuboAnalise = new UsuarioCuboAnaliseVO();
                cuboAnalise = EntityUtils.GetEntityByCriteria(cuboAnalise,
                    () => cuboAnalise.Usuario.Id == usuarioLogado.Id, () => cuboAnalise.NomeAnalise == nomeAnalise, () => cuboAnalise.NomeCubo == NomeCubo);
                if (cuboAnalise != null)
                {
                    var uri = Request.Url;
                    var queryStringArgs = QueryStringArray.New(
                    QueryString.New("Q", Request.QueryString["Q"]),
                    QueryString.New(QUERY_STRING_MENU_ID, Request.QueryString[QUERY_STRING_MENU_ID]),
                    QueryString.New(QUERY_STRING_PAGE_ID, Request.QueryString[QUERY_STRING_PAGE_ID]),
                    QueryString.New("TabId", Request.QueryString["TabId"]),
                    QueryString.New("Cube", Request.QueryString["Cube"]),
                    QueryString.New("Analise", EncryptUtils.Encrypt(nomeAnalise))
                    );
                    Response.Redirect(queryStringArgs.Url($"{uri.Scheme}{Uri.SchemeDelimiter}{uri.Authority}{uri.AbsolutePath}"));
                }
                else
                {
                    throw new Exception("Erro ao carregar análise.");
                }
            }
            catch
            {
                throw new Exception("Erro ao carregar análise.");
            }
        }
        /// <summary>
        /// Turns the current grid state into a layout and stores it under nomeAnalise for this user
        /// and cube, then rebuilds the combo with the saved name selected. Only visible fields are
        /// kept, each with its area, sort order and excluded filter values. The excluded values are
        /// stored in FiltersIncluded, and ConfigurePivotGrid reads them back into ValuesExcluded,
        /// so both sides must stay in step.
        /// </summary>
        private void SalvarAnalise(String nomeAnalise)
        {
            ISerializer serializer = SerializerFactory.CreateSerializer(SerializationType.Json);
            Dictionary<String, PivotFieldJson> visibleFields = new Dictionary<String, PivotFieldJson>();
            foreach (PivotGridField field in this.pivotGrid.Fields)
            {
                if (field.Visible)
                {
                    // Keys each entry by FieldName, the same bracketed name ConfigurePivotGrid
                    // builds, so the entry can be found again by that key on reload.
                    // Dictionary.Add throws if a field name repeats.
                    visibleFields.Add(field.FieldName, new PivotFieldJson() { Area = field.Area, Order = field.SortOrder, FiltersIncluded = field.FilterValues.ValuesExcluded });
                }
            }
            // Refuses to store a layout with no visible fields. The exception text reaches the
            // user through btnSalvarAnalise_Click.
            if (visibleFields.Count == 0)
            {
                throw new Exception("A há campos selecionados para a análise.");
            }
            var usuarioLogado = PageUtils.GetUsuarioLogado(Page);
            UsuarioCuboAnaliseVO cuboAnalise = new UsuarioCuboAnaliseVO();
            // Reuses the stored row when one matches user, name and cube, so saving under an
            // existing name overwrites it. Otherwise the fresh object is filled and saved.
            cuboAnalise = EntityUtils.GetEntityByCriteria(cuboAnalise,
                () => cuboAnalise.Usuario.Id == usuarioLogado.Id, () => cuboAnalise.NomeAnalise == nomeAnalise, () => cuboAnalise.NomeCubo == NomeCubo) ?? cuboAnalise;
            cuboAnalise.Usuario = usuarioLogado;
            cuboAnalise.NomeAnalise = nomeAnalise;
            cuboAnalise.NomeCubo = NomeCubo;
            cuboAnalise.Analise = ((ISerializer<String>)serializer).Serialize<Dictionary<String, PivotFieldJson>>(visibleFields);
            EntityUtils.SaveSingleOperation(cuboAnalise);
            // Clears the combo and reloads it from storage, so a newly added name appears and the
            // saved one ends up selected.
            this.cmbAnalise.Clear();
            this.cmbAnalise.SelectedIndex = -1;
            UsuarioCuboAnaliseVO cuboAnaliseVO = new UsuarioCuboAnaliseVO();
            var analises = EntityUtils.GetAll(cuboAnaliseVO, () => cuboAnaliseVO.Usuario.Id == usuarioLogado.Id, () => cuboAnaliseVO.NomeCubo == NomeCubo);
            var i = 0;
            foreach (var analise in analises)
            {
                this.cmbAnalise.Items.Add(new ListItem() { Text = analise.NomeAnalise, Value = analise.NomeAnalise });
                if (nomeAnalise == analise.NomeAnalise)
                {
                    this.cmbAnalise.SelectedIndex = i;
                }
                i++;
            }
            ControlUtils.ShowMessageBox("Análise salva com sucesso.");
        }

        /// <summary>
        /// Takes the name typed or chosen in the combo; an empty name does nothing. The lookup
        /// finds this user's layouts with the same name on a different cube, and SalvarAnalise runs
        /// only when there are none. So a name already used on another cube is refused, while one
        /// used on this cube is overwritten.
        /// </summary>
        private void btnSalvarAnalise_Click(Object sender, DirectEventArgs e)
        {
            try
            {
                var usuarioLogado = PageUtils.GetUsuarioLogado(Page);
                var nomeAnalise = this.cmbAnalise.Text;
                if (!StringUtils.IsEmpty(nomeAnalise))
                {
                    UsuarioCuboAnaliseVO cuboAnalise = new UsuarioCuboAnaliseVO();
                    cuboAnalise = EntityUtils.GetEntityByCriteria(cuboAnalise,
                        () => cuboAnalise.Usuario.Id == usuarioLogado.Id, () => cuboAnalise.NomeAnalise == nomeAnalise, () => cuboAnalise.NomeCubo != NomeCubo);
                    if (cuboAnalise == null)
                    {
                        SalvarAnalise(nomeAnalise);
                    }
                    else
                    {
                        throw new Exception("Já existe uma análise com esse nome.");
                    }
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox($"{ex.Message}");
            }
        }

        /// <summary>
        /// Deletes the selected layout for this user and cube inside an explicit transaction. On
        /// any failure it rolls back and rethrows, so the outer catch shows the message. The combo
        /// changes only after the commit.
        /// </summary>
        private void btnExcluirAnalise_Click(Object sender, DirectEventArgs e)
        {
            try
            {
                // A SelectedIndex of -1 means nothing is chosen, and the button then does nothing.
                if (this.cmbAnalise.SelectedIndex > -1)
                {
                    using (var entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                    {
                        try
                        {
                            entityManager.BeginTransaction();
                            var usuarioLogado = PageUtils.GetUsuarioLogado(Page);
                            var nomeAnalise = this.cmbAnalise.Text;
                            UsuarioCuboAnaliseVO cuboAnalise = new UsuarioCuboAnaliseVO();
                            // Deletes by criteria on user, name and cube without loading the row
                            // first. cuboAnalise only supplies the entity type and the targets of
                            // the lambdas.
                            var detachedCriteria = DetachedCriteria.New(() => cuboAnalise.Usuario.Id == usuarioLogado.Id, () => cuboAnalise.NomeAnalise == nomeAnalise, () => cuboAnalise.NomeCubo == NomeCubo);
                            DetachedCriteria.SetPrintTableNameAsAlias(detachedCriteria, true);
                            entityManager.Delete(cuboAnalise, detachedCriteria);

                            entityManager.CommitTransaction();
                            // Removes the name from the combo and clears its text and selection,
                            // so the deleted layout is no longer offered.
                            this.cmbAnalise.RemoveByValue(nomeAnalise);
                            this.cmbAnalise.Text = "";
                            this.cmbAnalise.SelectedIndex = -1;
                            ControlUtils.ShowMessageBox("Análise excluída com sucesso.");
                        }
                        catch
                        {
                            entityManager.RollbackTransaction();
                            throw;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox($"{ex.Message}");
            }
        }
        /// <summary>
        /// Binds the pivot over OLAP. If the OLAP provider is not available, or binding throws, it
        /// clears the connection string, leaving the grid with no data source instead of failing
        /// the page.
        /// </summary>
        public void TryConnect(ASPxPivotGrid pivot)
        {
            try
            {
                if (!OLAPMetaGetter.IsProviderAvailable)
                {
                    pivot.OLAPConnectionString = null;
                    return;
                }
                pivot.DataBind();
            }
            catch
            {
                pivot.OLAPConnectionString = null;
            }
        }


        /// <summary>
        /// Maps an OLE DB column type to the CLR type that ConvertUtils.ConvertType uses when
        /// restoring saved filter values. For example, a key column of type Integer turns a stored
        /// filter value into an Int32. Types without their own case fall through to Object,
        /// including the variant and COM object types.
        /// </summary>
        private Type ReturnType(OleDbType oleType)
        {
            switch (oleType)
            {
                case OleDbType.BigInt:
                    return typeof(Int64);
                case OleDbType.Binary:
                    return typeof(Byte);
                case OleDbType.Boolean:
                    return typeof(Boolean);
                case OleDbType.BSTR:
                    return typeof(String);
                case OleDbType.Char:
                    return typeof(String);
                case OleDbType.Currency:
                    return typeof(Decimal);
                case OleDbType.Date:
                    return typeof(DateTime);
                case OleDbType.DBDate:
                    return typeof(DateTime);
                case OleDbType.DBTime:
                    return typeof(DateTime);
                case OleDbType.DBTimeStamp:
                    return typeof(DateTime);
                case OleDbType.Decimal:
                    return typeof(Decimal);
                case OleDbType.Double:
                    return typeof(Double);
                case OleDbType.Integer:
                    return typeof(Int32);
                case OleDbType.LongVarChar:
                    return typeof(String);
                case OleDbType.LongVarWChar:
                    return typeof(String);
                case OleDbType.Numeric:
                    return typeof(Decimal);
                case OleDbType.Single:
                    return typeof(Single);
                case OleDbType.SmallInt:
                    return typeof(UInt16);
                case OleDbType.TinyInt:
                    return typeof(SByte);
                case OleDbType.UnsignedBigInt:
                    return typeof(UInt64);
                case OleDbType.UnsignedInt:
                    return typeof(UInt32);
                case OleDbType.UnsignedSmallInt:
                    return typeof(UInt16);
                case OleDbType.UnsignedTinyInt:
                    return typeof(Byte);
                case OleDbType.VarChar:
                    return typeof(String);
                case OleDbType.VarNumeric:
                    return typeof(Decimal);
                case OleDbType.VarWChar:
                    return typeof(String);
                case OleDbType.WChar:
                    return typeof(String);
                case OleDbType.IDispatch:
                case OleDbType.Error:
                case OleDbType.Variant:
                case OleDbType.IUnknown:
                case OleDbType.PropVariant:
                default:
                    return typeof(Object);
            }
        }

        /// <summary>
        /// Builds the grid fields from the cube's server metadata. When "Analise" names a stored
        /// layout of this user and cube, it restores which fields are shown and, for attributes,
        /// their area, sort order and excluded filter values. It returns at once when NomeCubo is
        /// empty. In this page it runs only on the first load, which is why changing layout goes
        /// through a redirect.
        /// </summary>
        public void ConfigurePivotGrid()
        {
            if (StringUtils.IsEmpty(this.NomeCubo))
            {
                return;
            }
            var usuarioLogado = PageUtils.GetUsuarioLogado(Page);
            // The configured cube name serves as the title, the metadata match and the
            // connection-string argument.
            var cubeName = ConfigBI.Cubes[this.NomeCubo].Name;
            this.lblTitulo.Text = cubeName;
            String nomeAnalise = null;
            Dictionary<String, PivotFieldJson> visibleFields = new Dictionary<String, PivotFieldJson>();
            if (Request.QueryString["Analise"] != null)
            {
                nomeAnalise = EncryptUtils.Decrypt(Request.QueryString["Analise"]);
                UsuarioCuboAnaliseVO cuboAnalise = new UsuarioCuboAnaliseVO();
                cuboAnalise = EntityUtils.GetEntityByCriteria(cuboAnalise,
                    () => cuboAnalise.Usuario.Id == usuarioLogado.Id, () => cuboAnalise.NomeAnalise == nomeAnalise, () => cuboAnalise.NomeCubo == NomeCubo);
                if (cuboAnalise != null)
                {
                    ISerializer serializer = SerializerFactory.CreateSerializer(SerializationType.Json);
                    // A null result from deserialisation keeps the empty dictionary, which leaves
                    // every field hidden.
                    visibleFields = ((ISerializer<String>)serializer).Deserialize<Dictionary<String, PivotFieldJson>>(cuboAnalise.Analise) ?? visibleFields;
                }
            }
            using (Server server = ConfigBI.GetServer())
            {
                foreach (Database database in server.Databases)
                {
                    if (database.Name == ConfigBI.Database)
                    {
                        foreach (Cube cube in database.Cubes)
                        {
                            if (cube.Name == cubeName)
                            {
                                // Each measure becomes a data-area field named
                                // "[Measures].[name]"; for example, a measure Total gives
                                // "[Measures].[Total]". It is shown only if that name is a key in
                                // the layout. Its stored area, order and filters are not applied.
                                foreach (MeasureGroup group in cube.MeasureGroups)
                                {
                                        foreach (Measure measure in group.Measures)
                                        {
                                            String fieldName = $@"[Measures].[{measure.Name}]";
                                            PivotGridField field = new PivotGridField();
                                            field.FieldName = fieldName;
                                            // The caption is the description when one is set,
                                            // otherwise the name.
                                            field.Caption = StringUtils.IsEmpty(measure.Description) ? measure.Name : measure.Description;
                                            field.Area = PivotArea.DataArea;
                                            field.Options.ShowInCustomizationForm = true;
                                            if (visibleFields.ContainsKey(field.FieldName))
                                            {
                                                field.Visible = true;
                                            }
                                            else
                                            {
                                                field.Visible = false;
                                            }
                                            // Uses the cube's own format string for cells when the
                                            // measure defines one.
                                            if (!StringUtils.IsEmpty(measure.FormatString))
                                            {
                                                field.CellFormat.FormatType = DevExpress.Utils.FormatType.Custom;
                                                field.CellFormat.FormatString = measure.FormatString;
                                            }
                                            this.pivotGrid.Fields.Add(field);
                                        }
                                }
                                // Each dimension attribute becomes a field named
                                // "[dimension].[attribute].[attribute]"; for example, dimension
                                // Data with attribute Ano gives "[Data].[Ano].[Ano]". It starts
                                // hidden but is offered in the customization form, and a layout
                                // entry turns it on with its saved area and order.
                                foreach (CubeDimension cubedimension in cube.Dimensions)
                                {
                                            foreach (CubeAttribute attribute in cubedimension.Attributes)
                                            {
                                                String fieldName = $@"[{cubedimension.Name}].[{attribute.Attribute.Name}].[{attribute.Attribute.Name}]";
                                                PivotGridField field = new PivotGridField();
                                                field.FieldName = fieldName;
                                                field.Caption = StringUtils.IsEmpty(attribute.Attribute.Description) ? attribute.Attribute.Name : attribute.Attribute.Description;
                                                field.Options.ShowInCustomizationForm = true;
                                                field.Visible = false;
                                                if (visibleFields.ContainsKey(field.FieldName))
                                                {
                                                    field.Visible = true;
                                                    field.Area = visibleFields[field.FieldName].Area;
                                                    field.SortOrder = visibleFields[field.FieldName].Order;
                                                    // Each stored filter value is converted in place to
                                                    // the CLR type of the attribute's first key column,
                                                    // found through ReturnType. The converted array is
                                                    // then set as the field's excluded values.
                                                    if (visibleFields[field.FieldName].FiltersIncluded != null)
                                                    {
                                                        for (var i = 0; i < visibleFields[field.FieldName].FiltersIncluded.Length; i++)
                                                        {
                                                            visibleFields[field.FieldName].FiltersIncluded[i] = ConvertUtils.ConvertType(visibleFields[field.FieldName].FiltersIncluded[i], ReturnType(attribute.Attribute.KeyColumns[0].DataType));
                                                        }
                                                        field.FilterValues.ValuesExcluded = visibleFields[field.FieldName].FiltersIncluded;
                                                    }
                                                }
                                                this.pivotGrid.Fields.Add(field);
                                            }
                                }
                            }
                        }
                    }
                }
                server.Disconnect();
            }
            // The connection string is set only after all fields exist. TryConnect then either
            // binds the grid or clears the connection string again.
            this.pivotGrid.OLAPConnectionString = ConfigBI.GetConnectionString(cubeName);
            TryConnect(this.pivotGrid);
        }

        /// <summary>
        /// Exports the grid with saveAs set to true.
        /// </summary>
        private void btnSalvar_Click(Object sender, DirectEventArgs e)
        {
            this.Export(true);
        }

        /// <summary>
        /// Before exporting, turns on native formatting for every field that has a value format
        /// string, sets the exporter to print all header kinds, and names the file after the
        /// decrypted cube key. The combo index picks the format: 0 PDF, 1 XLS, 2 MHT, 3 RTF, 4
        /// text, 5 HTML. Any other index, including -1 for no selection, exports nothing.
        /// </summary>
        private void Export(Boolean saveAs)
        {
            foreach (PivotGridField field in this.pivotGrid.Fields)
            {
                if (field.ValueFormat != null && !String.IsNullOrEmpty(field.ValueFormat.FormatString))
                {
                    field.UseNativeFormat = DefaultBoolean.True;
                }
            }
            this.pivotExporter.OptionsPrint.PrintHeadersOnEveryPage = true;
            this.pivotExporter.OptionsPrint.PrintFilterHeaders = DefaultBoolean.True;
            this.pivotExporter.OptionsPrint.PrintColumnHeaders = DefaultBoolean.True;
            this.pivotExporter.OptionsPrint.PrintRowHeaders = DefaultBoolean.True;
            this.pivotExporter.OptionsPrint.PrintDataHeaders = DefaultBoolean.True;
            var filename = EncryptUtils.Decrypt(Request.QueryString["Cube"]);
            switch (this.cmbExportFormat.SelectedIndex)
            {
                case 0:
                    this.pivotExporter.ExportPdfToResponse(filename, saveAs);
                    break;
                case 1:
                    this.pivotExporter.ExportXlsToResponse(filename, saveAs);
                    break;
                case 2:
                    // The MHT and HTML exports also take a character set, a page title and a
                    // compress flag ahead of saveAs.
                    this.pivotExporter.ExportMhtToResponse(filename, "utf-8", "ASPxPivotGrid Printing Sample", true, saveAs);
                    break;
                case 3:
                    this.pivotExporter.ExportRtfToResponse(filename, saveAs);
                    break;
                case 4:
                    this.pivotExporter.ExportTextToResponse(filename, saveAs);
                    break;
                case 5:
                    this.pivotExporter.ExportHtmlToResponse(filename, "utf-8", "ASPxPivotGrid Printing Sample", true, saveAs);
                    break;
            }
        }
        #endregion
    }
}
