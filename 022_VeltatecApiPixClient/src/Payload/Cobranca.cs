namespace Veltatec.Pix.Models.CobrancaModels
{
    /// <summary>
    /// A static Pix charge: the receiver's key, the amount and the message shown to the payer.
    /// </summary>
    public class Cobranca
    {
        public Cobranca(string chave, decimal valor)
        {
            Chave = chave;
            Valor = valor;
        }

        public string Chave { get; }
        public decimal Valor { get; }
        public string SolicitacaoPagador { get; set; }
    }
}
