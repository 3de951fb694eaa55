/*
 * Models the 0000 record as a plain property bag: the constructor stamps REG with "0000", and each
 * public property carries a CampoSped attribute giving its declared width, whether it is numeric,
 * whether it is optional, and a description. The class holds no formatting logic. Widths and flags
 * live only in the attributes, so changing a width means editing the attribute, not the property.
 */
using System;

using PelnoDex.Fiscal.Attributes;
using PelnoDex.Fiscal.Enums;

namespace PelnoDex.Fiscal.SpedContribuicoes.Registros
{
	[Registro("Abertura do Arquivo Digital e Identificação da Pessoa Jurídica")]
	public class Registro0000 : Registro
	{
		public Registro0000()
		{
			// Each record type sets REG in its own constructor, so every new instance of this
			// class starts with "0000".
			REG = "0000";
		}

		[CampoSped(Tamanho = 3, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Descricao = "Código da versão do leiaute conforme a tabela indicada no Ato COTEPE")]
		public VersaoLeiauteContribuicoes COD_VER { get; set; }

		[CampoSped(Tamanho = 1, Tipo = TipoCampo.Numerico, Descricao = "Tipo de escrituração")]
		public TipoEscrituracao TIPO_ESCRIT { get; set; }

		[CampoSped(Tamanho = 1, Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = "Tipo de escrituração")]
		public IndicadorSituacaoEspecial? IND_SIT_ESP { get; set; }

		[CampoSped(Tamanho = 41, Obrigatorio = false, PreencherQuantidadeExata = true, Descricao = "Número do Recibo da Escrituração anterior a ser retificada, utilizado quando TIPO_ESCRIT for igual a 1")]
		public string NUM_REC_ANTERIOR { get; set; }

		[CampoSped(Tamanho = 8, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Descricao = "Data inicial das informações contidas no arquivo")]
		public DateTime DT_INI { get; set; }

		[CampoSped(Tamanho = 8, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Descricao = "Data final das informações contidas no arquivo")]
		public DateTime DT_FIN { get; set; }

		[CampoSped(Tamanho = 100, Descricao = "Nome empresarial da entidade")]
		public string NOME { get; set; }

		[CampoSped(Tamanho = 14, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = false, Descricao = "Número de inscrição da entidade no CNPJ")]
		public string CNPJ { get; set; }

		[CampoSped(Tamanho = 2, PreencherQuantidadeExata = true, Descricao = "Sigla da unidade da federação da entidade")]
		public string UF { get; set; }

		[CampoSped(Tamanho = 7, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Descricao = "Código do município do domicílio fiscal da entidade, conforme a tabela IBGE")]
		public int COD_MUN { get; set; }

		[CampoSped(Tamanho = 9, Obrigatorio = false, Descricao = "Inscrição da entidade na SUFRAMA")]
		public string SUFRAMA { get; set; }

		[CampoSped(Tamanho = 2, Obrigatorio = false, Descricao = "")]
		public IndicadorNaturezaPessoaJuridica IND_NAT_PJ { get; set; }

		[CampoSped(Tamanho = 1, Tipo = TipoCampo.Numerico, Descricao = "Indicador de tipo de atividade preponderante")]
		public AtividadeContribuicoes IND_ATIV { get; set; }
	}
}
