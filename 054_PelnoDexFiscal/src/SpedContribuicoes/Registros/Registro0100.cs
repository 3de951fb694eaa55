/*
 * Carries the 0100 record's fields as attributed string and int properties. The constructor only
 * sets REG to "0100", and the sealed class adds no behavior.
 */
using PelnoDex.Fiscal.Attributes;


namespace PelnoDex.Fiscal.SpedContribuicoes.Registros
{
	[Registro("DADOS DO CONTABILISTA")]
	public sealed class Registro0100 : Registro
	{
		public Registro0100()
		{
			REG = "0100";
		}

		[CampoSped(Tamanho = 100, Descricao = "Nome do contabilista")]
		public string NOME { get; set; }

		[CampoSped(Tamanho = 11, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = false, Descricao = "Número de inscrição do contabilista no CPF")]
		public string CPF { get; set; }

		[CampoSped(Tamanho = 15, Descricao = "Número de inscrição do contabilista no Conselho Regional de Contabilidade")]
		public string CRC { get; set; }

		[CampoSped(Tamanho = 14, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = false, Descricao = "Número de inscrição do contabilista no Conselho Regional de Contabilidade")]
		public string CNPJ { get; set; }

		[CampoSped(Tamanho = 8, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = false, Descricao = "Código de Endereçamento Postal")]
		public string CEP { get; set; }

		[CampoSped(Tamanho = 60, Obrigatorio = false, Descricao = "Logradouro e endereço do imóvel")]
		public string ENDERECO { get; set; }

		/// <summary>
		/// NUM, and EMAIL below, give no Tamanho in their attributes, only the optional flag and a
		/// description.
		/// </summary>
		[CampoSped(Obrigatorio = false, Descricao = "Número do imóvel")]
		public string NUM { get; set; }

		[CampoSped(Tamanho = 60, Obrigatorio = false, Descricao = "Dados complementares do endereço")]
		public string COMPL { get; set; }

		[CampoSped(Tamanho = 60, Descricao = "Bairro em que o imóvel está situado")]
		public string BAIRRO { get; set; }

		[CampoSped(Tamanho = 11, Obrigatorio = false, Descricao = "Número do telefone (DDD+FONE)")]
		public string FONE { get; set; }

		[CampoSped(Tamanho = 11, Obrigatorio = false, Descricao = "Número do fax")]
		public string FAX { get; set; }

		[CampoSped(Obrigatorio = false, Descricao = "Endereço do correio eletrônico")]
		public string EMAIL { get; set; }

		[CampoSped(Tamanho = 7, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = false, Descricao = "Código do município, conforme tabela IBGE")]
		public int COD_MUN { get; set; }
	}
}
