/*
 * Maps the address elements of a CEP lookup reply to string properties by their XML element names.
 */
using System.Xml.Serialization;

namespace Veltatec.Api.HubDev.Client.Results.Cep
{
	public class EnderecoResult
	{
		[XmlElement("cep")]
		public string Cep { get; set; }

		[XmlElement("logradouro")]
		public string Logradouro { get; set; }

		[XmlElement("complemento")]
		public string Complemento { get; set; }

		[XmlElement("bairro")]
		public string Bairro { get; set; }

		[XmlElement("localidade")]
		public string Localidade { get; set; }

		[XmlElement("uf")]
		public string Uf { get; set; }

		[XmlElement("ibge")]
		public string Ibge { get; set; }

		/// <summary>
		/// Shows the CEP if one is present, otherwise the default type name.
		/// </summary>
		public override string ToString()
			=> Cep ?? base.ToString();
	}
}
