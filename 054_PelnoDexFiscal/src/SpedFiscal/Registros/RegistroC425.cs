using PelnoDex.Fiscal.Attributes;

namespace PelnoDex.Fiscal.SpedFiscal.Registros
{
	/// <summary>
	/// Resumo de Itens do Movimento Diário (Código 02 e 2D) 
	/// Registro que identifica os itens e quantidades apurados no resumo do movimento diário da ECF, 
	/// referente à cada Redução Z
	/// </summary>
	[Registro("Resumo de Itens do Movimento Diário (Código 02 e 2D)")]
	public class RegistroC425 : Registro
	{
		/// <summary>
		/// Nothing is set up beyond REG because C425 is a leaf record with no child list of its
		/// own.
		/// </summary>
		public RegistroC425()
		{
			// REG must stay "C425", since the written line is identified by this code under its
			// parent C420.
			REG = "C425";
		}

		/// <summary>
		/// Código do item (campo 02 do Registro 0200)
		/// </summary>
		[CampoSped(Decimais = 0, Descricao = "Código do item", Obrigatorio = true, PreencherQuantidadeExata = false, Tamanho = 60, Tipo = TipoCampo.Caractere)]
		public string COD_ITEM { get; set; }

		/// <summary>
		/// Quantidade acumulada do item, correspondente à respectiva Redução Z
		/// </summary>
		[CampoSped(Decimais = 3, Descricao = "Quantidade acumulada do item", Obrigatorio = true, Tipo = TipoCampo.Numerico)]
		public decimal QTD { get; set; }

		/// <summary>
		/// Unidade do item (campo 07 do Registro 0200)
		/// </summary>
		[CampoSped(Decimais = 0, Descricao = "Unidade do item", Obrigatorio = true, PreencherQuantidadeExata = false, Tamanho = 6, Tipo = TipoCampo.Caractere)]
		public string UNID { get; set; }

		/// <summary>
		/// Valor acumulado do item, correspondente à respectiva Redução Z
		/// </summary>
		[CampoSped(Decimais = 2, Descricao = "Valor acumulado do item", Obrigatorio = true, Tipo = TipoCampo.Numerico)]
		public decimal VL_ITEM { get; set; }

		/// <summary>
		/// Valor do PIS lançado na DT-01.2 para o ítem.
		/// </summary>
		[CampoSped(Decimais = 2, Descricao = "Valor do PIS", Obrigatorio = false, Tipo = TipoCampo.Numerico)]
		public decimal? VL_PIS { get; set; }

		/// <summary>
		/// Valor da COFINS lançado na DT-01.2 para o ítem.
		/// </summary>
		[CampoSped(Decimais = 2, Descricao = "Valor da COFINS", Obrigatorio = false, Tipo = TipoCampo.Numerico)]
		public decimal? VL_COFINS { get; set; }
	}
}
