/*
 * Holds a number with original, optional discount and net amounts; nothing here derives the net
 * amount from the others.
 */
using System;

namespace Veltatec.NFe.Business.BusinessArgs.InfNFeCobranca
{
    public class InfNFeCobrFaturaArgs
    {
        public String Numero { get; set; }
        public decimal ValorOriginal { get; set; }
        /// <summary>
        /// Nullable, so unset differs from zero.
        /// </summary>
        public decimal? ValorDesconto { get; set; }
        public decimal ValorLiquido { get; set; }

        public override string ToString()
        {
            return !String.IsNullOrEmpty(Numero) ? this.Numero : base.ToString();
        }
    }
}
