/*
 * One instalment of a payment, holding its number, id, issue and due dates and amount, with a
 * string form showing the due date.
 */
using Veltatec.Base.Utils;
using System;

namespace PelnoDex.PDV.Business.BusinessArgs
{
    public class PagamentoParcelaBusinessArgs
    {
        public int Parcela { get; set; }
        public string Id { get; set; }
        public DateTime Emissao { get; set; }
        public DateTime Vencimento { get; set; }
        public decimal Valor { get; set; }

        public override string ToString()
        {
            // An unset due date stays at DateTime.MinValue, so the text falls back to
            // object.ToString, the type's full name.
            if (Vencimento.Date == DateTime.MinValue)
                return base.ToString();

            return FormaterUtils.FormatDate(Vencimento);
        }
    }
}
