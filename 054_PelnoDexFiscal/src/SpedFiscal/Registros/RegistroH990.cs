/*
 * Block H's closing record; only this assembly can create it, via the internal constructor.
 */
using PelnoDex.Fiscal.Attributes;
using PelnoDex.Fiscal.SpedFiscal;

namespace PelnoDex.Fiscal.SpedFiscal.Registros
{
	[Registro("ENCERRAMENTO DO BLOCO H")]
	public class RegistroH990 : BlockTotalRecord
	{
		internal RegistroH990()
		{
			REG = "H990";
		}
	}
}
