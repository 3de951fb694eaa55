/*
 * Record 9999 closes the digital file; its internal constructor restricts creation to this
 * assembly.
 */
using PelnoDex.Fiscal.Attributes;

namespace PelnoDex.Fiscal.SpedContribuicoes.Registros
{
	[Registro("ENCERRAMENTO DO ARQUIVO DIGITAL")]
	public class Registro9999 : ClosingRecordBase
	{
		internal Registro9999()
		{
			REG = "9999";
		}
	}
}
