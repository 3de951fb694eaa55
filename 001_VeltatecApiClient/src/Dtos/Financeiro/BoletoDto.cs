using System;

namespace Veltatec.Api.Client.Dtos.Financeiro
{
    /// <summary>
    /// Open bank slip of a customer, as answered by oprfinanceiroclientesboletos.
    /// </summary>
    public class BoletoDto
    {
        public string NossoNumero { get; set; }
        public DateTime? DataVencimento { get; set; }
        public decimal Valor { get; set; }
    }
}
