/*
 * Builds an Ext.NET grid whose columns are not fixed but come from the result of a SQL query run
 * through Dapper: each query column becomes a grid column and each row a record. On the first
 * request, OnInit wires the store, cell selection and a hidden marker field, and OnLoad registers
 * a client editor helper and then calls CarregarGradeMontada. CarregarGradeMontada queries, builds
 * the column model and reader from the first row's keys, and pushes the rows to the browser as
 * JSON through client script calls. Column names other than the first must follow
 * "Header|DataIndex". When building runs during a postback, the new column model and store are
 * sent as script and the grid is reconfigured in place.
 */
using Dapper;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Util;
using Ext.Net;
using Newtonsoft.Json;
using PelnoDex.Domain.Contracts;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Utils;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using JsonReader = Ext.Net.JsonReader;
using Renderer = Ext.Net.ColumnRenderer;

namespace PelnoDex.Web.Gui.Controls.Cadastro.Grade
{
    /// <summary>
    /// Classe contendo as configurações do grid das bases da grade, como, por exemplo: ProdutoFilial, ProdutoEmbalagem, Organograma, etc.
    /// </summary>
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class GridGrade : GridPanel
    {
        /// <summary>
        /// Column name that is used as-is for data index, id and header instead of being split into
        /// header and data index.
        /// </summary>
        private const string LINHA_COLUMN_ID = "Linha";

        /// <summary>
        /// Store da grade de produto de embalagem principal, ou seja, a grade principal do sistema
        /// </summary>
        public Store StorePrimary { get; private set; }

        /// <summary>
        /// Modelo de seleção de células do grid
        /// </summary>
        public CellSelectionModel CellSelectionModel { get; private set; }

        /// <summary>
        /// Query que será utilizada para construir o grid da grade.
        /// </summary>
        public string Query { get; set; }

        /// <summary>
        /// Passed to the query as the GradeId parameter and written to the client grid's Grade
        /// property; loading does nothing while it stays null.
        /// </summary>
        public double? GradeId { get; set; }

        public double? ProdutoEmbalagemBaseId { get; set; }

        /// <summary>
        /// When true, numeric editors are attached to every column except the first once the rows
        /// are loaded.
        /// </summary>
        public bool HasEditor { get; set; }

        /// <summary>
        /// Função javascript usada como renderer das colunas da grade, exceto a primeira.
        /// </summary>
        public string RendererFn { get; set; }

        /// <summary>
        /// Set to "1" once the dynamic column model has been built, so its value marks that the
        /// columns exist.
        /// </summary>
        public PHidden HiddenRendered { get; private set; }

        /// <summary>
        /// Evento que será chamado para mesclar os resultados retornados dos campos vinculados ao mesmo grid da grade.
        /// </summary>
        public Func<double, double, IEnumerable<dynamic>> OnMergeResult { get; set; }

        /// <summary>
        /// Renderer for non-first columns that is used only when RendererFn is empty; unlike
        /// RendererFn, it leaves the column's data index unchanged.
        /// </summary>
        public string RendererSimpleFn { get; set; }

        /// <summary>
        /// No OnInit, estamos configurando dois pontos fortes stores e cells para serem trabalhados posteriormente (servidor)
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            StripeRows = true;

            // definimos configurações das grades e stores
            StorePrimary = new Store { ID = "store", AutoLoad = false };
            CellSelectionModel = new CellSelectionModel { ID = "CellSelectionModel" };

            // adiciona todas as configurações necessárias no GridPanel principal
            SelectionModel.Add(CellSelectionModel);
            Store.Add(StorePrimary);

            // The field sits in a toolbar that is itself hidden, so it travels with the grid
            // without being shown.
            HiddenRendered = new PHidden { ID = nameof(HiddenRendered) };
            var topBar = new Toolbar { Hidden = true };
            topBar.ContentControls.Add(HiddenRendered);
            TopBar.Add(topBar);

            // The client listeners below are assigned only on the first request, when the grid is
            // first rendered.
            if (Page.IsPostBack) return;

            // Blocks selection of column 0, the bold row-label column, so only value cells can be
            // selected and edited.
            CellSelectionModel.Listeners.BeforeCellSelect.Handler = @"
                    if (colIndex == 0) {
                        return false;
                    }
                ";

            // Committing after each edit clears the store's dirty marks, so edited cells do not
            // stay flagged as pending changes on the client.
            Listeners.AfterEdit.Handler = @"
                    e.grid.store.commitChanges();
                ";
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (Page.IsPostBack) return;

            // Defines setGradeEditor before CarregarGradeMontada runs, because
            // LoadGridGradeMontadaResult calls it when HasEditor is set. The loop starts at column
            // 1 to keep the label column read-only, sizes each editor 12 pixels narrower than its
            // column and selects the content on focus.
            ControlUtils.Call(@"
                    window.setGradeEditor = function (grid) {
                        var cm = grid.getColumnModel();

                        for (var i = 1; i < cm.getColumnCount(); i++) {
                            var column = cm.getColumnAt(i);
                            column.setEditor({
                                xtype: 'numberfield',
                                listeners: {
                                    resize: function (editor) {
                                        editor.el.dom.setAttribute('style', 'width: ' + (column.width - 12).toString() + 'px; height: 20px !important;');
                                    },
                                    focus: function (editor) {
                                        editor.el.dom.select();
                                    }
                                }
                            });
                            column.editable = true;
                        }
                    };
                ");

            CarregarGradeMontada();
        }

        /// <summary>
        /// Opens its own entity manager, without a transaction, for a single query run.
        /// </summary>
        private IEnumerable<dynamic> QueryGradeMontada()
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return QueryGradeMontada(em);
            }
        }

        private IEnumerable<dynamic> QueryGradeMontada(IEntityManager em)
        {
            var @params = new
            {
                GradeId,
                ProdutoEmbalagemBaseId = ProdutoEmbalagemBaseId.ToDouble(),
            };

            // Dapper returns one dynamic row per result row, and those column names drive the
            // whole grid layout; the property names of @params are the SQL parameter names.
            return em.Connection.Query(Query, @params, em.Transaction);
        }

        /// <summary>
        /// Splits a column name of the form Header|DataIndex and returns the right part, so "Size
        /// M|M" gives "M". A name with no pipe, or with more than one, throws.
        /// </summary>
        private string GetDataIndexFromColumnId(string columnId)
        {
            var columnIdParts = columnId.Split('|');

            if (columnIdParts.Length != 2)
                throw new Exception($"A nomenclatura da coluna [{columnId}] está incorreta.");

            return columnIdParts[1];
        }

        /// <summary>
        /// Returns the left part, the caption shown in the column header, under the same two-part
        /// rule as GetDataIndexFromColumnId.
        /// </summary>
        private string GetReadableHeaderFromColumnId(string columnId)
        {
            var columnIdParts = columnId.Split('|');

            if (columnIdParts.Length != 2)
                throw new Exception($"A nomenclatura da coluna [{columnId}] está incorreta.");

            return columnIdParts[0];
        }

        private void BuildGridGradeMontada(IDictionary<string, dynamic> firstRecord)
        {
            // An empty query result has no first row, so no columns or reader are built.
            if (firstRecord == null) return;

            // i tracks position, because the first key becomes the row-label column whatever its
            // name.
            var i = 0;
            var jsonReader = new JsonReader();
            foreach (var key in firstRecord.Keys)
            {
                ColumnBase column = new Column
                {
                    Align = Alignment.Right,
                    Groupable = false,
                    Editable = false,
                    MenuDisabled = true
                };

                if (key != LINHA_COLUMN_ID)
                {
                    column.DataIndex = GetDataIndexFromColumnId(key);
                    column.ColumnID = GetDataIndexFromColumnId(key);
                    column.Header = GetReadableHeaderFromColumnId(key);
                }
                else
                {
                    column.DataIndex = key;
                    column.ColumnID = key;
                    column.Header = key;
                }

                column.Width = 100;

                // This field is created before any _Renderer suffix is applied, so the reader
                // always keeps a field under the plain data index.
                var recordField = new RecordField(column.DataIndex);
                recordField.ServerMapping = ManagedEntityUtils.ParseServerMapping(column.DataIndex);
                recordField.IsComplex = true;

                // The first column gets no header text, a gray background and bold values, and its
                // field becomes the reader's record ID, so its values should be unique per row.
                if (i == 0)
                {
                    column.Header = string.Empty;
                    column.Css = @"
                        border-right: 1px solid #ccc;
                        background-color: #e2e2e2;
                    ";
                    column.Renderer = new Renderer("return '<div style=\"font-weight: bold;\">' + value + '</div>';");
                    jsonReader.IDProperty = column.DataIndex;
                }
                else
                {
                    if (!RendererFn.IsEmpty())
                    {
                        // With RendererFn set, the column is bound to a separate field named after
                        // the data index plus "_Renderer". For data index "M", the reader gets
                        // both "M" and "M_Renderer", and the column displays "M_Renderer".
                        column.Renderer.Fn = RendererFn;
                        column.ColumnID += "_Renderer";
                        column.DataIndex += "_Renderer";
                        var renderedRecordField = new RecordField(column.DataIndex);
                        renderedRecordField.ServerMapping = ManagedEntityUtils.ParseServerMapping(column.DataIndex);
                        renderedRecordField.IsComplex = true;
                        jsonReader.Fields.Add(renderedRecordField);
                    }
                    else if (!RendererSimpleFn.IsEmpty())
                    {
                        column.Renderer.Fn = RendererSimpleFn;
                    }
                }

                jsonReader.Fields.Add(recordField);
                ColumnModel.Columns.Add(column);
                i++;
            }

            Store.Primary.Reader.Add(jsonReader);

            // On a postback the grid is already on the page, so the new column model and store are
            // turned into constructor script, assigned to their client variables and applied with
            // reconfigure.
            if (Page.IsPostBack)
            {
                var js = ExtHelper.ToConstructorScript(ColumnModel);
                var storeJs = ExtHelper.ToConstructorScript(Store.Primary);
                ControlUtils.Call($@"
                    {ColumnModel.ClientNSID} = {js};
                    {Store.Primary.ClientNSID} = {storeJs};
                    {ClientID}.reconfigure({Store.Primary.ClientNSID}, {ColumnModel.ClientNSID});
                ");
            }

            HiddenRendered.StatelessValue = "1";
        }

        private void LoadGridGradeMontadaResult(IEnumerable<dynamic> dbRecords)
        {
            if (dbRecords == null) return;

            // Rows are reshaped first so that their keys match the reader fields built from the
            // column names.
            var records = GetSerializableCollection(dbRecords);
            var js = JsonConvert.SerializeObject(records);
            if (OnMergeResult != null)
            {
                var recordsMerged = OnMergeResult(GradeId.ToDouble(), ProdutoEmbalagemBaseId.ToDouble());
                var jsMerged = JsonConvert.SerializeObject(recordsMerged);
                // A deep jQuery extend merges the two arrays position by position, so the nth
                // object from OnMergeResult adds or overrides fields of the nth query row.
                js = $"$.extend(true, {js}, {jsMerged})";
            }

            // The "0" format writes the ids without decimals, so 15.0 is written as 15.
            ControlUtils.Call(string.Format(@"{0}.Grade = {1:0};", ClientID, GradeId));
            ControlUtils.Call(string.Format(@"{0}.ProdutoEmbalagemGradeId = {1:0};", ClientID, ProdutoEmbalagemBaseId.ToDouble()));
            ControlUtils.Call($"addRecords({ClientID}, { js });");

            // Auto-sizes column 0 once the rows are in, so the label column fits its contents.
            ControlUtils.Call($"setColumnAutoSize({ClientID}, 0);");

            // This relies on setGradeEditor having been defined by OnLoad before this runs.
            if (HasEditor)
            {
                ControlUtils.Call(@"
                    setGradeEditor(" + ClientID + @");
                ");
            }
        }

        private IEnumerable<object> GetSerializableCollection(IEnumerable<dynamic> dbRecords)
        {
            var collection = new List<object>();

            // Each Dapper row is read as a dictionary, one entry per column in query order.
            foreach (IDictionary<string, dynamic> dbRecord in dbRecords)
            {
                IDictionary<string, dynamic> record = new ExpandoObject();

                var i = 0;
                foreach (var temp in dbRecord)
                {
                    string key = null;
                    // The first key is kept whole to match the row-label column; every later key
                    // must follow Header|DataIndex, or GetDataIndexFromColumnId throws.
                    if (i == 0)
                        key = temp.Key;
                    else
                        key = GetDataIndexFromColumnId(temp.Key);

                    record.Add(key, temp.Value);

                    i++;
                }

                collection.Add(record);
            }

            return collection;
        }

        /// <summary>
        /// Método que irá chamar o banco de dados por meio da query de construção do grid para criar o modelo de dados que será retornado para o cliente (e posteriormente construído na tela)
        /// </summary>
        public void CarregarGradeMontada(double? gradeId = null)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    // Querying and building run in one transaction that is committed on success
                    // and rolled back before the exception is rethrown.
                    em.BeginTransaction();
                    CarregarGradeMontada(em, gradeId);
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        public void CarregarGradeMontada(IEntityManager em, double? gradeId = null)
        {
            // An already set GradeId wins over the argument, so with GradeId 5 a call passing 7
            // still loads grade 5. With both null, nothing is loaded.
            GradeId = GradeId ?? gradeId;
            if (GradeId == null) return;

            var dbRecords = QueryGradeMontada(em);

            // With an empty result FirstOrDefault gives null, so no columns are built, but the
            // empty list is still sent to the client.
            BuildGridGradeMontada(dbRecords?.FirstOrDefault());
            LoadGridGradeMontadaResult(dbRecords);
        }

        public void SetOnCellDblClick(string script)
        {
            // Replaces any earlier double-click handler instead of adding to it.
            Listeners.CellDblClick.Handler = script;
        }
    }
}
