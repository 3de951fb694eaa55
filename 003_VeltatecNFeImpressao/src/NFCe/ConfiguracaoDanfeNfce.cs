using Veltatec.NFe.Impressao.Enums;

namespace Veltatec.NFe.Impressao.NFCe
{
    /// <summary>
    /// Classe de configuração do DANFE da NFC-e.
    /// </summary>
    public class ConfiguracaoDanfeNfce : ConfiguracaoDanfe
    {
        /// <summary>
        /// Quantidade de linhas entre os cupons do resumo fiscal. 0 para não pular linha.
        /// </summary>
        public int LinhasEntreCupons { get; set; }

        /// <summary>
        /// Informa o modelo do papel que será usado na impressão do DANFE da NFC-e.
        /// </summary>
        public ModeloPapelDanfeNfce ModeloPapel { get; set; } = ModeloPapelDanfeNfce.Padrao;

        /// <summary>
        /// Informa se será impresso o detalhamento dos itens em uma linha..
        /// </summary>
        public bool IsDetalheEmUmaLinha { get; set; }

        /// <summary>
        /// Informa se será impresso o detalhamento dos itens em uma linha de forma concatenada.
        /// </summary>
        public bool IsDetalheEmUmaLinhaConcatenada { get; set; }

        /// <summary>
        /// Informa se a altura do DANFE é ilimitada.
        /// </summary>
        public bool UnlimitedHeight { get; set; }

        /// <summary>
        /// Construtor padrão.
        /// </summary>
        public ConfiguracaoDanfeNfce() { }

        /// <summary>
        /// Construtor que recebe o ServerPath.
        /// </summary>
        /// <param name="serverPath">Caminho do projeto, recurso ou pasta no servidor que contém o modelo FastReport (*.frx).</param>
        public ConfiguracaoDanfeNfce(string serverPath)
            : this()
        {
            this.ServerPath = serverPath;
        }

        /// <summary>
        /// Construtor que recebe o ServerPath, Logomarca e a quantidade de linhas.
        /// </summary>
        /// <param name="serverPath">Caminho do projeto, recurso ou pasta no servidor que contém o modelo FastReport (*.frx).</param>
        /// <param name="logomarca">Logomarca do cliente em byte[].</param>
        /// <param name="linhasEntreCupons">Quantidade de linhas entre os cupons do resumo fiscal. 0 para não pular linha.</param>
        public ConfiguracaoDanfeNfce(string serverPath, byte[] logomarca, int linhasEntreCupons)
            : this()
        {
            this.ServerPath = serverPath;
            this.Logomarca = logomarca;
            this.LinhasEntreCupons = linhasEntreCupons;
        }
    }
}
