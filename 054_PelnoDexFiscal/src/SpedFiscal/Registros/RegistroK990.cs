/*
 * Block K's closing record; only this assembly can create it through the internal constructor.
 */
using PelnoDex.Fiscal.Attributes;
using PelnoDex.Fiscal.SpedFiscal;

namespace PelnoDex.Fiscal.SpedFiscal.Registros
{
	[Registro("ENCERRAMENTO DO BLOCO K")]
	public class RegistroK990 : BlockTotalRecord
	{
		internal RegistroK990()
		{
			REG = "K990";
		}
	}
}
