/*
 * Checks company identifiers against fixed CNPJ constants and against a loaded Contrato;
 * validation returns a success flag with a Portuguese message instead of throwing.
 */
using PelnoDex.Core.Schema;
using Veltatec.Base.Utils;

namespace PelnoDex.Core.Utils
{
    public static class ContratoUtils
    {
	      #region Constants

			public const string CNPJ_CALSALIO = "10552364000138";
			public const string CNPJ_WL = "04360535000124";
		
		#endregion

		#region Methods
		
			/// <summary>
			/// True only for an exact match with either constant; input with dots, slashes or
			/// dashes never matches.
			/// </summary>
			public static bool IsCalsalio(string cpfCnpj)
			{
					if (string.IsNullOrEmpty(cpfCnpj))
						return false;
					
					var isCalsalio = cpfCnpj == CNPJ_CALSALIO || cpfCnpj == CNPJ_WL;
					
					return isCalsalio;					
			}

		/// <summary>
		/// contrato and contrato.Empresa must be non-null. Checks run in order: the argument
		/// against the contract CNPJ, then the contract CNPJ against HdSerialNumber; on success the
		/// message is null.
		/// </summary>
		public static (bool valido, string message) ValidarContrato(string cpfCnpj, Contrato contrato)
		{
			if (cpfCnpj != contrato.Empresa.Cnpj)
			{
				return (false, $"CNPJ [{cpfCnpj?.FormatCpfCnpj()}] da empresa diverge com CNPJ do contrato [{contrato.Empresa.Cnpj?.FormatCpfCnpj()}]. Contate o suporte técnico.");
			}

			var serialNumber = contrato.Empresa.Cnpj;

			if (serialNumber != contrato.HdSerialNumber)
			{
				return (false, $"CNPJ [{serialNumber}] do contrato diverge com Serial HD do contrato [{contrato.HdSerialNumber}]. Contate o suporte técnico.");
			}

			return (true, null);
		}
		
		#endregion
	}
}
