using Ext.Net;
using Ext.Net.UX;
using Veltatec.Data.Framework.Attributes;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Base.Utils;
using Veltatec.Base.Enums;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Web.UI.Entity.Controls.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Delegates.Args;
using PelnoDex.Web.UI.Entity.Controls.Utils;


namespace PelnoDex.Web.UI.Entity.Controls
{
    /// <summary>
    /// Nova implementação da caixa de consulta, que pode levar o comportamento menu ou de consulta dependendo do parâmetro setado.
    /// 
    /// Obs.: Os controles que posssuem a propriedade DataColumn definida, a mesma, quando utilizada na tela de consulta retira todas as informações de PropertyName = ColumnName, quando é utilizado o método IConsultReturn.GetQuickConsultData.
    /// </summary>
    [ToolboxData("<{0}:PSearchTextBox runat=\"server\" />"), Meta]
    public class PSearchTextBox : TriggerField, IEntityControl
    {
        #region Propriedades

        /// <summary>
        /// Propriedade responsável pela aplicação da máscara através da biblioteca JqueryMask
        /// 
        /// <example>
        /// @example Exemplo: txtTeste.Mascara = new InputTextMask("(99)9999999-9999");
        /// </example>
        /// 
        /// </summary>
        public InputTextMask Mascara { get; set; }

        #region Atributos
        private String _toolTipText;
        #endregion Atributos

        #region Eventos
        /// <summary>
        /// Evento que é executado assim que a tela de seleção retorna o valor
        /// 
        /// </summary>
        public event WinConsultaBeforeShowEventHandler AfterSearch;

        /// <summary>
        /// Evento que é executado antes da tela de seleção depois de setar os valores para consulta, filtros, etc..
        /// 
        /// </summary>
        public event WinConsultaBeforeShowEventHandler BeforeSearch;

        public void OnAfterSearch(WinConsultaBeforeShowEventArgs args)
        {
            // Raises AfterSearch only when it has subscribers, so the call is a no-op otherwise.
            if (AfterSearch != null)
                AfterSearch(args);
        }
        public void OnBeforeSearch(WinConsultaBeforeShowEventArgs args)
        {
            if (BeforeSearch != null)
                BeforeSearch(args);
        }

        #endregion Eventos

        public int CasasDecimais { get; set; }
        /// <summary>
        /// Propriedade Overrided que retorna o tamanho máximo setado na propriedade da coluna da entidade em questão.
        /// 
        /// </summary>
        public override int MaxLength
        {
            get
            {
                // Uses the column Length when it is nonzero, otherwise the Precision when that is
                // nonzero, otherwise the base value. For example, Length 0 and Precision 10 gives
                // 10. Because of this, setting MaxLength has no visible effect while the column
                // defines a size.
                return DataColumn != null ? DataColumn.Length == 0 ? (DataColumn.Precision == 0 ? base.MaxLength : DataColumn.Precision) : DataColumn.Length : base.MaxLength;
            }
            set
            {
                base.MaxLength = value;
            }
        }

        public override string FieldLabel
        {
            get
            {
                // A label set explicitly takes precedence; the column Header is used only when no
                // label has been set.
                return !string.IsNullOrEmpty(base.FieldLabel) ? base.FieldLabel : DataColumn != null ? DataColumn.Header : base.FieldLabel;
            }
            set
            {
                base.FieldLabel = value;
            }
        }

        /// <summary>
        /// Propriedade responsavel por armazenar os valor de pré-configuração da consulta rápida.
		/// (Exemplo: Descrição possua um valor, o pre-filtro está adicionando para filtrar somente por esse valor)
        /// </summary>
        public Dictionary<string, Filter> PreFilters { get; set; }

        /// @type Expression<Func<object>>
        /// <summary>
        /// Nova implementacão para adicionar apenas uma vez os atributos do componente.
        /// 
        /// </summary>
        public Expression<Func<object>> DataExpression { get; set; }

        /// <summary>
        /// Propriedade que retorna o atributo da coluna definida para o componente do tipo PSearchTextBox.
        /// 
        /// @type Veltatec.Data.Framework.Attributes.ColumnAttribute
        /// </summary>
        public ColumnAttribute DataColumn { get; set; }

        public void SetDataColumn(Expression<Func<object>> expression, Type type = null)
        {
            this.DataExpression = expression;
            this.DataColumn = ManagedEntityUtils.GetColumnAttribute(expression);
        }

        /// <summary>
        /// Propriedade responsável pela definição do texto do tooltip
        /// 
        /// </summary>
        public string ToolTipText {
            get {
                // Falls back to the column Description only when no tooltip text has been set.
                return !string.IsNullOrEmpty(_toolTipText) ? _toolTipText : DataColumn != null ? DataColumn.Description : _toolTipText;
            }
            set {
                _toolTipText = value;
            }
        }

