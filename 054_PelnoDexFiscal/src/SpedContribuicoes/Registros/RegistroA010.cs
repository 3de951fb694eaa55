/*
 * Identifies one establishment in block A by CNPJ and holds its A100 records in a list created at
 * construction. The private setter means callers add records rather than swap the list.
 */
using PelnoDex.Fiscal.Attributes;

namespace PelnoDex.Fiscal.SpedContribuicoes.Registros
{
	[Registro("Identificação do Estabelecimento")]
	public class RegistroA010 : Registro
	{
		public RegistroA010()
		{
			REG = "A010";
			RegistroA100 = new RegistroList<RegistroA100>();
		}

		/// <summary>
		/// Fourteen digits at exact width; the field is mandatory.
		/// </summary>
		[CampoSped(Tamanho = 14, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = true, Descricao = "Número de inscrição do estabelecimento no CNPJ")]
		public string CNPJ { get; set; }

		[CampoSped]
		public RegistroList<RegistroA100> RegistroA100 { get; private set; }
	}
}
