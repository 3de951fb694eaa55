namespace Veltatec.NFe.Business.Service.WsResults
{
    /// <summary>
    /// Auxilia na padronização das mensagens de retorno do serviço de cancelamento de NFe
    /// </summary>
    public class CancelamentoNFeResult
    {
        /// <summary>
        /// Starts with cStat 999 and an empty Mensagem. Every other property, xMotivo included,
        /// stays null, so code reading an Empty() result must handle null there.
        /// </summary>
        public static CancelamentoNFeResult Empty()
        {
            return new CancelamentoNFeResult()
            {
                cStat = 999,
                Mensagem = string.Empty,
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
        /// Chave
        /// </summary>
        public string Chave { get; set; }

        //------------------------------

        /// <summary>
        /// NumeroProtocoloCancelamento
        /// </summary>
        public string NumeroProtocoloCancelamento { get; set; }

        //------------------------------

        /// <summary>
        /// XmlProcessoCancelamentoNFe
        /// </summary>
        public string XmlProcessoCancelamentoNFe { get; set; }

        //------------------------------

        public override string ToString()
        {
            // Only the numeric cStat appears here; xMotivo and Mensagem are left out of the text.
            return this.cStat.ToString();
        }
    }
}
