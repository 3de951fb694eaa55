using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Util.Lib.Windows.Controls;
using Veltatec.Win.UI.Args;
using Veltatec.Win.UI.Gui.Forms;
using Veltatec.Win.UI.Helpers;
using Veltatec.Win.UI.Utils;

namespace Veltatec.Win.UI.Gui.Controls
{
    /// <summary>
    /// Code field of an entity: a typed code loads the entity of EntityType, the trigger button
    /// opens the lookup FormSearchType, and the entity's description shows in DefaultTextControl.
    /// </summary>
    public class SearchBox : PTriggerBox
    {
        private readonly List<(Expression<Func<object>> Campo, object Valor)> preFiltros = new List<(Expression<Func<object>>, object)>();
        private IEntity entity;

        [Browsable(false)]
        public Type EntityType { get; set; }

        /// <summary>
        /// A FrmConsulta of EntityType.
        /// </summary>
        [Browsable(false)]
        public Type FormSearchType { get; set; }

        [Browsable(false)]
        public Control DefaultTextControl { get; set; }

        /// <summary>
        /// Fields of the entity the form works with.
        /// </summary>
        [Browsable(false)]
        public ICollection<Expression<Func<object>>> Expressions { get; set; }

        [Browsable(false)]
        public bool IsLoaded => entity != null;

        [Browsable(false)]
        public IEntity Entity => entity;

        /// <summary>
        /// Raised when the user loads an entity, by its code or through the lookup.
        /// </summary>
        public event EventHandler<SearchBoxFillEntityEventArgs> FillEntity;

        /// <summary>
        /// When handled, the form finds the entity of a typed code instead of the box.
        /// </summary>
        public event EventHandler<CustomSearchEventArgs> CustomSearch;

        public event EventHandler<SearchBoxCleaneEntityEventArgs> CleanedEntity;

        /// <summary>
        /// Raised when the lookup closes, with the id chosen there; a handler that sets Handled
        /// loads it itself.
        /// </summary>
        public event EventHandler<FormSearchCloseEventArgs> FormSearchClose;

        public SearchBox()
        {
            PerformTriggerOnKeyEnter = false;
            TriggerClick += (sender, e) => Pesquisar();
        }

        public T GetEntity<T>() where T : IEntity
            => (T)entity;

        /// <summary>
        /// Criterion every search of the box and of its lookup obeys.
        /// </summary>
        public void AddPreFilter(Expression<Func<object>> expression, object value)
            => preFiltros.Add((expression, value));

        /// <summary>
        /// The pre-filters as criteria, for searches the form makes itself.
        /// </summary>
        public Conjunction GetFiltersConjunction()
        {
            var conjunction = Restrictions.Conjunction();

            foreach (var (campo, valor) in preFiltros)
                conjunction.Add(CriteriaHelper.Restricao(campo, OperatorEnum.EQUAL, valor));

            return conjunction;
        }

        /// <summary>
        /// Clears the search box that raised an event and gives it the focus.
        /// </summary>
        public static void TryClearEntityWhitFocus(object sender)
        {
            if (sender is SearchBox searchBox)
            {
                searchBox.ClearEntity();
                searchBox.Focus();
            }
        }

        /// <summary>
        /// Shows the entity of the code without raising FillEntity.
        /// </summary>
        public void LoadEntity(string codigo)
            => LoadEntity(string.IsNullOrEmpty(codigo) ? null : Buscar(codigo));

        /// <summary>
        /// The entity of a numeric code; null clears the box.
        /// </summary>
        public void LoadEntity(double? codigo)
            => LoadEntity(codigo.HasValue ? codigo.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) : null);

        /// <summary>
        /// Shows the entity without raising FillEntity; null clears the box.
        /// </summary>
        public void LoadEntity(IEntity value)
        {
            if (value == null)
            {
                ClearEntity();
                return;
            }

            ReloadEntity(value);
        }

        public void ReloadEntity(IEntity value)
        {
            entity = value;
            Text = value?.GetId;

            if (DefaultTextControl != null)
                DefaultTextControl.Text = value?.DefaultText;
        }

        public void ClearEntity()
        {
            var anterior = entity;
            ReloadEntity(null);
            CleanedEntity?.Invoke(this, new SearchBoxCleaneEntityEventArgs(anterior));
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            if (e.KeyCode != Keys.Enter || e.Shift)
                return;

            e.Handled = true;
            e.SuppressKeyPress = true;

            if (string.IsNullOrWhiteSpace(Text))
            {
                Pesquisar();
            }
            else if (Carregar(Text.Trim()))
            {
                FindForm()?.SelectNextControl(this, true, true, true, true);
            }
        }

        protected override void OnValidating(CancelEventArgs e)
        {
            base.OnValidating(e);

            var texto = Text.Trim();

            if (texto.Length == 0)
            {
                if (IsLoaded)
                    ClearEntity();
            }
            else if (texto != entity?.GetId)
            {
                Carregar(texto);
            }
        }

        /// <summary>
        /// Opens the lookup and loads the row chosen there.
        /// </summary>
        private void Pesquisar()
        {
            if (ReadOnly || FormSearchType == null)
                return;

            string id;

            using (var form = (Form)Activator.CreateInstance(FormSearchType))
            {
                var consulta = (IFrmConsulta)form;

                foreach (var (campo, valor) in preFiltros)
                    consulta.AddPreFilter(campo, valor, JunctionEnum.AND);

                id = consulta.Consultar(FindForm());
            }

            var args = new FormSearchCloseEventArgs(id);
            FormSearchClose?.Invoke(this, args);

            if (!args.Handled && !string.IsNullOrEmpty(args.Result))
                Carregar(args.Result);
        }

        /// <summary>
        /// Loads the entity of the code; a code with no entity is warned about and cleared.
        /// </summary>
        private bool Carregar(string codigo)
        {
            IEntity encontrado;

            try
            {
                encontrado = Buscar(codigo);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowError(FindForm(), ex.Message);
                return false;
            }

            if (encontrado == null)
            {
                ControlUtils.ShowWarning(FindForm(), $"Código '{codigo}' não encontrado.");
                ClearEntity();
                Focus();
                return false;
            }

            ReloadEntity(encontrado);
            FillEntity?.Invoke(this, new SearchBoxFillEntityEventArgs(encontrado));
            return true;
        }

        private IEntity Buscar(string codigo)
        {
            if (CustomSearch != null)
            {
                var args = new CustomSearchEventArgs(codigo);
                CustomSearch(this, args);
                return args.Entity;
            }

            return EntityUtils.GetEntityByKeys<IEntity>(EntityType, EntityUtils.SerializeFirstKeyValue(codigo), GetFiltersConjunction().Criteria);
        }
    }
}
