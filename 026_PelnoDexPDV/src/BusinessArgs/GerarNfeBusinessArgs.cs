/*
 * Groups a sale, its NF-e, the emission date and time, and a flag for whether the XML is
 * validated.
 */
using PelnoDex.PDV.Domain.Entities.Operacao.NFe;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using System;

namespace PelnoDex.PDV.BusinessArgs
{
    public class GerarNfeBusinessArgs
    {
        public VendaVO Venda { get; set; }
        public NfeVO NFe { get; set; }
        public DateTime DataHoraEmissao { get; set; }
        public bool IsValidarXml { get; set; }
    }
}
