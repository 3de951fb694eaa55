/*
 * Holds the result fields of an NF-e correction-letter event: status code, reason, protocol,
 * registration time, texts and a message.
 */
using System;

namespace Veltatec.NFe.Client.Results
{
    /// <summary>
    /// Resultado da carta de correção de uma NF-e.
    /// </summary>
    public class NFeRecepcaoEventoCartaCorrecaoResult
    {
        public int cStat { get; set; }
        public string xMotivo { get; set; }
        public string nProt { get; set; }
        public DateTime? dhRegEvento { get; set; }
        public string descEvento { get; set; }
        public string xCorrecao { get; set; }
        public string xCondUso { get; set; }
        public string Mensagem { get; set; }

        public override string ToString()
        {
            // cStat 100 with xMotivo "Texto" gives "100 - Texto"; a null xMotivo gives "100 - ".
            return $"{this.cStat} - {this.xMotivo}";
        }
    }
}
