/*
 * Maps a CPF lookup result to string properties. Dates and the check digit are kept as raw text,
 * as sent in the XML.
 */
using System.Xml.Serialization;

namespace Veltatec.Api.HubDev.Client.Results.Cpf
{
	public class CpfResult
	{
		[XmlElement("numero_de_cpf")]
		public string NumeroCpf { get; set; }

		[XmlElement("nome_da_pf")]
		public string Nome { get; set; }

		[XmlElement("data_nascimento")]
		public string DataNascimento { get; set; }

		[XmlElement("situacao_cadastral")]
		public string SituacaoCadastral { get; set; }

		[XmlElement("data_inscricao")]
		public string DataInscricao { get; set; }

		[XmlElement("digito_verificador")]
		public string DigitoVerificador { get; set; }

		[XmlElement("comprovante_emitido")]
		public string ComprovanteEmitido { get; set; }

		[XmlElement("comprovante_emitido_data")]
		public string DataComprovanteEmitido { get; set; }

		/// <summary>
		/// Shows the CPF number if one is present, otherwise the default type name.
		/// </summary>
		public override string ToString()
			=> NumeroCpf ?? base.ToString();
	}
}
