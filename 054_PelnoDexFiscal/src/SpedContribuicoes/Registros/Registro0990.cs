/*
 * Closes block 0; the internal constructor limits creation to this assembly.
 */
using PelnoDex.Fiscal.Attributes;

namespace PelnoDex.Fiscal.SpedContribuicoes.Registros
{
	[Registro("Encerramento do Bloco 0")]
	public class Registro0990 : ClosingRecordBase
	{
		internal Registro0990()
		{
			REG = "0990";
		}
	}
}
