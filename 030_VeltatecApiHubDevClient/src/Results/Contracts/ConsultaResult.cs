/*
 * Holds the shared XML envelope: a status read from the return element and a typed result read
 * from the result element.
 */
using System.Xml.Serialization;

namespace Veltatec.Api.HubDev.Client.Results.Contracts
{
	public class ConsultaResult<T>
		: IConsultaResult<T>
	{
		[XmlElement("return")]
		public string Status { get; set; }

		[XmlElement("result")]
		public T Result { get; set; }

		public override string ToString()
			=> Status ?? base.ToString();
	}
}
