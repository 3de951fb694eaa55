using System;

using Veltatec.NFe.Model;
using Veltatec.NFe.Model.Enums;

namespace Veltatec.NFe.Business.Service.WsResults
{
    /// <summary>
    /// Auxilia na padronização das mensagens de retorno do envio da NFe
    /// </summary>
    public class EnvioNFeResult
    {
        /// <summary>
        /// Da NFe
        /// </summary>
        public static EnvioNFeResult Empty()
        {
            // cStat starts at 999 and Mensagem at an empty string. xMotivo, the key, receipt and
            // protocol numbers, both XML strings, ProtNFe and DataAutorizacao stay null, and
            // Estado keeps its enum default.
            return new EnvioNFeResult()
            {
                cStat = 999,
                Mensagem = string.Empty,
            };
        }

        /// <summary>
        /// cStat
        /// </summary>
        public int cStat { get; set; }

        /// <summary>
        /// xMotivo
        /// </summary>
        public string xMotivo { get; set; }

        /// <summary>
        /// Mensagem
        /// </summary>
        public string Mensagem { get; set; }

        /// <summary>
        /// Chave
        /// </summary>
        public string Chave { get; set; }

        /// <summary>
        /// NumeroRecibo
        /// </summary>
        public string NumeroRecibo { get; set; }

        /// <summary>
        /// NumeroProtocolo
        /// </summary>
        public string NumeroProtocolo { get; set; }

        /// <summary>
        /// XmlProcessoNFe
        /// </summary>
        public string XmlProcessoNFe { get; set; }

        /// <summary>
        /// DataAutorizacao
        /// </summary>
        public DateTime? DataAutorizacao { get; set; }

        /// <summary>
        /// ProtNFe
        /// </summary>
        public protNFe ProtNFe { get; set; }

        /// <summary>
        /// NumeroProtocoloCancelamento
        /// </summary>
        public string NumeroProtocoloCancelamento { get; set; }

        /// <summary>
        /// XmlProcessoCancelamentoNFe
        /// </summary>
        public string XmlProcessoCancelamentoNFe { get; set; }

        /// <summary>
        /// Estado
        /// </summary>
        public NFeEstado Estado { get; set; }

        public override string ToString()
        {
            // Gives text such as "999 - " for an Empty() result, because xMotivo is null there and
            // string.Format writes null as nothing.
            return string.Format("{0} - {1}", this.cStat, this.xMotivo);
        }
    }
}
