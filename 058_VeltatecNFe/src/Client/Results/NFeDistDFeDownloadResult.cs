/*
 * Wraps one downloaded nfeProc XML string. The string constructor parses it into the nfeProc model
 * and re-serializes that model's NFe part into NFeXml. The parameterless constructor leaves all of
 * this null for callers that set cStat and xMotivo themselves.
 */
using Veltatec.NFe.Model;
using Veltatec.NFe.Model.InfNFe;
using Veltatec.NFe.Model.Servicos.DistribuicaoDFe.Schemas;
using Veltatec.NFe.Util.Utils;
using System;

namespace Veltatec.NFe.Client.Results
{
    public class NFeDistDFeDownloadResult
    {
        private readonly nfeProc nfeProc;
        public NFeDistDFeDownloadResult() { }

        public NFeDistDFeDownloadResult(String nfeProcXml)
        {
            this.NFeProcXml = nfeProcXml;
            this.nfeProc = SerializerUtils.XmlDeserialize<nfeProc>(nfeProcXml);
            // NFeXml is rebuilt from the deserialized model rather than cut out of the input text.
            this.NFeXml = SerializerUtils.XmlSerialize<Model.NFe>(this.nfeProc.NFe, false, true).OuterXml;
        }

        public int cStat { get; set; }
        public String xMotivo { get; set; }

        /// <summary>
        /// This is null when the object was built without XML, because the private nfeProc is then
        /// never set.
        /// </summary>
        public infNFe infNFe { get => nfeProc?.NFe?.infNFe; }

        public string NFeProcXml { get; set; }

        public string NFeXml { get; set; }
    }
}
