/*
 * Pairs a nature-of-operation code declared 10 wide with a description that has no Tamanho. The
 * constructor only sets REG to "0400".
 */
using PelnoDex.Fiscal.Attributes;

namespace PelnoDex.Fiscal.SpedContribuicoes.Registros
{
	[Registro("TABELA DE NATUREZA DA OPERAÇÃO/PRESTAÇÃO")]
	public class Registro0400 : Registro
	{
		public Registro0400()
		{
			REG = "0400";
		}

		[CampoSped(Tamanho = 10, Descricao = "Código da natureza da operação/prestação")]
		public string COD_NAT { get; set; }

		[CampoSped(Descricao = "Descrição da natureza da operação/prestação")]
		public string DESCR_NAT { get; set; }
	}
}
