/*
 * Opens block 1. IND_MOV starts as SemDados through its initializer, and the constructor only sets
 * REG.
 */
using PelnoDex.Fiscal.Attributes;
using PelnoDex.Fiscal.Enums;

namespace PelnoDex.Fiscal.SpedContribuicoes.Registros
{
	[Registro("ABERTURA DO BLOCO 1")]
	public class Registro1001 : Registro
	{
		[CampoSped(Tamanho = 1, Descricao = "Indicador de movimento")]
		public IndicadorMovimento IND_MOV { get; set; } = IndicadorMovimento.SemDados;

		public Registro1001()
		{
			REG = "1001";
		}
	}
}
