/*
 * Stores a service reply as settable properties, with an Empty sentinel and a "cStat - xMotivo"
 * text form.
 */
using System.Xml;

namespace Veltatec.NFe.Client.Results
{
    public class NFeInutilizacaoResult
    {
        /// <summary>
        /// Unlike NFeAutorizacaoResult.Empty, this blanks xMotivo rather than Mensagem, so Mensagem
        /// stays null and ToString gives "-1 - ".
        /// </summary>
        public static NFeInutilizacaoResult Empty() => new NFeInutilizacaoResult() { cStat = -1, xMotivo = string.Empty };

        public int cStat { get; set; }

        public string xMotivo { get; set; }

        public string nProt { get; set; }

        public string nProtEventoNFeCancelamento { get; set; }

        public string nProtInutNFe { get; set; }

        public XmlDocument ProcInutNFe { get; set; }
        public string Mensagem { get; set; }

        public override string ToString()
        {
            return $"{this.cStat} - {this.xMotivo}";
        }
    }
}
