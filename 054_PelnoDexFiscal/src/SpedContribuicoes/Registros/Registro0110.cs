/*
 * Holds the 0110 regime indicators: one required enum and three optional ones. The optional ones
 * are typed as nullable enums, so an unassigned value is null rather than zero.
 */
using PelnoDex.Fiscal.Attributes;
using PelnoDex.Fiscal.Enums;

namespace PelnoDex.Fiscal.SpedContribuicoes.Registros
{
	[Registro("Regimes de Apuração da Contribuição Social e de Apropriação de Crédito")]
	public sealed class Registro0110 : Registro
	{
		public Registro0110()
		{
			REG = "0110";
		}

		[CampoSped(Tamanho = 1, Tipo = TipoCampo.Numerico, Descricao = "Código indicador da incidência tributária no período")]
		public CodIncidenciaTributaria COD_INC_TRIB { get; set; }

		[CampoSped(Tamanho = 1, Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = "Código indicador da incidência tributária no período")]
		public IndicadorApropriacaoCredito? IND_APRO_CRED { get; set; }

		[CampoSped(Tamanho = 1, Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = "Código indicador da incidência tributária no período")]
		public CodTipoContribuicao? COD_TIPO_CONT { get; set; }

		[CampoSped(Tamanho = 1, Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = "Código indicador da incidência tributária no período")]
		public IndicadorRegimeCumulativo? IND_REG_CUM { get; set; }
	}
}