        /// <summary>
        /// Flag para verificar se a cor texto do controle será alterado após a mudança de valor
        /// 
        /// </summary>
        public bool IgnoreBlurInitValue { get; set; }

        public bool IsTextChanged { get; set; }
        public bool IsTriggerClickOnEnterPress { get; set; }
        /// <summary>
        /// Propriedade que armazena o tipo de dado do controle.
        /// 
        /// </summary>
        public string EntityFullName
        {
            get
            {
                // Without a DataColumn this reads DataExpression, so at least one of the two must
                // be set or this getter throws.
                return DataColumn != null ? DataColumn.Property.PropertyType.FullName : DataExpression.Body.Type.FullName;
            }
        }

        /// <summary>
        /// Texto desformatado
        /// 
        /// A propriedade Text retorna o valor com as formatações do controle mascara, caso o mesmo tenha alguma.
        /// Caso seja necessário o texto sem mascara, esta propriedade pode ser utilizada
        /// 
        /// </summary>
        public string UnmaskedText
        {
            get
            {
                return this.Text;
            }
        }

        /// <summary>
        /// Tipo de Dado
        /// 
        /// Faz A verificação entre inteiro, string, etc.
        /// Muda as propriedades CSS como o alinhamento
        /// Muda as Regexs
        /// Formata o dado na saída.
        /// 
        /// </summary>
        public DataType TipoDeDado
        {
            get
            {
                // Unlike PMenuTriggerTextBox, the constructor never sets this, so the type stays 0
                // until assigned and AjustaAtributos does not run unless the property is set.
                return tipoDeDado;
            }
            set
            {
                tipoDeDado = value;
                AjustaAtributos();
            }
        }


        /// <summary>
        /// Enum definindo se o campo é somente consulta, obrigatório ou somente edição.
        /// 
        /// </summary>
        public DataControl ControleDeDado
        {
            get
            {
                return controleDeDado;
            }
            set
            {
                SetControleDeDado(value);
            }
        }

        private void SetControleDeDado(DataControl controleDeDado)
        {
            this.controleDeDado = controleDeDado;

            // Only Required makes input mandatory. Read only allows blank input
            // here and does not disable the control.
            if (controleDeDado.Equals(DataControl.Required))
            {
                AllowBlank = false;
                BlankText = "Este campo é requerido";
            }
            else
            {
                AllowBlank = true;
                BlankText = "";
            }
        }

        #endregion

        #region Atributos

        private DataType tipoDeDado = 0;
        private DataControl controleDeDado = 0;

        public PSearchTextBox()
            : base()
        {
            this.EnableKeyEvents = true;
            this.SelectOnFocus = true;

            this.IsTriggerClickOnEnterPress = true;
            this.IsTextChanged = false;

            this.Cls = "p-search-text-box";

            // Starts empty so that AddPreFilter and the criteria methods can be used without a
            // null check.
            this.PreFilters = new Dictionary<string, Filter>();
        }
        #endregion

        /// <summary>
        /// Evento inicializado ao sair do campo
        /// 
        /// </summary>
        private void InitValue(object sender, DirectEventArgs e)
        {
            if (e != null)
                if (e.ExtraParams["Value"] != null)
                    this.Text = e.ExtraParams["Value"];
        }

        /// <summary>
        /// Métodos responável pela inicialização do objeto, define os parâmetros básicos e inicializa o objeto na tela 
        /// 
        /// <example>
        /// @example
        /// PSearchTextBox txtTeste = new PSearchTextBox();
        /// txtTeste.DataExpression = () => servidor.Descricao; // Salva as informações de mapeamento do controle.
        /// txtTElse.DataColumn.Header = "Teste"; // Altera as informações de cabeçalho (Por padrão a informação vêm do xml.
        /// </example>
        /// </summary>
        protected override void PagePreLoad(object sender, EventArgs e)
        {
            base.PagePreLoad(sender, e);

            // Registers the blur script during PagePreLoad, so it reflects the TipoDeDado value at
            // that point.
            this.On("blur", new JFunction(formataCampoOnBlur()).ToScript()); // deve ser inicializado anteriormente para poder substituir os handlers antigos.

            if (this.IsTriggerClickOnEnterPress)
                this.Listeners.KeyPress.Handler = "if (e.getKey() == Ext.EventObject.ENTER) { e.stopEvent(); this.fireEvent('triggerclick'); }";

            // The blur direct event posts the client value back to the server, and InitValue then
            // copies it into Text.
            if (!IgnoreBlurInitValue)
            {
                this.DirectEvents.Blur.Event += this.InitValue;
                this.DirectEvents.Blur.ExtraParams.Add(new Parameter("Value", String.Format("{0}.getValue()", this.ClientID), ParameterMode.Raw));
            }



        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // The leading space keeps this class separate when it is joined to other classes. Only
            // the first trigger gets it.
            if(this.Triggers.Count > 0)
                this.Triggers[0].TriggerCls = " p-search-text-box-trigger";
        }
        #region métodos

