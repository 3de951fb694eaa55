/*
 * Opens block A with IND_MOV defaulting to SemDados and an A010 list created in the constructor.
 * The list's private setter keeps its reference fixed.
 */
using PelnoDex.Fiscal.Attributes;
using PelnoDex.Fiscal.Enums;

namespace PelnoDex.Fiscal.SpedContribuicoes.Registros
{
	[Registro("ABERTURA DO BLOCO A")]
	public class RegistroA001 : Registro
	{
		[CampoSped(Tamanho = 1, Descricao = "Indicador de movimento")]
		public IndicadorMovimento IND_MOV { get; set; } = IndicadorMovimento.SemDados;

		public RegistroA001()
		{
			REG = "A001";
			RegistroA010 = new RegistroList<RegistroA010>();
		}

		[CampoSped]
		public RegistroList<RegistroA010> RegistroA010 { get; private set; }
	}
}
