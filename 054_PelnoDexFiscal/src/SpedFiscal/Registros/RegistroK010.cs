/*
 * Record K010 with a single required one-digit layout-type indicator, set by the public
 * constructor.
 */
using PelnoDex.Fiscal.SpedFiscal;
using PelnoDex.Fiscal.Attributes;



namespace PelnoDex.Fiscal.SpedFiscal.Registros
{
	[Registro("Indicador de tipo de leiaute adotado")]
	public  class RegistroK010 : Registro
	{
		[CampoSped(Tamanho = 1, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = true, Decimais = 0, Descricao = "Indicador de tipo de leiaute adotado")]
		public EnumsFiscal.IndicadorTipoLeiaute IND_TP_LEIAUTE { get; set; }
		public RegistroK010(): base()
		{
			REG = "K010";
			// Defaults to RestritoSaldosEstoque; callers needing another layout must overwrite the
			// property after construction.
			IND_TP_LEIAUTE = EnumsFiscal.IndicadorTipoLeiaute.RestritoSaldosEstoque;
		}
	}
}
