/*
 * Extension predicates on the sale state: each one tests whether an EstadoVenda equals one value
 * or falls in a small set of Livre, Venda, Pagamento and NaoInicializada. They keep no state,
 * compare with Equals, and combine several checks with OR.
 */
using OpenAC.Net.TEF;

namespace PelnoDex.PDV.Extensions
{
    public static class AcbrEcfExtension
    {
        public static bool IsEstadoLivre(this EstadoVenda estado)
        {
            return estado.Equals(EstadoVenda.Livre);
        }

        public static bool IsEstadoVenda(this EstadoVenda estado)
        {
            return estado.Equals(EstadoVenda.Venda);
        }

        public static bool IsEstadoPagamento(this EstadoVenda estado)
        {
            return estado.Equals(EstadoVenda.Pagamento);
        }

        public static bool IsEstadoLivreOuVenda(this EstadoVenda estado)
        {
            return estado.Equals(EstadoVenda.Livre) || estado.Equals(EstadoVenda.Venda);
        }

        /// <summary>
        /// True for any of the three working states. It is false for NaoInicializada and for any
        /// other member of the enum.
        /// </summary>
        public static bool IsEstadoLivreOuVendaOuPagamento(this EstadoVenda estado)
        {
            return estado.Equals(EstadoVenda.Livre) || estado.Equals(EstadoVenda.Venda) || estado.Equals(EstadoVenda.Pagamento);
        }

        public static bool IsEstadoVendaOuPagamento(this EstadoVenda estado)
        {
            return estado.Equals(EstadoVenda.Venda) || estado.Equals(EstadoVenda.Pagamento);
        }

        public static bool IsEstadoNaoInicializada(this EstadoVenda estado)
        {
            return estado.Equals(EstadoVenda.NaoInicializada);
        }
    }
}
