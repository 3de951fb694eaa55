/*
 * Opens block 0 and owns its child records. The constructor creates empty lists for 0100, 0140 and
 * 0500 plus a single 0110 instance. Private setters keep those references fixed, so callers add to
 * them rather than replace them.
 */
using PelnoDex.Fiscal.Attributes;
using PelnoDex.Fiscal.Enums;

namespace PelnoDex.Fiscal.SpedContribuicoes.Registros
{
	[Registro("ABERTURA DO BLOCO 0")]
	public class Registro0001 : Registro
	{
		public Registro0001()
		{
			REG = "0001";
			Registro0100 = new RegistroList<Registro0100>();
			Registro0110 = new Registro0110();
			Registro0140 = new RegistroList<Registro0140>();
			Registro0500 = new RegistroList<Registro0500>();
		}

		[CampoSped(Tamanho = 1, Tipo = TipoCampo.Numerico, Descricao = "Indicador de movimento")]
		public IndicadorMovimento IND_MOV { get; set; }

		[CampoSped]
		public RegistroList<Registro0100> Registro0100 { get; private set; }

		[CampoSped]
		public Registro0110 Registro0110 { get; private set; }

		[CampoSped]
		public RegistroList<Registro0140> Registro0140 { get; private set; }

		[CampoSped]
		public RegistroList<Registro0500> Registro0500 { get; private set; }
	}
}
