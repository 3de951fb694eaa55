namespace PelnoDex.PDV.Helpers
{
    public static partial class PrintEngineHelper
    {
        /// <summary>
        /// One exit slip of a table attendance: the attendance, its tab and its customer.
        /// (PrintEngineHelper.Contextos.cs, which also holds it, stays out of the build.)
        /// </summary>
        private struct AtendimentoGourmetSaidaArgs
        {
            public double AtendimentoId { get; set; }

            public double ComandaId { get; set; }

            public double ClienteId { get; set; }
        }
    }
}
