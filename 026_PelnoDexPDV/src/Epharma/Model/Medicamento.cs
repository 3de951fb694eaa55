/*
 * Describes a medicine line for requests. Every numeric value is hidden from XML and exchanged
 * through a string proxy: the getters format with FormaterUtils and the setters parse with
 * ConverterUtils, so the width arguments here set the element layout.
 */
namespace PelnoDex.PDV.Epharma.Model
{
    public class Medicamento
    {
        public string? TipoMedicamento { get; set; }

        public string? CodigoMedicamento { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public int Quantidade { get; set; }

        [System.Xml.Serialization.XmlElement(ElementName = "Quantidade")]
        public string? ProxydQuantidade
        {
            get => Utils.FormaterUtils.FormatInteger(Quantidade, 2);
            set => Quantidade = Utils.ConverterUtils.ToInteger(value);
        }

        [System.Xml.Serialization.XmlIgnore]
        public decimal? ValorPrecoBase { get; set; }

        [System.Xml.Serialization.XmlElement(ElementName = "ValorPrecoBase")]
        public string? ProxydValorPrecoBase
        {
            get => Utils.FormaterUtils.FormatNumber(ValorPrecoBase, 7, 2);
            set => ValorPrecoBase = Utils.ConverterUtils.ToNumber(value);
        }

        [System.Xml.Serialization.XmlIgnore]
        public decimal? ValorMenorPreco { get; set; }

        [System.Xml.Serialization.XmlElement(ElementName = "ValorMenorPreco")]
        public string? ProxydValorMenorPreco
        {
            get => Utils.FormaterUtils.FormatNumber(ValorMenorPreco, 7, 2);
            set => ValorMenorPreco = Utils.ConverterUtils.ToNumber(value);
        }

        [System.Xml.Serialization.XmlIgnore]
        public int? CodigoTabelaPreco { get; set; }

        [System.Xml.Serialization.XmlElement(ElementName = "CodigoTabelaPreco")]
        public string? ProxydCodigoTabelaPreco
        {
            get => Utils.FormaterUtils.FormatInteger(CodigoTabelaPreco, 7);
            set => CodigoTabelaPreco = Utils.ConverterUtils.ToInteger(value);
        }

        [System.Xml.Serialization.XmlIgnore]
        public int CodigoCategoriaProduto { get; set; }

        [System.Xml.Serialization.XmlElement(ElementName = "CodigoCategoriaProduto")]
        public string? ProxydCodigoCategoriaProduto
        {
            // Uses width 8 here, while MedicamentoRetorno keeps the same element as an unformatted
            // string.
            get => Utils.FormaterUtils.FormatInteger(CodigoCategoriaProduto, 8);
            set => CodigoCategoriaProduto = Utils.ConverterUtils.ToInteger(value);
        }
    }
}
