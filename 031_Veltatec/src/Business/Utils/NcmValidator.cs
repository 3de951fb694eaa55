using System;
using System.Linq;

namespace Veltatec.Business.Utils
{
	/// <summary>
	/// Checks the NCM code of a product: eight digits of the Mercosul nomenclature.
	/// </summary>
	public class NcmValidator
	{
		public void ValidateNcm(string ncm)
		{
			if (string.IsNullOrWhiteSpace(ncm))
			{
				throw new Exception("O NCM do produto deve ser informado.");
			}

			if (ncm.Length != 8 || !ncm.All(char.IsDigit))
			{
				throw new Exception("O NCM " + ncm + " é inválido: deve ter 8 dígitos.");
			}
		}
	}
}
