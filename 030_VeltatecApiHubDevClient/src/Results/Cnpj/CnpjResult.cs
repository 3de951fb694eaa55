/*
 * Maps the company record of a CNPJ lookup reply to properties. Each one is bound by XmlElement to
 * the reply's element name, not the property name.
 */
using System.Xml.Serialization;

namespace Veltatec.Api.HubDev.Client.Results.Cnpj
{
	public class CnpjResult
	{
		[XmlElement("numero_de_inscricao")]
		public string NumeroInscricao { get; set; }

		[XmlElement("nome")]
		public string Nome { get; set; }

		[XmlElement("fantasia")]
		public string Fantasia { get; set; }

		/// <summary>
		/// Dates are kept as the raw strings from the XML. No date parsing happens here, so callers
		/// must parse them in the reply's own format.
		/// </summary>
		[XmlElement("abertura")]
		public string DataAbertura { get; set; }

		[XmlElement("situacao")]
		public string Situacao { get; set; }

		[XmlElement("dt_situacao_cadastral")]
		public string DataSituacaoCadastral { get; set; }

		[XmlElement("logradouro")]
		public string Logradouro { get; set; }

		[XmlElement("numero")]
		public string Numero { get; set; }

		[XmlElement("complemento")]
		public string Complemento { get; set; }

		[XmlElement("bairro")]
		public string Bairro { get; set; }

		[XmlElement("cep")]
		public string Cep { get; set; }

		[XmlElement("municipio")]
		public string Municipio { get; set; }

		[XmlElement("uf")]
		public string Uf { get; set; }

		[XmlElement("email")]
		public string Email { get; set; }

		[XmlElement("telefone")]
		public string Telefone { get; set; }

		/// <summary>
		/// Shows the registration number if one is present, otherwise the default type name.
		/// </summary>
		public override string ToString()
			=> NumeroInscricao ?? base.ToString();
	}
}
