using System.Xml;

using Veltatec.NFe.Model.Servicos.DistribuicaoDFe.Schemas;

namespace Veltatec.NFe.Business.Service.WsResults
{
    /// <summary>
    /// Holds the status pair plus the parsed nfeProc and two raw XML strings. Nothing here fills
    /// them or checks that they agree.
    /// </summary>
    public class DownloadNFeResult
    {
        /// <summary>
        /// Codigo de retorno
        /// </summary>
        public int cStat { get; set; }

        /// <summary>
        /// Descrição do retorno
        /// </summary>
        public string xMotivo { get; set; }

        /// <summary>
        /// Um objeto do tipo nfeProc que representa o Download.
        /// </summary>
        public nfeProc nfeProc { get; set; }

        /// <summary>
        /// Xml da NFe baixada.
        /// </summary>
        public string DownloadNFeXml { get; set; }

        /// <summary>
        /// Xml do processo baixado.
        /// </summary>
        public string DownloadProcessoXml { get; set; }
    }
}
