/*
 * Closes block 9; its internal constructor means only this assembly creates it.
 */
using PelnoDex.Fiscal.Attributes;

namespace PelnoDex.Fiscal.SpedContribuicoes.Registros
{
	[Registro("ENCERRAMENTO DO BLOCO 9")]
	public class Registro9990 : ClosingRecordBase
	{
		internal Registro9990()
		{
			REG = "9990";
		}
	}
}
