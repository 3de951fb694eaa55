/*
 * Request model for the prescription consultation, serialized as an Epharma root element in the
 * autorizador namespace, adding prescription, medicine, patient and order data to the padded
 * fields inherited from Autorizador.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace PelnoDex.PDV.Epharma.Model
{
    /// <summary>
    /// Informações da receita médica a ser verificada
    /// </summary>
    [XmlRoot(ElementName = "Epharma", Namespace = "http://xsd.epharma.com.br/autorizador")]
    public class Autorizacao : Autorizador
    {
        public InformacaoConsultaReceita InformacaoConsultaReceita { get; set; }

        public List<Medicamento> InformacoesMedicamentos { get; set; }

        public DadosPacientes DadosPacientes { get; set; }

        public string NumeroPedido { get; set; }

        /// <summary>
        /// The base constructor runs first, so TipoConvenio already holds "0000" when the
        /// transaction codes below are set.
        /// </summary>
        public Autorizacao()
        {
            this.Transacao = "0100"; // 0100 – Venda comum
            this.TipoTransacao = "1"; // Consulta
        }
    }
}
