/*
 * Order item line with a plain int Estado, quantity, net unit and total values, and mesa-order
 * sent and cancelled flags with nullable timestamps. It overrides neither GetId nor ToString, so
 * GetId throws and ToString gives the type name.
 */
using System;

namespace Veltatec.Mobile.Gourmet.Shared.Models.Operacoes.Atendimento
{
    public class AtendimentoItemDto : Contracts.Entity
    {
        public double? AtendimentoId { get; set; }
        public double Id { get; set; }
        public string Descricao { get; set; }
        public int Estado { get; set; }
        public decimal Quantidade { get; set; }
        public decimal ValorUnitarioLiquido { get; set; }
        public decimal ValorTotalLiquido { get; set; }
        public bool AtendimentoMesaPedidoIsEnviado { get; set; }
        public DateTime? AtendimentoMesaPedidoDataCriacao { get; set; }
        public DateTime? AtendimentoMesaPedidoDataEnvio { get; set; }
        public bool AtendimentoMesaPedidoIsCancelado { get; set; }
        public double? ProdutoEmbalagemId { get; set; }
        public bool ProdutoPermiteQtdFracionadaNaVenda { get; set; }
        public double? ProdutoAdicionalCategoriaId { get; set; }
    }
}
