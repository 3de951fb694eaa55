/*
 * Pairs a record code declared 4 wide with an int count of that record type. Both fields are
 * required.
 */
using PelnoDex.Fiscal.Attributes;

namespace PelnoDex.Fiscal.SpedContribuicoes.Registros
{
	[Registro("REGISTROS DO ARQUIVO")]
	public class Registro9900 : Registro
	{
		public Registro9900()
		{
			REG = "9900";
		}

		[CampoSped(Tamanho = 4, Descricao = "Registro que será totalizado no próximo campo")]
		public string REG_BLC { get; set; }

		[CampoSped(Descricao = "Total de registros do tipo informado no campo anterior")]
		public int QTD_REG_BLC { get; set; }
	}
}
