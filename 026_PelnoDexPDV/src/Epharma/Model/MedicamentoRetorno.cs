/*
 * Describes a medicine line in authorization replies. Quantity and prices are parsed from their
 * element text into int and decimal through ConverterUtils, while the codes, name, rejection
 * reason and price flag stay as the received strings.
 */
namespace PelnoDex.PDV.Epharma.Model
{
    public class MedicamentoRetorno
    {
        public string? TipoMedicamento { get; set; }
        public string? CodigoMedicamento { get; set; }
        /// <summary>
        /// Kept as text, so any leading zeros sent for the category survive, unlike in Medicamento,
        /// where this value is parsed to int.
        /// </summary>
        public string? CodigoCategoriaProduto { get; set; }
        public string? NomeMedicamento { get; set; }
        [System.Xml.Serialization.XmlIgnore]
        public int QuantidadeAprovada { get; set; }
        [System.Xml.Serialization.XmlElement(ElementName = "QuantidadeAprovada")]
        public string? ProxydQuantidadeAprovada
        {
            get => Utils.FormaterUtils.FormatInteger(QuantidadeAprovada, 2);
            // Whatever ToInteger returns for empty or non-numeric text becomes the approved
            // quantity.
            set => QuantidadeAprovada = Utils.ConverterUtils.ToInteger(value);
        }
        [System.Xml.Serialization.XmlIgnore]
        public decimal? PrecoMaximoConsumidor { get; set; }
        [System.Xml.Serialization.XmlElement(ElementName = "PrecoMaximoConsumidor")]
        public string? ProxydPrecoMaximoConsumidor
        {
            get => Utils.FormaterUtils.FormatNumber(PrecoMaximoConsumidor, 7, 2);
            set => PrecoMaximoConsumidor = Utils.ConverterUtils.ToNumber(value);
        }
        [System.Xml.Serialization.XmlIgnore]
        public decimal? PrecoFabricaUnitario { get; set; }
        [System.Xml.Serialization.XmlElement(ElementName = "PrecoFabricaUnitario")]
        public string? ProxydPrecoFabricaUnitario
        {
            get => Utils.FormaterUtils.FormatNumber(PrecoFabricaUnitario, 7, 2);
            set => PrecoFabricaUnitario = Utils.ConverterUtils.ToNumber(value);
        }
        [System.Xml.Serialization.XmlIgnore]
        public decimal? PrecoVenda { get; set; }
        [System.Xml.Serialization.XmlElement(ElementName = "PrecoVenda")]
        public string? ProxydPrecoVenda
        {
            get => Utils.FormaterUtils.FormatNumber(PrecoVenda, 7, 2);
            set => PrecoVenda = Utils.ConverterUtils.ToNumber(value);
        }
        [System.Xml.Serialization.XmlIgnore]
        public decimal? PrecoAquisicaoUnitario { get; set; }
        [System.Xml.Serialization.XmlElement(ElementName = "PrecoAquisicaoUnitario")]
        public string? ProxydPrecoAquisicaoUnitario
        {
            get => Utils.FormaterUtils.FormatNumber(PrecoAquisicaoUnitario, 7, 2);
            set => PrecoAquisicaoUnitario = Utils.ConverterUtils.ToNumber(value);
        }
        [System.Xml.Serialization.XmlIgnore]
        public decimal? ValorRepasseVarejo { get; set; }
        [System.Xml.Serialization.XmlElement(ElementName = "ValorRepasseVarejo")]
        public string? ProxydValorRepasseVarejo
        {
            get => Utils.FormaterUtils.FormatNumber(ValorRepasseVarejo, 7, 2);
            set => ValorRepasseVarejo = Utils.ConverterUtils.ToNumber(value);
        }
        public string? MotivoRejeicao { get; set; }
        public string? IndicadorUsoMenorPreco { get; set; }
    }
}
