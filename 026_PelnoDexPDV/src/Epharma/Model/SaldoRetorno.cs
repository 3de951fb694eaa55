/*
 * Maps the balance reply. The balance text is parsed to decimal and the expiry to a date, each
 * through a string proxy, while the codes and message stay as received strings.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace PelnoDex.PDV.Epharma.Model;

[XmlRoot(ElementName = "Epharma", Namespace = "http://xsd.epharma.com.br/autorizador")]
public class SaldoRetorno{
    public string? Transacao { get; set; }
    public string? CodigoProcessamento { get; set; }
    public string? NSUPos { get; set; }
    public string? CodigoControle { get; set; }
    public string? CodigoRedePBMS;
    public string? VersaoLayout;
    public string? CodigoFarmacia { get; set; }
    public string? CodigoResposta { get; set; }
    public string? Mensagem { get; set; }
    /// <summary>
    /// Holds a list of "Paciente" elements, unlike VendaRetorno, where DadosPacientes wraps a
    /// single patient.
    /// </summary>
    public List<Paciente>? DadosPacientes { get; set; }
    [XmlIgnore]
    public decimal? Saldo { get; set; }
    [XmlElement(ElementName = "Saldo")]
    public string? ProxydSaldo
    {
        get => Utils.FormaterUtils.FormatNumber(Saldo, 1, 2);
        set => Saldo = Utils.ConverterUtils.ToNumber(value);
    }
    [XmlIgnore]
    public DateTime? ValidadeSaldo { get; set; }

    [XmlElement(ElementName = "ValidadeSaldo")]
    public string? ProxydValidadeSaldo
    {
        get => Utils.FormaterUtils.FormatDateTime(ValidadeSaldo, "yyMM");
        // The "yyMM" pattern carries only year and month, so a value written back out loses any
        // day or time the DateTime held.
        set => ValidadeSaldo = Utils.ConverterUtils.ToTryDateTime(value, "yyMM");
    }

}