        /// <summary>
        /// Métodos que formata o campo para display em javascript
        /// 
        /// </summary>
        /// <returns> Tipo de formatação para javascript</returns> 
        private String formataCampoOnBlur()
        {
            String scriptRetorno = "";

            switch (tipoDeDado)
            {
                case DataType.Long:
                    scriptRetorno = "analizaInteiro(this.el.dom);";
                    break;
            }

            return scriptRetorno;

        }


        /// <summary>
        /// Métodos que ajusta (muda o CSS e os comportamentos) do campo em tempo de execução
        /// 
        /// </summary>
        public void AjustaAtributos()
        {
            // Resets every setting to its numeric default before the switch, so each call starts
            // from the same state.
            this.MaxLength = -1;
            this.MaskRe = @"[0-9\-\.\/]";
            this.Regex = @"/[0-9\-\.\/]/";
            this.RegexText = "Este campo deve conter somente caractéres numéricos";

            // Attributes.Add replaces the style key, so the Long case below overrides this left
            // alignment.
            this.Attributes.Add("style", "text-align:left");

            switch (tipoDeDado)
            {
                case DataType.Long:
                    this.MaskRe = @"[0-9]";
                    this.Regex = @"[0-9]";
                    this.Attributes.Add("style", "text-align:right");
                    break;

                case DataType.Char:
                    this.MaskRe = @"[A-Za-z0-9\-\.\s_]";
                    this.Regex = "/[A-Za-z0-9\\s\\-\\._]/";
                    this.RegexText = "Este campos conter somente caractéres alfanuméricos";
                    break;

                // Any type other than Long or Char removes all mask and regex restrictions.
                default:
                    this.MaskRe = "";
                    this.Regex = "";
                    this.RegexText = "";
                    break;
            }

        }

        #region PreFiltros
        /// <summary>
        /// Métodos que seta os valores obrigatorios na busca do objeto através da propriedade DataColumn do objeto.
        /// 
        /// </summary>
        /// 
        /// <param name="expression">Propriedade de mapeamento do campo na entidade que está sendo manipulada.</param>
        /// <param name="value">Valor que se deseja fixar</param>
        public void AddPreFilter(Expression<Func<object>> expression, object value)
        {
            // dataColumn is dereferenced below, so the expression must resolve to a mapped column.
            var dataColumn = ManagedEntityUtils.GetColumnAttribute(expression);
            var accessPath = ExpressionProcessor.GetFullQualifiedAccessPath(expression);

            var filter = new Filter("", ManagedEntityUtils.ParseDeclaringPath(accessPath), dataColumn, FilterUtils.GetPropertyDefaultOperation(dataColumn.Property, MatchModeEnum.EXACT));
            // The value is converted to the property type and wrapped in a single-element array.
            filter.Value = new object[] { ConvertUtils.ConvertType(value, dataColumn.Property.PropertyType) };
            var attributePath = ExpressionProcessor.GetFullQualifiedAccessPath(expression);

            // Keyed by the full access path, so adding a filter for the same property again
            // replaces the old one.
            if (this.PreFilters.ContainsKey(attributePath)) this.PreFilters[attributePath] = filter;
            else this.PreFilters.Add(attributePath, filter);
        }

        /// <summary>
        /// Métodos que que converte os Pre-Filtros em detached criterias
        /// 
        /// </summary>
        /// 
        /// <returns>Detached criteria</returns>
        public DetachedCriteria GetPreFiltersCriteria()
        {
            return Filter.GetDefaultCriteria(PreFilters);
        }

        /// <summary>
        /// Métodos que converte as junções dos filtros em abstract expression and ou not
        /// 
        /// </summary>
        /// 
        /// <returns>Lista de expressões</returns>
        public IList<AbstractExpression> GetPreFiltersConjunction()
        {
            return Filter.GetConjunctionCriteria(PreFilters);
        }

        public String GetPreFiltersWhere() {
            // Builds the SQL text from the same PreFilters dictionary, so it reflects all filters
            // added so far.
            return GetPreFiltersCriteria().ToSqlString();
        }

        #endregion PreFiltros

        #endregion métodos
    }
}
