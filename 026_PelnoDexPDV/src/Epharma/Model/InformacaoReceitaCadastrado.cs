/*
 * Holds prescription details for a professional. The date travels as "yyMMdd" text through a proxy
 * property, and the identifier is reformatted by FormaterUtils.FormatInteger with width 9 on every
 * assignment, including during deserialization.
 */
using System;
using System.Xml.Serialization;

namespace PelnoDex.PDV.Epharma.Model
{
    public class InformacaoReceitaCadastrado
    {
        private string? identificadorProfissional;

        [XmlIgnore]
        public DateTime? DataReceitaMedica { get; set; }

        [XmlElement(ElementName = "DataReceitaMedica")]
        public string ProxydDataReceitaMedica
        {
            get => Utils.FormaterUtils.FormatDateTime(DataReceitaMedica, "yyMMdd");
            set => DataReceitaMedica = Utils.ConverterUtils.ToTryDateTime(value, "yyMMdd");
        }

        public string? TipoIdentificadorProfissional { get; set; }

        public string? IdentificadorProfissional
        {
            get => identificadorProfissional;
            set => identificadorProfissional = Utils.FormaterUtils.FormatInteger(value, 9);
        }

        public string? UFMedico { get; set; }

        public InformacaoReceitaCadastrado() : base()
        {
            // Defaults the identifier type to "1", so it is present even when the caller sets only
            // the identifier.
            TipoIdentificadorProfissional = "1";
        }
    }
}
