/*
 * Input for closing a cash register: the entity manager to work through, the opening record being
 * closed, and an entered amount for each payment type, from cash, card, instalment credit and
 * cheque to voucher, bank slip, credit, Pix, deposit and exchange. Any amount left unset stays at
 * zero.
 */
using Veltatec.Data.Framework.Manager;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.Registradora;

namespace PelnoDex.PDV.Business.BusinessArgs
{
    public class RegistradoraEfetuaEncerramentoBusinessArgs
    {
        public IEntityManager EntityManager { get; set; }
        public FinanceiroRegistradoraAberturaVO Abertura { get; set; }
        public decimal ValorInformadoDinheiro { get; set; }
        public decimal ValorInformadoCartao { get; set; }
        public decimal ValorInformadoCrediario { get; set; }
        public decimal ValorInformadoCheque { get; set; }
        public decimal ValorInformadoVale { get; set; }
        public decimal ValorInformadoBoleto { get; set; }
        public decimal ValorInformadoCredito { get; set; }
        public decimal ValorInformadoPix { get; set; }
        public decimal ValorInformadoDeposito { get; set; }
        public decimal ValorInformadoTroca { get; set; }
    }
}
