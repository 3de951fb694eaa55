namespace PelnoDex.PDV.Model.Models.Operacoes.Atendimento
{
    /// <summary>
    /// The consumer of a delivery attendance: the delivery address must be complete, and whether
    /// it is the customer's default or a new address goes with the delivery note.
    /// </summary>
    public class AtendimentoIdentificaConsumidorDelivery : AtendimentoIdentificaConsumidor
    {
        public bool IsEnderecoPadrao { get; set; }
        public bool IsEnderecoNovo { get; set; }
        public string Observacao { get; set; }
    }
}
