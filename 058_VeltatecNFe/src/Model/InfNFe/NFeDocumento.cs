/*
 * Maps the NF-e layout onto classes for XmlSerializer. NFe wraps infNFe, the optional infNFeSupl
 * and the signature, and NFeProc pairs a note with its ProtNFe protocol. infNFe branches into
 * identification, parties, items (det), totals, transport, billing, payment and notes. Each det
 * holds prod and imposto, whose ICMS, IPI, PIS and COFINS groups are choices resolved by the
 * runtime subtype. Every amount or rate is a pair: a decimal marked XmlIgnore that code uses, and
 * a string proxy that the serializer reads and writes through XmlDec. XmlSerializer writes
 * elements in the order the properties are declared, so that order is part of the output.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Veltatec.NFe.Model.Assinatura;
using Veltatec.NFe.Model.Attributes;
using Veltatec.NFe.Model.Enums;
using Veltatec.NFe.Model.InfNFe;
using Veltatec.NFe.Model.InfNFe.Cobranca;
using Veltatec.NFe.Model.InfNFe.Destinatario;
using Veltatec.NFe.Model.InfNFe.Detalhe;
using Veltatec.NFe.Model.InfNFe.Detalhe.DeclaracaoImportacao;
using Veltatec.NFe.Model.InfNFe.Detalhe.ProdutoEspecifico;
using Veltatec.NFe.Model.InfNFe.Detalhe.ProdutoEspecifico.Combustiveis;
using Veltatec.NFe.Model.InfNFe.Detalhe.Tributacao;
using Veltatec.NFe.Model.InfNFe.Detalhe.Tributacao.Compartilhado;
using Veltatec.NFe.Model.InfNFe.Detalhe.Tributacao.Compartilhado.InformacoesIbsCbs;
using Veltatec.NFe.Model.InfNFe.Detalhe.Tributacao.Compartilhado.Tipos;
using Veltatec.NFe.Model.InfNFe.Detalhe.Tributacao.Estadual;
using Veltatec.NFe.Model.InfNFe.Detalhe.Tributacao.Federal;
using Veltatec.NFe.Model.InfNFe.Emitente;
using Veltatec.NFe.Model.InfNFe.Identificacao;
using Veltatec.NFe.Model.InfNFe.Observacoes;
using Veltatec.NFe.Model.InfNFe.Pagamento;
using Veltatec.NFe.Model.InfNFe.ResponsavelTecnico;
using Veltatec.NFe.Model.InfNFe.Total;
using Veltatec.NFe.Model.InfNFe.Total.IbsCbs;
using Veltatec.NFe.Model.InfNFe.Total.IbsCbs.Cbs;
using Veltatec.NFe.Model.InfNFe.Total.IbsCbs.Ibs;
using Veltatec.NFe.Model.InfNFe.Total.IbsCbs.Monofasica;
using Veltatec.NFe.Model.InfNFe.Transporte;
using Veltatec.NFe.Model.InfProt;

namespace Veltatec.NFe.Model
{
    /// <summary>
    /// Nota Fiscal eletrônica (modelos 55 e 65) do leiaute 4.00.
    /// </summary>
    [XmlRoot("NFe", Namespace = XmlNs.NFe)]
    public class NFe
    {
        /// <summary>
        /// infNFe comes first, then infNFeSupl, then Signature. A null member is left out, because
        /// XmlSerializer writes no element for a null reference.
        /// </summary>
        [XmlElement("infNFe")] public infNFe infNFe { get; set; }
        [XmlElement("infNFeSupl")] public infNFeSupl infNFeSupl { get; set; }
        /// <summary>
        /// Signature is the only member here given its own namespace, XmlNs.Dsig, so the signature
        /// element is qualified differently from its siblings.
        /// </summary>
        [XmlElement("Signature", Namespace = XmlNs.Dsig)] public Signature Signature { get; set; }
    }
    /// <summary>
    /// Informações suplementares da NFC-e (QR-Code).
    /// </summary>
    public class infNFeSupl
    {
        /// <summary>
        /// qrCode and urlChave are plain strings written exactly as assigned. Nothing in this class
        /// builds or checks them, and a null one is omitted.
        /// </summary>
        [XmlElement("qrCode")] public string qrCode { get; set; }
        [XmlElement("urlChave")] public string urlChave { get; set; }
    }
    /// <summary>
    /// Protocolo de autorização de uso da NF-e.
    /// </summary>
    [XmlRoot("protNFe", Namespace = XmlNs.NFe)]
    [XmlType("protNFe")]
    public class ProtNFe
    {
        /// <summary>
        /// XmlRoot lets ProtNFe be serialized on its own with protNFe as the document root, and
        /// XmlType keeps the type name protNFe when it is nested in NFeProc. versao becomes an
        /// attribute, not a child element.
        /// </summary>
        [XmlAttribute("versao")] public string versao { get; set; }
        [XmlElement("infProt")] public infProt infProt { get; set; }
        [XmlElement("Signature", Namespace = XmlNs.Dsig)] public Signature Signature { get; set; }
    }
    /// <summary>
    /// NF-e processada: a NF-e e o seu protocolo.
    /// </summary>
    [XmlRoot("nfeProc", Namespace = XmlNs.NFe)]
    public class NFeProc
    {
        /// <summary>
        /// NFeProc joins a note and its protocol under one nfeProc root. versao is an attribute of
        /// that root, and NFe and protNFe follow as child elements in that order.
        /// </summary>
        [XmlAttribute("versao")] public string versao { get; set; }
        [XmlElement("NFe")] public NFe NFe { get; set; }
        [XmlElement("protNFe")] public ProtNFe protNFe { get; set; }
    }
}

namespace Veltatec.NFe.Model.InfProt
{
    /// <summary>
    /// Dados do protocolo de status.
    /// </summary>
    public class infProt
    {
        /// <summary>
        /// Id is written as an attribute of infProt. The other members become child elements in the
        /// order declared.
        /// </summary>
        [XmlAttribute("Id")] public string Id { get; set; }
        /// <summary>
        /// tpAmb is a non-nullable enum, so it is always written, using the text that TipoAmbiente
        /// defines for the member set.
        /// </summary>
        [XmlElement("tpAmb")] public TipoAmbiente tpAmb { get; set; }
        [XmlElement("verAplic")] public string verAplic { get; set; }
        [XmlElement("chNFe")] public string chNFe { get; set; }
        /// <summary>
        /// dhRecbto is the DateTime that code reads and sets. XmlIgnore hides it, so the serializer
        /// only ever sees dhRecbtoXml.
        /// </summary>
        [XmlIgnore] public System.DateTime dhRecbto { get; set; }
        /// <summary>
        /// Proxy for dhRecbto. When writing, the getter formats dhRecbto through XmlDate.Format.
        /// When reading, the setter passes the element text to XmlDate.Parse and stores the result
        /// in dhRecbto, so both properties always describe one value.
        /// </summary>
        [XmlElement("dhRecbto")] public string dhRecbtoXml { get => XmlDate.Format(dhRecbto); set => dhRecbto = XmlDate.Parse(value); }
        [XmlElement("nProt")] public string nProt { get; set; }
        [XmlElement("digVal")] public string digVal { get; set; }
        /// <summary>
        /// cStat is a plain int, so a protocol whose status was never set is still written with
        /// cStat as 0.
        /// </summary>
        [XmlElement("cStat")] public int cStat { get; set; }
        [XmlElement("xMotivo")] public string xMotivo { get; set; }
    }
}

namespace Veltatec.NFe.Model.InfNFe
{
    /// <summary>
    /// Informações da NF-e.
    /// </summary>
    public class infNFe
    {
        /// <summary>
        /// versao and Id become attributes of infNFe. Every other property becomes a child element
        /// in exactly this order, so moving a property moves its element in the output.
        /// </summary>
        [XmlAttribute("versao")] public string versao { get; set; }
        [XmlAttribute("Id")] public string Id { get; set; }
        [XmlElement("ide")] public ide ide { get; set; }
        [XmlElement("emit")] public emit emit { get; set; }
        [XmlElement("avulsa")] public avulsa avulsa { get; set; }
        [XmlElement("dest")] public dest dest { get; set; }
        /// <summary>
        /// autXML, det and the other List properties marked XmlElement are written as repeated
        /// sibling elements with no wrapper. A null list writes nothing, and reading gathers every
        /// matching element into the list.
        /// </summary>
        [XmlElement("autXML")] public List<autXML> autXML { get; set; }
        /// <summary>
        /// Each det carries its own nItem attribute. Nothing in this class numbers the items, so
        /// whoever fills the list must set nItem on each one.
        /// </summary>
        [XmlElement("det")] public List<det> det { get; set; }
        [XmlElement("total")] public total total { get; set; }
        [XmlElement("transp")] public transp transp { get; set; }
        [XmlElement("cobr")] public cobr cobr { get; set; }
        [XmlElement("pag")] public pag pag { get; set; }
        [XmlElement("infAdic")] public infAdic infAdic { get; set; }
        [XmlElement("compra")] public compra compra { get; set; }
        [XmlElement("infRespTec")] public infRespTec infRespTec { get; set; }
    }
    /// <summary>
    /// Fisco emitente da NF-e avulsa.
    /// </summary>
    public class avulsa
    {
        /// <summary>
        /// All three values are strings written as given; a null one is omitted from the XML.
        /// </summary>
        [XmlElement("CNPJ")] public string CNPJ { get; set; }
        [XmlElement("xOrgao")] public string xOrgao { get; set; }
        [XmlElement("UF")] public string UF { get; set; }
    }
    /// <summary>
    /// Pessoas autorizadas a obter o XML.
    /// </summary>
    public class autXML
    {
        /// <summary>
        /// Both identifiers are declared, and a null one is omitted. Setting only CNPJ or only CPF
        /// therefore yields a single identifier element per autXML.
        /// </summary>
        [XmlElement("CNPJ")] public string CNPJ { get; set; }
        [XmlElement("CPF")] public string CPF { get; set; }
    }
    /// <summary>
    /// Informações de compras.
    /// </summary>
    public class compra
    {
        /// <summary>
        /// Purchase references are kept as free strings, written as given and omitted while null.
        /// </summary>
        [XmlElement("xNEmp")] public string xNEmp { get; set; }
        [XmlElement("xPed")] public string xPed { get; set; }
        [XmlElement("xCont")] public string xCont { get; set; }
    }
}

namespace Veltatec.NFe.Model.InfNFe.Identificacao
{
    /// <summary>
    /// Identificação da NF-e.
    /// </summary>
    public class ide
    {
        /// <summary>
        /// cUF, mod, idDest, tpEmis, tpAmb, indFinal and indPres are non-nullable enums. They are
        /// always written, with the text each enum defines for the member set, including the member
        /// for 0 when left unset.
        /// </summary>
        [XmlElement("cUF")] public Estado cUF { get; set; }
        /// <summary>
        /// cNF is a string, so leading zeros in the code survive a round trip; as a number they
        /// would be lost.
        /// </summary>
        [XmlElement("cNF")] public string cNF { get; set; }
        [XmlElement("natOp")] public string natOp { get; set; }
        [XmlElement("mod")] public ModeloDocumento mod { get; set; }
        /// <summary>
        /// serie and nNF are numbers, so they are written as plain digits with no padding. nNF is a
        /// long, giving it a wider range than serie.
        /// </summary>
        [XmlElement("serie")] public int serie { get; set; }
        [XmlElement("nNF")] public long nNF { get; set; }
        /// <summary>
        /// Emission and exit timestamps are raw strings. The text is written exactly as assigned,
        /// with no date parsing or formatting in this class.
        /// </summary>
        [XmlElement("dhEmi")] public string dhEmi { get; set; }
        [XmlElement("dhSaiEnt")] public string dhSaiEnt { get; set; }
        /// <summary>
        /// Data de emissão, data e hora de saída do leiaute 2.00, que leiautes seguintes trocaram
        /// por dhEmi e dhSaiEnt.
        /// </summary>
        [XmlElement("dEmi")] public string dEmi { get; set; }
        /// <summary>
        /// dSaiEnt and hSaiEnt, like dEmi, are omitted while null. A note that sets only dhEmi and
        /// dhSaiEnt never writes them.
        /// </summary>
        [XmlElement("dSaiEnt")] public string dSaiEnt { get; set; }
        [XmlElement("hSaiEnt")] public string hSaiEnt { get; set; }
        /// <summary>
        /// tpNF, tpImp, cDV, finNFe and procEmi are plain ints. An unset one is still written, as
        /// 0.
        /// </summary>
        [XmlElement("tpNF")] public int tpNF { get; set; }
        [XmlElement("idDest")] public IdentificadorDestinoOperacao idDest { get; set; }
        [XmlElement("cMunFG")] public string cMunFG { get; set; }
        [XmlElement("tpImp")] public int tpImp { get; set; }
        [XmlElement("tpEmis")] public TipoEmissao tpEmis { get; set; }
        [XmlElement("cDV")] public int cDV { get; set; }
        [XmlElement("tpAmb")] public TipoAmbiente tpAmb { get; set; }
        [XmlElement("finNFe")] public int finNFe { get; set; }
        [XmlElement("indFinal")] public IndicaConsumidorFinal indFinal { get; set; }
        [XmlElement("indPres")] public IndicadorPresencaComprador indPres { get; set; }
        /// <summary>
        /// indIntermed is nullable and paired with ShouldSerializeindIntermed. XmlSerializer finds
        /// that method by name and skips the element while it returns false, so null means the
        /// element is absent rather than written as 0.
        /// </summary>
        [XmlElement("indIntermed")] public int? indIntermed { get; set; }
        /// <summary>
        /// The method name must be ShouldSerialize followed by the exact property name. If
        /// indIntermed is renamed without it, XmlSerializer writes the element even when the value
        /// is null.
        /// </summary>
        public bool ShouldSerializeindIntermed() => indIntermed.HasValue;
        [XmlElement("procEmi")] public int procEmi { get; set; }
        [XmlElement("verProc")] public string verProc { get; set; }
        [XmlElement("dhCont")] public string dhCont { get; set; }
        [XmlElement("xJust")] public string xJust { get; set; }
        /// <summary>
        /// NFref repeats directly inside ide, one NFref element per referenced document, after
        /// every other ide field.
        /// </summary>
        [XmlElement("NFref")] public List<NFref> NFref { get; set; }
    }
    /// <summary>
    /// Documento fiscal referenciado.
    /// </summary>
    public class NFref
    {
        /// <summary>
        /// Each null reference is omitted, so an NFref that sets only one of refNFe, refNF or
        /// refECF writes only that reference.
        /// </summary>
        [XmlElement("refNFe")] public string refNFe { get; set; }
        [XmlElement("refNF")] public refNF refNF { get; set; }
        [XmlElement("refECF")] public refECF refECF { get; set; }
    }
    /// <summary>
    /// Nota Fiscal modelo 1/1A referenciada.
    /// </summary>
    public class refNF
    {
        /// <summary>
        /// cUF is an Estado enum here, while mod and serie are strings and keep any leading zeros.
        /// nNF is an int, always written.
        /// </summary>
        [XmlElement("cUF")] public Estado cUF { get; set; }
        [XmlElement("AAMM")] public string AAMM { get; set; }
        [XmlElement("CNPJ")] public string CNPJ { get; set; }
        [XmlElement("mod")] public string mod { get; set; }
        [XmlElement("serie")] public string serie { get; set; }
        [XmlElement("nNF")] public int nNF { get; set; }
    }
    /// <summary>
    /// Cupom fiscal referenciado.
    /// </summary>
    public class refECF
    {
        /// <summary>
        /// nECF and nCOO are ints, so they are always written, as 0 when unset. mod is a string.
        /// </summary>
        [XmlElement("mod")] public string mod { get; set; }
        [XmlElement("nECF")] public int nECF { get; set; }
        [XmlElement("nCOO")] public int nCOO { get; set; }
    }
}

namespace Veltatec.NFe.Model.InfNFe.Emitente
{
    /// <summary>
    /// Endereço do emitente.
    /// </summary>
    public class enderEmit
    {
        /// <summary>
        /// Every field is a string, including cMun, CEP, cPais and fone, so digits are written
        /// exactly as given, leading zeros included. Null fields are omitted.
        /// </summary>
        [XmlElement("xLgr")] public string xLgr { get; set; }
        [XmlElement("nro")] public string nro { get; set; }
        [XmlElement("xCpl")] public string xCpl { get; set; }
        [XmlElement("xBairro")] public string xBairro { get; set; }
        [XmlElement("cMun")] public string cMun { get; set; }
        [XmlElement("xMun")] public string xMun { get; set; }
        [XmlElement("UF")] public string UF { get; set; }
        [XmlElement("CEP")] public string CEP { get; set; }
        [XmlElement("cPais")] public string cPais { get; set; }
        [XmlElement("xPais")] public string xPais { get; set; }
        [XmlElement("fone")] public string fone { get; set; }
    }
}

namespace Veltatec.NFe.Model.InfNFe.Destinatario
{
    /// <summary>
    /// Endereço do destinatário.
    /// </summary>
    [XmlModel("enderDest")]
    public class enderDest
    {
        /// <summary>
        /// Each property carries an XmlField and an XmlElement that name the same element.
        /// XmlSerializer reads only XmlElement, so renaming an element means changing both
        /// attributes to keep them matching.
        /// </summary>
        [XmlField("xLgr", true)] [XmlElement("xLgr")] public string xLgr { get; set; }
        [XmlField("nro", true)] [XmlElement("nro")] public string nro { get; set; }
        [XmlField("xCpl")] [XmlElement("xCpl")] public string xCpl { get; set; }
        [XmlField("xBairro", true)] [XmlElement("xBairro")] public string xBairro { get; set; }
        [XmlField("cMun", true)] [XmlElement("cMun")] public string cMun { get; set; }
        [XmlField("xMun", true)] [XmlElement("xMun")] public string xMun { get; set; }
        [XmlField("UF", true)] [XmlElement("UF")] public string UF { get; set; }
        [XmlField("CEP")] [XmlElement("CEP")] public string CEP { get; set; }
        [XmlField("cPais")] [XmlElement("cPais")] public string cPais { get; set; }
        [XmlField("xPais")] [XmlElement("xPais")] public string xPais { get; set; }
        [XmlField("fone")] [XmlElement("fone")] public string fone { get; set; }
    }
}

namespace Veltatec.NFe.Model.InfNFe.Detalhe
{
    /// <summary>
    /// Detalhamento de produtos e serviços.
    /// </summary>
    public class det
    {
        /// <summary>
        /// nItem is an attribute of det. Being an int, it is always written, as 0 when never set.
        /// </summary>
        [XmlAttribute("nItem")] public int nItem { get; set; }
        [XmlElement("prod")] public prod prod { get; set; }
        [XmlElement("imposto")] public imposto imposto { get; set; }
        /// <summary>
        /// impostoDevol is written only when not null, between imposto and infAdProd.
        /// </summary>
        [XmlElement("impostoDevol")] public impostoDevol impostoDevol { get; set; }
        [XmlElement("infAdProd")] public string infAdProd { get; set; }
    }
    /// <summary>
    /// Dados do produto ou serviço.
    /// </summary>
    public class prod
    {
        /// <summary>
        /// cEAN and cEANTrib are strings, so any text, leading zeros included, is kept exactly as
        /// given.
        /// </summary>
        [XmlElement("cProd")] public string cProd { get; set; }
        [XmlElement("cEAN")] public string cEAN { get; set; }
        [XmlElement("xProd")] public string xProd { get; set; }
        [XmlElement("NCM")] public string NCM { get; set; }
        [XmlElement("CEST")] public string CEST { get; set; }
        [XmlElement("cBenef")] public string cBenef { get; set; }
        [XmlElement("EXTIPI")] public string EXTIPI { get; set; }
        /// <summary>
        /// CFOP is an int, so it is written as plain digits; text that is not a whole number fails
        /// when the XML is read.
        /// </summary>
        [XmlElement("CFOP")] public int CFOP { get; set; }
        [XmlElement("uCom")] public string uCom { get; set; }
        /// <summary>
        /// qCom holds the quantity that code uses; only qComXml reaches the serializer.
        /// </summary>
        [XmlIgnore] public decimal qCom { get; set; }
        /// <summary>
        /// When writing, the getter passes qCom to XmlDec.Format with D2a4. When reading, the
        /// setter parses the text, and if XmlDec.Parse yields null it stores 0. A missing element
        /// never runs the setter, so qCom stays at its default 0.
        /// </summary>
        [XmlElement("qCom")] public string qComXml { get => XmlDec.Format(qCom, XmlDec.D2a4); set => qCom = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vUnCom { get; set; }
        /// <summary>
        /// Unit prices use D2a10, quantities use D2a4 and totals use D2. Changing the format name
        /// changes the text written for the same decimal.
        /// </summary>
        [XmlElement("vUnCom")] public string vUnComXml { get => XmlDec.Format(vUnCom, XmlDec.D2a10); set => vUnCom = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vProd { get; set; }
        /// <summary>
        /// vProd is non-nullable, so an unset value is still written through XmlDec.Format as 0,
        /// and a null parse reads back as 0.
        /// </summary>
        [XmlElement("vProd")] public string vProdXml { get => XmlDec.Format(vProd, XmlDec.D2); set => vProd = XmlDec.Parse(value) ?? 0; }
        [XmlElement("cEANTrib")] public string cEANTrib { get; set; }
        [XmlElement("uTrib")] public string uTrib { get; set; }
        [XmlIgnore] public decimal qTrib { get; set; }
        [XmlElement("qTrib")] public string qTribXml { get => XmlDec.Format(qTrib, XmlDec.D2a4); set => qTrib = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vUnTrib { get; set; }
        [XmlElement("vUnTrib")] public string vUnTribXml { get => XmlDec.Format(vUnTrib, XmlDec.D2a10); set => vUnTrib = XmlDec.Parse(value) ?? 0; }
        /// <summary>
        /// Optional charges are decimal?. The setter stores XmlDec.Parse's result as is, so null
        /// survives reading. A missing element also leaves the property null, because its setter
        /// never runs.
        /// </summary>
        [XmlIgnore] public decimal? vFrete { get; set; }
        [XmlElement("vFrete")] public string vFreteXml { get => XmlDec.Format(vFrete, XmlDec.D2); set => vFrete = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? vSeg { get; set; }
        [XmlElement("vSeg")] public string vSegXml { get => XmlDec.Format(vSeg, XmlDec.D2); set => vSeg = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? vDesc { get; set; }
        [XmlElement("vDesc")] public string vDescXml { get => XmlDec.Format(vDesc, XmlDec.D2); set => vDesc = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? vOutro { get; set; }
        [XmlElement("vOutro")] public string vOutroXml { get => XmlDec.Format(vOutro, XmlDec.D2); set => vOutro = XmlDec.Parse(value); }
        /// <summary>
        /// indTot is a non-nullable enum, so it is always written, even when never set.
        /// </summary>
        [XmlElement("indTot")] public IndicadorTotal indTot { get; set; }
        /// <summary>
        /// DI repeats as sibling DI elements inside prod, one per import declaration, and a null
        /// list writes none.
        /// </summary>
        [XmlElement("DI")] public List<DI> DI { get; set; }
        [XmlElement("xPed")] public string xPed { get; set; }
        /// <summary>
        /// nItemPed is nullable and skipped through ShouldSerializenItemPed while it has no value,
        /// so an unset item number is absent rather than 0.
        /// </summary>
        [XmlElement("nItemPed")] public int? nItemPed { get; set; }
        public bool ShouldSerializenItemPed() => nItemPed.HasValue;
        /// <summary>
        /// comb is the only element name mapped for ProdutoEspecifico. XmlSerializer writes a comb
        /// element when the value is a comb and builds a comb from a comb element when reading. A
        /// null value writes nothing.
        /// </summary>
        [XmlElement("comb", typeof(comb))] public ProdutoEspecificoBasico ProdutoEspecifico { get; set; }
    }
    /// <summary>
    /// Tributos devolvidos.
    /// </summary>
    public class impostoDevol
    {
        /// <summary>
        /// pDevol is non-nullable, so it is written through D2 even when unset, and a null parse
        /// reads back as 0.
        /// </summary>
        [XmlIgnore] public decimal pDevol { get; set; }
        [XmlElement("pDevol")] public string pDevolXml { get => XmlDec.Format(pDevol, XmlDec.D2); set => pDevol = XmlDec.Parse(value) ?? 0; }
        /// <summary>
        /// The IPI element here holds IPIDevol, a different type from the item-level IPI group,
        /// although both share the element name IPI.
        /// </summary>
        [XmlElement("IPI")] public IPIDevol IPI { get; set; }
    }
    /// <summary>
    /// IPI devolvido.
    /// </summary>
    public class IPIDevol
    {
        /// <summary>
        /// vIPIDevol is always written, as 0 when unset.
        /// </summary>
        [XmlIgnore] public decimal vIPIDevol { get; set; }
        [XmlElement("vIPIDevol")] public string vIPIDevolXml { get => XmlDec.Format(vIPIDevol, XmlDec.D2); set => vIPIDevol = XmlDec.Parse(value) ?? 0; }
    }
}

namespace Veltatec.NFe.Model.InfNFe.Detalhe.DeclaracaoImportacao
{
    /// <summary>
    /// Via de transporte internacional da declaração de importação (tpViaTransp).
    /// </summary>
    public enum TipoViaTransporteInternacional
    {
        /// <summary>
        /// XmlEnum makes the written text the given number rather than the member name: Aerea is
        /// written as "4", and reading "4" yields Aerea. Text that matches no XmlEnum value makes
        /// XmlSerializer fail to read the document.
        /// </summary>
        [XmlEnum("1")] Maritima = 1,
        [XmlEnum("2")] Fluvial = 2,
        [XmlEnum("3")] Lacustre = 3,
        [XmlEnum("4")] Aerea = 4,
        [XmlEnum("5")] Postal = 5,
        [XmlEnum("6")] Ferroviaria = 6,
        [XmlEnum("7")] Rodoviaria = 7,
        [XmlEnum("8")] Conduto = 8,
        [XmlEnum("9")] MeiosProprios = 9,
        [XmlEnum("10")] EntradaSaidaFicta = 10,
        [XmlEnum("11")] Courier = 11,
        [XmlEnum("12")] EmMaos = 12,
        [XmlEnum("13")] PorReboque = 13
    }

    /// <summary>
    /// Forma de importação quanto a intermediação (tpIntermedio).
    /// </summary>
    public enum TipoIntermedio
    {
        /// <summary>
        /// Written as "1", "2" or "3" through XmlEnum; ContaOrdem, for example, becomes "2".
        /// </summary>
        [XmlEnum("1")] ContaPropria = 1,
        [XmlEnum("2")] ContaOrdem = 2,
        [XmlEnum("3")] Encomenda = 3
    }

    /// <summary>
    /// Declaração de importação.
    /// </summary>
    public class DI
    {
        /// <summary>
        /// nDI, dDI and dDesemb are strings, so dates are written exactly as assigned, with no
        /// formatting in this class.
        /// </summary>
        [XmlElement("nDI")] public string nDI { get; set; }
        [XmlElement("dDI")] public string dDI { get; set; }
        [XmlElement("xLocDesemb")] public string xLocDesemb { get; set; }
        [XmlElement("UFDesemb")] public string UFDesemb { get; set; }
        [XmlElement("dDesemb")] public string dDesemb { get; set; }
        /// <summary>
        /// No member of TipoViaTransporteInternacional has the value 0. A DI left with the default
        /// value cannot be written by XmlSerializer, so tpViaTransp must be set before serializing.
        /// </summary>
        [XmlElement("tpViaTransp")] public TipoViaTransporteInternacional tpViaTransp { get; set; }
        [XmlIgnore] public decimal? vAFRMM { get; set; }
        /// <summary>
        /// vAFRMM is optional: it stays null when its element is missing, and a null parse is kept
        /// as null.
        /// </summary>
        [XmlElement("vAFRMM")] public string vAFRMMXml { get => XmlDec.Format(vAFRMM, XmlDec.D2); set => vAFRMM = XmlDec.Parse(value); }
        /// <summary>
        /// TipoIntermedio also has no member for 0, so tpIntermedio must be set before serializing,
        /// just like tpViaTransp.
        /// </summary>
        [XmlElement("tpIntermedio")] public TipoIntermedio tpIntermedio { get; set; }
        [XmlElement("CNPJ")] public string CNPJ { get; set; }
        [XmlElement("UFTerceiro")] public string UFTerceiro { get; set; }
        [XmlElement("cExportador")] public string cExportador { get; set; }
        /// <summary>
        /// adi repeats as sibling adi elements at the end of DI, one per addition.
        /// </summary>
        [XmlElement("adi")] public List<adi> adi { get; set; }
    }
    /// <summary>
    /// Adições da declaração de importação.
    /// </summary>
    public class adi
    {
        /// <summary>
        /// nAdicao is nullable and skipped through ShouldSerializenAdicao while unset. nSeqAdic, a
        /// plain int, is always written.
        /// </summary>
        [XmlElement("nAdicao")] public int? nAdicao { get; set; }
        public bool ShouldSerializenAdicao() => nAdicao.HasValue;
        [XmlElement("nSeqAdic")] public int nSeqAdic { get; set; }
        [XmlElement("cFabricante")] public string cFabricante { get; set; }
        [XmlIgnore] public decimal? vDescDI { get; set; }
        /// <summary>
        /// vDescDI is optional and keeps null when its element is missing.
        /// </summary>
        [XmlElement("vDescDI")] public string vDescDIXml { get => XmlDec.Format(vDescDI, XmlDec.D2); set => vDescDI = XmlDec.Parse(value); }
        [XmlElement("nDraw")] public string nDraw { get; set; }
    }
}

namespace Veltatec.NFe.Model.InfNFe.Detalhe.ProdutoEspecifico
{
    /// <summary>
    /// Grupo de produto específico (choice de prod).
    /// </summary>
    public abstract class ProdutoEspecificoBasico
    {
    }
}

namespace Veltatec.NFe.Model.InfNFe.Detalhe.ProdutoEspecifico.Combustiveis
{
    /// <summary>
    /// Informações específicas para combustíveis líquidos e lubrificantes.
    /// </summary>
    public class comb : ProdutoEspecificoBasico
    {
        /// <summary>
        /// cProdANP, descANP, CODIF and UFCons are strings written as given and omitted while null.
        /// </summary>
        [XmlElement("cProdANP")] public string cProdANP { get; set; }
        [XmlElement("descANP")] public string descANP { get; set; }
        [XmlIgnore] public decimal? pGLP { get; set; }
        /// <summary>
        /// The pGLP, pGNn, pGNi and pBio shares use D2a4 and stay null when their elements are
        /// missing.
        /// </summary>
        [XmlElement("pGLP")] public string pGLPXml { get => XmlDec.Format(pGLP, XmlDec.D2a4); set => pGLP = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? pGNn { get; set; }
        [XmlElement("pGNn")] public string pGNnXml { get => XmlDec.Format(pGNn, XmlDec.D2a4); set => pGNn = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? pGNi { get; set; }
        [XmlElement("pGNi")] public string pGNiXml { get => XmlDec.Format(pGNi, XmlDec.D2a4); set => pGNi = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? vPart { get; set; }
        /// <summary>
        /// vPart is optional and uses D2.
        /// </summary>
        [XmlElement("vPart")] public string vPartXml { get => XmlDec.Format(vPart, XmlDec.D2); set => vPart = XmlDec.Parse(value); }
        [XmlElement("CODIF")] public string CODIF { get; set; }
        [XmlElement("UFCons")] public string UFCons { get; set; }
        /// <summary>
        /// encerrante is nested inside comb and written only when not null, after UFCons and before
        /// pBio.
        /// </summary>
        [XmlElement("encerrante")] public encerrante encerrante { get; set; }
        [XmlIgnore] public decimal? pBio { get; set; }
        [XmlElement("pBio")] public string pBioXml { get => XmlDec.Format(pBio, XmlDec.D2a4); set => pBio = XmlDec.Parse(value); }
    }
    /// <summary>
    /// Informações do encerrante.
    /// </summary>
    public class encerrante
    {
        /// <summary>
        /// nBico and nTanque are plain ints, always written. nBomba is written only when it has a
        /// value, through ShouldSerializenBomba.
        /// </summary>
        [XmlElement("nBico")] public int nBico { get; set; }
        [XmlElement("nBomba")] public int? nBomba { get; set; }
        public bool ShouldSerializenBomba() => nBomba.HasValue;
        [XmlElement("nTanque")] public int nTanque { get; set; }
        [XmlIgnore] public decimal vEncIni { get; set; }
        /// <summary>
        /// Both readings use D3, unlike the D2 values elsewhere, and both are non-nullable: unset
        /// ones are written as 0 and null parses read back as 0.
        /// </summary>
        [XmlElement("vEncIni")] public string vEncIniXml { get => XmlDec.Format(vEncIni, XmlDec.D3); set => vEncIni = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vEncFin { get; set; }
        [XmlElement("vEncFin")] public string vEncFinXml { get => XmlDec.Format(vEncFin, XmlDec.D3); set => vEncFin = XmlDec.Parse(value) ?? 0; }
    }
}

namespace Veltatec.NFe.Model.InfNFe.Detalhe.Tributacao
{
    /// <summary>
    /// Tributos incidentes no produto ou serviço.
    /// </summary>
    public class imposto
    {
        /// <summary>
        /// vTotTrib is optional and comes first. Each tax group after it is written only when not
        /// null, so an item sets only the groups that apply to it.
        /// </summary>
        [XmlIgnore] public decimal? vTotTrib { get; set; }
        [XmlElement("vTotTrib")] public string vTotTribXml { get => XmlDec.Format(vTotTrib, XmlDec.D2); set => vTotTrib = XmlDec.Parse(value); }
        /// <summary>
        /// ICMS is only a wrapper; the actual group lives in its TipoICMS choice.
        /// </summary>
        [XmlElement("ICMS")] public ICMS ICMS { get; set; }
        [XmlElement("IPI")] public IPI IPI { get; set; }
        [XmlElement("II")] public II II { get; set; }
        [XmlElement("ISSQN")] public ISSQN ISSQN { get; set; }
        [XmlElement("PIS")] public PIS PIS { get; set; }
        [XmlElement("COFINS")] public COFINS COFINS { get; set; }
        [XmlElement("ICMSUFDest")] public ICMSUFDest ICMSUFDest { get; set; }
        /// <summary>
        /// IBSCBS is declared last, so it is written after every other tax group of the item.
        /// </summary>
        [XmlElement("IBSCBS")] public IBSCBS IBSCBS { get; set; }
    }
    /// <summary>
    /// ISSQN do item de serviço.
    /// </summary>
    public class ISSQN
    {
        /// <summary>
        /// Unlike the other groups, ISSQN keeps vBC, vAliq and vISSQN as raw strings. They are
        /// written exactly as given, with no XmlDec formatting or parsing.
        /// </summary>
        [XmlElement("vBC")] public string vBC { get; set; }
        [XmlElement("vAliq")] public string vAliq { get; set; }
        [XmlElement("vISSQN")] public string vISSQN { get; set; }
        [XmlElement("cMunFG")] public string cMunFG { get; set; }
        [XmlElement("cListServ")] public string cListServ { get; set; }
    }
}

namespace Veltatec.NFe.Model.InfNFe.Detalhe.Tributacao.Estadual
{
    /// <summary>
    /// ICMS da operação própria e ST.
    /// </summary>
    public class ICMS
    {
        /// <summary>
        /// XmlSerializer picks the element name from the runtime type of TipoICMS: an ICMS20 is
        /// written as ICMS20 and an ICMSSN102 as ICMSSN102. When reading, the element name picks
        /// the class to build. Any new ICMSBasico subtype must be listed here to be serialized
        /// through this property.
        /// </summary>
        [XmlElement("ICMS00", typeof(ICMS00))] [XmlElement("ICMS10", typeof(ICMS10))] [XmlElement("ICMS20", typeof(ICMS20))] [XmlElement("ICMS30", typeof(ICMS30))] [XmlElement("ICMS40", typeof(ICMS40))] [XmlElement("ICMS51", typeof(ICMS51))] [XmlElement("ICMS60", typeof(ICMS60))] [XmlElement("ICMS61", typeof(ICMS61))] [XmlElement("ICMS70", typeof(ICMS70))] [XmlElement("ICMS90", typeof(ICMS90))] [XmlElement("ICMSST", typeof(ICMSST))] [XmlElement("ICMSSN101", typeof(ICMSSN101))] [XmlElement("ICMSSN102", typeof(ICMSSN102))] [XmlElement("ICMSSN201", typeof(ICMSSN201))] [XmlElement("ICMSSN202", typeof(ICMSSN202))] [XmlElement("ICMSSN500", typeof(ICMSSN500))] [XmlElement("ICMSSN900", typeof(ICMSSN900))] public ICMSBasico TipoICMS { get; set; }
    }
    /// <summary>
    /// Grupo de tributação do ICMS (choice de ICMS); orig vem primeiro em todos.
    /// </summary>
    public abstract class ICMSBasico
    {
        /// <summary>
        /// orig sits in the base class, and XmlSerializer writes base-class members before derived
        /// ones. That is what puts orig ahead of CST or CSOSN in every group.
        /// </summary>
        [XmlElement("orig")] public OrigemMercadoria orig { get; set; }
        /// <summary>
        /// Each subtype returns its situation code as text: CST groups through CstIcmsFormat.Get,
        /// Simples Nacional groups from the CSOSN enum's number. IsSimplesNacional instead tests
        /// the class name: ICMSSN900 gives true while ICMSST gives false, so renaming a class
        /// changes the result.
        /// </summary>
        public abstract string GetCST();
        /// <summary>
        /// Grupo do Simples Nacional (CSOSN).
        /// </summary>
        [XmlIgnore] public bool IsSimplesNacional => GetType().Name.StartsWith("ICMSSN");
        /// <summary>
        /// Both monophase getters return null by default, so callers can read them from any group
        /// without checking its type. ICMS61 overrides them with its own fields.
        /// </summary>
        public virtual decimal? GetqBCMonoRet() => null;
        public virtual decimal? GetvICMSMonoRet() => null;
    }
    /// <summary>
    /// CST 00: tributada integralmente.
    /// </summary>
    public class ICMS00 : ICMSBasico
    {
        /// <summary>
        /// vBC, pICMS and vICMS are non-nullable: unset ones are written as 0 and null parses read
        /// back as 0. pFCP and vFCP are optional and stay null.
        /// </summary>
        [XmlElement("CST")] public CstIcms CST { get; set; }
        [XmlElement("modBC")] public DeterminacaoBaseIcms modBC { get; set; }
        [XmlIgnore] public decimal vBC { get; set; }
        [XmlElement("vBC")] public string vBCXml { get => XmlDec.Format(vBC, XmlDec.D2); set => vBC = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal pICMS { get; set; }
        [XmlElement("pICMS")] public string pICMSXml { get => XmlDec.Format(pICMS, XmlDec.D2a4); set => pICMS = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vICMS { get; set; }
        [XmlElement("vICMS")] public string vICMSXml { get => XmlDec.Format(vICMS, XmlDec.D2); set => vICMS = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal? pFCP { get; set; }
        [XmlElement("pFCP")] public string pFCPXml { get => XmlDec.Format(pFCP, XmlDec.D2a4); set => pFCP = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? vFCP { get; set; }
        [XmlElement("vFCP")] public string vFCPXml { get => XmlDec.Format(vFCP, XmlDec.D2); set => vFCP = XmlDec.Parse(value); }
        /// <summary>
        /// The returned text comes from CstIcmsFormat.Get for whichever CST member is set.
        /// </summary>
        public override string GetCST() => CstIcmsFormat.Get(CST);
    }
    /// <summary>
    /// CST 10: tributada e com cobrança do ICMS por ST.
    /// </summary>
    public class ICMS10 : ICMSBasico
    {
        /// <summary>
        /// Own-operation values come first, then the ST block starting at modBCST. The ST base,
        /// rate and value are non-nullable, while pMVAST, pRedBCST and the three FCP ST values are
        /// optional.
        /// </summary>
        [XmlElement("CST")] public CstIcms CST { get; set; }
        [XmlElement("modBC")] public DeterminacaoBaseIcms modBC { get; set; }
        [XmlIgnore] public decimal vBC { get; set; }
        [XmlElement("vBC")] public string vBCXml { get => XmlDec.Format(vBC, XmlDec.D2); set => vBC = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal pICMS { get; set; }
        [XmlElement("pICMS")] public string pICMSXml { get => XmlDec.Format(pICMS, XmlDec.D2a4); set => pICMS = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vICMS { get; set; }
        [XmlElement("vICMS")] public string vICMSXml { get => XmlDec.Format(vICMS, XmlDec.D2); set => vICMS = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal? vBCFCP { get; set; }
        [XmlElement("vBCFCP")] public string vBCFCPXml { get => XmlDec.Format(vBCFCP, XmlDec.D2); set => vBCFCP = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? pFCP { get; set; }
        [XmlElement("pFCP")] public string pFCPXml { get => XmlDec.Format(pFCP, XmlDec.D2a4); set => pFCP = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? vFCP { get; set; }
        [XmlElement("vFCP")] public string vFCPXml { get => XmlDec.Format(vFCP, XmlDec.D2); set => vFCP = XmlDec.Parse(value); }
        [XmlElement("modBCST")] public DeterminacaoBaseIcmsSt modBCST { get; set; }
        [XmlIgnore] public decimal? pMVAST { get; set; }
        [XmlElement("pMVAST")] public string pMVASTXml { get => XmlDec.Format(pMVAST, XmlDec.D2a4); set => pMVAST = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? pRedBCST { get; set; }
        [XmlElement("pRedBCST")] public string pRedBCSTXml { get => XmlDec.Format(pRedBCST, XmlDec.D2a4); set => pRedBCST = XmlDec.Parse(value); }
        [XmlIgnore] public decimal vBCST { get; set; }
        [XmlElement("vBCST")] public string vBCSTXml { get => XmlDec.Format(vBCST, XmlDec.D2); set => vBCST = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal pICMSST { get; set; }
        [XmlElement("pICMSST")] public string pICMSSTXml { get => XmlDec.Format(pICMSST, XmlDec.D2a4); set => pICMSST = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vICMSST { get; set; }
        [XmlElement("vICMSST")] public string vICMSSTXml { get => XmlDec.Format(vICMSST, XmlDec.D2); set => vICMSST = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal? vBCFCPST { get; set; }
        [XmlElement("vBCFCPST")] public string vBCFCPSTXml { get => XmlDec.Format(vBCFCPST, XmlDec.D2); set => vBCFCPST = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? pFCPST { get; set; }
        [XmlElement("pFCPST")] public string pFCPSTXml { get => XmlDec.Format(pFCPST, XmlDec.D2a4); set => pFCPST = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? vFCPST { get; set; }
        [XmlElement("vFCPST")] public string vFCPSTXml { get => XmlDec.Format(vFCPST, XmlDec.D2); set => vFCPST = XmlDec.Parse(value); }
        public override string GetCST() => CstIcmsFormat.Get(CST);
    }
    /// <summary>
    /// CST 20: com redução de base de cálculo.
    /// </summary>
    public class ICMS20 : ICMSBasico
    {
        /// <summary>
        /// pRedBC comes before vBC here and is non-nullable, unlike ICMS90, where it is nullable
        /// and follows vBC.
        /// </summary>
        [XmlElement("CST")] public CstIcms CST { get; set; }
        [XmlElement("modBC")] public DeterminacaoBaseIcms modBC { get; set; }
        [XmlIgnore] public decimal pRedBC { get; set; }
        [XmlElement("pRedBC")] public string pRedBCXml { get => XmlDec.Format(pRedBC, XmlDec.D2a4); set => pRedBC = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vBC { get; set; }
        [XmlElement("vBC")] public string vBCXml { get => XmlDec.Format(vBC, XmlDec.D2); set => vBC = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal pICMS { get; set; }
        [XmlElement("pICMS")] public string pICMSXml { get => XmlDec.Format(pICMS, XmlDec.D2a4); set => pICMS = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vICMS { get; set; }
        [XmlElement("vICMS")] public string vICMSXml { get => XmlDec.Format(vICMS, XmlDec.D2); set => vICMS = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal? vBCFCP { get; set; }
        [XmlElement("vBCFCP")] public string vBCFCPXml { get => XmlDec.Format(vBCFCP, XmlDec.D2); set => vBCFCP = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? pFCP { get; set; }
        [XmlElement("pFCP")] public string pFCPXml { get => XmlDec.Format(pFCP, XmlDec.D2a4); set => pFCP = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? vFCP { get; set; }
        [XmlElement("vFCP")] public string vFCPXml { get => XmlDec.Format(vFCP, XmlDec.D2); set => vFCP = XmlDec.Parse(value); }
        public override string GetCST() => CstIcmsFormat.Get(CST);
    }
    /// <summary>
    /// CST 30: isenta ou não tributada e com cobrança por ST.
    /// </summary>
    public class ICMS30 : ICMSBasico
    {
        /// <summary>
        /// This group has no own-operation base, only the ST block. Its base, rate and value are
        /// always written, as 0 when unset.
        /// </summary>
        [XmlElement("CST")] public CstIcms CST { get; set; }
        [XmlElement("modBCST")] public DeterminacaoBaseIcmsSt modBCST { get; set; }
        [XmlIgnore] public decimal? pMVAST { get; set; }
        [XmlElement("pMVAST")] public string pMVASTXml { get => XmlDec.Format(pMVAST, XmlDec.D2a4); set => pMVAST = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? pRedBCST { get; set; }
        [XmlElement("pRedBCST")] public string pRedBCSTXml { get => XmlDec.Format(pRedBCST, XmlDec.D2a4); set => pRedBCST = XmlDec.Parse(value); }
        [XmlIgnore] public decimal vBCST { get; set; }
        [XmlElement("vBCST")] public string vBCSTXml { get => XmlDec.Format(vBCST, XmlDec.D2); set => vBCST = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal pICMSST { get; set; }
        [XmlElement("pICMSST")] public string pICMSSTXml { get => XmlDec.Format(pICMSST, XmlDec.D2a4); set => pICMSST = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vICMSST { get; set; }
        [XmlElement("vICMSST")] public string vICMSSTXml { get => XmlDec.Format(vICMSST, XmlDec.D2); set => vICMSST = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal? vBCFCPST { get; set; }
        [XmlElement("vBCFCPST")] public string vBCFCPSTXml { get => XmlDec.Format(vBCFCPST, XmlDec.D2); set => vBCFCPST = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? pFCPST { get; set; }
        [XmlElement("pFCPST")] public string pFCPSTXml { get => XmlDec.Format(pFCPST, XmlDec.D2a4); set => pFCPST = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? vFCPST { get; set; }
        [XmlElement("vFCPST")] public string vFCPSTXml { get => XmlDec.Format(vFCPST, XmlDec.D2); set => vFCPST = XmlDec.Parse(value); }
        public override string GetCST() => CstIcmsFormat.Get(CST);
    }
    /// <summary>
    /// CST 40, 41 e 50: isenta, não tributada ou suspensão.
    /// </summary>
    public class ICMS40 : ICMSBasico
    {
        /// <summary>
        /// Only orig and CST are written for this group, and the monophase getters return null.
        /// </summary>
        [XmlElement("CST")] public CstIcms CST { get; set; }
        public override string GetCST() => CstIcmsFormat.Get(CST);
    }
    /// <summary>
    /// CST 51: diferimento.
    /// </summary>
    public class ICMS51 : ICMSBasico
    {
        /// <summary>
        /// All base, rate and value fields here are non-nullable, so modBC, pRedBC, vBC, pICMS and
        /// vICMS are always written, with 0 for any left unset. Only the FCP values are optional.
        /// </summary>
        [XmlElement("CST")] public CstIcms CST { get; set; }
        [XmlElement("modBC")] public DeterminacaoBaseIcms modBC { get; set; }
        [XmlIgnore] public decimal pRedBC { get; set; }
        [XmlElement("pRedBC")] public string pRedBCXml { get => XmlDec.Format(pRedBC, XmlDec.D2a4); set => pRedBC = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vBC { get; set; }
        [XmlElement("vBC")] public string vBCXml { get => XmlDec.Format(vBC, XmlDec.D2); set => vBC = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal pICMS { get; set; }
        [XmlElement("pICMS")] public string pICMSXml { get => XmlDec.Format(pICMS, XmlDec.D2a4); set => pICMS = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vICMS { get; set; }
        [XmlElement("vICMS")] public string vICMSXml { get => XmlDec.Format(vICMS, XmlDec.D2); set => vICMS = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal? vBCFCP { get; set; }
        [XmlElement("vBCFCP")] public string vBCFCPXml { get => XmlDec.Format(vBCFCP, XmlDec.D2); set => vBCFCP = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? pFCP { get; set; }
        [XmlElement("pFCP")] public string pFCPXml { get => XmlDec.Format(pFCP, XmlDec.D2a4); set => pFCP = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? vFCP { get; set; }
        [XmlElement("vFCP")] public string vFCPXml { get => XmlDec.Format(vFCP, XmlDec.D2); set => vFCP = XmlDec.Parse(value); }
        public override string GetCST() => CstIcmsFormat.Get(CST);
    }
    /// <summary>
    /// CST 60: ICMS cobrado anteriormente por ST.
    /// </summary>
    public class ICMS60 : ICMSBasico
    {
        /// <summary>
        /// Only orig and CST are written. The monophase getters keep the null default from
        /// ICMSBasico for this group.
        /// </summary>
        [XmlElement("CST")] public CstIcms CST { get; set; }
        public override string GetCST() => CstIcmsFormat.Get(CST);
    }
    /// <summary>
    /// CST 61: tributação monofásica sobre combustíveis cobrada anteriormente.
    /// </summary>
    public class ICMS61 : ICMSBasico
    {
        /// <summary>
        /// All three monophase values are optional and stay null when their elements are missing.
        /// </summary>
        [XmlElement("CST")] public CstIcms CST { get; set; }
        [XmlIgnore] public decimal? qBCMonoRet { get; set; }
        [XmlElement("qBCMonoRet")] public string qBCMonoRetXml { get => XmlDec.Format(qBCMonoRet, XmlDec.D2a4); set => qBCMonoRet = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? adRemICMSRet { get; set; }
        [XmlElement("adRemICMSRet")] public string adRemICMSRetXml { get => XmlDec.Format(adRemICMSRet, XmlDec.D2a4); set => adRemICMSRet = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? vICMSMonoRet { get; set; }
        [XmlElement("vICMSMonoRet")] public string vICMSMonoRetXml { get => XmlDec.Format(vICMSMonoRet, XmlDec.D2); set => vICMSMonoRet = XmlDec.Parse(value); }
        public override string GetCST() => CstIcmsFormat.Get(CST);
        /// <summary>
        /// These overrides expose the fields through ICMSBasico. GetqBCMonoRet on an ICMS61 returns
        /// qBCMonoRet, or null if the XML had no qBCMonoRet element.
        /// </summary>
        public override decimal? GetqBCMonoRet() => qBCMonoRet;
        public override decimal? GetvICMSMonoRet() => vICMSMonoRet;
    }
    /// <summary>
    /// CST 70: com redução de base de cálculo e cobrança por ST.
    /// </summary>
    public class ICMS70 : ICMSBasico
    {
        /// <summary>
        /// Combines the ICMS20 layout (pRedBC before vBC) with the ICMS10 ST block. Base, rate and
        /// value of both the own operation and ST are non-nullable.
        /// </summary>
        [XmlElement("CST")] public CstIcms CST { get; set; }
        [XmlElement("modBC")] public DeterminacaoBaseIcms modBC { get; set; }
        [XmlIgnore] public decimal pRedBC { get; set; }
        [XmlElement("pRedBC")] public string pRedBCXml { get => XmlDec.Format(pRedBC, XmlDec.D2a4); set => pRedBC = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vBC { get; set; }
        [XmlElement("vBC")] public string vBCXml { get => XmlDec.Format(vBC, XmlDec.D2); set => vBC = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal pICMS { get; set; }
        [XmlElement("pICMS")] public string pICMSXml { get => XmlDec.Format(pICMS, XmlDec.D2a4); set => pICMS = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vICMS { get; set; }
        [XmlElement("vICMS")] public string vICMSXml { get => XmlDec.Format(vICMS, XmlDec.D2); set => vICMS = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal? vBCFCP { get; set; }
        [XmlElement("vBCFCP")] public string vBCFCPXml { get => XmlDec.Format(vBCFCP, XmlDec.D2); set => vBCFCP = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? pFCP { get; set; }
        [XmlElement("pFCP")] public string pFCPXml { get => XmlDec.Format(pFCP, XmlDec.D2a4); set => pFCP = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? vFCP { get; set; }
        [XmlElement("vFCP")] public string vFCPXml { get => XmlDec.Format(vFCP, XmlDec.D2); set => vFCP = XmlDec.Parse(value); }
        [XmlElement("modBCST")] public DeterminacaoBaseIcmsSt modBCST { get; set; }
        [XmlIgnore] public decimal? pMVAST { get; set; }
        [XmlElement("pMVAST")] public string pMVASTXml { get => XmlDec.Format(pMVAST, XmlDec.D2a4); set => pMVAST = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? pRedBCST { get; set; }
        [XmlElement("pRedBCST")] public string pRedBCSTXml { get => XmlDec.Format(pRedBCST, XmlDec.D2a4); set => pRedBCST = XmlDec.Parse(value); }
        [XmlIgnore] public decimal vBCST { get; set; }
        [XmlElement("vBCST")] public string vBCSTXml { get => XmlDec.Format(vBCST, XmlDec.D2); set => vBCST = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal pICMSST { get; set; }
        [XmlElement("pICMSST")] public string pICMSSTXml { get => XmlDec.Format(pICMSST, XmlDec.D2a4); set => pICMSST = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vICMSST { get; set; }
        [XmlElement("vICMSST")] public string vICMSSTXml { get => XmlDec.Format(vICMSST, XmlDec.D2); set => vICMSST = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal? vBCFCPST { get; set; }
        [XmlElement("vBCFCPST")] public string vBCFCPSTXml { get => XmlDec.Format(vBCFCPST, XmlDec.D2); set => vBCFCPST = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? pFCPST { get; set; }
        [XmlElement("pFCPST")] public string pFCPSTXml { get => XmlDec.Format(pFCPST, XmlDec.D2a4); set => pFCPST = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? vFCPST { get; set; }
        [XmlElement("vFCPST")] public string vFCPSTXml { get => XmlDec.Format(vFCPST, XmlDec.D2); set => vFCPST = XmlDec.Parse(value); }
        public override string GetCST() => CstIcmsFormat.Get(CST);
    }
    /// <summary>
    /// CST 90: outras.
    /// </summary>
    public class ICMS90 : ICMSBasico
    {
        /// <summary>
        /// Most of this group is optional: pRedBC, the FCP values and the whole ST block are
        /// nullable, while modBC, vBC, pICMS and vICMS are always written.
        /// </summary>
        [XmlElement("CST")] public CstIcms CST { get; set; }
        [XmlElement("modBC")] public DeterminacaoBaseIcms modBC { get; set; }
        [XmlIgnore] public decimal vBC { get; set; }
        [XmlElement("vBC")] public string vBCXml { get => XmlDec.Format(vBC, XmlDec.D2); set => vBC = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal? pRedBC { get; set; }
        [XmlElement("pRedBC")] public string pRedBCXml { get => XmlDec.Format(pRedBC, XmlDec.D2a4); set => pRedBC = XmlDec.Parse(value); }
        [XmlIgnore] public decimal pICMS { get; set; }
        [XmlElement("pICMS")] public string pICMSXml { get => XmlDec.Format(pICMS, XmlDec.D2a4); set => pICMS = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vICMS { get; set; }
        [XmlElement("vICMS")] public string vICMSXml { get => XmlDec.Format(vICMS, XmlDec.D2); set => vICMS = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal? vBCFCP { get; set; }
        [XmlElement("vBCFCP")] public string vBCFCPXml { get => XmlDec.Format(vBCFCP, XmlDec.D2); set => vBCFCP = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? pFCP { get; set; }
        [XmlElement("pFCP")] public string pFCPXml { get => XmlDec.Format(pFCP, XmlDec.D2a4); set => pFCP = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? vFCP { get; set; }
        [XmlElement("vFCP")] public string vFCPXml { get => XmlDec.Format(vFCP, XmlDec.D2); set => vFCP = XmlDec.Parse(value); }
        /// <summary>
        /// modBCST is a nullable enum paired with ShouldSerializemodBCST. The ST mode is written
        /// only when set, instead of defaulting to the enum's zero member as in ICMS10.
        /// </summary>
        [XmlElement("modBCST")] public DeterminacaoBaseIcmsSt? modBCST { get; set; }
        public bool ShouldSerializemodBCST() => modBCST.HasValue;
        [XmlIgnore] public decimal? pMVAST { get; set; }
        [XmlElement("pMVAST")] public string pMVASTXml { get => XmlDec.Format(pMVAST, XmlDec.D2a4); set => pMVAST = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? pRedBCST { get; set; }
        [XmlElement("pRedBCST")] public string pRedBCSTXml { get => XmlDec.Format(pRedBCST, XmlDec.D2a4); set => pRedBCST = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? vBCST { get; set; }
        [XmlElement("vBCST")] public string vBCSTXml { get => XmlDec.Format(vBCST, XmlDec.D2); set => vBCST = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? pICMSST { get; set; }
        [XmlElement("pICMSST")] public string pICMSSTXml { get => XmlDec.Format(pICMSST, XmlDec.D2a4); set => pICMSST = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? vICMSST { get; set; }
        [XmlElement("vICMSST")] public string vICMSSTXml { get => XmlDec.Format(vICMSST, XmlDec.D2); set => vICMSST = XmlDec.Parse(value); }
        public override string GetCST() => CstIcmsFormat.Get(CST);
    }
    /// <summary>
    /// Repasse do ICMS ST retido anteriormente (CST 41 e 60).
    /// </summary>
    public class ICMSST : ICMSBasico
    {
        /// <summary>
        /// All four retained and destination values are non-nullable, so they are always written,
        /// as 0 when unset.
        /// </summary>
        [XmlElement("CST")] public CstIcms CST { get; set; }
        [XmlIgnore] public decimal vBCSTRet { get; set; }
        [XmlElement("vBCSTRet")] public string vBCSTRetXml { get => XmlDec.Format(vBCSTRet, XmlDec.D2); set => vBCSTRet = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vICMSSTRet { get; set; }
        [XmlElement("vICMSSTRet")] public string vICMSSTRetXml { get => XmlDec.Format(vICMSSTRet, XmlDec.D2); set => vICMSSTRet = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vBCSTDest { get; set; }
        [XmlElement("vBCSTDest")] public string vBCSTDestXml { get => XmlDec.Format(vBCSTDest, XmlDec.D2); set => vBCSTDest = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vICMSSTDest { get; set; }
        [XmlElement("vICMSSTDest")] public string vICMSSTDestXml { get => XmlDec.Format(vICMSSTDest, XmlDec.D2); set => vICMSSTDest = XmlDec.Parse(value) ?? 0; }
        public override string GetCST() => CstIcmsFormat.Get(CST);
    }
    /// <summary>
    /// Simples Nacional CSOSN 101.
    /// </summary>
    public class ICMSSN101 : ICMSBasico
    {
        /// <summary>
        /// pCredSN and vCredICMSSN are non-nullable in this group but nullable in ICMSSN201.
        /// </summary>
        [XmlElement("CSOSN")] public CsosnIcms CSOSN { get; set; }
        [XmlIgnore] public decimal pCredSN { get; set; }
        [XmlElement("pCredSN")] public string pCredSNXml { get => XmlDec.Format(pCredSN, XmlDec.D2a4); set => pCredSN = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vCredICMSSN { get; set; }
        [XmlElement("vCredICMSSN")] public string vCredICMSSNXml { get => XmlDec.Format(vCredICMSSN, XmlDec.D2); set => vCredICMSSN = XmlDec.Parse(value) ?? 0; }
        /// <summary>
        /// GetCST writes the underlying number of the CSOSN member in decimal with no padding: a
        /// member whose value is 101 yields "101".
        /// </summary>
        public override string GetCST() => ((int)CSOSN).ToString();
    }
    /// <summary>
    /// Simples Nacional CSOSN 102, 103, 300 e 400.
    /// </summary>
    public class ICMSSN102 : ICMSBasico
    {
        /// <summary>
        /// One class covers several CSOSN values; the CSOSN member that is set decides which number
        /// GetCST returns and which text is written.
        /// </summary>
        [XmlElement("CSOSN")] public CsosnIcms CSOSN { get; set; }
        public override string GetCST() => ((int)CSOSN).ToString();
    }
    /// <summary>
    /// Simples Nacional CSOSN 201.
    /// </summary>
    public class ICMSSN201 : ICMSBasico
    {
        /// <summary>
        /// The ST base, rate and value are always written here. The credit pair at the end is
        /// optional and stays null when missing.
        /// </summary>
        [XmlElement("CSOSN")] public CsosnIcms CSOSN { get; set; }
        [XmlElement("modBCST")] public DeterminacaoBaseIcmsSt modBCST { get; set; }
        [XmlIgnore] public decimal? pMVAST { get; set; }
        [XmlElement("pMVAST")] public string pMVASTXml { get => XmlDec.Format(pMVAST, XmlDec.D2a4); set => pMVAST = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? pRedBCST { get; set; }
        [XmlElement("pRedBCST")] public string pRedBCSTXml { get => XmlDec.Format(pRedBCST, XmlDec.D2a4); set => pRedBCST = XmlDec.Parse(value); }
        [XmlIgnore] public decimal vBCST { get; set; }
        [XmlElement("vBCST")] public string vBCSTXml { get => XmlDec.Format(vBCST, XmlDec.D2); set => vBCST = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal pICMSST { get; set; }
        [XmlElement("pICMSST")] public string pICMSSTXml { get => XmlDec.Format(pICMSST, XmlDec.D2a4); set => pICMSST = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vICMSST { get; set; }
        [XmlElement("vICMSST")] public string vICMSSTXml { get => XmlDec.Format(vICMSST, XmlDec.D2); set => vICMSST = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal? pCredSN { get; set; }
        [XmlElement("pCredSN")] public string pCredSNXml { get => XmlDec.Format(pCredSN, XmlDec.D2a4); set => pCredSN = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? vCredICMSSN { get; set; }
        [XmlElement("vCredICMSSN")] public string vCredICMSSNXml { get => XmlDec.Format(vCredICMSSN, XmlDec.D2); set => vCredICMSSN = XmlDec.Parse(value); }
        public override string GetCST() => ((int)CSOSN).ToString();
    }
    /// <summary>
    /// Simples Nacional CSOSN 202 e 203.
    /// </summary>
    public class ICMSSN202 : ICMSBasico
    {
        /// <summary>
        /// Same ST block as ICMSSN201 but with no credit fields.
        /// </summary>
        [XmlElement("CSOSN")] public CsosnIcms CSOSN { get; set; }
        [XmlElement("modBCST")] public DeterminacaoBaseIcmsSt modBCST { get; set; }
        [XmlIgnore] public decimal? pMVAST { get; set; }
        [XmlElement("pMVAST")] public string pMVASTXml { get => XmlDec.Format(pMVAST, XmlDec.D2a4); set => pMVAST = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? pRedBCST { get; set; }
        [XmlElement("pRedBCST")] public string pRedBCSTXml { get => XmlDec.Format(pRedBCST, XmlDec.D2a4); set => pRedBCST = XmlDec.Parse(value); }
        [XmlIgnore] public decimal vBCST { get; set; }
        [XmlElement("vBCST")] public string vBCSTXml { get => XmlDec.Format(vBCST, XmlDec.D2); set => vBCST = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal pICMSST { get; set; }
        [XmlElement("pICMSST")] public string pICMSSTXml { get => XmlDec.Format(pICMSST, XmlDec.D2a4); set => pICMSST = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vICMSST { get; set; }
        [XmlElement("vICMSST")] public string vICMSSTXml { get => XmlDec.Format(vICMSST, XmlDec.D2); set => vICMSST = XmlDec.Parse(value) ?? 0; }
        public override string GetCST() => ((int)CSOSN).ToString();
    }
    /// <summary>
    /// Simples Nacional CSOSN 500.
    /// </summary>
    public class ICMSSN500 : ICMSBasico
    {
        /// <summary>
        /// Only orig and CSOSN are written for this group.
        /// </summary>
        [XmlElement("CSOSN")] public CsosnIcms CSOSN { get; set; }
        public override string GetCST() => ((int)CSOSN).ToString();
    }
    /// <summary>
    /// Simples Nacional CSOSN 900.
    /// </summary>
    public class ICMSSN900 : ICMSBasico
    {
        /// <summary>
        /// Every value after CSOSN is nullable. modBC and modBCST are skipped through their
        /// ShouldSerialize methods when unset, and the decimals stay null when their elements are
        /// missing.
        /// </summary>
        [XmlElement("CSOSN")] public CsosnIcms CSOSN { get; set; }
        [XmlElement("modBC")] public DeterminacaoBaseIcms? modBC { get; set; }
        public bool ShouldSerializemodBC() => modBC.HasValue;
        [XmlIgnore] public decimal? vBC { get; set; }
        [XmlElement("vBC")] public string vBCXml { get => XmlDec.Format(vBC, XmlDec.D2); set => vBC = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? pRedBC { get; set; }
        [XmlElement("pRedBC")] public string pRedBCXml { get => XmlDec.Format(pRedBC, XmlDec.D2a4); set => pRedBC = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? pICMS { get; set; }
        [XmlElement("pICMS")] public string pICMSXml { get => XmlDec.Format(pICMS, XmlDec.D2a4); set => pICMS = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? vICMS { get; set; }
        [XmlElement("vICMS")] public string vICMSXml { get => XmlDec.Format(vICMS, XmlDec.D2); set => vICMS = XmlDec.Parse(value); }
        [XmlElement("modBCST")] public DeterminacaoBaseIcmsSt? modBCST { get; set; }
        public bool ShouldSerializemodBCST() => modBCST.HasValue;
        [XmlIgnore] public decimal? pMVAST { get; set; }
        [XmlElement("pMVAST")] public string pMVASTXml { get => XmlDec.Format(pMVAST, XmlDec.D2a4); set => pMVAST = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? pRedBCST { get; set; }
        [XmlElement("pRedBCST")] public string pRedBCSTXml { get => XmlDec.Format(pRedBCST, XmlDec.D2a4); set => pRedBCST = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? vBCST { get; set; }
        [XmlElement("vBCST")] public string vBCSTXml { get => XmlDec.Format(vBCST, XmlDec.D2); set => vBCST = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? pICMSST { get; set; }
        [XmlElement("pICMSST")] public string pICMSSTXml { get => XmlDec.Format(pICMSST, XmlDec.D2a4); set => pICMSST = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? vICMSST { get; set; }
        [XmlElement("vICMSST")] public string vICMSSTXml { get => XmlDec.Format(vICMSST, XmlDec.D2); set => vICMSST = XmlDec.Parse(value); }
        public override string GetCST() => ((int)CSOSN).ToString();
    }
    /// <summary>
    /// ICMS para a UF de destino (operação interestadual a consumidor final).
    /// </summary>
    public class ICMSUFDest
    {
        /// <summary>
        /// Only vBCFCPUFDest is optional. Every other base, rate and value here is non-nullable and
        /// is written as 0 when unset.
        /// </summary>
        [XmlIgnore] public decimal vBCUFDest { get; set; }
        [XmlElement("vBCUFDest")] public string vBCUFDestXml { get => XmlDec.Format(vBCUFDest, XmlDec.D2); set => vBCUFDest = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal? vBCFCPUFDest { get; set; }
        [XmlElement("vBCFCPUFDest")] public string vBCFCPUFDestXml { get => XmlDec.Format(vBCFCPUFDest, XmlDec.D2); set => vBCFCPUFDest = XmlDec.Parse(value); }
        [XmlIgnore] public decimal pFCPUFDest { get; set; }
        [XmlElement("pFCPUFDest")] public string pFCPUFDestXml { get => XmlDec.Format(pFCPUFDest, XmlDec.D2a4); set => pFCPUFDest = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal pICMSUFDest { get; set; }
        [XmlElement("pICMSUFDest")] public string pICMSUFDestXml { get => XmlDec.Format(pICMSUFDest, XmlDec.D2a4); set => pICMSUFDest = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal pICMSInter { get; set; }
        [XmlElement("pICMSInter")] public string pICMSInterXml { get => XmlDec.Format(pICMSInter, XmlDec.D2); set => pICMSInter = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal pICMSInterPart { get; set; }
        [XmlElement("pICMSInterPart")] public string pICMSInterPartXml { get => XmlDec.Format(pICMSInterPart, XmlDec.D2a4); set => pICMSInterPart = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vFCPUFDest { get; set; }
        [XmlElement("vFCPUFDest")] public string vFCPUFDestXml { get => XmlDec.Format(vFCPUFDest, XmlDec.D2); set => vFCPUFDest = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vICMSUFDest { get; set; }
        [XmlElement("vICMSUFDest")] public string vICMSUFDestXml { get => XmlDec.Format(vICMSUFDest, XmlDec.D2); set => vICMSUFDest = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vICMSUFRemet { get; set; }
        [XmlElement("vICMSUFRemet")] public string vICMSUFRemetXml { get => XmlDec.Format(vICMSUFRemet, XmlDec.D2); set => vICMSUFRemet = XmlDec.Parse(value) ?? 0; }
    }
}

namespace Veltatec.NFe.Model.InfNFe.Detalhe.Tributacao.Federal
{
    /// <summary>
    /// Imposto sobre Produtos Industrializados.
    /// </summary>
    public class IPI
    {
        /// <summary>
        /// The choice of IPITrib or IPINT comes after CNPJProd, cSelo, qSelo and cEnq. qSelo and
        /// cEnq are numbers, so they are always written, as 0 when unset.
        /// </summary>
        [XmlElement("CNPJProd")] public string CNPJProd { get; set; }
        [XmlElement("cSelo")] public string cSelo { get; set; }
        [XmlElement("qSelo")] public long qSelo { get; set; }
        [XmlElement("cEnq")] public int cEnq { get; set; }
        /// <summary>
        /// An IPITrib value is written as an IPITrib element and an IPINT as IPINT. Reading builds
        /// the class named by the element.
        /// </summary>
        [XmlElement("IPITrib", typeof(IPITrib))] [XmlElement("IPINT", typeof(IPINT))] public IPIBasico TipoIPI { get; set; }
    }
    /// <summary>
    /// Grupo de tributação do IPI (choice de IPI).
    /// </summary>
    public abstract class IPIBasico
    {
    }
    /// <summary>
    /// IPI tributado.
    /// </summary>
    public class IPITrib : IPIBasico
    {
        /// <summary>
        /// vBC and pIPI are optional, but vIPI is non-nullable, so it is always written, as 0 when
        /// unset.
        /// </summary>
        [XmlElement("CST")] public CSTIPI CST { get; set; }
        [XmlIgnore] public decimal? vBC { get; set; }
        [XmlElement("vBC")] public string vBCXml { get => XmlDec.Format(vBC, XmlDec.D2); set => vBC = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? pIPI { get; set; }
        [XmlElement("pIPI")] public string pIPIXml { get => XmlDec.Format(pIPI, XmlDec.D2a4); set => pIPI = XmlDec.Parse(value); }
        [XmlIgnore] public decimal vIPI { get; set; }
        [XmlElement("vIPI")] public string vIPIXml { get => XmlDec.Format(vIPI, XmlDec.D2); set => vIPI = XmlDec.Parse(value) ?? 0; }
    }
    /// <summary>
    /// IPI não tributado.
    /// </summary>
    public class IPINT : IPIBasico
    {
        /// <summary>
        /// Only CST is written for a non-taxed IPI.
        /// </summary>
        [XmlElement("CST")] public CSTIPI CST { get; set; }
    }
    /// <summary>
    /// Imposto de Importação.
    /// </summary>
    public class II
    {
        /// <summary>
        /// All four import values are non-nullable, so an II group always writes vBC, vDespAdu, vII
        /// and vIOF, with 0 for any unset.
        /// </summary>
        [XmlIgnore] public decimal vBC { get; set; }
        [XmlElement("vBC")] public string vBCXml { get => XmlDec.Format(vBC, XmlDec.D2); set => vBC = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vDespAdu { get; set; }
        [XmlElement("vDespAdu")] public string vDespAduXml { get => XmlDec.Format(vDespAdu, XmlDec.D2); set => vDespAdu = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vII { get; set; }
        [XmlElement("vII")] public string vIIXml { get => XmlDec.Format(vII, XmlDec.D2); set => vII = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vIOF { get; set; }
        [XmlElement("vIOF")] public string vIOFXml { get => XmlDec.Format(vIOF, XmlDec.D2); set => vIOF = XmlDec.Parse(value) ?? 0; }
    }
    /// <summary>
    /// PIS.
    /// </summary>
    public class PIS
    {
        /// <summary>
        /// Like ICMS, the element name PISAliq, PISNT or PISOutr follows the runtime type of
        /// TipoPIS, and reading builds the class named by the element.
        /// </summary>
        [XmlElement("PISAliq", typeof(PISAliq))] [XmlElement("PISNT", typeof(PISNT))] [XmlElement("PISOutr", typeof(PISOutr))] public PISBasico TipoPIS { get; set; }
    }
    /// <summary>
    /// Grupo de tributação do PIS (choice de PIS).
    /// </summary>
    public abstract class PISBasico
    {
    }
    /// <summary>
    /// PIS tributado pela alíquota.
    /// </summary>
    public class PISAliq : PISBasico
    {
        /// <summary>
        /// Base, rate and value are all non-nullable: written as 0 when unset, and read back as 0
        /// when parsing yields null.
        /// </summary>
        [XmlElement("CST")] public CSTPIS CST { get; set; }
        [XmlIgnore] public decimal vBC { get; set; }
        [XmlElement("vBC")] public string vBCXml { get => XmlDec.Format(vBC, XmlDec.D2); set => vBC = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal pPIS { get; set; }
        [XmlElement("pPIS")] public string pPISXml { get => XmlDec.Format(pPIS, XmlDec.D2a4); set => pPIS = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vPIS { get; set; }
        [XmlElement("vPIS")] public string vPISXml { get => XmlDec.Format(vPIS, XmlDec.D2); set => vPIS = XmlDec.Parse(value) ?? 0; }
    }
    /// <summary>
    /// PIS não tributado.
    /// </summary>
    public class PISNT : PISBasico
    {
        [XmlElement("CST")] public CSTPIS CST { get; set; }
    }
    /// <summary>
    /// PIS outras operações.
    /// </summary>
    public class PISOutr : PISBasico
    {
        /// <summary>
        /// Same fields as PISAliq, all non-nullable, so both groups write the same children and
        /// differ only in the wrapper element name.
        /// </summary>
        [XmlElement("CST")] public CSTPIS CST { get; set; }
        [XmlIgnore] public decimal vBC { get; set; }
        [XmlElement("vBC")] public string vBCXml { get => XmlDec.Format(vBC, XmlDec.D2); set => vBC = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal pPIS { get; set; }
        [XmlElement("pPIS")] public string pPISXml { get => XmlDec.Format(pPIS, XmlDec.D2a4); set => pPIS = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vPIS { get; set; }
        [XmlElement("vPIS")] public string vPISXml { get => XmlDec.Format(vPIS, XmlDec.D2); set => vPIS = XmlDec.Parse(value) ?? 0; }
    }
    /// <summary>
    /// COFINS.
    /// </summary>
    public class COFINS
    {
        /// <summary>
        /// The element name COFINSAliq, COFINSNT or COFINSOutr follows the runtime type of
        /// TipoCOFINS, the same way as for PIS.
        /// </summary>
        [XmlElement("COFINSAliq", typeof(COFINSAliq))] [XmlElement("COFINSNT", typeof(COFINSNT))] [XmlElement("COFINSOutr", typeof(COFINSOutr))] public COFINSBasico TipoCOFINS { get; set; }
    }
    /// <summary>
    /// Grupo de tributação do COFINS (choice de COFINS).
    /// </summary>
    public abstract class COFINSBasico
    {
    }
    /// <summary>
    /// COFINS tributado pela alíquota.
    /// </summary>
    public class COFINSAliq : COFINSBasico
    {
        /// <summary>
        /// Base, rate and value are always written, with D2 for amounts and D2a4 for the rate.
        /// </summary>
        [XmlElement("CST")] public CSTCOFINS CST { get; set; }
        [XmlIgnore] public decimal vBC { get; set; }
        [XmlElement("vBC")] public string vBCXml { get => XmlDec.Format(vBC, XmlDec.D2); set => vBC = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal pCOFINS { get; set; }
        [XmlElement("pCOFINS")] public string pCOFINSXml { get => XmlDec.Format(pCOFINS, XmlDec.D2a4); set => pCOFINS = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vCOFINS { get; set; }
        [XmlElement("vCOFINS")] public string vCOFINSXml { get => XmlDec.Format(vCOFINS, XmlDec.D2); set => vCOFINS = XmlDec.Parse(value) ?? 0; }
    }
    /// <summary>
    /// COFINS não tributado.
    /// </summary>
    public class COFINSNT : COFINSBasico
    {
        [XmlElement("CST")] public CSTCOFINS CST { get; set; }
    }
    /// <summary>
    /// COFINS outras operações.
    /// </summary>
    public class COFINSOutr : COFINSBasico
    {
        /// <summary>
        /// Same fields as COFINSAliq, all non-nullable; only the wrapper element name differs.
        /// </summary>
        [XmlElement("CST")] public CSTCOFINS CST { get; set; }
        [XmlIgnore] public decimal vBC { get; set; }
        [XmlElement("vBC")] public string vBCXml { get => XmlDec.Format(vBC, XmlDec.D2); set => vBC = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal pCOFINS { get; set; }
        [XmlElement("pCOFINS")] public string pCOFINSXml { get => XmlDec.Format(pCOFINS, XmlDec.D2a4); set => pCOFINS = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vCOFINS { get; set; }
        [XmlElement("vCOFINS")] public string vCOFINSXml { get => XmlDec.Format(vCOFINS, XmlDec.D2); set => vCOFINS = XmlDec.Parse(value) ?? 0; }
    }
}

namespace Veltatec.NFe.Model.InfNFe.Detalhe.Tributacao.Compartilhado
{
    /// <summary>
    /// IBS e CBS (reforma tributária).
    /// </summary>
    public class IBSCBS
    {
        /// <summary>
        /// CST and cClassTrib come first. gIBSCBS, gIBSCBSMono and gCredPresOper are each written
        /// only when not null, so an item can carry any combination of them.
        /// </summary>
        [XmlElement("CST")] public CST CST { get; set; }
        [XmlElement("cClassTrib")] public string cClassTrib { get; set; }
        [XmlElement("gIBSCBS")] public gIBSCBS gIBSCBS { get; set; }
        [XmlElement("gIBSCBSMono")] public gIBSCBSMono gIBSCBSMono { get; set; }
        [XmlElement("gCredPresOper")] public gCredPresOper gCredPresOper { get; set; }
    }
}

namespace Veltatec.NFe.Model.InfNFe.Detalhe.Tributacao.Compartilhado.Tipos
{
    /// <summary>
    /// Redução de alíquota.
    /// </summary>
    public class gRed
    {
        /// <summary>
        /// Both rates are non-nullable and use D2a4. The same gRed type is used inside gIBSUF,
        /// gIBSMun and gCBS.
        /// </summary>
        [XmlIgnore] public decimal pRedAliq { get; set; }
        [XmlElement("pRedAliq")] public string pRedAliqXml { get => XmlDec.Format(pRedAliq, XmlDec.D2a4); set => pRedAliq = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal pAliqEfet { get; set; }
        [XmlElement("pAliqEfet")] public string pAliqEfetXml { get => XmlDec.Format(pAliqEfet, XmlDec.D2a4); set => pAliqEfet = XmlDec.Parse(value) ?? 0; }
    }
    /// <summary>
    /// Diferimento.
    /// </summary>
    public class gDif
    {
        /// <summary>
        /// pDif uses D2a4 and vDif uses D2; both are always written when a gDif is present.
        /// </summary>
        [XmlIgnore] public decimal pDif { get; set; }
        [XmlElement("pDif")] public string pDifXml { get => XmlDec.Format(pDif, XmlDec.D2a4); set => pDif = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vDif { get; set; }
        [XmlElement("vDif")] public string vDifXml { get => XmlDec.Format(vDif, XmlDec.D2); set => vDif = XmlDec.Parse(value) ?? 0; }
    }
    /// <summary>
    /// Devolução de tributo.
    /// </summary>
    public class gDevTrib
    {
        /// <summary>
        /// vDevTrib is non-nullable, so a gDevTrib group always writes its value, as 0 when unset.
        /// </summary>
        [XmlIgnore] public decimal vDevTrib { get; set; }
        [XmlElement("vDevTrib")] public string vDevTribXml { get => XmlDec.Format(vDevTrib, XmlDec.D2); set => vDevTrib = XmlDec.Parse(value) ?? 0; }
    }
    /// <summary>
    /// Monofasia padrão.
    /// </summary>
    public class gMonoPadrao
    {
        /// <summary>
        /// The quantity and ad rem rates use D2a4, while the resulting IBS and CBS values use D2.
        /// All five are always written.
        /// </summary>
        [XmlIgnore] public decimal qBCMono { get; set; }
        [XmlElement("qBCMono")] public string qBCMonoXml { get => XmlDec.Format(qBCMono, XmlDec.D2a4); set => qBCMono = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal adRemIBS { get; set; }
        [XmlElement("adRemIBS")] public string adRemIBSXml { get => XmlDec.Format(adRemIBS, XmlDec.D2a4); set => adRemIBS = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal adRemCBS { get; set; }
        [XmlElement("adRemCBS")] public string adRemCBSXml { get => XmlDec.Format(adRemCBS, XmlDec.D2a4); set => adRemCBS = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vIBSMono { get; set; }
        [XmlElement("vIBSMono")] public string vIBSMonoXml { get => XmlDec.Format(vIBSMono, XmlDec.D2); set => vIBSMono = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vCBSMono { get; set; }
        [XmlElement("vCBSMono")] public string vCBSMonoXml { get => XmlDec.Format(vCBSMono, XmlDec.D2); set => vCBSMono = XmlDec.Parse(value) ?? 0; }
    }
    /// <summary>
    /// Monofasia sujeita a retenção.
    /// </summary>
    public class gMonoReten
    {
        /// <summary>
        /// Unlike gMonoPadrao, the IBS rate and value come before the CBS pair here, and the
        /// serializer keeps this declaration order.
        /// </summary>
        [XmlIgnore] public decimal qBCMonoReten { get; set; }
        [XmlElement("qBCMonoReten")] public string qBCMonoRetenXml { get => XmlDec.Format(qBCMonoReten, XmlDec.D2a4); set => qBCMonoReten = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal adRemIBSReten { get; set; }
        [XmlElement("adRemIBSReten")] public string adRemIBSRetenXml { get => XmlDec.Format(adRemIBSReten, XmlDec.D2a4); set => adRemIBSReten = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vIBSMonoReten { get; set; }
        [XmlElement("vIBSMonoReten")] public string vIBSMonoRetenXml { get => XmlDec.Format(vIBSMonoReten, XmlDec.D2); set => vIBSMonoReten = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal adRemCBSReten { get; set; }
        [XmlElement("adRemCBSReten")] public string adRemCBSRetenXml { get => XmlDec.Format(adRemCBSReten, XmlDec.D2a4); set => adRemCBSReten = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vCBSMonoReten { get; set; }
        [XmlElement("vCBSMonoReten")] public string vCBSMonoRetenXml { get => XmlDec.Format(vCBSMonoReten, XmlDec.D2); set => vCBSMonoReten = XmlDec.Parse(value) ?? 0; }
    }
    /// <summary>
    /// Monofasia retida anteriormente.
    /// </summary>
    public class gMonoRet
    {
        /// <summary>
        /// Same interleaved order as gMonoReten: IBS rate and value, then CBS rate and value, all
        /// non-nullable.
        /// </summary>
        [XmlIgnore] public decimal qBCMonoRet { get; set; }
        [XmlElement("qBCMonoRet")] public string qBCMonoRetXml { get => XmlDec.Format(qBCMonoRet, XmlDec.D2a4); set => qBCMonoRet = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal adRemIBSRet { get; set; }
        [XmlElement("adRemIBSRet")] public string adRemIBSRetXml { get => XmlDec.Format(adRemIBSRet, XmlDec.D2a4); set => adRemIBSRet = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vIBSMonoRet { get; set; }
        [XmlElement("vIBSMonoRet")] public string vIBSMonoRetXml { get => XmlDec.Format(vIBSMonoRet, XmlDec.D2); set => vIBSMonoRet = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal adRemCBSRet { get; set; }
        [XmlElement("adRemCBSRet")] public string adRemCBSRetXml { get => XmlDec.Format(adRemCBSRet, XmlDec.D2a4); set => adRemCBSRet = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vCBSMonoRet { get; set; }
        [XmlElement("vCBSMonoRet")] public string vCBSMonoRetXml { get => XmlDec.Format(vCBSMonoRet, XmlDec.D2); set => vCBSMonoRet = XmlDec.Parse(value) ?? 0; }
    }
}

namespace Veltatec.NFe.Model.InfNFe.Detalhe.Tributacao.Compartilhado.InformacoesIbsCbs
{
    /// <summary>
    /// Grupo de informações do IBS e da CBS.
    /// </summary>
    public class gIBSCBS
    {
        /// <summary>
        /// vBC comes first, then the state and municipal IBS groups, the IBS total vIBS, and gCBS
        /// last. The nested types are named with a namespace prefix because their classes live in
        /// deeper namespaces.
        /// </summary>
        [XmlIgnore] public decimal vBC { get; set; }
        [XmlElement("vBC")] public string vBCXml { get => XmlDec.Format(vBC, XmlDec.D2); set => vBC = XmlDec.Parse(value) ?? 0; }
        [XmlElement("gIBSUF")] public InformacoesIbs.gIBSUF gIBSUF { get; set; }
        [XmlElement("gIBSMun")] public InformacoesIbs.gIBSMun gIBSMun { get; set; }
        [XmlIgnore] public decimal vIBS { get; set; }
        [XmlElement("vIBS")] public string vIBSXml { get => XmlDec.Format(vIBS, XmlDec.D2); set => vIBS = XmlDec.Parse(value) ?? 0; }
        [XmlElement("gCBS")] public InformacoesCbs.gCBS gCBS { get; set; }
    }
    /// <summary>
    /// Monofasia do IBS e da CBS.
    /// </summary>
    public class gIBSCBSMono
    {
        [XmlElement("gMonoPadrao")] public gMonoPadrao gMonoPadrao { get; set; }
        [XmlElement("gMonoReten")] public gMonoReten gMonoReten { get; set; }
        [XmlElement("gMonoRet")] public gMonoRet gMonoRet { get; set; }
        /// <summary>
        /// The two item totals are non-nullable and written after whichever monophase groups are
        /// present.
        /// </summary>
        [XmlIgnore] public decimal vTotIBSMonoItem { get; set; }
        [XmlElement("vTotIBSMonoItem")] public string vTotIBSMonoItemXml { get => XmlDec.Format(vTotIBSMonoItem, XmlDec.D2); set => vTotIBSMonoItem = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vTotCBSMonoItem { get; set; }
        [XmlElement("vTotCBSMonoItem")] public string vTotCBSMonoItemXml { get => XmlDec.Format(vTotCBSMonoItem, XmlDec.D2); set => vTotCBSMonoItem = XmlDec.Parse(value) ?? 0; }
    }
    /// <summary>
    /// Crédito presumido da operação.
    /// </summary>
    public class gCredPresOper
    {
        /// <summary>
        /// vBCCredPres and cCredPres come first, followed by the optional IBS and CBS
        /// presumed-credit groups.
        /// </summary>
        [XmlIgnore] public decimal vBCCredPres { get; set; }
        [XmlElement("vBCCredPres")] public string vBCCredPresXml { get => XmlDec.Format(vBCCredPres, XmlDec.D2); set => vBCCredPres = XmlDec.Parse(value) ?? 0; }
        [XmlElement("cCredPres")] public string cCredPres { get; set; }
        [XmlElement("gIBSCredPres")] public gIBSCredPres gIBSCredPres { get; set; }
        [XmlElement("gCBSCredPres")] public gCBSCredPres gCBSCredPres { get; set; }
    }
    /// <summary>
    /// Crédito presumido do IBS.
    /// </summary>
    public class gIBSCredPres
    {
        /// <summary>
        /// pCredPres is non-nullable, while vCredPres and vCredPresCondSus are optional and stay
        /// null when their elements are missing.
        /// </summary>
        [XmlIgnore] public decimal pCredPres { get; set; }
        [XmlElement("pCredPres")] public string pCredPresXml { get => XmlDec.Format(pCredPres, XmlDec.D2a4); set => pCredPres = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal? vCredPres { get; set; }
        [XmlElement("vCredPres")] public string vCredPresXml { get => XmlDec.Format(vCredPres, XmlDec.D2); set => vCredPres = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? vCredPresCondSus { get; set; }
        [XmlElement("vCredPresCondSus")] public string vCredPresCondSusXml { get => XmlDec.Format(vCredPresCondSus, XmlDec.D2); set => vCredPresCondSus = XmlDec.Parse(value); }
    }
    /// <summary>
    /// Crédito presumido da CBS.
    /// </summary>
    public class gCBSCredPres
    {
        /// <summary>
        /// Same layout and nullability as gIBSCredPres, but a separate type so each can change on
        /// its own.
        /// </summary>
        [XmlIgnore] public decimal pCredPres { get; set; }
        [XmlElement("pCredPres")] public string pCredPresXml { get => XmlDec.Format(pCredPres, XmlDec.D2a4); set => pCredPres = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal? vCredPres { get; set; }
        [XmlElement("vCredPres")] public string vCredPresXml { get => XmlDec.Format(vCredPres, XmlDec.D2); set => vCredPres = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? vCredPresCondSus { get; set; }
        [XmlElement("vCredPresCondSus")] public string vCredPresCondSusXml { get => XmlDec.Format(vCredPresCondSus, XmlDec.D2); set => vCredPresCondSus = XmlDec.Parse(value); }
    }
}

namespace Veltatec.NFe.Model.InfNFe.Detalhe.Tributacao.Compartilhado.InformacoesIbsCbs.InformacoesIbs
{
    /// <summary>
    /// IBS da UF.
    /// </summary>
    public class gIBSUF
    {
        /// <summary>
        /// The rate comes first, then the optional gDif, gDevTrib and gRed groups, and the value
        /// last. pIBSUF and vIBSUF are always written.
        /// </summary>
        [XmlIgnore] public decimal pIBSUF { get; set; }
        [XmlElement("pIBSUF")] public string pIBSUFXml { get => XmlDec.Format(pIBSUF, XmlDec.D2a4); set => pIBSUF = XmlDec.Parse(value) ?? 0; }
        [XmlElement("gDif")] public gDif gDif { get; set; }
        [XmlElement("gDevTrib")] public gDevTrib gDevTrib { get; set; }
        [XmlElement("gRed")] public gRed gRed { get; set; }
        [XmlIgnore] public decimal vIBSUF { get; set; }
        [XmlElement("vIBSUF")] public string vIBSUFXml { get => XmlDec.Format(vIBSUF, XmlDec.D2); set => vIBSUF = XmlDec.Parse(value) ?? 0; }
    }
    /// <summary>
    /// IBS do município.
    /// </summary>
    public class gIBSMun
    {
        /// <summary>
        /// Same shape as gIBSUF, for the municipal share.
        /// </summary>
        [XmlIgnore] public decimal pIBSMun { get; set; }
        [XmlElement("pIBSMun")] public string pIBSMunXml { get => XmlDec.Format(pIBSMun, XmlDec.D2a4); set => pIBSMun = XmlDec.Parse(value) ?? 0; }
        [XmlElement("gDif")] public gDif gDif { get; set; }
        [XmlElement("gDevTrib")] public gDevTrib gDevTrib { get; set; }
        [XmlElement("gRed")] public gRed gRed { get; set; }
        [XmlIgnore] public decimal vIBSMun { get; set; }
        [XmlElement("vIBSMun")] public string vIBSMunXml { get => XmlDec.Format(vIBSMun, XmlDec.D2); set => vIBSMun = XmlDec.Parse(value) ?? 0; }
    }
}

namespace Veltatec.NFe.Model.InfNFe.Detalhe.Tributacao.Compartilhado.InformacoesIbsCbs.InformacoesCbs
{
    /// <summary>
    /// CBS.
    /// </summary>
    public class gCBS
    {
        /// <summary>
        /// Same shape as gIBSUF and gIBSMun, holding the CBS rate and value.
        /// </summary>
        [XmlIgnore] public decimal pCBS { get; set; }
        [XmlElement("pCBS")] public string pCBSXml { get => XmlDec.Format(pCBS, XmlDec.D2a4); set => pCBS = XmlDec.Parse(value) ?? 0; }
        [XmlElement("gDif")] public gDif gDif { get; set; }
        [XmlElement("gDevTrib")] public gDevTrib gDevTrib { get; set; }
        [XmlElement("gRed")] public gRed gRed { get; set; }
        [XmlIgnore] public decimal vCBS { get; set; }
        [XmlElement("vCBS")] public string vCBSXml { get => XmlDec.Format(vCBS, XmlDec.D2); set => vCBS = XmlDec.Parse(value) ?? 0; }
    }
}

namespace Veltatec.NFe.Model.InfNFe.Total
{
    /// <summary>
    /// Valores totais da NF-e.
    /// </summary>
    public class total
    {
        /// <summary>
        /// Each totals group is written only when not null, in the order ICMSTot, ISSQNtot,
        /// retTrib, IBSCBSTot.
        /// </summary>
        [XmlElement("ICMSTot")] public ICMSTot ICMSTot { get; set; }
        [XmlElement("ISSQNtot")] public ISSQNtot ISSQNtot { get; set; }
        [XmlElement("retTrib")] public retTrib retTrib { get; set; }
        [XmlElement("IBSCBSTot")] public IBSCBSTot IBSCBSTot { get; set; }
    }
    /// <summary>
    /// Totais referentes ao ICMS.
    /// </summary>
    public class ICMSTot
    {
        /// <summary>
        /// Most ICMS totals are non-nullable and written as 0 when unset. The destination-state,
        /// monophase and vTotTrib totals are nullable and stay null when missing.
        /// </summary>
        [XmlIgnore] public decimal vBC { get; set; }
        [XmlElement("vBC")] public string vBCXml { get => XmlDec.Format(vBC, XmlDec.D2); set => vBC = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vICMS { get; set; }
        [XmlElement("vICMS")] public string vICMSXml { get => XmlDec.Format(vICMS, XmlDec.D2); set => vICMS = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vICMSDeson { get; set; }
        [XmlElement("vICMSDeson")] public string vICMSDesonXml { get => XmlDec.Format(vICMSDeson, XmlDec.D2); set => vICMSDeson = XmlDec.Parse(value) ?? 0; }
        /// <summary>
        /// The three destination-state totals are optional here, although the per-item ICMSUFDest
        /// values are non-nullable.
        /// </summary>
        [XmlIgnore] public decimal? vFCPUFDest { get; set; }
        [XmlElement("vFCPUFDest")] public string vFCPUFDestXml { get => XmlDec.Format(vFCPUFDest, XmlDec.D2); set => vFCPUFDest = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? vICMSUFDest { get; set; }
        [XmlElement("vICMSUFDest")] public string vICMSUFDestXml { get => XmlDec.Format(vICMSUFDest, XmlDec.D2); set => vICMSUFDest = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? vICMSUFRemet { get; set; }
        [XmlElement("vICMSUFRemet")] public string vICMSUFRemetXml { get => XmlDec.Format(vICMSUFRemet, XmlDec.D2); set => vICMSUFRemet = XmlDec.Parse(value); }
        [XmlIgnore] public decimal vFCP { get; set; }
        [XmlElement("vFCP")] public string vFCPXml { get => XmlDec.Format(vFCP, XmlDec.D2); set => vFCP = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vBCST { get; set; }
        [XmlElement("vBCST")] public string vBCSTXml { get => XmlDec.Format(vBCST, XmlDec.D2); set => vBCST = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vST { get; set; }
        [XmlElement("vST")] public string vSTXml { get => XmlDec.Format(vST, XmlDec.D2); set => vST = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vFCPST { get; set; }
        [XmlElement("vFCPST")] public string vFCPSTXml { get => XmlDec.Format(vFCPST, XmlDec.D2); set => vFCPST = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vFCPSTRet { get; set; }
        [XmlElement("vFCPSTRet")] public string vFCPSTRetXml { get => XmlDec.Format(vFCPSTRet, XmlDec.D2); set => vFCPSTRet = XmlDec.Parse(value) ?? 0; }
        /// <summary>
        /// The monophase quantity totals use D2, while the item-level qBCMonoRet in ICMS61 uses
        /// D2a4.
        /// </summary>
        [XmlIgnore] public decimal? qBCMono { get; set; }
        [XmlElement("qBCMono")] public string qBCMonoXml { get => XmlDec.Format(qBCMono, XmlDec.D2); set => qBCMono = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? vICMSMono { get; set; }
        [XmlElement("vICMSMono")] public string vICMSMonoXml { get => XmlDec.Format(vICMSMono, XmlDec.D2); set => vICMSMono = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? qBCMonoReten { get; set; }
        [XmlElement("qBCMonoReten")] public string qBCMonoRetenXml { get => XmlDec.Format(qBCMonoReten, XmlDec.D2); set => qBCMonoReten = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? vICMSMonoReten { get; set; }
        [XmlElement("vICMSMonoReten")] public string vICMSMonoRetenXml { get => XmlDec.Format(vICMSMonoReten, XmlDec.D2); set => vICMSMonoReten = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? qBCMonoRet { get; set; }
        [XmlElement("qBCMonoRet")] public string qBCMonoRetXml { get => XmlDec.Format(qBCMonoRet, XmlDec.D2); set => qBCMonoRet = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? vICMSMonoRet { get; set; }
        [XmlElement("vICMSMonoRet")] public string vICMSMonoRetXml { get => XmlDec.Format(vICMSMonoRet, XmlDec.D2); set => vICMSMonoRet = XmlDec.Parse(value); }
        [XmlIgnore] public decimal vProd { get; set; }
        [XmlElement("vProd")] public string vProdXml { get => XmlDec.Format(vProd, XmlDec.D2); set => vProd = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vFrete { get; set; }
        [XmlElement("vFrete")] public string vFreteXml { get => XmlDec.Format(vFrete, XmlDec.D2); set => vFrete = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vSeg { get; set; }
        [XmlElement("vSeg")] public string vSegXml { get => XmlDec.Format(vSeg, XmlDec.D2); set => vSeg = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vDesc { get; set; }
        [XmlElement("vDesc")] public string vDescXml { get => XmlDec.Format(vDesc, XmlDec.D2); set => vDesc = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vII { get; set; }
        [XmlElement("vII")] public string vIIXml { get => XmlDec.Format(vII, XmlDec.D2); set => vII = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vIPI { get; set; }
        [XmlElement("vIPI")] public string vIPIXml { get => XmlDec.Format(vIPI, XmlDec.D2); set => vIPI = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vIPIDevol { get; set; }
        [XmlElement("vIPIDevol")] public string vIPIDevolXml { get => XmlDec.Format(vIPIDevol, XmlDec.D2); set => vIPIDevol = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vPIS { get; set; }
        [XmlElement("vPIS")] public string vPISXml { get => XmlDec.Format(vPIS, XmlDec.D2); set => vPIS = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vCOFINS { get; set; }
        [XmlElement("vCOFINS")] public string vCOFINSXml { get => XmlDec.Format(vCOFINS, XmlDec.D2); set => vCOFINS = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vOutro { get; set; }
        [XmlElement("vOutro")] public string vOutroXml { get => XmlDec.Format(vOutro, XmlDec.D2); set => vOutro = XmlDec.Parse(value) ?? 0; }
        /// <summary>
        /// vNF is stored as given. Nothing in this class adds it up from the other totals, so
        /// keeping it consistent with the items is up to the caller.
        /// </summary>
        [XmlIgnore] public decimal vNF { get; set; }
        [XmlElement("vNF")] public string vNFXml { get => XmlDec.Format(vNF, XmlDec.D2); set => vNF = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal? vTotTrib { get; set; }
        [XmlElement("vTotTrib")] public string vTotTribXml { get => XmlDec.Format(vTotTrib, XmlDec.D2); set => vTotTrib = XmlDec.Parse(value); }
    }
    /// <summary>
    /// Totais referentes ao ISSQN.
    /// </summary>
    public class ISSQNtot
    {
        /// <summary>
        /// Every service total is optional. dCompet is a raw string, written exactly as assigned.
        /// </summary>
        [XmlIgnore] public decimal? vServ { get; set; }
        [XmlElement("vServ")] public string vServXml { get => XmlDec.Format(vServ, XmlDec.D2); set => vServ = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? vBC { get; set; }
        [XmlElement("vBC")] public string vBCXml { get => XmlDec.Format(vBC, XmlDec.D2); set => vBC = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? vISS { get; set; }
        [XmlElement("vISS")] public string vISSXml { get => XmlDec.Format(vISS, XmlDec.D2); set => vISS = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? vPIS { get; set; }
        [XmlElement("vPIS")] public string vPISXml { get => XmlDec.Format(vPIS, XmlDec.D2); set => vPIS = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? vCOFINS { get; set; }
        [XmlElement("vCOFINS")] public string vCOFINSXml { get => XmlDec.Format(vCOFINS, XmlDec.D2); set => vCOFINS = XmlDec.Parse(value); }
        [XmlElement("dCompet")] public string dCompet { get; set; }
    }
    /// <summary>
    /// Retenção de tributos.
    /// </summary>
    public class retTrib
    {
        /// <summary>
        /// All withholding values are optional and stay null when their elements are missing.
        /// </summary>
        [XmlIgnore] public decimal? vRetPIS { get; set; }
        [XmlElement("vRetPIS")] public string vRetPISXml { get => XmlDec.Format(vRetPIS, XmlDec.D2); set => vRetPIS = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? vRetCOFINS { get; set; }
        [XmlElement("vRetCOFINS")] public string vRetCOFINSXml { get => XmlDec.Format(vRetCOFINS, XmlDec.D2); set => vRetCOFINS = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? vRetCSLL { get; set; }
        [XmlElement("vRetCSLL")] public string vRetCSLLXml { get => XmlDec.Format(vRetCSLL, XmlDec.D2); set => vRetCSLL = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? vBCIRRF { get; set; }
        [XmlElement("vBCIRRF")] public string vBCIRRFXml { get => XmlDec.Format(vBCIRRF, XmlDec.D2); set => vBCIRRF = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? vIRRF { get; set; }
        [XmlElement("vIRRF")] public string vIRRFXml { get => XmlDec.Format(vIRRF, XmlDec.D2); set => vIRRF = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? vBCRetPrev { get; set; }
        [XmlElement("vBCRetPrev")] public string vBCRetPrevXml { get => XmlDec.Format(vBCRetPrev, XmlDec.D2); set => vBCRetPrev = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? vRetPrev { get; set; }
        [XmlElement("vRetPrev")] public string vRetPrevXml { get => XmlDec.Format(vRetPrev, XmlDec.D2); set => vRetPrev = XmlDec.Parse(value); }
    }
}

namespace Veltatec.NFe.Model.InfNFe.Total.IbsCbs
{
    /// <summary>
    /// Totais do IBS e da CBS.
    /// </summary>
    public class IBSCBSTot
    {
        /// <summary>
        /// vBCIBSCBS is always written. The IBS, CBS and monophase total groups that follow are
        /// written only when not null.
        /// </summary>
        [XmlIgnore] public decimal vBCIBSCBS { get; set; }
        [XmlElement("vBCIBSCBS")] public string vBCIBSCBSXml { get => XmlDec.Format(vBCIBSCBS, XmlDec.D2); set => vBCIBSCBS = XmlDec.Parse(value) ?? 0; }
        [XmlElement("gIBS")] public gIBS gIBS { get; set; }
        /// <summary>
        /// The element is named gCBS, but its type is gCBSTotal, not the item-level gCBS.
        /// </summary>
        [XmlElement("gCBS")] public gCBSTotal gCBS { get; set; }
        [XmlElement("gMono")] public gMono gMono { get; set; }
    }
}

namespace Veltatec.NFe.Model.InfNFe.Total.IbsCbs.Ibs
{
    /// <summary>
    /// Totais do IBS.
    /// </summary>
    public class gIBS
    {
        /// <summary>
        /// The state and municipal totals come first, then vIBS and the two presumed-credit totals,
        /// all non-nullable.
        /// </summary>
        [XmlElement("gIBSUF")] public gIBSUFTotal gIBSUF { get; set; }
        [XmlElement("gIBSMun")] public gIBSMunTotal gIBSMun { get; set; }
        [XmlIgnore] public decimal vIBS { get; set; }
        [XmlElement("vIBS")] public string vIBSXml { get => XmlDec.Format(vIBS, XmlDec.D2); set => vIBS = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vCredPres { get; set; }
        [XmlElement("vCredPres")] public string vCredPresXml { get => XmlDec.Format(vCredPres, XmlDec.D2); set => vCredPres = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vCredPresCondSus { get; set; }
        [XmlElement("vCredPresCondSus")] public string vCredPresCondSusXml { get => XmlDec.Format(vCredPresCondSus, XmlDec.D2); set => vCredPresCondSus = XmlDec.Parse(value) ?? 0; }
    }
    /// <summary>
    /// Totais do IBS da UF.
    /// </summary>
    [XmlType("gIBSUFTot")]
    public class gIBSUFTotal
    {
        /// <summary>
        /// XmlType gives this class the XML type name gIBSUFTot, separate from the item-level
        /// gIBSUF type. The element itself is still named gIBSUF by the XmlElement on the property
        /// that holds it.
        /// </summary>
        [XmlIgnore] public decimal vDif { get; set; }
        [XmlElement("vDif")] public string vDifXml { get => XmlDec.Format(vDif, XmlDec.D2); set => vDif = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vDevTrib { get; set; }
        [XmlElement("vDevTrib")] public string vDevTribXml { get => XmlDec.Format(vDevTrib, XmlDec.D2); set => vDevTrib = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vIBSUF { get; set; }
        [XmlElement("vIBSUF")] public string vIBSUFXml { get => XmlDec.Format(vIBSUF, XmlDec.D2); set => vIBSUF = XmlDec.Parse(value) ?? 0; }
    }
    /// <summary>
    /// Totais do IBS do município.
    /// </summary>
    [XmlType("gIBSMunTot")]
    public class gIBSMunTotal
    {
        /// <summary>
        /// XmlType names this type gIBSMunTot, while the element written stays gIBSMun, as set on
        /// the gIBS property.
        /// </summary>
        [XmlIgnore] public decimal vDif { get; set; }
        [XmlElement("vDif")] public string vDifXml { get => XmlDec.Format(vDif, XmlDec.D2); set => vDif = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vDevTrib { get; set; }
        [XmlElement("vDevTrib")] public string vDevTribXml { get => XmlDec.Format(vDevTrib, XmlDec.D2); set => vDevTrib = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vIBSMun { get; set; }
        [XmlElement("vIBSMun")] public string vIBSMunXml { get => XmlDec.Format(vIBSMun, XmlDec.D2); set => vIBSMun = XmlDec.Parse(value) ?? 0; }
    }
}

namespace Veltatec.NFe.Model.InfNFe.Total.IbsCbs.Cbs
{
    /// <summary>
    /// Totais da CBS.
    /// </summary>
    [XmlType("gCBSTot")]
    public class gCBSTotal
    {
        /// <summary>
        /// Written under the element name gCBS chosen by IBSCBSTot, while XmlType names the type
        /// gCBSTot. All five values are always written.
        /// </summary>
        [XmlIgnore] public decimal vDif { get; set; }
        [XmlElement("vDif")] public string vDifXml { get => XmlDec.Format(vDif, XmlDec.D2); set => vDif = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vDevTrib { get; set; }
        [XmlElement("vDevTrib")] public string vDevTribXml { get => XmlDec.Format(vDevTrib, XmlDec.D2); set => vDevTrib = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vCBS { get; set; }
        [XmlElement("vCBS")] public string vCBSXml { get => XmlDec.Format(vCBS, XmlDec.D2); set => vCBS = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vCredPres { get; set; }
        [XmlElement("vCredPres")] public string vCredPresXml { get => XmlDec.Format(vCredPres, XmlDec.D2); set => vCredPres = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vCredPresCondSus { get; set; }
        [XmlElement("vCredPresCondSus")] public string vCredPresCondSusXml { get => XmlDec.Format(vCredPresCondSus, XmlDec.D2); set => vCredPresCondSus = XmlDec.Parse(value) ?? 0; }
    }
}

namespace Veltatec.NFe.Model.InfNFe.Total.IbsCbs.Monofasica
{
    /// <summary>
    /// Totais da monofasia.
    /// </summary>
    public class gMono
    {
        /// <summary>
        /// All six monophase totals are non-nullable, so a gMono group always writes them, as 0
        /// when unset.
        /// </summary>
        [XmlIgnore] public decimal vIBSMono { get; set; }
        [XmlElement("vIBSMono")] public string vIBSMonoXml { get => XmlDec.Format(vIBSMono, XmlDec.D2); set => vIBSMono = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vCBSMono { get; set; }
        [XmlElement("vCBSMono")] public string vCBSMonoXml { get => XmlDec.Format(vCBSMono, XmlDec.D2); set => vCBSMono = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vIBSMonoReten { get; set; }
        [XmlElement("vIBSMonoReten")] public string vIBSMonoRetenXml { get => XmlDec.Format(vIBSMonoReten, XmlDec.D2); set => vIBSMonoReten = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vCBSMonoReten { get; set; }
        [XmlElement("vCBSMonoReten")] public string vCBSMonoRetenXml { get => XmlDec.Format(vCBSMonoReten, XmlDec.D2); set => vCBSMonoReten = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vIBSMonoRet { get; set; }
        [XmlElement("vIBSMonoRet")] public string vIBSMonoRetXml { get => XmlDec.Format(vIBSMonoRet, XmlDec.D2); set => vIBSMonoRet = XmlDec.Parse(value) ?? 0; }
        [XmlIgnore] public decimal vCBSMonoRet { get; set; }
        [XmlElement("vCBSMonoRet")] public string vCBSMonoRetXml { get => XmlDec.Format(vCBSMonoRet, XmlDec.D2); set => vCBSMonoRet = XmlDec.Parse(value) ?? 0; }
    }
}

namespace Veltatec.NFe.Model.InfNFe.Transporte
{
    /// <summary>
    /// Informações do transporte.
    /// </summary>
    public class transp
    {
        /// <summary>
        /// modFrete is a non-nullable enum and is always written. transporta and the vol list
        /// follow only when set.
        /// </summary>
        [XmlElement("modFrete")] public ModalidadeFrete modFrete { get; set; }
        [XmlElement("transporta")] public transporta transporta { get; set; }
        [XmlElement("vol")] public List<vol> vol { get; set; }
    }
    /// <summary>
    /// Volumes transportados.
    /// </summary>
    public class vol
    {
        /// <summary>
        /// qVol is nullable and skipped through ShouldSerializeqVol while unset. esp, marca and
        /// nVol are strings, omitted when null.
        /// </summary>
        [XmlElement("qVol")] public long? qVol { get; set; }
        public bool ShouldSerializeqVol() => qVol.HasValue;
        [XmlElement("esp")] public string esp { get; set; }
        [XmlElement("marca")] public string marca { get; set; }
        [XmlElement("nVol")] public string nVol { get; set; }
        [XmlIgnore] public decimal? pesoL { get; set; }
        /// <summary>
        /// Both weights use D3, unlike the D2 amounts elsewhere, and stay null when their elements
        /// are missing.
        /// </summary>
        [XmlElement("pesoL")] public string pesoLXml { get => XmlDec.Format(pesoL, XmlDec.D3); set => pesoL = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? pesoB { get; set; }
        [XmlElement("pesoB")] public string pesoBXml { get => XmlDec.Format(pesoB, XmlDec.D3); set => pesoB = XmlDec.Parse(value); }
    }
}

namespace Veltatec.NFe.Model.InfNFe.Cobranca
{
    /// <summary>
    /// Dados da cobrança.
    /// </summary>
    public class cobr
    {
        /// <summary>
        /// dup is an array rather than a List, but it is still written as repeated dup elements
        /// after fat, with nothing written when null.
        /// </summary>
        [XmlElement("fat")] public fat fat { get; set; }
        [XmlElement("dup")] public dup[] dup { get; set; }
    }
    /// <summary>
    /// Fatura.
    /// </summary>
    public class fat
    {
        [XmlElement("nFat")] public string nFat { get; set; }
        /// <summary>
        /// All three invoice amounts are optional and use D2.
        /// </summary>
        [XmlIgnore] public decimal? vOrig { get; set; }
        [XmlElement("vOrig")] public string vOrigXml { get => XmlDec.Format(vOrig, XmlDec.D2); set => vOrig = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? vDesc { get; set; }
        [XmlElement("vDesc")] public string vDescXml { get => XmlDec.Format(vDesc, XmlDec.D2); set => vDesc = XmlDec.Parse(value); }
        [XmlIgnore] public decimal? vLiq { get; set; }
        [XmlElement("vLiq")] public string vLiqXml { get => XmlDec.Format(vLiq, XmlDec.D2); set => vLiq = XmlDec.Parse(value); }
    }
    /// <summary>
    /// Duplicata.
    /// </summary>
    public class dup
    {
        [XmlElement("nDup")] public string nDup { get; set; }
        /// <summary>
        /// DataType date makes XmlSerializer write only the date part, as yyyy-MM-dd, dropping any
        /// time of day. Reading expects that same form.
        /// </summary>
        [XmlElement("dVenc", DataType = "date")] public System.DateTime dVenc { get; set; }
        [XmlIgnore] public decimal vDup { get; set; }
        /// <summary>
        /// vDup is non-nullable, so each duplicate always writes its amount, as 0 when unset.
        /// </summary>
        [XmlElement("vDup")] public string vDupXml { get => XmlDec.Format(vDup, XmlDec.D2); set => vDup = XmlDec.Parse(value) ?? 0; }
    }
}

namespace Veltatec.NFe.Model.InfNFe.Observacoes
{
    /// <summary>
    /// Informações adicionais.
    /// </summary>
    public class infAdic
    {
        /// <summary>
        /// infAdFisco and infCpl are strings omitted while null. obsCont repeats as sibling
        /// elements after them.
        /// </summary>
        [XmlElement("infAdFisco")] public string infAdFisco { get; set; }
        [XmlElement("infCpl")] public string infCpl { get; set; }
        [XmlElement("obsCont")] public List<obsCont> obsCont { get; set; }
    }
    /// <summary>
    /// Observação do contribuinte.
    /// </summary>
    public class obsCont
    {
        /// <summary>
        /// xCampo is written as an attribute of obsCont, while xTexto is its child element.
        /// </summary>
        [XmlAttribute("xCampo")] public string xCampo { get; set; }
        [XmlElement("xTexto")] public string xTexto { get; set; }
    }
}

namespace Veltatec.NFe.Model.InfNFe.ResponsavelTecnico
{
    /// <summary>
    /// Responsável técnico pelo sistema emissor.
    /// </summary>
    public class infRespTec
    {
        /// <summary>
        /// Contact fields are strings written as given. idCSRT is written only when it has a value,
        /// through ShouldSerializeidCSRT, and hashCSRT is omitted while null.
        /// </summary>
        [XmlElement("CNPJ")] public string CNPJ { get; set; }
        [XmlElement("xContato")] public string xContato { get; set; }
        [XmlElement("email")] public string email { get; set; }
        [XmlElement("fone")] public string fone { get; set; }
        [XmlElement("idCSRT")] public int? idCSRT { get; set; }
        public bool ShouldSerializeidCSRT() => idCSRT.HasValue;
        [XmlElement("hashCSRT")] public string hashCSRT { get; set; }
    }
}

namespace Veltatec.NFe.Model.InfNFe.Pagamento
{
    /// <summary>
    /// Informações de pagamento.
    /// </summary>
    public class pag
    {
        /// <summary>
        /// detPag starts as an empty list, so code can add payments without creating the list
        /// first. An empty list writes no detPag elements.
        /// </summary>
        [XmlElement("detPag")] public List<detPag> detPag { get; set; } = new List<detPag>();
        [XmlIgnore] public decimal? vTroco { get; set; }
        /// <summary>
        /// vTroco is optional and stays null when its element is missing.
        /// </summary>
        [XmlElement("vTroco")] public string vTrocoXml { get => XmlDec.Format(vTroco, XmlDec.D2); set => vTroco = XmlDec.Parse(value); }
    }
    /// <summary>
    /// Detalhamento do pagamento.
    /// </summary>
    public class detPag
    {
        /// <summary>
        /// indPag is nullable and skipped through ShouldSerializeindPag while unset, so it is
        /// absent rather than written as 0.
        /// </summary>
        [XmlElement("indPag")] public int? indPag { get; set; }
        public bool ShouldSerializeindPag() => indPag.HasValue;
        /// <summary>
        /// tPag is a non-nullable enum and is always written, using the text FormaPagamento defines
        /// for the member set.
        /// </summary>
        [XmlElement("tPag")] public FormaPagamento tPag { get; set; }
        [XmlElement("xPag")] public string xPag { get; set; }
        [XmlIgnore] public decimal vPag { get; set; }
        /// <summary>
        /// vPag is non-nullable, so each payment always writes its amount, as 0 when unset.
        /// </summary>
        [XmlElement("vPag")] public string vPagXml { get => XmlDec.Format(vPag, XmlDec.D2); set => vPag = XmlDec.Parse(value) ?? 0; }
        [XmlElement("card")] public card card { get; set; }
    }
    /// <summary>
    /// Grupo de cartões.
    /// </summary>
    public class card
    {
        /// <summary>
        /// tpIntegra is a non-nullable enum and is always written. CNPJ, tBand and cAut are strings
        /// omitted while null.
        /// </summary>
        [XmlElement("tpIntegra")] public TipoIntegracaoPagamento tpIntegra { get; set; }
        [XmlElement("CNPJ")] public string CNPJ { get; set; }
        [XmlElement("tBand")] public string tBand { get; set; }
        [XmlElement("cAut")] public string cAut { get; set; }
    }
}
