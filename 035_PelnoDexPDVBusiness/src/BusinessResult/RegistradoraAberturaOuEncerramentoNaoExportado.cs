/*
 * Value type pairing a register opening id with flags for whether it is closed and whether its
 * opening and its closing were exported; ToString shows the id.
 */
using System;

namespace PelnoDex.PDV.Business.BusinessResult
{
    public struct RegistradoraAberturaOuEncerramentoNaoExportado
    {
        #region declarations
        public double RegistradoraAberturaId { get; set; }
        public bool IsEncerrada { get; set; }
        public bool IsAberturaExportada { get; set; }
        public bool IsEncerramentoExportado { get; set; }
        #endregion

        public override string ToString()
        {
            return Convert.ToString(this.RegistradoraAberturaId);
        }
    }
}
