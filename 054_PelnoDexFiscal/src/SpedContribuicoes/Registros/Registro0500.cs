/*
 * Describes one chart-of-accounts entry for the 0500 record. The constructor sets REG, and the
 * attributes declare widths, numeric flags, and which of the eight fields are optional.
 */
using System;

using PelnoDex.Fiscal.Attributes;
using PelnoDex.Fiscal.Enums;

namespace PelnoDex.Fiscal.SpedContribuicoes.Registros
{
	[Registro("Plano de Contas Contábeis – Contas Informadas")]
	public class Registro0500 : Registro
	{
		public Registro0500()
		{
			REG = "0500";
		}

		[CampoSped(Tamanho = 8, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Descricao = "Data da inclusão/alteração")]
		public DateTime DT_ALT { get; set; }

		[CampoSped(Tamanho = 2, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Descricao = "Código da natureza da conta/grupo de contas")]
		public CodNaturezaContaGrupoContas COD_NAT_CC { get; set; }

		[CampoSped(Tamanho = 1, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Descricao = "Indicador do tipo de conta")]
		public IndicadorTipoConta IND_CTA { get; set; }

		[CampoSped(Tamanho = 5, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Descricao = "Nível da conta analítica/grupo de contas")]
		public int NIVEL { get; set; }

		[CampoSped(Tamanho = 255, Obrigatorio = true, Descricao = "Código da conta analítica/grupo de contas")]
		public string COD_CTA { get; set; }

		[CampoSped(Tamanho = 60, Obrigatorio = true, Descricao = "Nome da conta analítica/grupo de contas")]
		public string NOME_CTA { get; set; }

		[CampoSped(Tamanho = 60, Obrigatorio = false, Descricao = "Código da conta correlacionada no Plano de Contas Referenciado, publicado pela RFB")]
		public string COD_CTA_REF { get; set; }

		[CampoSped(Tamanho = 14, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = false, Descricao = "CNPJ do estabelecimento, no caso da conta informada no campo COD_CTA ser específica de um estabelecimento.")]
		public string CNPJ { get; set; }
	}
}
