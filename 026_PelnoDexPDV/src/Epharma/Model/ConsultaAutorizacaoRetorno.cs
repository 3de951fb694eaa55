/*
 * Maps the reply to an authorization query, including the approved medicines and the patient list.
 * Only CopiaReceita is parsed into an enum; every other scalar stays as received text.
 */
using PelnoDex.PDV.Epharma.Enums;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace PelnoDex.PDV.Epharma.Model;

[XmlRoot(ElementName = "Epharma", Namespace = "http://xsd.epharma.com.br/autorizador")]
public class ConsultaAutorizacaoRetorno
{
    public string? Transacao { get; set; }
    public string? NumeroCartao { get; set; }
    public string? TipoTransacao { get; set; }
    public string? CodigoProcessamento { get; set; }
    public string? NSUPos { get; set; }
    public CopiaReceitaEnum? CopiaReceita { get; set; }
    public string? CodigoControle { get; set; }
    public string? CodigoRedePBMS { get; set; }
    public string? VersaoLayout { get; set; }
    public string? CodigoFarmacia { get; set; }
    public string? CodigoResposta { get; set; }
    public string? Mensagem { get; set; }
    public InformacaoConsultaReceita? InformacaoConsultaReceita { get; set; }
    /// <summary>
    /// Items are read from elements named "Medicamento" inside InformacoesMedicamentos, not from
    /// the default element name taken from the type.
    /// </summary>
    [XmlArrayItem(ElementName = "Medicamento")]
    public List<MedicamentoRetorno>? InformacoesMedicamentos { get; set; }
    /// <summary>
    /// With no item attribute, each entry is a "Paciente" element, so several patients can be read
    /// here, where the sale replies hold only one.
    /// </summary>
    public List<Paciente>? DadosPacientes { get; set; }
}
