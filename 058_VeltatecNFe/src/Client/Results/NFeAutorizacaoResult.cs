/*
 * Holds the outcome of an authorization call as plain settable properties, with no logic beyond a
 * sentinel factory and a text form.
 */
using Veltatec.NFe.Model.Enums;
using System;
using System.Xml;

namespace Veltatec.NFe.Client.Results
{
    public class NFeAutorizacaoResult
    {
        /// <summary>
        /// cStat -1 and an empty Mensagem mark a result not yet filled from a reply; every other
        /// member keeps its default, null for references and zero for Estado.
        /// </summary>
        public static NFeAutorizacaoResult Empty() => new NFeAutorizacaoResult() { cStat = -1, Mensagem = string.Empty };        
        public int cStat { get; set; }
        public string xMotivo { get; set; }
        public string chNFe { get; set; }
        public string nRec { get; set; }
        public string nProt { get; set; }
        public XmlDocument NFeProcXml { get; set; }
        public DateTime? dhRecbto { get; set; }
        public string nProtEventoNFeCancelamento { get; set; }
        public XmlDocument ProcEventoNFeCancelamentoXml { get; set; }
        public NFeEstado Estado { get; set; }
        public string Mensagem { get; set; }
        public override string ToString()
        {
            // For example, cStat 100 and xMotivo "Autorizado" give "100 - Autorizado".
            return $"{this.cStat} - {this.xMotivo}";
        }
    }
}
