/*
 * Describes one item for the 0200 record. The constructor sets REG, and the attributes hold each
 * field's width, numeric flag and optionality, with COD_ITEM and most classification codes marked
 * optional.
 */
using PelnoDex.Fiscal.Attributes;
using PelnoDex.Fiscal.Enums;

namespace PelnoDex.Fiscal.SpedContribuicoes.Registros
{
	[Registro("TABELA DE IDENTIFICAÇÃO DO ITEM (PRODUTO E SERVIÇOS)")]
	public class Registro0200 : Registro
	{
		public Registro0200()
		{
			REG = "0200";
		}

		[CampoSped(Obrigatorio = false, Tamanho = 60, Descricao = "Código do item")]
		public string COD_ITEM { get; set; }

		[CampoSped(Descricao = "Descrição do item")]
		public string DESCR_ITEM { get; set; }

		[CampoSped(Obrigatorio = false, Descricao = "Representação alfanumérico do código de barra do produto, se houver")]
		public string COD_BARRA { get; set; }

		[CampoSped(Tamanho = 60, Obrigatorio = false, Descricao = "Código anterior do item com relação à última informação apresentada")]
		public string COD_ANT_ITEM { get; set; }

		[CampoSped(Tamanho = 6, Descricao = "Unidade de medida utilizada na quantificação de estoques")]
		public string UNID_INV { get; set; }

		[CampoSped(Tamanho = 2, Tipo = TipoCampo.Numerico, Descricao = "Tipo do item – Atividades Industriais, Comerciais e Serviços")]
		public EnumsFiscal.TipoItemFiscal TIPO_ITEM { get; set; }

		[CampoSped(Tamanho = 8, PreencherQuantidadeExata = true, Obrigatorio = false, Descricao = "Código da Nomenclatura Comum do Mercosul")]
		public string COD_NCM { get; set; }

		[CampoSped(Tamanho = 3, Obrigatorio = false, Descricao = "Código EX, conforme a TIPI")]
		public string EX_TIPI { get; set; }

		[CampoSped(Tamanho = 2, Obrigatorio = false, Descricao = "Código do gênero do item, conforme a Tabela 4.2.1")]
		public string COD_GEN { get; set; }

		[CampoSped(Tamanho = 4, Obrigatorio = false, Descricao = "Código do serviço conforme lista do Anexo I da Lei Complementar Federal nº 116/03")]
		public string COD_LST { get; set; }

		[CampoSped(Tamanho = 6, Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = "Alíquota de ICMS aplicável ao item nas operações internas")]
		public decimal ALIQ_ICMS { get; set; }
	}
}
