/*
 * Closes block 1; the internal constructor keeps creation inside this assembly.
 */
using PelnoDex.Fiscal.Attributes;

namespace PelnoDex.Fiscal.SpedContribuicoes.Registros
{
	[Registro("ENCERRAMENTO DO BLOCO 1")]
	public class Registro1990 : ClosingRecordBase
	{
		internal Registro1990()
		{
			REG = "1990";
		}
	}
}
