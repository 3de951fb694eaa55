namespace Veltatec.NFe.Impressao
{
    /// <summary>
    /// Classe de configuração do DANFE (Documento Auxiliar da NF-e).
    /// </summary>
    public abstract class ConfiguracaoDanfe
    {
        /// <summary>
        /// Caminho do projeto, recurso ou pasta no servidor que contém o modelo FastReport (*.frx).
        /// </summary>
        public string ServerPath { get; set; }

        /// <summary>
        /// Nome da impressora que será
        /// </summary>
        public string Impressora { get; set; }

        /// <summary>
        /// Logomarca do cliente em byte[].
        /// </summary>
        public byte[] Logomarca { get; set; }
    }
}
