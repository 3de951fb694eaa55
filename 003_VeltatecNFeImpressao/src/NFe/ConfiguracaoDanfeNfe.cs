namespace Veltatec.NFe.Impressao.NFe
{
    /// <summary>
    /// Classe de configuração do DANFE da NF-e.
    /// </summary>
    public class ConfiguracaoDanfeNfe : ConfiguracaoDanfe
    {
        /// <summary>
        /// Construtor padrão.
        /// </summary>
        public ConfiguracaoDanfeNfe() { }

        /// <summary>
        /// Construtor que recebe o ServerPath.
        /// </summary>
        /// <param name="serverPath">Caminho do projeto, recurso ou pasta no servidor que contém o modelo FastReport (*.frx).</param>
        public ConfiguracaoDanfeNfe(string serverPath)
        {
            // ServerPath is where NFe.frx is looked for first. If that file is not there, the
            // embedded template is used.
            this.ServerPath = serverPath;
        }

        /// <summary>
        /// Construtor que recebe o ServerPath e a Logomarca do cliente.
        /// </summary>
        /// <param name="serverPath">Caminho do projeto, recurso ou pasta no servidor que contém o modelo FastReport (*.frx).</param>
        /// <param name="logomarca">Logomarca do cliente em byte[].</param>
        public ConfiguracaoDanfeNfe(string serverPath, byte[] logomarca)
        {
            // Logomarca may be null or empty, and then the template's own logo is kept.
            this.ServerPath = serverPath;
            this.Logomarca = logomarca;
        }
    }
}
