/*
 * Represents an electronic invoice record. Model, series and number together identify it, and it
 * is tied to one sale. It holds the access key, emission type, XML payloads, receipt and protocol
 * numbers, cancellation data, and a status with its reason. Two computed members turn the model
 * code into a short label and build display text from the three key parts.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;

namespace PelnoDex.PDV.Domain.Entities.Operacao.NFe
{
    [Table(Name = "TbOpr_NFe", Description = "Tabela de Notas Fiscais Eletrônicas - 55 e 65")]
    public class NfeVO : PdvEntity
    {
        /// <summary>
        /// Modelo, Serie and NumeroNf are composite key parts, so a row is identified only by all
        /// three together. They are strings limited to lengths 2, 3 and 9.
        /// </summary>
        [CompositeKeyPart, Column(Name = "Modelo", Header = "Modelo NFe", IsNullable = false, Length = 2)]
        public string Modelo { get; set; }
        [CompositeKeyPart, Column(Name = "Serie", Header = "Série NFe", IsNullable = false, Length = 3)]
        public string Serie { get; set; }
        [CompositeKeyPart, Column(Name = "NumeroNF", Header = "Número NF", IsNullable = false, Length = 9)]
        public string NumeroNf { get; set; }
        [BelongsTo(Name = "cVenda", ForeignKey = "cVenda", IsNullable = false, Lazy = false)]
        public VendaVO Venda { get; set; }
        [Column(Name = "CodigoNF", Header = "Código complementar NF", IsNullable = false, Length = 8)]
        public string CodigoNf { get; set; }
        /// <summary>
        /// Nullable, so a record can exist before a 44-character key is stored.
        /// </summary>
        [Column(Name = "Chave", Header = "Chave NFe", IsNullable = true, Length = 44)]
        public string Chave { get; set; }
        [Column(Name = "TipoEmissao", Header = "Tipo Emissão", IsNullable = false, Length = 1)]
        public string TipoEmissao { get; set; }
        [Column(Name = "XmlNFe", Header = "XML NFe", IsNullable = true)]
        public string XmlNFe { get; set; }
        [Column(Name = "NumeroRecibo", Header = "Número do Recibo", IsNullable = true, Length = 15)]
        public string NumeroRecibo { get; set; }
        [Column(Name = "NumeroProtocolo", Header = "Número do Protocolo", IsNullable = true, Length = 15)]
        public string NumeroProtocolo { get; set; }
        [Column(Name = "XmlProcessoNFe", Header = "XML Processo NFe", IsNullable = true)]
        public string XmlProcessoNFe { get; set; }
        [Column(Name = "NumeroProtocoloCancelamento", Header = "Número do Protocolo Cancelamento", IsNullable = true, Length = 15)]
        public string NumeroProtocoloCancelamento { get; set; }
        [Column(Name = "XmlProcessoCancelamentoNFe", Header = "XML Processo NFe Cancelamento", IsNullable = true)]
        public string XmlProcessoCancelamentoNFe { get; set; }
        [Column(Name = "Status", Header = "Status", IsNullable = true)]
        public int? Status { get; set; }
        [Column(Name = "Motivo", Header = "Motivo", IsNullable = true, Length = 1000)]
        public string Motivo { get; set; }
        /// <summary>
        /// Only "55" yields "NFe". Null, empty or any other value, such as "65", yields "NFCe".
        /// This member has no column attribute.
        /// </summary>
        public string ModeloDescricao => string.IsNullOrEmpty(Modelo) ? "NFCe" : (Modelo == "55" ? "NFe" : "NFCe");

        public override string DefaultText
        {
            get
            {
                // All three key parts must be non-empty. Example: Modelo "65", Serie "1", NumeroNf
                // "123" gives "NFe (65) Série 1 Número 123". The prefix here is always "NFe",
                // unlike ModeloDescricao.
                if (!string.IsNullOrEmpty(Modelo) && !string.IsNullOrEmpty(Serie) && !string.IsNullOrEmpty(NumeroNf))
                {
                    return string.Format("NFe ({0}) Série {1} Número {2}", Modelo, Serie, NumeroNf);
                }
                return base.DefaultText;
            }
        }
    }
}
