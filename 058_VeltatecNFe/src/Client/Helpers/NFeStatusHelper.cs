/*
 * Classifies SEFAZ cStat codes into outcome groups through TypeUtils.IsIn membership checks.
 * Callers, such as the correction-letter helper, can then branch on an outcome without repeating
 * the code lists.
 */
using Veltatec.Base.Utils;

namespace Veltatec.NFe.Client.Helpers
{
    public static class NFeStatusHelper
    {
        /// <summary>
        /// Unlike the other checks, this one has no HasValue guard: a null cStat compares unequal
        /// to 105 and yields false.
        /// </summary>
        public static bool IsLoteEmProcessamento(int? cStat)
        {
            return cStat == 105;
        }

        public static bool IsAutorizada(int? cStat)
        {
            return cStat.HasValue && TypeUtils.IsIn(cStat, 100, 150);
        }

        public static bool IsDenegada(int? cStat)
        {
            return cStat.HasValue && TypeUtils.IsIn(cStat, 110, 205, 233, 234, 301, 302);
        }

        public static bool IsCancelada(int? cStat)
        {
            return cStat.HasValue && TypeUtils.IsIn(cStat, 101, 151);
        }

        public static bool IsInutilizada(int? cStat)
        {
            return cStat.HasValue && TypeUtils.IsIn(cStat, 102, 206, 563);
        }

        /// <summary>
        /// Shares 206 and 563 with IsInutilizada but adds 256 and drops 102, so the two checks are
        /// not interchangeable.
        /// </summary>
        public static bool IsInutilizadaEmOutroPedido(int? cStat)
        {
            return cStat.HasValue && TypeUtils.IsIn(cStat, 206, 256, 563);
        }

        public static bool IsEventoRegistradoVinculadoNFe(int? cStat)
        {
            return cStat.HasValue && TypeUtils.IsIn(cStat, 135, 155);
        }

        public static bool IsServicoParalisado(int? cStat)
        {
            return cStat.HasValue && TypeUtils.IsIn(cStat, 108, 109);
        }
    }
}
