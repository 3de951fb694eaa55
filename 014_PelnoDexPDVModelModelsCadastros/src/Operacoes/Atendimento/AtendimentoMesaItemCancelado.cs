using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Operacoes.Atendimento
{
    /// <summary>
    /// An item of an attendance the operator cancels (MesaId is the tab's id).
    /// </summary>
    public class AtendimentoMesaItemCancelado : Entity
    {
        public double MesaId { get; set; }
        public double AtendimentoId { get; set; }
        public double ItemId { get; set; }
        public double OperadorId { get; set; }
    }
}
