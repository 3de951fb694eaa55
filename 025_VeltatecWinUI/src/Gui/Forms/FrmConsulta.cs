using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;
using Veltatec.Data;
using Veltatec.Data.Framework.Cfg;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Win.UI.Extensions;
using Veltatec.Win.UI.Helpers;
using Veltatec.Win.UI.Utils;

namespace Veltatec.Win.UI.Gui.Forms
{
    /// <summary>
    /// Lookup of entities of T in the database: the typed text is matched against the filter
    /// fields, the pre-filters always apply, and the chosen row becomes Entity.
    /// </summary>
    public class FrmConsulta<T> : FrmConsultaImpl, IFrmConsulta where T : class, IEntity
    {
        private sealed class PreFiltro
        {
            internal Expression<Func<object>> Campo;
            internal object Valor;
            internal OperatorEnum Operador;
            internal JunctionEnum Juncao;
        }

        private readonly List<Expression<Func<object>>> colunas = new List<Expression<Func<object>>>();
        private readonly List<Expression<Func<object>>> filtros = new List<Expression<Func<object>>>();
        private readonly List<string> cabecalhosFiltro = new List<string>();
        private readonly Dictionary<string, PreFiltro> preFiltros = new Dictionary<string, PreFiltro>();
        // A new OrderBy for each search: the query writes its resolved field into the one it gets.
        private Func<OrderBy> ordem;
        private IWin32Window owner;

        /// <summary>
        /// The instance the column lambdas are written on; after a confirmed lookup, the chosen
        /// row.
        /// </summary>
        [Browsable(false)]
        public T Entity { get; protected set; } = Activator.CreateInstance<T>();

        /// <summary>
        /// Fields loaded with each row without a column of their own.
        /// </summary>
        [Browsable(false)]
        public ICollection<Expression<Func<object>>> FieldList { get; } = new List<Expression<Func<object>>>();

        /// <summary>
        /// Called on each search with the typed text to add criteria of the derived form.
        /// </summary>
        [Browsable(false)]
        public Action<IEntityManager, T, string, Conjunction, Disjunction> OnSetCriteria { get; set; }

        [Browsable(false)]
        public bool EfetuarConsultaOnFormShown { get; set; }

        /// <summary>
        /// A search needs some text typed first.
        /// </summary>
        [Browsable(false)]
        public bool FilterRequired { get; set; }

        public event EventHandler EfetuarConsultaInit;
        public event EventHandler EfetuarConsultaFinally;

        public FrmConsulta()
        {
            createDefaultActionsKeys = true;

            TxtPesquisa.PerformTriggerOnKeyEnter = false;
            TxtPesquisa.TriggerClick += (sender, e) => Pesquisar();
            TxtPesquisa.KeyDown += TxtPesquisa_Enter;
            DataGrid.KeyDown += DataGrid_KeyDown;
            DataGrid.CellDoubleClick += (sender, e) =>
            {
                if (e.RowIndex >= 0)
                    Confirmar();
            };
            DataGridPagination.DataGridViewNavigate += (sender, e) => Pesquisar(e.Skip);
            BtnConfirmar.Click += (sender, e) => Confirmar();
        }

        #region Consulta

        /// <summary>
        /// Shows the lookup; the id of the chosen row, or empty when nothing was chosen. Derived
        /// forms add their columns and filters before calling it.
        /// </summary>
        public virtual string Consultar()
        {
            if (cabecalhosFiltro.Count > 0)
                LblPesquisa.Text = $"Pesquisar por: {string.Join(", ", cabecalhosFiltro)}";

            if (ShowDialog(owner) != DialogResult.OK)
                return string.Empty;

            return Entity.GetId;
        }

        public string Consultar(IWin32Window owner)
        {
            this.owner = owner;
            return Consultar();
        }

