namespace Veltatec.NFe.Business.Service.WsResults
{
    /// <summary>
    /// Auxilia na padronização das mensagens de retorno do serviço de Inutilizacao de Numeração de NFe
    /// </summary>
    public class InutilizacaoNFeResult
    {
        public static InutilizacaoNFeResult Empty()
        {
            // Unlike the other Empty() factories, this one fills xMotivo rather than Mensagem with
            // an empty string. cStat is 999, while Mensagem, the protocol numbers, the XML and
            // WsRetInutNFe stay null, so code reading Mensagem after Empty() must handle null.
            return new InutilizacaoNFeResult()
            {
                cStat = 999,
                xMotivo = string.Empty,
            };
        }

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

        /// <summary>
        /// NumeroProtocolo
        /// </summary>
        public string NumeroProtocolo { get; set; }

        //------------------------------

        /// <summary>
        /// NumeroProtocoloCancelamento
        /// </summary>
        public string NumeroProtocoloCancelamento { get; set; }

        //------------------------------

        /// <summary>
        /// NumeroProtocoloInutilizacao
        /// </summary>
        public string NumeroProtocoloInutilizacao { get; set; }

        //------------------------------

        /// <summary>
        /// XmlProcessoInutilizacaoNFe
        /// </summary>
        public string XmlProcessoInutilizacaoNFe { get; set; }

        //------------------------------

        public WsRetInutNFe WsRetInutNFe { get; set; }
    }
}
