/*
 * Pairs a unit code declared 6 wide with a description that has no Tamanho. The constructor only
 * sets REG to "0190".
 */
using PelnoDex.Fiscal.Attributes;

namespace PelnoDex.Fiscal.SpedContribuicoes.Registros
{
	[Registro("IDENTIFICAÇÃO DAS UNIDADES DE MEDIDA")]
	public sealed class Registro0190 : Registro
	{
		public Registro0190()
		{
			REG = "0190";
		}

		[CampoSped(Tamanho = 6, Descricao = "Código da unidade de medida")]
		public string UNID { get; set; }

		[CampoSped(Descricao = "Descrição da unidade de medida")]
		public string DESCR { get; set; }
	}
}
