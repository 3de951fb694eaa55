using Veltatec.NFe.Model;
using Veltatec.NFe.Model.Servicos.Evento;

namespace Veltatec.NFe.Business.Service.WsResults
{
    /// <summary>
    /// Auxilia na padronização das mensagens de retorno da Carta de Correção da NFe
    /// </summary>
    public class CartaCorrecaoNFeResult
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

        /// <summary>
        /// Evento
        /// </summary>
        public evento Evento { get; set; }

        //------------------------------

        /// <summary>
        /// InfEvento
        /// </summary>
        public infEventoRet InfEvento { get; set; }
    }
}
