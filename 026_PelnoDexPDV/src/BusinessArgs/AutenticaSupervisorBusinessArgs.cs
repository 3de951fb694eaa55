/*
 * Carries a supervisor authentication request: the credential demanded, plus overdue-days and
 * discount-percentage values. The parameterless constructor defaults the credential to Autenticar.
 */
using PelnoDex.PDV.Domain.Enums;

namespace PelnoDex.PDV.BusinessArgs
{
	public class AutenticaSupervisorBusinessArgs
	{
		public SupervisorCredencialEnum Credencial { get; set; }

		public int QuantidadeDiasDplEmAtraso { get; set; }
		public decimal PercentualDescontoConcedido { get; set; }

		public AutenticaSupervisorBusinessArgs()
		{
			this.Credencial = SupervisorCredencialEnum.Autenticar;
		}

		public AutenticaSupervisorBusinessArgs(SupervisorCredencialEnum credencial)
		{
			this.Credencial = credencial;
		}
	}
}
