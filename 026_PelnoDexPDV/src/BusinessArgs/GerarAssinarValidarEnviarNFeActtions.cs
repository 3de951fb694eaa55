/*
 * Groups string callbacks for the NF-e stages of starting, generating and signing the XML,
 * sending, receiving the protocol, contingency, storing and printing, plus failure hooks.
 */
using PelnoDex.PDV.Domain.Entities.Operacao.NFe;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using System;

namespace PelnoDex.PDV.BusinessArgs
{
	public class GerarAssinarValidarEnviarNFeActtions
	{
		public Action<string> OnIniciaNFeNoGestor { get; set; }
		public Action<string> OnGeraAssinaValidaXml { get; set; }
		public Action<string> OnEnviaNFe { get; set; }
		public Action<string> OnFalhaEnvioNFe { get; set; }
		public Action<string> OnRecebeProtocolo { get; set; }
		public Action<string> OnGeraNFeEmContingencia { get; set; }
		public Action<string> OnGravaNFe { get; set; }
		/// <summary>
		/// The only Func here: its handler returns a bool before printing.
		/// </summary>
		public Func<string, bool> OnAntesImprimirNFe { get; set; }
		public Action<string> OnImprimeNFe { get; set; }
		public Action<string> OnFalhaImpressaoNFe { get; set; }
	}
}
