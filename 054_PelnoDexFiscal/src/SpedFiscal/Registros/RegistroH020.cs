/*
 * Describes record H020 as three attributed fields: a required three-digit ICMS situation code
 * plus optional two-decimal base and amount values.
 */
using PelnoDex.Fiscal.Attributes;
using PelnoDex.Fiscal.SpedFiscal;

namespace PelnoDex.Fiscal.SpedFiscal.Registros
{
	[Registro("INFORMAÇÃO COMPLEMENTAR DO INVENTÁRIO")]
	public class RegistroH020 : Registro
	{
		public RegistroH020()
		{
			REG = "H020";
		}

		/// <summary>
		/// Kept as a string despite the numeric type, so a code like 060 keeps its leading zero;
		/// exact length 3 is required.
		/// </summary>
		[CampoSped(Tamanho = 3, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = true, Decimais = 0, Descricao = "Código da situação tributária referente ao ICMS")]
		public string CST_ICMS { get; set; } // esse campo é string pode ter atribuição de caracter

		[CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Decimais = 2, Descricao = "Informe a base de cálculo do ICMS")]
		public decimal BC_ICMS { get; set; }

		[CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Decimais = 2, Descricao = "Informe o valor do ICMS a ser debitado ou creditado ")]
		public decimal VL_ICMS { get; set; }
	}
}
