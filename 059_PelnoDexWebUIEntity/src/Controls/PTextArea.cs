using System;
using Ext.Net;
using Ext.Net.UX;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Veltatec.Base;
using Veltatec.Base.Enums;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Util;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using System.Linq.Expressions;
using Veltatec.Base.Utils;

namespace PelnoDex.Web.UI.Entity.Controls
{
    /// <summary>
    /// Nova implementação da caixa de texto controlada com máscaras.
    /// </summary>
    [ToolboxData("<{0}:PTextArea runat=\"server\" />"), Meta]
    public class PTextArea : TextArea, IEntityTextControl
    {        
        #region Atributos
        private String _toolTipText;
        #endregion Atributos

        public int CasasDecimais { get; set; }

        /// <summary>
        /// Propriedade Overrided que wrapeia o valor definido na view e mapeia o valor para a propriedade base
        /// 
        /// </summary>
        public override string FieldLabel
        {
            get
            {
                // A label set explicitly takes precedence over the column Header.
                return !string.IsNullOrEmpty(base.FieldLabel) ? base.FieldLabel : DataColumn != null ? DataColumn.Header : base.FieldLabel;
            }
            set
            {
                base.FieldLabel = value;
            }
        }

        /// <summary>
        /// Nova implementacão para adicionar apenas uma vez os atributos do componente.
        /// </summary>
        public Expression<Func<object>> DataExpression { get; set; }

        /// <summary>
        /// Propriedade que retorna o atributo da coluna definida para o componente do tipo PSearchTextBox.
        /// 
        /// </summary>
        public ColumnAttribute DataColumn { get; set; }

        /// <summary>
        /// Método que faz o vinculo com a propriedade dataColumn de acordo com o atributo passado por expressão.
        /// 
        /// </summary>
        /// 
        /// <param name="expression">Expressão (Objeto.Atributo que está sendo chamado <example> Exemplo: txt.SetDataColumn(() => servidor.Nome); </example></param>
        /// <param name="type">Exemplo de entidade (Não utilizado no momento)</param>
        public void SetDataColumn(Expression<Func<object>> expression, Type type = null)
        {
            this.DataExpression = expression;
            this.DataColumn = ManagedEntityUtils.GetColumnAttribute(expression);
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
                return tipoDeDado;
            }
            set
            {
                // This setter does not call AjustaAtributos, so unlike the other controls it does
                // not change the mask or alignment.
                tipoDeDado = value;
            }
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

            // Only Required makes input mandatory. No value here disables the
            // control.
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

        public Ext.Net.Component NextComponentFocus
        {            
            set
            {                
                // There is no getter; the value is passed straight to the client script.
                SetNextFocusComponent(value);
            }
        }

        public void SetNextFocusComponent(Ext.Net.Component component)
        {
            // The component must not be null, because its ClientID is read directly.
            ControlUtils.Call(
                String.Format(
                    "{0}.el.dom.nextFocusComponent = {1};",
                    this.ClientID,
                    component.ClientID
                    )
                );
        }

        #region Atributos

        private DataType tipoDeDado = 0;
        private DataControl controleDeDado = 0;
        /// <summary>
        /// Shift+Enter handling is on by default, and it is registered only on the first,
        /// non-postback load.
        /// </summary>
        private bool isShiftEnter = true;

        public PTextArea()
            : base()
        {
            this.EnableKeyEvents = true;
        }
        #endregion

        public bool IsShiftEnter {
            get {
                return isShiftEnter;
            }
            set {
                isShiftEnter = value;
            }
        }

        public void SetIsEnterTab(bool value) {
            // Stores the flag on the client DOM element, where a client-side script can read it.
            ControlUtils.Call(
                String.Format(
                    "{0}.el.dom.isEnterTab = {1};",
                    this.ClientID,
                    FormaterUtils.FormatBoolean(value)
                    )
                );
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The blur direct event posts the client value back to the server, and InitValue then
            // copies it into Text.
            if (!IgnoreBlurInitValue)
            {
                this.DirectEvents.Blur.Event += this.InitValue;
                this.DirectEvents.Blur.ExtraParams.Add(new Parameter("Value", String.Format("{0}.getValue()", this.ClientID), ParameterMode.Raw));
            }
        }
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // These scripts are registered only on the initial GET, not on postbacks.
            if (!Page.IsPostBack) {
                // Only ReadOnly fields receive the initial focus.
                if (ControleDeDado.Equals(DataControl.ReadOnly)) {
                    Focus();
                }
                if (isShiftEnter) {
                    // Plain Enter is blocked here, and Shift+Enter inserts a CRLF at the caret and
                    // moves the caret one position forward. Each insertion also lowers the client
                    // maxLength by 5, so repeated line breaks reduce the room left for text.
                    ControlUtils.Call(String.Format(@"
                    $('#{0}').keypress(function(event) {{
                            if (event.keyCode == 13) {{
                                if (event.shiftKey) {{
                                    var newText = '\r\n';
                                    var el = $('#{0}');

                                    var start = el.prop('selectionStart');
                                    var end = el.prop('selectionEnd');
                                    var text = el.val();
                                    var before = text.substring(0, start);
                                    var after  = text.substring(end, text.length);
                                    el.val(before + newText + after);
                                    el[0].selectionStart = el[0].selectionEnd = start + 1;
                                    el.focus();

                                    {0}.maxLength-=5;
                        
                                    event.stopPropagation();
                                    event.preventDefault();
                                    return false;
                                }}
                        
                            event.stopPropagation();
                            event.preventDefault();
                            return;
                        }}
                    }});
                    ", this.ClientID));
                }
            }
        }


        /// <summary>
        /// Evento inicializado ao sair do campo
        /// 
        /// </summary>
        private void InitValue(object sender, DirectEventArgs e)
        {
            // Overwrites Text only when the event carries a Value parameter; otherwise Text keeps
            // its current value.
            if (e != null)
                if (e.ExtraParams["Value"] != null)
                    this.Text = e.ExtraParams["Value"];
        }


        //*
        //* Propriedades para utilização do componente de máscaras
        //*
        
        /// <summary>
        /// Propriedade responsável pela aplicação da máscara através da biblioteca JqueryMask
        /// 
        /// <example>
        /// Exemplo: txtTeste.Mascara = new InputTextMask("(99)9999999-9999");
        /// </example>
        /// 
        /// </summary>
        public InputTextMask Mascara { get; set; }
    }
}
