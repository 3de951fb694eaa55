/*
 * Declares two SPED fiscal record types: the C590 analytic record, whose value fields each
 * describe one combination of CST_ICMS, CFOP and ICMS rate, and the C990 record that closes block
 * C. The constructors fix each record's REG code. Every C590 property carries a CampoSped
 * attribute with its type, size, required flag and decimal places.
 */
using PelnoDex.Fiscal.Attributes;
using PelnoDex.Fiscal.EnumsFiscal;

namespace PelnoDex.Fiscal.SpedFiscal.Registros
{
	/// <summary>
	/// Registro Analítico do Documento – Nota Fiscal/Conta de Energia Elétrica(Código 06), 
	/// Nota Fiscal / Conta de Fornecimento D'água Vanalizada (Código 29) e Nota Fiscal Consumo Fornecimento de Gás(código 28).
	/// </summary>
	[Registro("Registro Analítico do Documento – Nota Fiscal/Conta de Energia Elétrica(Código 06),"
		+ " Nota Fiscal / Conta de Fornecimento D'água Vanalizada (Código 29) e"
		+ " Nota Fiscal Consumo Fornecimento de Gás(código 28)")]
	public class RegistroC590 : Registro
	{
		/// <summary>
		/// REG is set here, so each new instance already carries its code before any field is
		/// filled.
		/// </summary>
		public RegistroC590()
		{
			this.REG = "C590";
		}

		#region propriedades

		[CampoSped(Tamanho = 3, Tipo = TipoCampo.Numerico,
			PreencherQuantidadeExata = true, Obrigatorio = true,
			Descricao = "Código da situação tributária")]
		public string CST_ICMS { get; set; }

		[CampoSped(Tamanho = 4, Tipo = TipoCampo.Numerico,
			PreencherQuantidadeExata = true, Obrigatorio = true,
			Descricao = "Código fiscal de operação e prestaçaõ do agrupamento de itens")]
		public string CFOP { get; set; }

		/// <summary>
		/// ALIQ_ICMS is nullable and optional, so leaving it null differs from a 0.00 rate; D190's
		/// ALIQ_ICMS is instead a required non-nullable decimal.
		/// </summary>
		[CampoSped(Tamanho = 6, Tipo = TipoCampo.Numerico,
			PreencherQuantidadeExata = false, Obrigatorio = false, Decimais = 2, 
			Descricao = "Alíquota do ICMS")]
		public decimal? ALIQ_ICMS { get; set; }

		/// <summary>
		/// This and the five value fields after it are non-nullable decimals, so an unset one holds
		/// 0 rather than null; each is Obrigatorio with two decimals and no Tamanho.
		/// </summary>
		[CampoSped(Tipo = TipoCampo.Numerico,
			Obrigatorio = true, Decimais = 2,
			Descricao = "Valor da operação correspondete à combinação de CST_ICMS, CFOP e alíquota do ICMS")]
		public decimal VL_OPR { get; set; }

		[CampoSped(Tipo = TipoCampo.Numerico,
			Obrigatorio = true, Decimais = 2,
			Descricao = "Parcela correspondente ao 'Valor da base de cálculo do ICMS' " +
					"referente à combinação de CST_ICMS, CFOP e alíquota do ICMS")]
		public decimal VL_BC_ICMS { get; set; }

		[CampoSped(Tipo = TipoCampo.Numerico,
			Obrigatorio = true, Decimais = 2,
			Descricao = "Parcela corresponde ao 'Valor do ICMS' " +
					"referente à combinação de CST_ICMS, CFOP e alíquoa do ICMS")]
		public decimal VL_ICMS { get; set; }

		[CampoSped(Tipo = TipoCampo.Numerico,
			Obrigatorio = true, Decimais = 2,
			Descricao = "Parcela corresponde ao 'Valor da base de cálculo do ICMS' " +
					"da substituição tributária referente à combinação de CST_ICMS, CFOP " +
					"alíquota do ICMS")]
		public decimal VL_BC_ICMS_ST { get; set; }

		[CampoSped(Tipo = TipoCampo.Numerico,
			Obrigatorio = true, Decimais = 2,
			Descricao = "Parcela corresponde ao valor creditado/debitado do ICMS " +
				"da substituição tributária, referente à combinação de CST_ICMS, " + 
				"CFOP e alíquota do ICMS")]
		public decimal VL_ICMS_ST { get; set; }

		[CampoSped(Tipo = TipoCampo.Numerico,
			Obrigatorio = true, Decimais = 2,
			Descricao = "Valor não tributado em função da redução da base de cálculo do ICMS, " +
					"referente à combinação de CST_ICMS, CFOP e alíquota do ICMS")]
		public decimal VL_RED_BC { get; set; }

		[CampoSped(Tamanho = 6, Tipo = TipoCampo.Caractere,
			PreencherQuantidadeExata = false, Obrigatorio = false,
			Descricao = "Código da observação do lançamento fiscal")]
		public string COD_OBS { get; set; }

		#endregion //propriedades
	}

	/// <summary>
	/// Registro encerramente do bloco C.
	/// </summary>
	[Registro("ENCERRAMENTO DO BLOCO C")]
	public class InvoiceTotalRecord : BlockTotalRecord
	{
		/// <summary>
		/// Being internal, this constructor can only be called from inside the same assembly; it
		/// sets only REG to C990, and any other fields come from BlockTotalRecord.
		/// </summary>
		internal InvoiceTotalRecord()
		{
			this.REG = "C990";
		}
	}
}
