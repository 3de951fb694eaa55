/*
 * Contracts for controls bound to an entity column. They cover decimal places, maximum length,
 * text, tooltip, and the expression and ColumnAttribute the value is read from. The text variant
 * adds an input mask and an unmasked reading of the text.
 */
using Veltatec.Data.Framework.Attributes;         
using Veltatec.Base.Enums;
using System.Linq.Expressions;
using System;

namespace PelnoDex.Web.UI.Entity.Controls
{
    public interface IEntityControl
    {
        int CasasDecimais { get; set; }
        int MaxLength { get; set; }
        string Text { get; set; }
        Expression<System.Func<object>> DataExpression { get; set; }
        ColumnAttribute DataColumn { get; set; }
        DataControl ControleDeDado { get; set; }
        DataType TipoDeDado { get; set; }
        string ToolTipText { get; }
        bool IgnoreBlurInitValue { get; set; }

        void SetDataColumn(Expression<System.Func<object>> expression, Type type = null);
    }

    public interface IEntityTextControl : IEntityControl
    {
        Ext.Net.UX.InputTextMask Mascara { get; set; }

        /// <summary>
        /// Hides the settable Text with a get-only one; the setter can still be reached through an
        /// IEntityControl reference.
        /// </summary>
        new string Text { get; }

        string UnmaskedText { get; }
    }
}
