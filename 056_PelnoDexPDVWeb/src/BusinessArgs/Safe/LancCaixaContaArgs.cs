/*
 * Holds the arguments of a cash-account entry as settable properties. Ids are nullable doubles, so
 * an unset link stays null, while the amounts are decimals.
 */
using System;

namespace PelnoDex.PDV.Web.BusinessArgs.Safe
{
    public class LancCaixaContaArgs
    {
        public double? CaixaConta { get; set; }
        public double? CentroCusto { get; set; }
        public string NumeroDocumento { get; set; }
        public int NumCoo { get; set; }
        public DateTime Data { get; set; }
        public double? VendaId { get; set; }
        public double? OsId { get; set; }
        public double? CentroCustoId { get; set; }
        /// <summary>
        /// Credit and debit are separate non-nullable amounts, and each is zero when not set.
        /// </summary>
        public decimal ValorCredito { get; set; }
        public decimal ValorDebito { get; set; }
        public double? AberturaId { get; set; }
        public double? CodPix { get; set; }
        public string IdePix { get; set; }
        public string Obs { get; set; }
    }
}