        /// <summary>
        /// Loads the page that starts at skip; a search from the first page also counts the rows.
        /// </summary>
        public void EfetuarConsulta(int skip)
        {
            var texto = TxtPesquisa.Text.Trim();

            if (FilterRequired && texto.Length == 0)
            {
                ControlUtils.ShowWarning(this, "Informe o texto a pesquisar.");
                TxtPesquisa.Focus();
                return;
            }

            EfetuarConsultaInit?.Invoke(this, EventArgs.Empty);

            try
            {
                using (var em = EntityManagerHelper.CreateEntityManager(typeof(T)))
                {
                    em.OpenConnection();

                    var preFilters = Restrictions.Conjunction();
                    var filters = Restrictions.Disjunction();

                    MontarPreFiltros(preFilters);
                    MontarFiltros(texto, filters);
                    OnSetCriteria?.Invoke(em, Entity, texto, preFilters, filters);

                    var criteria = new DetachedCriteria
                    {
                        Conjunction = preFilters.Count > 0 ? preFilters : null,
                        Disjunction = filters.Count > 0 ? filters : null,
                        IsAndBetweenJunctions = true
                    };
                    var campos = colunas.Concat(FieldList).ToList();

                    var query = ordem == null
                        ? em.Query(Entity, campos, criteria, skip, DataGridPagination.PageWidth)
                        : em.Query(Entity, campos, criteria, ordem(), skip, DataGridPagination.PageWidth);

                    // The count covers every page of the query.
                    if (skip == 0)
                        DataGridPagination.TotalCount = em.Count(query);

                    DataGrid.DataSource = query.ToList<T>();
                }

                IsPodeConfirmar = true;
            }
            finally
            {
                EfetuarConsultaFinally?.Invoke(this, EventArgs.Empty);
            }
        }

        private void Pesquisar(int skip = 0)
        {
            try
            {
                EfetuarConsulta(skip);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowError(this, ex.Message);
            }
        }

        private void MontarPreFiltros(Conjunction preFilters)
        {
            var ou = Restrictions.Disjunction();

            foreach (var preFiltro in preFiltros.Values)
            {
                var restricao = CriteriaHelper.Restricao(preFiltro.Campo, preFiltro.Operador, preFiltro.Valor);

                if (preFiltro.Juncao == JunctionEnum.OR)
                    ou.Add(restricao);
                else
                    preFilters.Add(restricao);
            }

            if (ou.Count > 0)
                preFilters.Add(ou);
        }

        /// <summary>
        /// Text fields match what starts with the text, or contains it in free text mode; other
        /// fields match a text that converts to their type.
        /// </summary>
        private void MontarFiltros(string texto, Disjunction filters)
        {
            if (texto.Length == 0)
                return;

            foreach (var filtro in filtros)
            {
                var tipo = filtro.GetMemberExpression().Type;

                if (tipo == typeof(string))
                {
                    filters.Add(CriteriaHelper.Restricao(filtro, IsConsultaPorTextoLivre ? OperatorEnum.LIKE_ANY : OperatorEnum.LIKE_PREFIX, texto));
                    continue;
                }

                try
                {
                    var valor = Convert.ChangeType(texto, Nullable.GetUnderlyingType(tipo) ?? tipo, CultureInfo.GetCultureInfo("pt-BR"));
                    filters.Add(CriteriaHelper.Restricao(filtro, OperatorEnum.EQUAL, valor));
                }
                catch (FormatException)
                {
                    // A text that is no value of the field's type does not search that field.
                }
            }
        }

        #endregion

        #region Colunas e filtros

        protected void AddColumn<TProperty>(Expression<Func<TProperty>> expression, DataGridViewAutoSizeColumnMode autoSizeMode)
            => AddColumn(expression, null, autoSizeMode, null, DataGridViewContentAlignment.MiddleLeft);

        protected void AddColumn<TProperty>(Expression<Func<TProperty>> expression, DataGridViewAutoSizeColumnMode autoSizeMode, DataGridViewContentAlignment alignment)
            => AddColumn(expression, null, autoSizeMode, null, alignment);

