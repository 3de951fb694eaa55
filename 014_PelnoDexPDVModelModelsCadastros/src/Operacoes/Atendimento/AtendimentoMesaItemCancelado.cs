namespace PelnoDex.PDV.Model.Models.Operacoes.Atendimento
{
    /// <summary>
    /// An item the PDV cancels on a table/tab attendance, with the operator who cancels it.
    /// </summary>
    public class AtendimentoMesaItemCancelado
    {
        public double MesaId { get; set; }
        public double AtendimentoId { get; set; }
        public double ItemId { get; set; }
        public double OperadorId { get; set; }
    }
}
