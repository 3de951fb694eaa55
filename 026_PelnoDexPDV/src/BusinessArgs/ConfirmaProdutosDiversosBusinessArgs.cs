/*
 * Holds the unit, description and unit price confirmed for a miscellaneous product.
 */
namespace PelnoDex.PDV.BusinessArgs
{
	public class ConfirmaProdutosDiversosBusinessArgs
	{
		public string Unidade { get; set; }
		public string Descricao { get; set; }
		public decimal PrecoUnitario { get; set; }
	}
}
