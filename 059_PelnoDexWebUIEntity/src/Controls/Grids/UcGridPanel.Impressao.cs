/*
 * Turns selected grid rows into entities, stores each user's column widths as JSON, and prints the
 * grid's current query as a landscape FastReport PDF. Entity lookups build key criteria from the
 * selected record IDs and query through an entity manager. Saving widths merges widths posted by
 * the client, with their percentage of the total grid width, into the user's stored grid config;
 * resetting sets those values to zero. Printing runs the grid query, maps each result column back
 * to its column metadata and adds to columnTotalSize. It then lays out header, data and summary
 * bands, scaling pixel widths to centimeters. The public ImprimirRegistros must fill
 * columnTotalSize before the private overload calls GetColumnCentimeterSize.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Data;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Serialization.Enums;
using Veltatec.Serialization.Serializers;
using Ext.Net;
using FastReport;
using FastReport.Data;
using FastReport.Format;
using FastReport.Utils;
using PelnoDex.Business.Sistema;
using PelnoDex.Business.Utils;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Entities.Sistema.Usuario;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Relatorio;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Enums;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using System.Web.UI;

namespace PelnoDex.Web.UI.Entity.Controls.Grids
{
    /// <summary>
    ///		Summary description for UcGridPanel.
    /// </summary>
    public partial class UcGridPanel : PGridPanel
    {
        #region Public Methods
        /// <summary>
        /// Returns default(T) when no row is selected. Otherwise it creates a blank T only to build
        /// key criteria from the selected id, then loads the entity through the caller's entity
        /// manager, with the expressions choosing what is loaded.
        /// </summary>
        public virtual T GetSelectedEntity<T>(IEntityManager em, ICollection<Expression<Func<object>>> expressions) where T : IEntity
        {
            var baseInstance = default(T);

            var selectedId = this.GetSelectedId();

            if (selectedId != null)
            {
                // Pega a instancia da entidade a ser atualizada
                var entityInstance = TypeUtils.New<T>(typeof(T));

                // Pega a entidade a partir do codigo
                baseInstance = EntityUtils.GetEntityByCriteria<T>(em, entityInstance, expressions, DetachedCriteria.NewFromKeys(entityInstance, selectedId));
            }

            return baseInstance;
        }

        /// <summary>
        /// Loads every selected row as T in a single query and opens its own entity manager for it.
        /// An empty selection returns an empty list without touching the database.
        /// </summary>
        public virtual IList<T> GetMultiSelectedEntity<T>(params Expression<Func<object>>[] expressions) where T : IEntity
        {
            IList<T> retorno;

            if (this.RowSelecionModel.SelectedRows.Count == 0)
            {
                retorno = new List<T>();
            }
            else
            {
                // This instance is the template for each row's key criteria and, when no
                // expressions are given, the root expression of the query.
                T baseInstance = EntityUtils.InitializeEntity<T>();

                var criteria = new DetachedCriteria();

                // Each row adds the AND of its key columns, and the disjunction ORs them, so rows
                // with ids 5 and 9 select (key = 5) OR (key = 9).
                criteria.Disjunction = Restrictions.Disjunction();
                foreach (SelectedRow selectedRow in this.RowSelecionModel.SelectedRows)
                {
                    var recordId = selectedRow.RecordID;
                    criteria.Disjunction.Add(EntityUtils.GetEntityKeysCriteria<T>(baseInstance, recordId).Conjunction);
                }

                using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    // With no expressions passed, a single expression pointing at the base
                    // instance stands in, so the list is never empty.
                    if (expressions.Length == 0)
                    {
                        retorno = em.GetAllList<T>(baseInstance, ExpressionList.New(new Expression<Func<object>>[] { () => baseInstance }), criteria);
                    }
                    else
                    {
                        retorno = em.GetAllList<T>(baseInstance, ExpressionList.New(expressions), criteria);
                    }
                }
            }

            return retorno;
        }

        /// <summary>
        /// Sets every stored Width and WidthPercent for the logged user and this page to zero and
        /// saves only GridConfigMetaData in one transaction. If no config exists, the empty
        /// transaction still commits and the success message still shows.
        /// </summary>
        protected void btnResetWidth_Click(object sender, DirectEventArgs e)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    var serializer = SerializerFactory.CreateSerializer(SerializationType.Json);
                    var usuarioGridConfig = UsuarioGridConfigBusiness.GetGridConfig(this.Page.GetUsuarioLogado(), this.PageId);

                    if (usuarioGridConfig != null && usuarioGridConfig.GridConfigMetaData != null)
                    {
                        var gridUsuarioConfigCOllection = serializer.Deserialize<GridConfigUsuarioJsonCollection>(usuarioGridConfig.GridConfigMetaData);
                        foreach (var gridConfigUsuarioKeyValuePair in gridUsuarioConfigCOllection)
                        {
                            // The whole collection is serialized again afterwards, so any other
                            // settings in each entry are kept and only these two fields change.
                            gridConfigUsuarioKeyValuePair.Value.WidthPercent = 0;
                            gridConfigUsuarioKeyValuePair.Value.Width = 0;
                        }

                        var serializerText = serializer.Serialize(gridUsuarioConfigCOllection);
                        usuarioGridConfig.GridConfigMetaData = serializerText;

                        em.Save(usuarioGridConfig, () => usuarioGridConfig.GridConfigMetaData);
                    }

                    em.CommitTransaction();
                    ControlUtils.ShowMessageBox("Larguras de coluna resetadas com sucesso!");
                }
                catch (Exception ex)
                {
                    // Any exception is shown to the user first, and the transaction is rolled back
                    // after that.
                    ControlUtils.ShowMessageBox(ex);
                    em.RollbackTransaction();
                }
            }
        }

        /// <summary>
        /// Stores column widths posted by the client in the ExtraParams "gridColumnInformation" (a
        /// JSON list) and "gridTotalWidth". Each width is saved in pixels and as a percentage under
        /// the column's unique grid name, in the user's config for this page.
        /// </summary>
        protected void btnSalvarWidth_Click(object sender, DirectEventArgs e)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    // When the grid has not been prepared in this request, OnPrepareGrid runs with
                    // a fresh JsonReader so SearchConfig.ColumnsMetaData is filled before the
                    // lookups below.
                    if (!this.IsDataControlsReady)
                    {
                        this.SearchConfig.JsonReader = new JsonReader();
                        ConsultaEventArgs eventArgs = new ConsultaEventArgs();
                        eventArgs.GridPanel = this;
                        eventArgs.PageId = this.PageId;
                        eventArgs.MenuId = this.MenuId;

                        this.OnPrepareGrid(eventArgs);
                    }

                    // AccessPathCount starts empty before the GetUniqueGridName calls in the loop
                    // below.
                    this.SearchConfig.AccessPathCount = new Dictionary<string, int>();

                    var gridColumnInformationText = e.ExtraParams["gridColumnInformation"];
                    var gridTotalWidthText = e.ExtraParams["gridTotalWidth"];
                    var serializer = SerializerFactory.CreateSerializer(SerializationType.Json);
                    var gridColumnInformationCollection = serializer.Deserialize<List<GridColumnInformation>>(gridColumnInformationText);

                    var usuarioGridConfig = UsuarioGridConfigBusiness.GetGridConfig(this.Page.GetUsuarioLogado(), this.PageId);
                    var gridUsuarioConfigCOllection = new GridConfigUsuarioJsonCollection();

                    // Existing entries are loaded first, so columns not posted now keep their
                    // stored values.
                    if (usuarioGridConfig != null && usuarioGridConfig.GridConfigMetaData != null)
                    {
                        gridUsuarioConfigCOllection = serializer.Deserialize<GridConfigUsuarioJsonCollection>(usuarioGridConfig.GridConfigMetaData);
                    }

                    foreach (var gridColumnInformation in gridColumnInformationCollection)
                    {
                        // Posted columns whose DataIndex has no metadata are skipped.
                        if (this.SearchConfig.ColumnsMetaData.ContainsKey(gridColumnInformation.DataIndex))
                        {
                            var columnMetaData = this.SearchConfig.ColumnsMetaData[gridColumnInformation.DataIndex];

                            var gridColumnWidth = gridColumnInformation.Width;
                            // Example: a 150-pixel column in a 600-pixel grid gives 25. A total of
                            // 0 throws on division and ends in the catch block.
                            var gridColumnWidthPercentage = ((decimal)(gridColumnWidth * 100)) / gridTotalWidthText.ToDecimal();
                            var gridConfigUsuarioKey = this.SearchConfig.GetUniqueGridName(columnMetaData.AccessPath);

                            if (gridUsuarioConfigCOllection.ContainsKey(gridConfigUsuarioKey))
                            {
                                // Rounding to two places and then casting to int drops the
                                // fraction: 200 of 600 gives 33.33, which is stored as 33.
                                gridUsuarioConfigCOllection[gridConfigUsuarioKey].WidthPercent = (int)MathUtils.Round(gridColumnWidthPercentage, 2);
                                gridUsuarioConfigCOllection[gridConfigUsuarioKey].Width = gridColumnWidth;
                            }
                            else
                            {
                                gridUsuarioConfigCOllection.Add(gridConfigUsuarioKey, new GridConfigUsuario((int)MathUtils.Round(gridColumnWidthPercentage, 2), gridColumnWidth));
                            }
                        }
                    }

                    // When there are no entries, nothing is saved, the commit is skipped and no
                    // message is shown.
                    if (gridUsuarioConfigCOllection.Count > 0)
                    {
                        var serializerText = serializer.Serialize(gridUsuarioConfigCOllection);

                        // For a first save, a new config is built with a PageVO that carries only
                        // the page Id, and the whole entity is saved.
                        if (usuarioGridConfig == null)
                        {
                            PageVO page = new PageVO()
                            {
                                Id = this.PageId,
                            };

                            usuarioGridConfig = new UsuarioGridConfigVO();
                            usuarioGridConfig.Page = page;
                            usuarioGridConfig.Usuario = this.Page.GetUsuarioLogado();
                            usuarioGridConfig.GridConfigMetaData = serializerText;
                            em.Save(usuarioGridConfig);
                        }
                        else
                        {
                            // The existing config is marked loaded, then only GridConfigMetaData
                            // is changed and saved.
                            usuarioGridConfig.MakeLoaded();
                            usuarioGridConfig.GridConfigMetaData = serializerText;
                            em.Save(usuarioGridConfig, () => usuarioGridConfig.GridConfigMetaData);
                        }

                        em.CommitTransaction();
                        ControlUtils.ShowMessageBox("Larguras de coluna salvas com sucesso!");
                    }
                }
                catch (Exception ex)
                {
                    ControlUtils.ShowMessageBox(ex);
                    em.RollbackTransaction();
                }
            }
        }

        /// <summary>
        /// Shares the page width, less one spaceSize gap for every column in ColumnsMetaData, in
        /// proportion to this column's share of columnTotalSize. Example: pageWidth 29.7, spaceSize
        /// 0.2, 10 columns, total 1000 and width 100 give 100 * 27.7 / 1000 = 2.77 cm. pageWidth,
        /// spaceSize and columnTotalSize must already be set.
        /// </summary>
        private float GetColumnCentimeterSize(int gridColumnWidth)
        {
            var gridColumnCentimeterSize = gridColumnWidth * (pageWidth - (this.spaceSize * this.SearchConfig.ColumnsMetaData.Count)) / this.columnTotalSize;
            return gridColumnCentimeterSize;
        }

        /// <summary>
        /// Passed to GetQueryCommand as a criteria callback. It limits printing to the checked rows
        /// only under a checkbox selection model with at least one row selected; otherwise the
        /// criteria stay unchanged and the whole query prints.
        /// </summary>
        private void AlterCriteriaImprimirSelecionados(IEntity entityInstance, DetachedCriteria detachedCriteria)
        {
            if (this.RowSelecionModel is CheckboxSelectionModel && this.RowSelecionModel.SelectedRows.Count > 0)
            {
                var selectedRecordIds = this.RowSelecionModel.SelectedRows.Select(x => x.RecordID);
                var criteriaDisjunction = EntityUtils.GetPrimaryKeyListDisjunction(entityInstance, selectedRecordIds);
                detachedCriteria.Add(criteriaDisjunction);
            }
        }

        /// <summary>
        /// Builds the whole report layout in code (title, column header, one data band row per
        /// DataTable row, summary with decimal totals), prepares it and asks the client for a
        /// print_pdf request.
        /// </summary>
        private void ImprimirRegistros(DirectEventArgs e, DataTable dataTable, IDictionary<int, ColumnMetaData> columnDictionary)
        {
            // 21 x 29.7 cm is an A4 page in landscape. These values must be set before the column
            // loop calls GetColumnCentimeterSize.
            this.pageHeight = 21.0f;      // in centimeters
            this.pageWidth = 29.7f;       // in centimeters
            this.spaceSize = 0.2f;        // in centimeters

            // Cria a instância do relatório
            Report report = new Report();
            // Null cells stay null, so the NullValue settings below can print them as empty text.
            report.ConvertNulls = false;
            report.Dictionary.Clear();

            // Registra a query no relatório
            report.Dictionary.RegisterData(dataTable, "Table", true);
            // The name "Table" must match the "[Table.column]" expressions and the
            // GetDataSource("Table") call below.
            report.RegisterData(dataTable, "Table");

            // Cria uma página
            var reportPage = new ReportPage();
            reportPage.CreateUniqueName();
            reportPage.Landscape = true;
            reportPage.TopMargin = 0.0f;
            reportPage.LeftMargin = 1.0f;
            reportPage.RightMargin = 1.0f;
            reportPage.BottomMargin = 0.0f;
            reportPage.Width = this.pageWidth * Units.Centimeters;
            reportPage.Height = this.pageHeight * Units.Centimeters;

            // Cria um título
            report.Pages.Add(reportPage);
            reportPage.ReportTitle = new ReportTitleBand();
            reportPage.ReportTitle.CreateUniqueName();
            reportPage.ReportTitle.Height = 0f * Units.Centimeters;

            // The returned object is reused further down as the source of the database connection
            // for this report.
            var bandHeaderAndSummary = ReportBusinessUtils.AddAutoHeaderLandscape(report);

            // The callback is optional. A null callback or an empty result skips parameter
            // assignment.
            var parameters = this.ImprimiRegistrosAditionalParameters?.Invoke();

            if (parameters != null && parameters.Count > 0)
            {
                var reportParameters = report.Parameters.Cast<FastReport.Data.Parameter>().ToList();
                foreach (var reportParameter in reportParameters)
                {
                    // Only the cUsuario and cEmpresa parameters can be overwritten. Other keys in
                    // the dictionary are ignored.
                    switch (reportParameter.Name)
                    {
                        case "cUsuario":
                        case "cEmpresa":
                            this.AtribuirParametroAdicional(reportParameter, parameters);
                            break;
                    }
                }
            }

            // A thin child band under the title holds a 29.45 cm horizontal rule.
            ChildBand titleBottomBand = new ChildBand();
            titleBottomBand.CreateUniqueName();
            titleBottomBand.Height = 0.1f * Units.Centimeters;
            reportPage.ReportTitle.Child = titleBottomBand;

            LineObject baseTitleLine = new LineObject();
            baseTitleLine.Top = 0.05f * Units.Centimeters;
            baseTitleLine.Left = 0f * Units.Centimeters;
            baseTitleLine.Width = 29.45f * Units.Centimeters;
            titleBottomBand.Objects.Add(baseTitleLine);

            // Cria o header
            reportPage.ColumnHeader = new ColumnHeaderBand();
            reportPage.ColumnHeader.CreateUniqueName();
            reportPage.ColumnHeader.Height = 0.4f * Units.Centimeters;

            // Cria a DataBand para o conteudo, justamente com o SystemObject
            DataBand dataBand = new DataBand();
            // Bound to the registered "Table" source, so the band prints once for each DataTable
            // row.
            reportPage.Bands.Add(dataBand);
            dataBand.CreateUniqueName();
            dataBand.DataSource = report.GetDataSource("Table");
            dataBand.Height = 0.32f * Units.Centimeters;

            // Cria o sumário
            reportPage.ReportSummary = new ReportSummaryBand();
            reportPage.ReportSummary.CreateUniqueName();
            reportPage.ReportSummary.Height = 0.5f * Units.Centimeters;
            var reportSummary = reportPage.ReportSummary;

            // The summary band opens with the same rule as the title, and decimal totals are
            // placed below it.
            LineObject baseSummaryLine = new LineObject();
            baseSummaryLine.Top = 0.05f * Units.Centimeters;
            baseSummaryLine.Left = 0f * Units.Centimeters;
            baseSummaryLine.Width = 29.45f * Units.Centimeters;
            reportPage.ReportSummary.Objects.Add(baseSummaryLine);

            // Tamanho total das colunas a serem impressas
            float columnStartPosition = 0f;

            // Cria os campos dos registros
            foreach (var columnMetaData in columnDictionary.OrderBy(x => x.Key).Select(x => x.Value))
            {
                // The loop goes through columns in key order (SequentialOrder), so the printed
                // order follows the grid metadata and not the order of the query columns.
                var columnWidth = GetColumnCentimeterSize(columnMetaData.Width);

                TextObject baseHeaderText = new TextObject();
                baseHeaderText.CreateUniqueName();
                baseHeaderText.Left = columnStartPosition * Units.Centimeters;
                baseHeaderText.Top = 0f * Units.Centimeters;
                baseHeaderText.Width = columnWidth * Units.Centimeters;
                baseHeaderText.Height = 0.32f * Units.Centimeters;
                baseHeaderText.HorzAlign = FastReport.HorzAlign.Left;
                baseHeaderText.VertAlign = FastReport.VertAlign.Center;
                baseHeaderText.Font = new Font("Tahoma", 7, FontStyle.Bold);
                baseHeaderText.Text = columnMetaData.Header;
                baseHeaderText.CanGrow = false;
                baseHeaderText.WordWrap = false;
                baseHeaderText.AutoWidth = true;        // Coloca o AutoWidth depois de settar width, pq o width sobrescreve o AutoWidth
                reportPage.ColumnHeader.Objects.Add(baseHeaderText);

                TextObject baseColumnText = new TextObject();
                baseColumnText.CreateUniqueName();
                baseColumnText.Left = columnStartPosition * Units.Centimeters;
                baseColumnText.Top = 0f * Units.Centimeters;
                baseColumnText.Width = columnWidth * Units.Centimeters;
                baseColumnText.Height = 0.32f * Units.Centimeters;
                baseColumnText.HorzAlign = FastReport.HorzAlign.Left;
                baseColumnText.VertAlign = FastReport.VertAlign.Center;
                baseColumnText.Font = new Font("Tahoma", 7);
                baseColumnText.CanGrow = false;
                baseColumnText.WordWrap = false;
                baseColumnText.AutoWidth = false;        // Coloca o AutoWidth depois de settar width, pq o width sobrescreve o AutoWidth
                // Binds the cell to the DataTable column name recorded by the public
                // ImprimirRegistros.
                baseColumnText.Text = string.Format("[Table.{0}]", columnMetaData.QueryColumnName);

                // The type comes from the mapped property when there is one; otherwise it comes
                // from the DataTable column. Type codes not listed below keep FastReport's default
                // formatting.
                var propertyType = columnMetaData.ColumnAttribute.Property?.PropertyType ?? dataTable.Columns[columnMetaData.QueryColumnName].DataType;

                switch (Type.GetTypeCode(TypeUtils.GetPureType(propertyType)))
                {
                    case TypeCode.DateTime:
                        baseColumnText.Format = new CustomNullFormat { Format = "dd/MM/yyyy", NullValue = "" };
                        // Dates print as day/month/year with blanks for null, and get 0.3 cm of
                        // extra width.
                        baseColumnText.Width += (0.3f * Units.Centimeters);    // Aumenta um pouco mais do que o tamanho da data normal
                        break;
                    case TypeCode.Int32:
                    case TypeCode.Int64:
                        baseColumnText.Format = new CustomFormat { Format = "0" };     // Cria numeros inteiros normalmente
                        break;
                    case TypeCode.Single:
                    case TypeCode.Double:
                        // Scale sets the minimum number of decimals. Example: Scale 3 gives
                        // "###########0.000##", which prints 3 to 5 decimals.
                        var strCasasDecimais = StringHelper.Replicate("0", columnMetaData.ColumnAttribute.Scale);
                        baseColumnText.Format = new CustomFormat { Format = string.Format("###########0.{0}##", strCasasDecimais) };
                        break;
                    case TypeCode.Decimal:
                        // Decimal columns and their headers are right-aligned. They also get a Sum
                        // total, evaluated over dataBand and printed on the summary band.
                        baseColumnText.Format = new CustomFormat { Format = "###########0.00##" }; // No SqlServer o tamanho do Decimal é 12, c/ duas casas decimais. No pdf ficou quebrando a string, entao diminui um caracter
                        baseColumnText.NullValue = "";
                        baseColumnText.AutoWidth = false;        // Coloca o AutoWidth depois de settar width, pq o width sobrescreve o AutoWidth
                        baseColumnText.HorzAlign = FastReport.HorzAlign.Right;
                        baseHeaderText.AutoWidth = false;
                        baseHeaderText.HorzAlign = FastReport.HorzAlign.Right;
                        Total total = new Total();
                        // The summary text below refers to the total by this name in the "[name]"
                        // expression.
                        total.Name = columnMetaData.ColumnAttribute.Name + "_Total";
                        total.Evaluator = dataBand;
                        total.PrintOn = reportSummary;
                        total.TotalType = TotalType.Sum;
                        total.Expression = string.Format("[Table.{0}]", columnMetaData.QueryColumnName);
                        report.Dictionary.Totals.Add(total);

                        var baseSummaryText = new TextObject();
                        baseSummaryText.CreateUniqueName();
                        baseSummaryText.Left = columnStartPosition * Units.Centimeters;
                        baseSummaryText.Top = 0.18f * Units.Centimeters;
                        baseSummaryText.Width = columnWidth * Units.Centimeters;
                        baseSummaryText.Height = 0.32f * Units.Centimeters;
                        baseSummaryText.HorzAlign = FastReport.HorzAlign.Right;
                        baseSummaryText.VertAlign = FastReport.VertAlign.Center;
                        baseSummaryText.Font = new Font("Tahoma", 7, FontStyle.Bold);
                        baseSummaryText.Text = columnMetaData.Header;
                        baseSummaryText.CanGrow = false;
                        baseSummaryText.WordWrap = false;
                        baseSummaryText.AutoWidth = false;
                        baseSummaryText.Format = new CustomFormat { Format = "###########0.00##" };
                        baseSummaryText.Text = "[" + total.Name + "]";
                        reportPage.ReportSummary.Objects.Add(baseSummaryText);
                        break;
                }

                // The text is added as a child of the data band, so it repeats on every row.
                dataBand.AddChild(baseColumnText);
                // Each column starts after the previous one plus a gap. Widths 2.77 and 3.0 with a
                // 0.2 gap put the second column at 2.97 and the third at 6.17.
                columnStartPosition += columnWidth + this.spaceSize;
            }

            // "sort" holds a DataIndex key of ColumnsMetaData, and "dir" gives the direction. The
            // report sorts descending only for DESC.
            var sortColumn = e.ExtraParams["sort"];
            if (!StringUtils.IsEmpty(sortColumn))
            {
                var queryColumnName = this.SearchConfig.ColumnsMetaData[sortColumn].QueryColumnName;
                if (!StringUtils.IsEmpty(queryColumnName))
                {
                    var direction = e.ExtraParams["dir"].ToEnum<Ext.Net.SortDirection>();

                    var sortColumnString = string.Format("[Table.{0}]", queryColumnName);
                    dataBand.Sort.Add(new FastReport.Sort(sortColumnString, direction == Ext.Net.SortDirection.DESC));
                }
            }

            // Ajusta a url de acesso
            var connection = bandHeaderAndSummary.Dictionary.Connections[0];
            // The connection object is taken from the header object returned above, given the
            // current configuration's connection string, and added to this report.
            connection.ConnectionString = EntityManagerHelper.GetCurrentConfiguration().GetConnectionString();
            report.Dictionary.Connections.Add(connection);

            // Envia o nome do relatorio
            report.GetParameter("ReportDescription").Value = this.SearchConfig.Title;

            // Prepara o relatorio
            report.Prepare();

            // The prepared report is wrapped in a WebReport on the page. The toolbar's print_pdf
            // request is then passed to ControlUtils.Call to produce the PDF.
            FastReport.Web.WebReport webReport = new FastReport.Web.WebReport();
            webReport.ID = "webReport";
            webReport.Report = report;
            webReport.State = FastReport.Web.ReportState.Done;
            this.Page.Controls.Add(webReport);

            var commandoImprimir = string.Format("{0};", webReport.Toolbar.GetRequest("print_pdf", "1"));
            ControlUtils.Call(commandoImprimir);
        }

        /// <summary>
        /// Builds the grid query with the selection callback and runs its SQL into a DataTable.
        /// Each column is matched to metadata by "table name.column name", keeping printable
        /// columns with a unique SequentialOrder, before the layout overload is called.
        /// </summary>
        public void ImprimirRegistros(DirectEventArgs e)
        {
            // Cria query
            var query = GetQueryCommand(e.ExtraParams, false, AlterCriteriaImprimirSelecionados);

            // Pega a query como datatable
            DataTable dataTable = null;
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                dataTable = DataModule.GetDataTable(em, query.ToSqlString());
            }

            var columnDictionary = new Dictionary<int, ColumnMetaData>();

            foreach (DataColumn dataColumn in dataTable.Columns)
            {
                // The column name yields a query alias. The alias leads to the table name, and the
                // select field gives the column name, so both together form the access path looked
                // up in SearchConfig.
                var queryAlias = FromDictionary.GetAliasFromColumnName(dataColumn.ColumnName);
                var queryTableName = query.TableAliases.AliasToTableAlias[queryAlias].TableName;
                var queryAccessPath = queryTableName + "." + query.SelectFieldsCollection[dataColumn.ColumnName].ColumnName;

                var columnMetaData = this.SearchConfig.GetColumnMetaDataByName(queryAccessPath);

                // Columns that IsImprimivel rejects are not printed and do not count toward
                // columnTotalSize.
                if (!this.IsImprimivel(columnMetaData))
                {
                    continue;
                }
                else if (columnDictionary.ContainsKey(columnMetaData.SequentialOrder))
                {
                    // When two columns share a SequentialOrder, the first one found is kept.
                    continue;
                }

                // The DataTable column name is stored on the metadata, and the layout overload
                // uses it to build "[Table.column]" expressions.
                columnMetaData.QueryColumnName = dataColumn.ColumnName;
                columnDictionary.AddUnique(columnMetaData.SequentialOrder, columnMetaData);

                // columnTotalSize adds up the pixel widths of printed columns and is the divisor
                // in GetColumnCentimeterSize.
                this.columnTotalSize += columnMetaData.Width;
            }

            ImprimirRegistros(e, dataTable, columnDictionary);
        }
        #endregion

        /// <summary>
        /// A report parameter the page gives a value for takes that value.
        /// </summary>
        private void AtribuirParametroAdicional(FastReport.Data.Parameter reportParameter, IDictionary<string, string> parameters)
        {
            // When the dictionary has no entry for the parameter name, the parameter keeps its
            // current value.
            if (parameters.TryGetValue(reportParameter.Name, out var valor))
            {
                reportParameter.Clear();
                reportParameter.Value = valor;
            }
        }
    }
}
