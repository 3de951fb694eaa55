/*
 * Declares the request and reply messages of the NF-e web services: service status, batch sending
 * and receipt query, situation query, numbering inutilização, events and DF-e distribution. Each
 * class is mapped by System.Xml.Serialization attributes, so requests are built by the caller and
 * serialized, and replies are filled by deserializing the service's answer. Nothing here does I/O.
 * Dates and decimals are held as typed values marked XmlIgnore and exchanged as text through
 * paired string properties. Optional numbers are nullable, with ShouldSerialize methods that leave
 * them out when unset. Every reply that implements IRetornoServico exposes cStat and xMotivo.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Veltatec.NFe.Model.Servicos;
using Veltatec.NFe.Model.Assinatura;
using Veltatec.NFe.Model.Enums;
using Veltatec.NFe.Model.InfNFe.Identificacao;
using Veltatec.NFe.Model.InfProt;
using Veltatec.NFe.Model.Servicos.Evento;
using Veltatec.NFe.Model.Servicos.Recepcao;

namespace Veltatec.NFe.Model.Servicos.Status
{
    /// <summary>
    /// Pedido de consulta do status do serviço.
    /// </summary>
    [XmlRoot("consStatServ", Namespace = XmlNs.NFe)]
    public class ConsStatServ
    {
        /// <summary>
        /// The versao attribute is written as given; when it is null, XmlSerializer leaves the
        /// attribute out entirely.
        /// </summary>
        [XmlAttribute("versao")] public string versao { get; set; }
        [XmlElement("tpAmb")] public TipoAmbiente tpAmb { get; set; }
        [XmlElement("cUF")] public Estado cUF { get; set; }
        [XmlElement("xServ")] public string xServ { get; set; }
        /// <summary>
        /// The constructor presets xServ, so a caller never needs to set it. XmlSerializer also
        /// runs this parameterless constructor before reading, so a reply without xServ keeps
        /// "STATUS".
        /// </summary>
        public ConsStatServ() { xServ = "STATUS"; }
    }
    /// <summary>
    /// Resultado da consulta do status do serviço.
    /// </summary>
    [XmlRoot("retConsStatServ", Namespace = XmlNs.NFe)]
    public class RetConsStatServ : IRetornoServico
    {
        [XmlAttribute("versao")] public string versao { get; set; }
        [XmlElement("tpAmb")] public TipoAmbiente tpAmb { get; set; }
        [XmlElement("verAplic")] public string verAplic { get; set; }
        [XmlElement("cStat")] public int cStat { get; set; }
        [XmlElement("xMotivo")] public string xMotivo { get; set; }
        [XmlElement("cUF")] public Estado cUF { get; set; }
        /// <summary>
        /// The typed value stays hidden from the serializer, and dhRecbtoXml below carries it as
        /// text. When the element is missing the setter never runs, so dhRecbto keeps
        /// default(DateTime). The getter always formats dhRecbto, so the element is written even
        /// when it was never set.
        /// </summary>
        [XmlIgnore] public DateTime dhRecbto { get; set; }
        [XmlElement("dhRecbto")] public string dhRecbtoXml { get => XmlDate.Format(dhRecbto); set => dhRecbto = XmlDate.Parse(value); }
        /// <summary>
        /// A null int? with XmlElement would otherwise be written as an xsi:nil element. The
        /// ShouldSerializetMed method next to it, which XmlSerializer calls by naming convention,
        /// omits tMed entirely instead.
        /// </summary>
        [XmlElement("tMed")] public int? tMed { get; set; }
        public bool ShouldSerializetMed() => tMed.HasValue;
        [XmlElement("xObs")] public string xObs { get; set; }
    }
}

namespace Veltatec.NFe.Model.Servicos.Autorizacao
{
    /// <summary>
    /// Lote de NF-e enviado para autorização.
    /// </summary>
    [XmlRoot("enviNFe", Namespace = XmlNs.NFe)]
    public class EnviNFe
    {
        [XmlAttribute("versao")] public string versao { get; set; }
        [XmlElement("idLote")] public long idLote { get; set; }
        [XmlElement("indSinc")] public IndicadorSincronizacao indSinc { get; set; }
        /// <summary>
        /// XmlElement on a list writes one NFe element per item, directly under enviNFe and without
        /// a wrapper element; on reading, each NFe element becomes one item.
        /// </summary>
        [XmlElement("NFe")] public List<Model.NFe> NFe { get; set; }
        /// <summary>
        /// XmlSerializer needs this parameterless constructor; with it, NFe starts out null.
        /// </summary>
        public EnviNFe() { }
        /// <summary>
        /// The convenience constructor builds a single-document batch: the given nfe becomes the
        /// only item of the list.
        /// </summary>
        public EnviNFe(string versao, long idLote, IndicadorSincronizacao indSinc, Model.NFe nfe) { this.versao = versao; this.idLote = idLote; this.indSinc = indSinc; NFe = new List<Model.NFe> { nfe }; }
    }
}

namespace Veltatec.NFe.Model.Servicos.Recepcao
{
    /// <summary>
    /// Retorno do envio do lote de NF-e.
    /// </summary>
    [XmlRoot("retEnviNFe", Namespace = XmlNs.NFe)]
    public class RetEnviNFe : IRetEnviNFe
    {
        [XmlAttribute("versao")] public string versao { get; set; }
        [XmlElement("tpAmb")] public TipoAmbiente tpAmb { get; set; }
        [XmlElement("verAplic")] public string verAplic { get; set; }
        [XmlElement("cStat")] public int cStat { get; set; }
        [XmlElement("xMotivo")] public string xMotivo { get; set; }
        [XmlElement("cUF")] public Estado cUF { get; set; }
        [XmlIgnore] public DateTime dhRecbto { get; set; }
        [XmlElement("dhRecbto")] public string dhRecbtoXml { get => XmlDate.Format(dhRecbto); set => dhRecbto = XmlDate.Parse(value); }
        /// <summary>
        /// infRec is a reference, so it stays null when the reply has no infRec element; readers
        /// must check it before reading nRec or tMed.
        /// </summary>
        [XmlElement("infRec")] public infRec infRec { get; set; }
        /// <summary>
        /// Repeated protNFe elements fill this array directly under retEnviNFe, with no wrapper.
        /// </summary>
        [XmlElement("protNFe")] public ProtNFe[] protNFe { get; set; }
    }
    /// <summary>
    /// Dados do recibo do lote.
    /// </summary>
    public class infRec
    {
        [XmlElement("nRec")] public string nRec { get; set; }
        /// <summary>
        /// Same omission rule as in the status reply: ShouldSerializetMed drops tMed when it holds
        /// no value.
        /// </summary>
        [XmlElement("tMed")] public int? tMed { get; set; }
        public bool ShouldSerializetMed() => tMed.HasValue;
    }
}

namespace Veltatec.NFe.Model.Servicos.Recepcao.Retorno
{
    /// <summary>
    /// Pedido de consulta do recibo do lote.
    /// </summary>
    [XmlRoot("consReciNFe", Namespace = XmlNs.NFe)]
    public class ConsReciNFe
    {
        [XmlAttribute("versao")] public string versao { get; set; }
        [XmlElement("tpAmb")] public TipoAmbiente tpAmb { get; set; }
        [XmlElement("nRec")] public string nRec { get; set; }
    }
    /// <summary>
    /// Resultado do processamento do lote.
    /// </summary>
    [XmlRoot("retConsReciNFe", Namespace = XmlNs.NFe)]
    public class RetConsReciNFe : IRetEnviNFe
    {
        /// <summary>
        /// This reply implements IRetEnviNFe, as RetEnviNFe does, and carries the same status
        /// fields and protNFe array.
        /// </summary>
        [XmlAttribute("versao")] public string versao { get; set; }
        [XmlElement("tpAmb")] public TipoAmbiente tpAmb { get; set; }
        [XmlElement("verAplic")] public string verAplic { get; set; }
        [XmlElement("nRec")] public string nRec { get; set; }
        [XmlElement("cStat")] public int cStat { get; set; }
        [XmlElement("xMotivo")] public string xMotivo { get; set; }
        [XmlElement("cUF")] public Estado cUF { get; set; }
        [XmlIgnore] public DateTime dhRecbto { get; set; }
        [XmlElement("dhRecbto")] public string dhRecbtoXml { get => XmlDate.Format(dhRecbto); set => dhRecbto = XmlDate.Parse(value); }
        /// <summary>
        /// cMsg and xMsg are plain strings, so each is omitted on output when null and left null
        /// when absent on input.
        /// </summary>
        [XmlElement("cMsg")] public string cMsg { get; set; }
        [XmlElement("xMsg")] public string xMsg { get; set; }
        [XmlElement("protNFe")] public ProtNFe[] protNFe { get; set; }
    }
}

namespace Veltatec.NFe.Model.Servicos.Consulta
{
    /// <summary>
    /// Pedido de consulta da situação da NF-e.
    /// </summary>
    [XmlRoot("consSitNFe", Namespace = XmlNs.NFe)]
    public class ConsSitNFe
    {
        [XmlAttribute("versao")] public string versao { get; set; }
        [XmlElement("tpAmb")] public TipoAmbiente tpAmb { get; set; }
        [XmlElement("xServ")] public string xServ { get; set; }
        [XmlElement("chNFe")] public string chNFe { get; set; }
        /// <summary>
        /// xServ defaults to "CONSULTAR" here, so only chNFe, tpAmb and versao are left for the
        /// caller to fill.
        /// </summary>
        public ConsSitNFe() { xServ = "CONSULTAR"; }
    }
    /// <summary>
    /// Resultado da consulta da situação da NF-e.
    /// </summary>
    [XmlRoot("retConsSitNFe", Namespace = XmlNs.NFe)]
    public class RetConsSitNFe : IRetornoServico
    {
        [XmlAttribute("versao")] public string versao { get; set; }
        [XmlElement("tpAmb")] public TipoAmbiente tpAmb { get; set; }
        [XmlElement("verAplic")] public string verAplic { get; set; }
        [XmlElement("cStat")] public int cStat { get; set; }
        [XmlElement("xMotivo")] public string xMotivo { get; set; }
        [XmlElement("cUF")] public Estado cUF { get; set; }
        /// <summary>
        /// This dhRecbto is nullable, unlike the other replies. The getter returns null when it has
        /// no value, and XmlSerializer then omits the element. The setter turns a missing or empty
        /// text into null instead of handing it to XmlDate.Parse.
        /// </summary>
        [XmlIgnore] public DateTime? dhRecbto { get; set; }
        [XmlElement("dhRecbto")] public string dhRecbtoXml { get => dhRecbto.HasValue ? XmlDate.Format(dhRecbto.Value) : null; set => dhRecbto = string.IsNullOrEmpty(value) ? (DateTime?)null : XmlDate.Parse(value); }
        [XmlElement("chNFe")] public string chNFe { get; set; }
        /// <summary>
        /// This reply holds a single protNFe, not an array as in the batch replies. A second
        /// protNFe element would overwrite the first during reading.
        /// </summary>
        [XmlElement("protNFe")] public ProtNFe protNFe { get; set; }
        /// <summary>
        /// Each procEventoNFe element pairs an evento from the Evento namespace with the retEvento
        /// that registered it.
        /// </summary>
        [XmlElement("procEventoNFe")] public ProcEventoNFe[] procEventoNFe { get; set; }
    }
    /// <summary>
    /// Evento processado: o evento e o seu registro.
    /// </summary>
    [XmlRoot("procEventoNFe", Namespace = XmlNs.NFe)]
    [XmlType("procEventoNFe")]
    public class ProcEventoNFe
    {
        [XmlAttribute("versao")] public string versao { get; set; }
        [XmlElement("evento")] public evento evento { get; set; }
        [XmlElement("retEvento")] public retEvento retEvento { get; set; }
    }
}

namespace Veltatec.NFe.Model.Servicos.Inutilizacao
{
    /// <summary>
    /// Pedido de inutilização de numeração.
    /// </summary>
    [XmlRoot("inutNFe", Namespace = XmlNs.NFe)]
    public class InutNFe
    {
        [XmlAttribute("versao")] public string versao { get; set; }
        /// <summary>
        /// infInut carries the Id attribute; InutNFe wraps it together with the Signature element.
        /// </summary>
        [XmlElement("infInut")] public InfInut infInut { get; set; }
        /// <summary>
        /// The element is written in the XML-DSig namespace, not the NF-e one. A null Signature is
        /// omitted, so an unsigned request serializes without it.
        /// </summary>
        [XmlElement("Signature", Namespace = XmlNs.Dsig)] public Signature Signature { get; set; }
    }
    /// <summary>
    /// Dados do pedido de inutilização.
    /// </summary>
    [XmlType("infInut")]
    public class InfInut
    {
        /// <summary>
        /// Id is an attribute on infInut.
        /// </summary>
        [XmlAttribute("Id")] public string Id { get; set; }
        [XmlElement("tpAmb")] public TipoAmbiente tpAmb { get; set; }
        [XmlElement("xServ")] public string xServ { get; set; }
        [XmlElement("cUF")] public Estado cUF { get; set; }
        [XmlElement("ano")] public int ano { get; set; }
        [XmlElement("CNPJ")] public string CNPJ { get; set; }
        [XmlElement("mod")] public ModeloDocumento mod { get; set; }
        [XmlElement("serie")] public int serie { get; set; }
        [XmlElement("nNFIni")] public int nNFIni { get; set; }
        [XmlElement("nNFFin")] public int nNFFin { get; set; }
        [XmlElement("xJust")] public string xJust { get; set; }
        /// <summary>
        /// The constructor presets xServ to "INUTILIZAR", just as the status and situation requests
        /// preset their own xServ.
        /// </summary>
        public InfInut() { xServ = "INUTILIZAR"; }
    }
    /// <summary>
    /// Retorno do pedido de inutilização.
    /// </summary>
    [XmlRoot("retInutNFe", Namespace = XmlNs.NFe)]
    public class RetInutNFe : IRetornoServico
    {
        [XmlAttribute("versao")] public string versao { get; set; }
        [XmlElement("infInut")] public infInutRet infInut { get; set; }
        [XmlElement("Signature", Namespace = XmlNs.Dsig)] public Signature Signature { get; set; }
        /// <summary>
        /// cStat and xMotivo lift the status out of the nested infInut, so this reply offers them
        /// at top level like the other IRetornoServico replies. A reply without infInut gives cStat
        /// 0 and a null xMotivo. XmlIgnore keeps these read-only mirrors out of the XML.
        /// </summary>
        [XmlIgnore] public int cStat => infInut?.cStat ?? 0;
        [XmlIgnore] public string xMotivo => infInut?.xMotivo;
    }
    /// <summary>
    /// Dados do retorno da inutilização.
    /// </summary>
    [XmlType("infInutRet")]
    public class infInutRet
    {
        [XmlAttribute("Id")] public string Id { get; set; }
        [XmlElement("tpAmb")] public TipoAmbiente tpAmb { get; set; }
        [XmlElement("verAplic")] public string verAplic { get; set; }
        [XmlElement("cStat")] public int cStat { get; set; }
        [XmlElement("xMotivo")] public string xMotivo { get; set; }
        [XmlElement("cUF")] public Estado cUF { get; set; }
        /// <summary>
        /// In the reply, the echoed range fields (ano, mod, serie, nNFIni, nNFFin) are nullable.
        /// Absent ones stay null on reading and are omitted on writing through their
        /// ShouldSerialize methods. In the request InfInut, these fields are plain values and are
        /// always written.
        /// </summary>
        [XmlElement("ano")] public int? ano { get; set; }
        public bool ShouldSerializeano() => ano.HasValue;
        [XmlElement("CNPJ")] public string CNPJ { get; set; }
        [XmlElement("mod")] public ModeloDocumento? mod { get; set; }
        public bool ShouldSerializemod() => mod.HasValue;
        [XmlElement("serie")] public int? serie { get; set; }
        public bool ShouldSerializeserie() => serie.HasValue;
        [XmlElement("nNFIni")] public int? nNFIni { get; set; }
        public bool ShouldSerializenNFIni() => nNFIni.HasValue;
        [XmlElement("nNFFin")] public int? nNFFin { get; set; }
        public bool ShouldSerializenNFFin() => nNFFin.HasValue;
        /// <summary>
        /// dhRecbto is not nullable here, so a missing element leaves default(DateTime) and
        /// re-serializing always writes the element.
        /// </summary>
        [XmlIgnore] public DateTime dhRecbto { get; set; }
        [XmlElement("dhRecbto")] public string dhRecbtoXml { get => XmlDate.Format(dhRecbto); set => dhRecbto = XmlDate.Parse(value); }
        [XmlElement("nProt")] public string nProt { get; set; }
    }
    /// <summary>
    /// Inutilização processada: o pedido e o seu retorno.
    /// </summary>
    [XmlRoot("ProcInutNFe", Namespace = XmlNs.NFe)]
    public class ProcInutNFe
    {
        [XmlAttribute("versao")] public string versao { get; set; }
        /// <summary>
        /// Both the request and its reply are nested whole, each keeping its own Signature. The
        /// root name starts with an upper-case P, unlike the other root elements in this file.
        /// </summary>
        [XmlElement("inutNFe")] public InutNFe inutNFe { get; set; }
        [XmlElement("retInutNFe")] public RetInutNFe retInutNFe { get; set; }
    }
}

namespace Veltatec.NFe.Model.Servicos.Evento
{
    /// <summary>
    /// Lote de eventos.
    /// </summary>
    [XmlRoot("envEvento", Namespace = XmlNs.NFe)]
    public class envEvento
    {
        [XmlAttribute("versao")] public string versao { get; set; }
        [XmlElement("idLote")] public long idLote { get; set; }
        /// <summary>
        /// Same list mapping as in enviNFe: one evento element per item, with no wrapper.
        /// </summary>
        [XmlElement("evento")] public List<evento> evento { get; set; }
        public envEvento() { }
        /// <summary>
        /// The convenience constructor creates a batch holding only the given event.
        /// </summary>
        public envEvento(string versao, long idLote, evento evento) { this.versao = versao; this.idLote = idLote; this.evento = new List<evento> { evento }; }
    }
    /// <summary>
    /// Evento da NF-e.
    /// </summary>
    [XmlRoot("evento", Namespace = XmlNs.NFe)]
    public class evento
    {
        [XmlAttribute("versao")] public string versao { get; set; }
        [XmlElement("infEvento")] public infEvento infEvento { get; set; }
        [XmlElement("Signature", Namespace = XmlNs.Dsig)] public Signature Signature { get; set; }
    }
    /// <summary>
    /// Dados do evento.
    /// </summary>
    public class infEvento
    {
        public infEvento() { }
        /// <summary>
        /// The constructor runs the given document through OnlyNumericChars. An 11-character result
        /// goes to CPF and any other length goes to CNPJ, so only one of the two is set. A null
        /// result fails the length test (doc?.Length == 11 is false) and lands in CNPJ as null.
        /// </summary>
        public infEvento(string cnpj) { var doc = Veltatec.Base.Utils.StringUtils.OnlyNumericChars(cnpj); if (doc?.Length == 11) CPF = doc; else CNPJ = doc; }
        [XmlAttribute("Id")] public string Id { get; set; }
        [XmlElement("cOrgao")] public Estado cOrgao { get; set; }
        [XmlElement("tpAmb")] public TipoAmbiente tpAmb { get; set; }
        /// <summary>
        /// CNPJ and CPF are both mapped. XmlSerializer omits whichever is null, so only the one set
        /// by the constructor appears.
        /// </summary>
        [XmlElement("CNPJ")] public string CNPJ { get; set; }
        [XmlElement("CPF")] public string CPF { get; set; }
        [XmlElement("chNFe")] public string chNFe { get; set; }
        /// <summary>
        /// dhEvento is a raw string with no XmlDate conversion, so the caller must supply it
        /// already formatted.
        /// </summary>
        [XmlElement("dhEvento")] public string dhEvento { get; set; }
        [XmlElement("tpEvento")] public int tpEvento { get; set; }
        /// <summary>
        /// nSeqEvento is a plain int and is always written, so it is 0 when the caller leaves it
        /// unset.
        /// </summary>
        [XmlElement("nSeqEvento")] public int nSeqEvento { get; set; }
        [XmlElement("verEvento")] public string verEvento { get; set; }
        [XmlElement("detEvento")] public detEvento detEvento { get; set; }
    }
    /// <summary>
    /// Detalhe do evento.
    /// </summary>
    public class detEvento
    {
        /// <summary>
        /// Every field of detEvento is an optional string, omitted when null. Which ones to set
        /// depends on the event being sent; nothing in this class enforces that.
        /// </summary>
        [XmlAttribute("versao")] public string versao { get; set; }
        [XmlElement("descEvento")] public string descEvento { get; set; }
        [XmlElement("nProt")] public string nProt { get; set; }
        [XmlElement("xJust")] public string xJust { get; set; }
        [XmlElement("xCorrecao")] public string xCorrecao { get; set; }
        [XmlElement("xCondUso")] public string xCondUso { get; set; }
    }
    /// <summary>
    /// Retorno do lote de eventos.
    /// </summary>
    [XmlRoot("retEnvEvento", Namespace = XmlNs.NFe)]
    public class RetEnvEvento : IRetornoServico
    {
        [XmlAttribute("versao")] public string versao { get; set; }
        [XmlElement("idLote")] public long idLote { get; set; }
        [XmlElement("tpAmb")] public TipoAmbiente tpAmb { get; set; }
        [XmlElement("verAplic")] public string verAplic { get; set; }
        [XmlElement("cOrgao")] public Estado cOrgao { get; set; }
        [XmlElement("cStat")] public int cStat { get; set; }
        [XmlElement("xMotivo")] public string xMotivo { get; set; }
        /// <summary>
        /// retEvento holds one entry per retEvento element of the reply. An event's own cStat sits
        /// in retEvento[i].infEvento, apart from the batch-level cStat above.
        /// </summary>
        [XmlElement("retEvento")] public retEvento[] retEvento { get; set; }
    }
    /// <summary>
    /// Registro do evento.
    /// </summary>
    [XmlRoot("retEvento", Namespace = XmlNs.NFe)]
    public class retEvento
    {
        [XmlAttribute("versao")] public string versao { get; set; }
        /// <summary>
        /// The register data uses its own class, infEventoRet, rather than infEvento, because the
        /// returned fields differ from the ones sent.
        /// </summary>
        [XmlElement("infEvento")] public infEventoRet infEvento { get; set; }
        [XmlElement("Signature", Namespace = XmlNs.Dsig)] public Signature Signature { get; set; }
    }
    /// <summary>
    /// Dados do registro do evento.
    /// </summary>
    public class infEventoRet
    {
        [XmlAttribute("Id")] public string Id { get; set; }
        [XmlElement("tpAmb")] public TipoAmbiente tpAmb { get; set; }
        [XmlElement("verAplic")] public string verAplic { get; set; }
        [XmlElement("cOrgao")] public Estado cOrgao { get; set; }
        [XmlElement("cStat")] public int cStat { get; set; }
        [XmlElement("xMotivo")] public string xMotivo { get; set; }
        [XmlElement("chNFe")] public string chNFe { get; set; }
        /// <summary>
        /// tpEvento and nSeqEvento are nullable so that a reply omitting them reads as null rather
        /// than 0. Their ShouldSerialize methods also keep them out when re-serializing.
        /// </summary>
        [XmlElement("tpEvento")] public int? tpEvento { get; set; }
        public bool ShouldSerializetpEvento() => tpEvento.HasValue;
        [XmlElement("xEvento")] public string xEvento { get; set; }
        [XmlElement("nSeqEvento")] public int? nSeqEvento { get; set; }
        public bool ShouldSerializenSeqEvento() => nSeqEvento.HasValue;
        /// <summary>
        /// dhRegEvento is kept as raw text and never parsed into a date.
        /// </summary>
        [XmlElement("dhRegEvento")] public string dhRegEvento { get; set; }
        [XmlElement("nProt")] public string nProt { get; set; }
    }
}

namespace Veltatec.NFe.Model.Servicos.DistribuicaoDFe
{
    /// <summary>
    /// Pedido de distribuição de DF-e de interesse.
    /// </summary>
    [XmlRoot("distDFeInt", Namespace = XmlNs.NFe)]
    public class distDFeInt
    {
        [XmlAttribute("versao")] public string versao { get; set; }
        [XmlElement("tpAmb")] public TipoAmbiente tpAmb { get; set; }
        [XmlElement("cUFAutor")] public Estado cUFAutor { get; set; }
        /// <summary>
        /// CNPJ is a plain string, written only when set.
        /// </summary>
        [XmlElement("CNPJ")] public string CNPJ { get; set; }
        /// <summary>
        /// distNSU and consChNFe are both optional references, and XmlSerializer writes only the
        /// ones that are non-null. Setting both writes both; this class does not choose between
        /// them.
        /// </summary>
        [XmlElement("distNSU")] public distNSU distNSU { get; set; }
        [XmlElement("consChNFe")] public consChNFe consChNFe { get; set; }
    }
    /// <summary>
    /// Distribuição a partir do último NSU.
    /// </summary>
    public class distNSU
    {
        /// <summary>
        /// ultNSU is plain text in the request, written exactly as the caller formats it.
        /// </summary>
        [XmlElement("ultNSU")] public string ultNSU { get; set; }
    }
    /// <summary>
    /// Consulta de NF-e por chave.
    /// </summary>
    public class consChNFe
    {
        [XmlElement("chNFe")] public string chNFe { get; set; }
    }
    /// <summary>
    /// Retorno da distribuição de DF-e.
    /// </summary>
    [XmlRoot("retDistDFeInt", Namespace = XmlNs.NFe)]
    public class RetDistDFeInt : IRetornoServico
    {
        [XmlAttribute("versao")] public string versao { get; set; }
        [XmlElement("tpAmb")] public TipoAmbiente tpAmb { get; set; }
        [XmlElement("verAplic")] public string verAplic { get; set; }
        [XmlElement("cStat")] public int cStat { get; set; }
        [XmlElement("xMotivo")] public string xMotivo { get; set; }
        [XmlElement("dhResp")] public string dhResp { get; set; }
        /// <summary>
        /// ultNSU and maxNSU are parsed as long in the reply, so any leading zeros in the text are
        /// lost. Turning the value back into the request's string form is up to the caller.
        /// </summary>
        [XmlElement("ultNSU")] public long ultNSU { get; set; }
        [XmlElement("maxNSU")] public long maxNSU { get; set; }
        /// <summary>
        /// XmlArray plus XmlArrayItem maps one loteDistDFeInt wrapper element holding docZip
        /// children. When the wrapper is absent, the property stays null.
        /// </summary>
        [XmlArray("loteDistDFeInt")] [XmlArrayItem("docZip")] public docZip[] loteDistDFeInt { get; set; }
    }
    /// <summary>
    /// Documento compactado (GZip) com o seu NSU e schema.
    /// </summary>
    public class docZip
    {
        /// <summary>
        /// The NSU and schema attributes travel with each document, so every payload can be told
        /// apart before it is unpacked.
        /// </summary>
        [XmlAttribute("NSU")] public long NSU { get; set; }
        [XmlAttribute("schema")] public string schema { get; set; }
        /// <summary>
        /// The element text is decoded from base64 into these bytes. No decompression happens here,
        /// so XmlNfe holds the compressed payload.
        /// </summary>
        [XmlText(DataType = "base64Binary")] public byte[] XmlNfe { get; set; }
    }
}

namespace Veltatec.NFe.Model.Servicos.DistribuicaoDFe.Schemas
{
    /// <summary>
    /// Resumo da NF-e distribuída.
    /// </summary>
    [XmlRoot("resNFe", Namespace = XmlNs.NFe)]
    public class resNFe
    {
        [XmlAttribute("versao")] public string versao { get; set; }
        [XmlElement("chNFe")] public string chNFe { get; set; }
        [XmlElement("CNPJ")] public string CNPJ { get; set; }
        /// <summary>
        /// CNPJ and CPF are both mapped; each is null when the summary carries the other one
        /// instead.
        /// </summary>
        [XmlElement("CPF")] public string CPF { get; set; }
        [XmlElement("xNome")] public string xNome { get; set; }
        [XmlElement("IE")] public string IE { get; set; }
        [XmlIgnore] public DateTime? dhEmi { get; set; }
        /// <summary>
        /// dhEmi uses the same nullable pattern as dhRecbto: null omits the element, and empty or
        /// missing text reads as null.
        /// </summary>
        [XmlElement("dhEmi")] public string dhEmiXml { get => dhEmi.HasValue ? XmlDate.Format(dhEmi.Value) : null; set => dhEmi = string.IsNullOrEmpty(value) ? (DateTime?)null : XmlDate.Parse(value); }
        [XmlElement("tpNF")] public int tpNF { get; set; }
        [XmlIgnore] public decimal vNF { get; set; }
        /// <summary>
        /// vNF is written with XmlDec.D2 and read through XmlDec.Parse. When Parse yields null the
        /// value becomes 0, and a missing element also leaves 0 because the setter never runs.
        /// </summary>
        [XmlElement("vNF")] public string vNFXml { get => XmlDec.Format(vNF, XmlDec.D2); set => vNF = XmlDec.Parse(value) ?? 0; }
        [XmlElement("digVal")] public string digVal { get; set; }
        [XmlIgnore] public DateTime? dhRecbto { get; set; }
        [XmlElement("dhRecbto")] public string dhRecbtoXml { get => dhRecbto.HasValue ? XmlDate.Format(dhRecbto.Value) : null; set => dhRecbto = string.IsNullOrEmpty(value) ? (DateTime?)null : XmlDate.Parse(value); }
        [XmlElement("nProt")] public string nProt { get; set; }
        [XmlElement("cSitNFe")] public int cSitNFe { get; set; }
    }
    /// <summary>
    /// NF-e processada distribuída (schema procNFe).
    /// </summary>
    [XmlRoot("nfeProc", Namespace = XmlNs.NFe)]
    public class nfeProc : Model.NFeProc
    {
    }
}
