/*
 * Binds the CPF lookup XML, whose root element is named xml, to a person result.
 */
using System.Xml.Serialization;
using Veltatec.Api.HubDev.Client.Results.Contracts;

namespace Veltatec.Api.HubDev.Client.Results.Cpf
{

	[XmlRoot("xml")]
	public class ConsultaCpfResult
		: ConsultaResult<CpfResult>
	{ }
}
