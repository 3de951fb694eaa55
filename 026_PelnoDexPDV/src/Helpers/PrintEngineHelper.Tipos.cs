namespace PelnoDex.PDV.Helpers
{
	/// <summary>
	/// Classe helper responsável por abstrair a impressão das várias formas de documentos de pagamento.
	/// O mesmo tem o poder de interpretar as forma de documentos de pagamento
	/// e selecionar qual o templante a ser utilizado para a impressão.
	/// </summary>
	public static partial class PrintEngineHelper
	{
		private enum TipoImpressaoTitulosEmAberto
		{
			Venda,
			Recebimento
		}

		/// <summary>
		/// Description carries the accented or spaced label a member name can't hold; Suprimento,
		/// Sangria and Boleto have none, so only their bare names exist.
		/// </summary>
		private enum TipoComprovante
		{
			Suprimento,
			Sangria,
			Boleto,
			[System.ComponentModel.Description("Crédito")]
			Credito,
			[System.ComponentModel.Description("Pix - Chave")]
			PixChave,
			[System.ComponentModel.Description("Pix - On-line")]
			PixOnline,
			[System.ComponentModel.Description("Depósito")]
			Deposito,
			[System.ComponentModel.Description("Recebimento")]
			RecebimentoTitulo,
			[System.ComponentModel.Description("Conferência de Registradora")]
			ConferenciaEncerramento
		}
	}
}
