/*
 * Models one 0140 establishment and the tables nested under it. The constructor sets REG and
 * creates empty lists for 0150, 0190, 0200 and 0400 records, so a fresh instance can take children
 * at once. These lists have public setters, unlike those in Registro0001, so a caller can replace
 * them, including with null.
 */
using PelnoDex.Fiscal.Attributes;

namespace PelnoDex.Fiscal.SpedContribuicoes.Registros
{
	[Registro("Tabela de Cadastro de Estabelecimento")]
	public sealed class Registro0140 : Registro
	{
		public Registro0140()
		{
			REG = "0140";
			Registro0150 = new RegistroList<Registro0150>();
			Registro0190 = new RegistroList<Registro0190>();
			Registro0200 = new RegistroList<Registro0200>();
			Registro0400 = new RegistroList<Registro0400>();
		}

		[CampoSped(Tamanho = 60, Obrigatorio = false, Descricao = "Código de identificação do estabelecimento")]
		public string COD_EST { get; set; }

		[CampoSped(Tamanho = 100, Descricao = "Nome empresarial do estabelecimento")]
		public string NOME { get; set; }

		[CampoSped(Tamanho = 14, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Descricao = "Número de inscrição do estabelecimento no CNPJ")]
		public string CNPJ { get; set; }

		[CampoSped(Tamanho = 2, PreencherQuantidadeExata = true, Descricao = "Sigla da unidade da federação do estabelecimento")]
		public string UF { get; set; }

		[CampoSped(Tamanho = 14, Obrigatorio = false, Descricao = "Inscrição Estadual do estabelecimento, se contribuinte de ICMS")]
		public string IE { get; set; }

		[CampoSped(Tamanho = 7, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Descricao = "Dados complementares do endereço")]
		public string COD_MUN { get; set; }

		[CampoSped(Obrigatorio = false, Descricao = "Inscrição Municipal do estabelecimento, se contribuinte do ISS")]
		public string IM { get; set; }

		[CampoSped(Tamanho = 9, Obrigatorio = false, PreencherQuantidadeExata = true, Descricao = "Inscrição do estabelecimento na Suframa")]
		public string SUFRAMA { get; set; }

		[CampoSped]
		public RegistroList<Registro0150> Registro0150 { get; set; }

		[CampoSped]
		public RegistroList<Registro0190> Registro0190 { get; set; }

		[CampoSped]
		public RegistroList<Registro0200> Registro0200 { get; set; }

		[CampoSped]
		public RegistroList<Registro0400> Registro0400 { get; set; }
	}
}
