/*
 * Block K's opening record, carrying a single required one-digit movement indicator.
 */
using PelnoDex.Fiscal.Attributes;
using PelnoDex.Fiscal.SpedFiscal;

namespace PelnoDex.Fiscal.SpedFiscal.Registros
{
	[Registro("ABERTURA DO BLOCO K")]
	public class RegistroK001 : Registro
	{
		public RegistroK001()
		{
			REG = "K001";
			// Defaults to SemDados until a caller sets another value.
			IND_MOV = EnumsFiscal.IndicadorMovimentoFiscal.SemDados;
		}

		[CampoSped(Tamanho = 1, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = true, Decimais = 0, Descricao = "Indicador de movimento")]
		public EnumsFiscal.IndicadorMovimentoFiscal IND_MOV { get; set; }
	}
}
