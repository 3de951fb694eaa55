using Veltatec.NFe.Model;
using Veltatec.NFe.Model.Servicos.Evento;

namespace Veltatec.NFe.Business.Service.WsResults
{
    /// <summary>
    /// Auxilia na padronização das mensagens de retorno da manifestacaodestinatario da NFe
    /// </summary>
    public class ManifestacaoDestinatarioResult
    {
        //------------------------------
        /// <summary>
        /// cStat
        /// </summary>
        public int cStat { get; set; }

        //------------------------------

        /// <summary>
        /// xMotivo
        /// </summary>
        public string xMotivo { get; set; }

        //------------------------------

        /// <summary>
        /// Mensagem
        /// </summary>
        public string Mensagem { get; set; }

        //------------------------------
        public WsRetEnvEvento WsRetEnvEvento { get; set; }
    }

}
