/*
 * Builds a fixed message telling the user the operation is not allowed because the sale has "Clube
 * de Promoções" items whose discount is calculated after payment; the first two sentences each end
 * with StringUtils.NewLine(2).
 */
using System.Text;
using Veltatec.Base.Utils;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Utils;

namespace PelnoDex.PDV.Helpers
{
	public static class PromocaoHelper
	{
		public static string GetVendaComPromocaoScanntechNaoPermiteSubtotalizarMsg()
		{
			var msg = new StringBuilder();

			msg.AppendFormat("Venda contém item(s) com dinâmica de desconto \"Clube de Promoções\"{0}", StringUtils.NewLine(2));
			msg.AppendFormat("O desconto da dinâmica será calculado após pagamento.{0}", StringUtils.NewLine(2));
			msg.AppendLine("Não é permitida esta operação.");

			return msg.ToString();
		}
	}
}
