/*
 * Holds a comanda's own data plus a summary of an atendimento through Atendimento-prefixed fields,
 * which are nullable so they can be absent. It does not override GetId, so calling GetId throws
 * NotImplementedException.
 */
using System;

namespace Veltatec.Mobile.Gourmet.Shared.Models.Cadastros.Comanda
{
    public class ComandaDto : Contracts.Entity
    {
        public double Id { get; set; }
        public string Descricao { get; set; }
        public string Numero { get; set; }
        public bool IsBloqueado { get; set; }
        public bool IsEntrega { get; set; }
        public double? AtendimentoId { get; set; }
        public int? AtendimentoEstado { get; set; }
        public string AtendimentoComprador { get; set; }
        public double? AtendimentoClienteId { get; set; }
        public string AtendimentoClienteNome { get; set; }
        public string AtendimentoClienteCpfCnpj { get; set; }
        public string AtendimentoClienteFone { get; set; }
        public byte[] AtendimentoClienteFoto { get; set; }
        public double? AtendimentoLocalizacaoId { get; set; }
        public string AtendimentoLocalizacaoDescricao { get; set; }
        public DateTime? AtendimentoData { get; set; }
        public TimeSpan? AtendimentoHora { get; set; }
        public decimal QtdItens { get; set; }
        public decimal ValorTotalItens { get; set; }
        public decimal ValorTotalServicos { get; set; }
        /// <summary>
        /// Computed on each read rather than stored, e.g. items 50.00 plus services 5.00 give
        /// 55.00; Newtonsoft writes it when serializing and skips it on read because it has no
        /// setter.
        /// </summary>
        public decimal ValorTotalItensComServicos => ValorTotalItens + ValorTotalServicos;

        public bool IsBloqueadoVendaClienteConsumidor { get; set; }
        public bool IsPermitidoIdentificarCliente { get; set; }
        public bool IsAberta { get; set; }

        public override string ToString()
        {
            // Id and Descricao are joined only when Descricao has text, e.g. Id 12 and "Mesa" give
            // "12 - Mesa"; otherwise object.ToString gives the type name.
            if (!string.IsNullOrEmpty(Descricao))
            {
                return $"{Id} - {Descricao}";
            }
            return base.ToString();
        }
    }
}