        protected void AddColumn<TProperty>(Expression<Func<TProperty>> expression, DataGridViewAutoSizeColumnMode autoSizeMode, string format)
            => AddColumn(expression, null, autoSizeMode, format, DataGridViewContentAlignment.MiddleLeft);

        protected void AddColumn<TProperty>(Expression<Func<TProperty>> expression, DataGridViewAutoSizeColumnMode autoSizeMode, string format, DataGridViewContentAlignment alignment)
            => AddColumn(expression, null, autoSizeMode, format, alignment);

        protected void AddColumn<TProperty>(Expression<Func<TProperty>> expression, string headerText, DataGridViewAutoSizeColumnMode autoSizeMode, DataGridViewContentAlignment alignment)
            => AddColumn(expression, headerText, autoSizeMode, null, alignment);

        protected void AddColumn<TProperty>(Expression<Func<TProperty>> expression, string headerText, DataGridViewAutoSizeColumnMode autoSizeMode, string format, DataGridViewContentAlignment alignment)
        {
            var campo = ComoObjeto(expression);
            DataGrid.AddColumn(campo, headerText, autoSizeMode, format, alignment);
            colunas.Add(campo);
        }

        protected void AddColumn<TProperty>(Expression<Func<TProperty>> expression, int width, string headerText)
            => AddColumn(expression, width, headerText, null, DataGridViewContentAlignment.MiddleLeft);

        protected void AddColumn<TProperty>(Expression<Func<TProperty>> expression, int width, string headerText, DataGridViewContentAlignment alignment)
            => AddColumn(expression, width, headerText, null, alignment);

        protected void AddColumn<TProperty>(Expression<Func<TProperty>> expression, int width, string headerText, string format, DataGridViewContentAlignment alignment)
        {
            AddColumn(expression, headerText, DataGridViewAutoSizeColumnMode.None, format, alignment);
            DataGrid.Columns[DataGrid.GetColumnName(ComoObjeto(expression))].Width = width;
        }

        /// <summary>
        /// The lambda as the object-typed field selector the criteria and the grid take.
        /// </summary>
        private static Expression<Func<object>> ComoObjeto<TProperty>(Expression<Func<TProperty>> expression)
            => expression as Expression<Func<object>> ?? Expression.Lambda<Func<object>>(Expression.Convert(expression.Body, typeof(object)));

        /// <summary>
        /// Column whose field is also searched by the typed text.
        /// </summary>
        protected void AddColumnWithFilter(Expression<Func<object>> expression, DataGridViewAutoSizeColumnMode autoSizeMode = DataGridViewAutoSizeColumnMode.AllCells)
            => AddColumnWithFilter(expression, null, autoSizeMode);

        protected void AddColumnWithFilter(Expression<Func<object>> expression, string headerText, DataGridViewAutoSizeColumnMode autoSizeMode)
        {
            AddColumn(expression, headerText, autoSizeMode, DataGridViewContentAlignment.MiddleLeft);
            AddFilter(expression, DataGrid.Columns[DataGrid.GetColumnName(expression)].HeaderText);
        }

        /// <summary>
        /// Column named in the "Pesquisar por" label whose search the derived form does itself,
        /// in OnSetCriteria.
        /// </summary>
        protected void AddColumnWithFilterHeader(Expression<Func<object>> expression, DataGridViewAutoSizeColumnMode autoSizeMode)
            => AddColumnWithFilterHeader(expression, autoSizeMode, DataGridViewContentAlignment.MiddleLeft);

        protected void AddColumnWithFilterHeader(Expression<Func<object>> expression, DataGridViewAutoSizeColumnMode autoSizeMode, DataGridViewContentAlignment alignment)
        {
            AddColumn(expression, autoSizeMode, alignment);
            AddFilterHeader(DataGrid.Columns[DataGrid.GetColumnName(expression)].HeaderText);
        }

