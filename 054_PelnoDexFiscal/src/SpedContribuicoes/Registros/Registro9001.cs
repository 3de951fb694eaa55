/*
 * Opens block 9 and owns a list of 9900 records created in the constructor. The private setter
 * keeps that list from being replaced.
 */
using PelnoDex.Fiscal.Attributes;
using PelnoDex.Fiscal.Enums;

namespace PelnoDex.Fiscal.SpedContribuicoes.Registros
{
	[Registro("ABERTURA DO BLOCO 9")]
	public class Registro9001 : Registro
	{
		public Registro9001()
		{
			REG = "9001";
			Registro9900 = new RegistroList<Registro9900>();
		}

		[CampoSped(Tamanho = 1, Descricao = "Indicador de movimento")]
		public IndicadorMovimento IND_MOV { get; set; }

		[CampoSped]
		public RegistroList<Registro9900> Registro9900 { get; private set; }
	}
}
