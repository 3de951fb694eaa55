using PelnoDex.Fiscal.Attributes;

namespace PelnoDex.Fiscal.SpedFiscal.Registros
{
	/// <summary>
	/// Registro Analítico do Movimento Diário (Código 02, 2D e 60) 
	///  Registro que identifica a totalização dos documentos apurados no Registro Analítico do movimento diário. 
	/// O valor dos documentos constantes neste registro corresponde ao valor total dos documentos, não incluindo os valores abatidos a título de desconto, se houver.
	/// Os vários acumuladores de tributos existentes nos totalizadores parciais da ECF devem ser devidamente combinados para geração deste registro
	/// </summary>
	[Registro("Registro Analítico do Movimento Diário (Código 02, 2D e 60)")]
	public class RegistroC490 : Registro
	{
		/// <summary>
		/// C490 owns no child records, so only the record code is set here.
		/// </summary>
		public RegistroC490()
		{
			// REG must stay "C490", the code that marks this analytic summary line in the file.
			REG = "C490";
		}

		/// <summary>
		/// Código da situação tributária, conforme a Tabela indicada no item 4.3.1. 
		/// Preferencialmente, utilizar uma combinação de CST_ICMS, CFOP e ALIQ_ICMS que 
		/// permita identificar o registro de análise correspondente no arquivo da Memória 
		/// Fita Detalhe da ECF (totalizadores DT07 e DT10 com tipos 08, 09 e 27), na tabela 
		/// TOTAISECF e na tabela t2total.dbf de arquivos MFD, tendo em vista que o 
		/// preenchimento da CST-ICMS por nem todos os equipamentosECF.
		/// </summary>
		[CampoSped(Decimais = 0, Descricao = "Código da situação tributária", Obrigatorio = true, PreencherQuantidadeExata = true, Tamanho = 3, Tipo = TipoCampo.Numerico)]
		public string CST_ICMS { get; set; }

		/// <summary>
		/// Código fiscal de operação e prestação, conforme a Tabela indicada no item 4.2.2. 
		/// Somente as alíquotas que contiverem no registro C425 do mesmo documento 
		/// ou alíquotas vigentes a partir de 01/07/2009 poderão ser informados com a CFOP correspondente.
		/// Preferencialmente, utilizar uma combinação de CST_ICMS, CFOP e ALIQ_ICMS que permita identificar o registro 
		/// de análise correspondente no arquivo da Memória Fita Detalhe da ECF (totalizadores DT07 e DT10 com tipos 08, 09 e 27) 
		/// tabela TOTAISECF e na tabela t2total.dbf de arquivos MFD, 
		/// tendo em vista que o preenchimento da CFOP nem todos os equipamentosECF.
		/// </summary>
		[CampoSped(Decimais = 0, Descricao = "Código fiscal de operação e prestação", Obrigatorio = true, PreencherQuantidadeExata = true, Tamanho = 4, Tipo = TipoCampo.Numerico)]
		public string CFOP { get; set; }

		/// <summary>
		/// Alíquota do ICMS - carga tributária efetiva em percentual">
		/// Preferencialmente, utilizar uma combinação de CST_ICMS, CFOP e ALIQ_ICMS que permita identificar 
		/// o registro de análise correspondente no arquivo da Memória Fita Detalhe da ECF (totalizadores DT07 e DT10 com tipos 08, 09 e 27) 
		/// tabela TOTAISECF e na tabela t2total.dbf de arquivos MFD, tendo em vista que 
		/// o preenchimento da ALIQ_ICMS nem todos os equipamentos ECF.
		/// </summary>
		[CampoSped(Decimais = 2, Descricao = "Alíquota do ICMS", Obrigatorio = false, PreencherQuantidadeExata = false, Tamanho = 6, Tipo = TipoCampo.Numerico)]
		public decimal? ALIQ_ICMS { get; set; }

		/// <summary>
		/// Valor da operação correspondente à combinação de CST_ICMS, CFOP e ALIQ_ICMS, 
		/// incluídas as despesas acessórias e acréscimos, como frete, seguros, climatização e juros
		/// </summary>
		[CampoSped(Decimais = 2, Descricao = "Valor da operação correspondente à combinação de CST_ICMS, CFOP e alíquota do ICMS, incluídas as despesas acessórias e acréscimos", Obrigatorio = true, Tipo = TipoCampo.Numerico)]
		public decimal VL_OPR { get; set; }

		/// <summary>
		/// Valor acumulado da base de cálculo do ICMS, referente à combinação de CST_ICMS, CFOP e alíquota do ICMS"
		/// </summary>
		[CampoSped(Decimais = 2, Descricao = "Valor acumulado da base de cálculo do ICMS, referente à combinação de CST_ICMS, CFOP e alíquota do ICMS", Obrigatorio = true, Tipo = TipoCampo.Numerico)]
		public decimal VL_BC_ICMS { get; set; }

		/// <summary>
		/// Valor acumulado do ICMS, referente à combinação de CST_ICMS, CFOP e alíquota do ICMS"
		/// </summary>
		[CampoSped(Decimais = 2, Descricao = "Valor acumulado do ICMS, referente à combinação de CST_ICMS, CFOP e alíquota do ICMS", Obrigatorio = true, Tipo = TipoCampo.Numerico)]
		public decimal VL_ICMS { get; set; }

		/// <summary>
		/// Código da observação do lançamento fiscal (campo 02 do Registro 0460)
		/// </summary>
		[CampoSped(Decimais = 0, Descricao = "Código da observação do lançamento fiscal", Obrigatorio = false, PreencherQuantidadeExata = false, Tamanho = 6, Tipo = TipoCampo.Caractere)]
		public string COD_OBS { get; set; }
	}
}