        /// <summary>
        /// Field searched by the typed text; an empty header keeps it out of the label.
        /// </summary>
        protected void AddFilter<TProperty>(Expression<Func<TProperty>> expression, string headerText = null, string columnName = null)
        {
            var campo = ComoObjeto(expression);
            filtros.Add(campo);
            AddFilterHeader(headerText ?? DataGridExtension.GetHeader(campo, DataGrid.GetColumnName(campo)));
        }

        protected void AddFilterHeader(string headerText)
        {
            if (!string.IsNullOrEmpty(headerText))
                cabecalhosFiltro.Add(headerText);
        }

        /// <summary>
        /// Criterion applied to every search; a name lets one field have several.
        /// </summary>
        public void AddPreFilter(Expression<Func<object>> expression, object value, string name = null,
            OperatorEnum operation = OperatorEnum.EQUAL, JunctionEnum junction = JunctionEnum.AND)
        {
            preFiltros[name ?? DataGrid.GetColumnName(expression)] = new PreFiltro
            {
                Campo = expression,
                Valor = value,
                Operador = operation,
                Juncao = junction
            };
        }

        public void AddPreFilter(Expression<Func<object>> expression, object value, JunctionEnum junction)
            => AddPreFilter(expression, value, null, OperatorEnum.EQUAL, junction);

        public void AddPreFilter(Expression<Func<object>> expression, object value, OperatorEnum operation, JunctionEnum junction)
            => AddPreFilter(expression, value, null, operation, junction);

        /// <summary>
        /// Drops every pre-filter on the field, whatever its name.
        /// </summary>
        public void RemovePreFilter(Expression<Func<object>> expression)
        {
            var nome = DataGrid.GetColumnName(expression);

            foreach (var chave in preFiltros.Where(p => DataGrid.GetColumnName(p.Value.Campo) == nome).Select(p => p.Key).ToList())
                preFiltros.Remove(chave);
        }

        protected void SetOrder<TProperty>(Expression<Func<TProperty>> expression, OrderByEnum order = OrderByEnum.ASC)
            => ordem = () => new OrderBy(ComoObjeto(expression)) { Order = order };

        protected void HabilitarDesabilitarColuna<TProperty>(Expression<Func<TProperty>> expression, bool visible)
            => DataGrid.Columns[DataGrid.GetColumnName(ComoObjeto(expression))].Visible = visible;

        #endregion

        #region Painéis

        protected void AddBottomControl(Control control)
        {
            PnlBottomContent.Controls.Add(control);
            PnlBottomContent.Visible = true;
        }

        protected void AddRightControl(Control control)
        {
            PnlRightContent.Controls.Add(control);
            PnlRightContent.Visible = true;
        }

        protected TControl GetBottomControl<TControl>() where TControl : Control
            => PnlBottomContent.Controls.OfType<TControl>().FirstOrDefault();

        #endregion

        #region Confirmação

        /// <summary>
        /// The chosen row becomes Entity and the lookup closes with OK.
        /// </summary>
        private void Confirmar()
        {
            if (IsApenasConsulta)
                return;

            var selecionado = DataGrid.GetCurrentDataRow<T>();

            if (selecionado == null)
            {
                ControlUtils.ShowWarning(this, "Nenhum registro selecionado.");
                return;
            }

            Entity = selecionado;
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Enter searches while the text has changed since the last search, and confirms once it
        /// has not.
        /// </summary>
        private void TxtPesquisa_Enter(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Enter)
                return;

            if (IsPodeConfirmar && DataGrid.CurrentRow != null)
                Confirmar();
            else
                Pesquisar();
        }

        private void DataGrid_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Enter)
                return;

            e.Handled = true;
            Confirmar();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            TxtPesquisa.Focus();

            if (EfetuarConsultaOnFormShown)
                Pesquisar();
        }

        #endregion
    }
}
