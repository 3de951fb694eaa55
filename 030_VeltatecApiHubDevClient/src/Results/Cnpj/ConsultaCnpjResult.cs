/*
 * Binds the CNPJ lookup XML, whose root element is named xml, to a company result.
 */
using System.Xml.Serialization;
using Veltatec.Api.HubDev.Client.Results.Contracts;

namespace Veltatec.Api.HubDev.Client.Results.Cnpj
{
	[XmlRoot("xml")]
	public class ConsultaCnpjResult
		: ConsultaResult<CnpjResult>
	{ }
}
