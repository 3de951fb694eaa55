using System.Xml;

namespace Veltatec.NFe.Client.Results
{
    /// <summary>
    /// Resultado do cancelamento de uma NF-e.
    /// </summary>
    public class NFeRecepcaoEventoCancelamentoResult
    {
        /// <summary>
        /// cStat -1 marks a result that got no reply from the service.
        /// </summary>
        public static NFeRecepcaoEventoCancelamentoResult Empty() => new NFeRecepcaoEventoCancelamentoResult() { cStat = -1, Mensagem = string.Empty };

        public int cStat { get; set; }
        public string xMotivo { get; set; }
        public string chNFe { get; set; }
        public string nProt { get; set; }
        public XmlDocument ProcEventoNFeCancelamentoXml { get; set; }
        public string Mensagem { get; set; }

        public override string ToString()
        {
            return $"{this.cStat} - {this.xMotivo}";
        }
    }
}
