/*
 * Holds a customer's state enum, credit-limit and overdue-title flags and an overdue day count;
 * ToString shows the enum's description text through EnumUtils.
 */
namespace PelnoDex.PDV.Business.BusinessArgs
{
    public class ClienteSituacaoResult
    {
        #region declarations

        public Domain.Enums.ClienteEstadoEnum Estado { get; set; }
        public bool IsLimiteExcedido { get; set; }
        public bool ContemTitulosEmAtraso { get; set; }
        public int QuantidadeDiasDplEmAtrado { get; set; }
        
        #endregion

        public override string ToString()
        {
            return Veltatec.Base.Utils.EnumUtils.Description(this.Estado);
        }
    }
}
