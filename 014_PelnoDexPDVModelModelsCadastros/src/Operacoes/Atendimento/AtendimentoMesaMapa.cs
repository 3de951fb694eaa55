using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Operacoes.Atendimento
{
    /// <summary>
    /// An open attendance as shown on the map of tabs: its tab, customer, location, courier and
    /// totals.
    /// </summary>
    public class AtendimentoMesaMapa : Entity
    {
        public double? Id { get; set; }
        public double ComandaId { get; set; }
        public double? ClienteId { get; set; }
        public string ClienteNome { get; set; }
        public string Comprador { get; set; }
        public double? LocalizacaoComandaId { get; set; }
        public string LocalizacaoComandaDescricao { get; set; }
        public double? EntregadorId { get; set; }
        public decimal ValorTotal { get; set; }
        public decimal ValorTotalFaturamento { get; set; }
    }
}
