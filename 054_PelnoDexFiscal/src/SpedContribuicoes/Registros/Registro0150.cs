/*
 * Describes one participant for the 0150 record as attributed properties. The constructor sets REG
 * and gives COD_PAIS a starting value, so a new participant carries that country code until a
 * caller overwrites it.
 */
using PelnoDex.Fiscal.Attributes;

namespace PelnoDex.Fiscal.SpedContribuicoes.Registros
{
	[Registro("TABELA DE CADASTRO DO PARTICIPANTE")]
	public sealed class Registro0150 : Registro
	{
		public Registro0150()
		{
			REG = "0150";
			// Assigned after REG. A caller that needs a different country code, or an empty one,
			// must assign COD_PAIS explicitly.
			COD_PAIS = "01058";
		}

		[CampoSped(Tamanho = 60, Descricao = "Código de identificação do participante no arquivo")]
		public string COD_PART { get; set; }

		[CampoSped(Tamanho = 100, Descricao = "Nome pessoal ou empresarial do participante")]
		public string NOME { get; set; }

		[CampoSped(Tamanho = 5, Tipo = TipoCampo.Numerico, Descricao = "Código do país do participante, conforme a tabela indicada no item 3.2.1. Preencher 'vazio' se for exterior")]
		public string COD_PAIS { get; set; }

		[CampoSped(Tamanho = 14, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = false, Descricao = "CNPJ do participante")]
		public string CNPJ { get; set; }

		[CampoSped(Tamanho = 11, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = false, Descricao = "CPF do participante")]
		public string CPF { get; set; }

		[CampoSped(Tamanho = 14, Obrigatorio = false, Descricao = "Inscrição Estadual do participante")]
		public string IE { get; set; }

		[CampoSped(Tamanho = 7, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = false, Descricao = "Código do município, conforme tabela IBGE")]
		public int? COD_MUN { get; set; }

		[CampoSped(Tamanho = 9, Obrigatorio = false, Descricao = "Inscrição Estadual do participante")]
		public string SUFRAMA { get; set; }

		[CampoSped(Tamanho = 60, Obrigatorio = false, Descricao = "Logradouro e endereço do imóvel")]
		public string ENDERECO { get; set; }

		[CampoSped(Obrigatorio = false, Descricao = "Número do imóvel")]
		public string NUM { get; set; }

		[CampoSped(Tamanho = 60, Obrigatorio = false, Descricao = "Dados complementares do endereço")]
		public string COMPL { get; set; }

		[CampoSped(Tamanho = 60, Obrigatorio = false, Descricao = "Bairro em que o imóvel está situado")]
		public string BAIRRO { get; set; }
	}
}
