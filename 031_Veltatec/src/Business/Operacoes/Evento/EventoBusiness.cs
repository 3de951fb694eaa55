namespace Veltatec.Business.Operacoes.Evento
{
	/// <summary>
	/// Event tickets sold at a point of sale.
	/// </summary>
	public static class EventoBusiness
	{
		/// <summary>
		/// The barcode of one ticket: point of sale, sale, item and ticket number, each zero-padded,
		/// so every ticket of every sale gets its own code.
		/// </summary>
		public static string GerarCodigoBarrasIngresso(double pontoVendaId, double vendaId, int vendaItemId, int numero)
		{
			return string.Format("{0:0000}{1:0000000000}{2:000}{3:0000}", pontoVendaId, vendaId, vendaItemId, numero);
		}

		/// <summary>
		/// The barcode of a ticket issued at the back office (not sold at a point of sale): the
		/// ticket's id, zero-padded, and its issue time to the second (22 digits, so it never
		/// equals a point-of-sale code, which has 21).
		/// </summary>
		public static string GerarCodigoBarrasIngresso(double ingressoId, System.DateTime dataHora)
		{
			return string.Format("{0:0000000000}{1:yyMMddHHmmss}", ingressoId, dataHora);
		}
	}
}
