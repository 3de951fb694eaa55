namespace Veltatec.Bombas.Monitor.Enums
{
    /// <summary>
    /// Repreentação dos modos de leitura do encerrante.
    /// </summary>
    public enum ModoLeituraEncerrantesEnum
    {
        /// <summary>
        /// Leitura de encerrante por valor a pagar R$.
        /// </summary>
        Valor,
        /// <summary>
        /// Leitura do encerrante por litros.
        /// </summary>
        Litros,
        /// <summary>
        /// Leitura do encerrante por número de série.
        /// </summary>
        NumeroSerie,
        /// <summary>
        /// Leitura do encerrante por quantidade de pulsos (Volume/PPL).
        /// </summary>
        PPL,
        /// <summary>
        /// Leutura do encerrante por pronteiro em memoria dos abastecimentos da bomba.
        /// </summary>
        PonteiroMemoriaAbastecimentos
    }
}
