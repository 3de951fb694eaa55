using Ext.Net;
using Ext.Net.UX;
using Veltatec.Base;
using Veltatec.Base.Enums;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Util;
using System;
using System.Linq.Expressions;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Web.UI.Entity.Controls.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Delegates.Args;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Business;
using Veltatec.Data.Framework.Enum;

namespace PelnoDex.Web.UI.Entity.Controls
{  /// <summary>
    /// Nova implementação da caixa de consulta, que pode levar o comportamento menu ou de consulta dependendo do parâmetro setado.
    /// 
    /// Obs.: Os controles que posssuem a propriedade DataColumn definida, a mesma, quando utilizada na tela de consulta retira todas as informações de PropertyName = ColumnName, quando é utilizado o método IConsultReturn.GetQuickConsultData.
    /// </summary>
    [ToolboxData("<{0}:PMenuTriggerTextBox runat=\"server\" />"), Meta]
    public class PMenuTriggerTextBox : TriggerField, IEntityTextControl
    {
        #region Atributos

        private DataType tipoDeDado = 0;
        private DataControl controleDeDado = 0;
        #endregion Atributos

        #region Propriedades
        /// <summary>
        /// Propriedade responsável pela aplicação da máscara através da biblioteca JqueryMask
        /// 
        /// <example>
        /// Exemplo: txtTeste.Mascara = new InputTextMask("(99)9999999-9999");
        /// </example>
        /// 
        /// </summary>
        public InputTextMask Mascara { get; set; }

        /// <summary>
        /// Propriedade responsável pela definição do texto do tooltip
        /// 
        /// </summary>
        public string ToolTipText { get; private set; }

        /// <summary>
        /// Flag para verificar se a cor texto do controle será alterado após a mudança de valor
        /// 
        /// </summary>
        public bool IgnoreBlurInitValue { get; set; }

        /// <summary>
        /// Stores the expression and the column attribute it resolves to; the type argument is
        /// never read here.
        /// </summary>
        public void SetDataColumn(Expression<Func<object>> expression, Type type = null)
        {
            this.DataExpression = expression;
            this.DataColumn = ManagedEntityUtils.GetColumnAttribute(expression);
        }

        public bool IsTextChanged { get; set; }
        public bool IsTriggerClickOnEnterPress { get; set; }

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
                tipoDeDado = value;
                AjustaAtributos();
            }
        }

        public int CasasDecimais { get; set; }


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

        public Expression<Func<object>> DataExpression { get;set; }

        public ColumnAttribute DataColumn { get;set; }

        private void SetControleDeDado(DataControl controleDeDado)
        {
            this.controleDeDado = controleDeDado;

            // Only Required makes the field non-blank; every other value,
            // including the default 0, allows blank input and clears the message.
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

            // Only Read disables the control. Switching back from Read later does not re-enable
            // it, because Disabled is never reset here.
            if (controleDeDado.Equals(DataControl.Read))
            {
                Disabled = true;
            }


        }


        #endregion

        public PMenuTriggerTextBox() 
            : base()
        {
            this.EnableKeyEvents = true;
            this.SelectOnFocus = true;

            this.IsTriggerClickOnEnterPress = true;
            this.IsTextChanged = false;

            // Runs AjustaAtributos through the setter, so every new instance starts with the
            // numeric mask, the numeric regex and right alignment.
            this.TipoDeDado = DataType.Long;
            this.IgnoreBlurInitValue = true;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // The blur script depends on tipoDeDado as it stands at OnInit. Changing TipoDeDado
            // after this point does not update the script, and for any type other than Long the
            // handler is an empty string.
            this.Listeners.Blur.Handler = formataCampoOnBlur(); // deve ser inicializado anteriormente para poder substituir os handlers antigos.

            // Sends the client-side value with each SpecialKey direct event, so a server handler
            // can read it from ExtraParams["Value"].
            this.DirectEvents.SpecialKey.ExtraParams.Add(new Parameter("Value", String.Format("{0}.getValue()", this.ClientID), ParameterMode.Raw));
        }

        #region Overrides
        protected override void PageLoadComplete(object sender, EventArgs e)
        {
            base.PageLoadComplete(sender, e);
        }

        public void InitValue(object sender, DirectEventArgs e)
        {
            // Overwrites Text only when the event carries a Value parameter; a null argument or a
            // missing parameter leaves Text unchanged.
            if (e!= null)
                if (e.ExtraParams["Value"] != null)
                    this.Text = e.ExtraParams["Value"];
        }
        protected override void PagePreLoad(object sender, EventArgs e)
        {
            base.PagePreLoad(sender, e);
        }
        #endregion Overrides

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
            // from the same state whatever the previous type was.
            this.MaxLength = -1;
            this.MaskRe = @"[0-9\-\.\/]";
            this.Regex = @"/[0-9\-\.\/]/";
            this.RegexText = "Este campo deve conter somente caractéres numéricos";

            // Attributes.Add replaces the style key, so the case below can override this left
            // alignment.
            this.Attributes.Add("style", "text-align:left");

            switch (tipoDeDado)
            {
                case DataType.Long:
                    this.MaskRe = @"[0-9]";
                    // Unlike the default above, this pattern has no slashes around it.
                    this.Regex = @"[0-9]";
                    this.Attributes.Add("style", "text-align:right");
                    break;

                case DataType.Char:
                    this.MaskRe = @"[A-Za-z0-9\-\.\s_]";
                    this.Regex = "/[A-Za-z0-9\\s\\-\\._]/";
                    this.RegexText = "Este campos conter somente caractéres alfanuméricos";
                    break;

                // Any type other than Long or Char removes all input restriction and validation
                // text. Alignment stays left.
                default:
                    this.MaskRe = "";
                    this.Regex = "";
                    this.RegexText = "";
                    break;
            }

        }


        #endregion métodos
    }
}
