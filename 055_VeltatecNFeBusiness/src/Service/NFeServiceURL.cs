/*
 * Maps each combination of environment, state, document model and service type to the web-service
 * address used for it, together with the service and method names to send with the call. A static
 * constructor fills one shared registry when the type is first used, either from explicit
 * per-state URL lists or by generating the six standard services from the GetUrlSVRS or GetUrlSVAN
 * tables. Each entry is stored under a string key built by FormatNFeUrl, and GetNFeServiceURL
 * rebuilds that same string to find an entry. Entries fill missing service and method names from
 * per-service defaults and derive their WSDL addresses by appending "?wsdl" when it is absent.
 */
using Veltatec.Base;
using Veltatec.Base.Utils;
using Veltatec.NFe.Model.Enums;
using Veltatec.NFe.Model.InfNFe.Identificacao;
using System.Collections.Generic;

namespace Veltatec.NFe.Business.Service
{
	/// <summary>
	/// One endpoint description: the address requests go to (Url), the service and operation names,
	/// and the address its WSDL is read from. The registration helpers below create instances, and
	/// GetNFeServiceURL returns them by key.
	/// </summary>
	public class NFeServiceURL
	{
		/// <summary>
		/// Optional separate WSDL address; null or empty makes WsdlUrlToImport fall back to Url. Of
		/// the registration helpers, only RegisterNFCeSefaz supplies one, taken from GetUrlSVRS for
		/// the same model, environment and service.
		/// </summary>
		private readonly string wsdlUrlToImport;

		/// <summary>
		/// Lazily built list of the six services that RegisterSefaz and RegisterNfeSefaz generate
		/// entries for; read it through GetTiposServicos, which creates it on first use.
		/// </summary>
		private static IList<TipoServico> tiposServicos;

		/// <summary>
		/// The key this entry is stored under, in the FormatNFeUrl format, for example
		/// Homologacao__BA__&lt;model value&gt;__Consulta. Set only in the constructor.
		/// </summary>
		public string Key { get; }

		/// <summary>
		/// Name of the TipoServico member the entry was built for, such as "RetAutorizacao"; it is
		/// set from the enum's name in the constructor, not from its numeric value.
		/// </summary>
		public string Evento { get; set; }

		/// <summary>
		/// Computed on every read from the current Url, so assigning Url later also changes this
		/// value.
		/// </summary>
		public string WsdlUrl => GetWsdlUrl();

		/// <summary>
		/// Computed on every read; prefers the separate import address and uses Url when there is
		/// none.
		/// </summary>
		public string WsdlUrlToImport => GetWsdlUrlToImport();

		/// <summary>
		/// Address requests are sent to. For the GO entries it already ends in "?wsdl", so Url and
		/// WsdlUrl are the same text there.
		/// </summary>
		public string Url { get; set; }

		/// <summary>
		/// Operation name. A null from the registration data is replaced by GetDefaultMethodName in
		/// the constructor, so for the six standard services it is filled after construction.
		/// </summary>
		public string MethodName { get; set; }

		/// <summary>
		/// Service name, defaulted from GetDefaultServiceName in the constructor when null is
		/// passed.
		/// </summary>
		public string ServiceName { get; set; }

		/// <summary>
		/// Passes null as the import address, so WsdlUrlToImport will give the same result as
		/// WsdlUrl for entries built this way.
		/// </summary>
		public NFeServiceURL(string key, TipoServico tipoServico, string url, string serviceName, string methodName)
			: this(key, tipoServico, url, serviceName, methodName, null)
		{
		}

		/// <summary>
		/// Only null triggers the defaults: an empty string passed for serviceName or methodName is
		/// kept as given. The url is stored without any check or change; the "?wsdl" handling
		/// happens only in the two WSDL properties.
		/// </summary>
		public NFeServiceURL(string key, TipoServico tipoServico, string url, string serviceName, string methodName, string wsdlUrlToImport)
		{
			Key = key;
			Evento = tipoServico.ToString();
			Url = url;
			// Example: a two-argument UrlArg for Consulta arrives here with serviceName null, so
			// the entry gets NFeConsultaProtocolo4.
			ServiceName = serviceName ?? GetDefaultServiceName(tipoServico);
			MethodName = methodName ?? GetDefaultMethodName(tipoServico);
			this.wsdlUrlToImport = wsdlUrlToImport;
		}

		/// <summary>
		/// Appends "?wsdl" unless the address already contains it anywhere. The test is an ordinal,
		/// case-sensitive substring match. Example: an address ending in NFeStatusServico4.asmx
		/// comes back ending in NFeStatusServico4.asmx?wsdl, while a GO address already ending in
		/// "?wsdl" is returned unchanged.
		/// </summary>
		private string GetWsdlUrl()
		{
			string text = Url;
			if (!text.Contains("?wsdl"))
			{
				text += "?wsdl";
			}
			return text;
		}

		/// <summary>
		/// Same suffix rule as GetWsdlUrl, applied to the import address when one was given. The
		/// IsNullOrEmpty check also covers an import address that GetUrlSVRS returned as an empty
		/// string for a service it has no case for; such an entry then falls back to Url.
		/// </summary>
		private string GetWsdlUrlToImport()
		{
			string text = wsdlUrlToImport;
			if (string.IsNullOrEmpty(text))
			{
				text = Url;
			}
			if (!text.Contains("?wsdl"))
			{
				text += "?wsdl";
			}
			return text;
		}

		/// <summary>
		/// Entries created by the registration helpers always have a key, so they print as that
		/// key; base.ToString, the type name, appears only for an instance built with a null key.
		/// </summary>
		public override string ToString()
		{
			return Key ?? base.ToString();
		}

		/// <summary>
		/// Shared registry written only while the static constructor runs, through the Register
		/// helpers, and read by GetNFeServiceURL. It has no setter, so only the static constructor
		/// can assign it.
		/// </summary>
		private static NFeServiceURLDictionary ServicesURLDict { get; }

		/// <summary>
		/// Rebuilds the registration key from the arguments and reads the registry with it.
		/// ambiente arrives as a number and is converted to TipoAmbiente first, while modelo is a
		/// string used verbatim; it must equal the text EnumUtils.GetValueAsString produced for the
		/// model at registration, otherwise the key is one that was never added. For Estado.AN only
		/// RecepcaoEvento and NFeDistribuicaoDFe are registered here.
		/// </summary>
		public static NFeServiceURL GetNFeServiceURL(int ambiente, TipoServico tipoServico, Estado estado, string modelo)
		{
			TipoAmbiente enumByValue = EnumUtils.GetEnumByValue<TipoAmbiente>(ambiente);
			// Uses the string overload of FormatNFeUrl, so no conversion is applied to modelo
			// before it becomes part of the key.
			string pKey = FormatNFeUrl(enumByValue, tipoServico, estado, modelo);
			return ServicesURLDict[pKey];
		}

		/// <summary>
		/// Runs once before the type is first used and fills the registry. Four helpers are used:
		/// Register with explicit per-state addresses, RegisterNFCeSefaz which does the same but
		/// also records a GetUrlSVRS address for WSDL import, RegisterSefaz which generates the six
		/// standard services from the GetUrlSVRS table, and RegisterNfeSefaz which generates them
		/// from the GetUrlSVAN table.
		/// </summary>
		static NFeServiceURL()
		{
			// Must come before any registration call, since every helper adds straight into this
			// dictionary.
			ServicesURLDict = new NFeServiceURLDictionary();
			// Estado.AN gets only two services. The event entry overrides the method name, and the
			// NFeDistribuicaoDFe entry passes both names because GetDefaultServiceName and
			// GetDefaultMethodName have no case for that service and would return empty strings.
			Register(new List<UrlArg>
			{
				new UrlArg(TipoServico.RecepcaoEvento, "https://hom.nfe.fazenda.gov.br/NFeRecepcaoEvento4/NFeRecepcaoEvento4.asmx", "nfeRecepcaoEventoNF"),
				new UrlArg(TipoServico.NFeDistribuicaoDFe, "https://homnfe.sefaz.am.gov.br/services2/services/NfeAutorizacao4.asmx", "nfeDistDFeInteresse", "NFeDistribuicaoDFe")
			}, TipoAmbiente.Homologacao, Estado.AN, ModeloDocumento.NFe);
			// Production counterpart of the AN list above, with the same two services and the same
			// name overrides.
			Register(new List<UrlArg>
			{
				new UrlArg(TipoServico.RecepcaoEvento, "https://www.nfe.fazenda.gov.br/NFeRecepcaoEvento4/NFeRecepcaoEvento4.asmx", "nfeRecepcaoEventoNF"),
				new UrlArg(TipoServico.NFeDistribuicaoDFe, "https://www1.nfe.fazenda.gov.br/NFeDistribuicaoDFe/NFeDistribuicaoDFe.asmx", "nfeDistDFeInteresse", "NFeDistribuicaoDFe")
			}, TipoAmbiente.Producao, Estado.AN, ModeloDocumento.NFe);
			// AC and AP NFe, in both environments, get the six standard services with addresses
			// from the NFe branch of GetUrlSVRS.
			RegisterSefaz(TipoAmbiente.Homologacao, Estado.AC, ModeloDocumento.NFe);
			RegisterSefaz(TipoAmbiente.Producao, Estado.AC, ModeloDocumento.NFe);
			RegisterSefaz(TipoAmbiente.Homologacao, Estado.AP, ModeloDocumento.NFe);
			RegisterSefaz(TipoAmbiente.Producao, Estado.AP, ModeloDocumento.NFe);
			// Two-argument UrlArg entries leave both names null, so the constructor fills them,
			// for example Autorizacao gets NFeAutorizacao4 and nfeAutorizacaoLote. These addresses
			// carry no "?wsdl", so WsdlUrl appends it.
			Register(new List<UrlArg>
			{
				new UrlArg(TipoServico.Inutilizacao, "https://homnfe.sefaz.am.gov.br/services2/services/NfeInutilizacao4"),
				new UrlArg(TipoServico.Consulta, "https://homnfe.sefaz.am.gov.br/services2/services/NfeConsulta4"),
				new UrlArg(TipoServico.StatusServico, "https://homnfe.sefaz.am.gov.br/services2/services/NfeStatusServico4"),
				new UrlArg(TipoServico.RecepcaoEvento, "https://homnfe.sefaz.am.gov.br/services2/services/RecepcaoEvento4"),
				new UrlArg(TipoServico.Autorizacao, "https://homnfe.sefaz.am.gov.br/services2/services/NfeAutorizacao4"),
				new UrlArg(TipoServico.RetAutorizacao, "https://homnfe.sefaz.am.gov.br/services2/services/NfeRetAutorizacao4")
			}, TipoAmbiente.Homologacao, Estado.AM, ModeloDocumento.NFe);
			Register(new List<UrlArg>
			{
				new UrlArg(TipoServico.Inutilizacao, "https://nfe.sefaz.am.gov.br/services2/services/NfeInutilizacao4"),
				new UrlArg(TipoServico.Consulta, "https://nfe.sefaz.am.gov.br/services2/services/NfeConsulta4"),
				new UrlArg(TipoServico.StatusServico, "https://nfe.sefaz.am.gov.br/services2/services/NfeStatusServico4"),
				new UrlArg(TipoServico.RecepcaoEvento, "https://nfe.sefaz.am.gov.br/services2/services/RecepcaoEvento4"),
				new UrlArg(TipoServico.Autorizacao, "https://nfe.sefaz.am.gov.br/services2/services/NfeAutorizacao4"),
				new UrlArg(TipoServico.RetAutorizacao, "https://nfe.sefaz.am.gov.br/services2/services/NfeRetAutorizacao4")
			}, TipoAmbiente.Producao, Estado.AM, ModeloDocumento.NFe);
			// Only the event service overrides its method name, using nfeRecepcaoEventoNF instead
			// of the default nfeRecepcaoEvento; the other five use the defaults.
			Register(new List<UrlArg>
			{
				new UrlArg(TipoServico.Inutilizacao, "https://hnfe.sefaz.ba.gov.br/webservices/NFeInutilizacao4/NFeInutilizacao4.asmx"),
				new UrlArg(TipoServico.Consulta, "https://hnfe.sefaz.ba.gov.br/webservices/NFeConsultaProtocolo4/NFeConsultaProtocolo4.asmx"),
				new UrlArg(TipoServico.StatusServico, "https://hnfe.sefaz.ba.gov.br/webservices/NFeStatusServico4/NFeStatusServico4.asmx"),
				new UrlArg(TipoServico.RecepcaoEvento, "https://hnfe.sefaz.ba.gov.br/webservices/NFeRecepcaoEvento4/NFeRecepcaoEvento4.asmx", "nfeRecepcaoEventoNF"),
				new UrlArg(TipoServico.Autorizacao, "https://hnfe.sefaz.ba.gov.br/webservices/NFeAutorizacao4/NFeAutorizacao4.asmx"),
				new UrlArg(TipoServico.RetAutorizacao, "https://hnfe.sefaz.ba.gov.br/webservices/NFeRetAutorizacao4/NFeRetAutorizacao4.asmx")
			}, TipoAmbiente.Homologacao, Estado.BA, ModeloDocumento.NFe);
			Register(new List<UrlArg>
			{
				new UrlArg(TipoServico.Inutilizacao, "https://nfe.sefaz.ba.gov.br/webservices/NFeInutilizacao4/NFeInutilizacao4.asmx"),
				new UrlArg(TipoServico.Consulta, "https://nfe.sefaz.ba.gov.br/webservices/NFeConsultaProtocolo4/NFeConsultaProtocolo4.asmx"),
				new UrlArg(TipoServico.StatusServico, "https://nfe.sefaz.ba.gov.br/webservices/NFeStatusServico4/NFeStatusServico4.asmx"),
				new UrlArg(TipoServico.RecepcaoEvento, "https://nfe.sefaz.ba.gov.br/webservices/NFeRecepcaoEvento4/NFeRecepcaoEvento4.asmx", "nfeRecepcaoEventoNF"),
				new UrlArg(TipoServico.Autorizacao, "https://nfe.sefaz.ba.gov.br/webservices/NFeAutorizacao4/NFeAutorizacao4.asmx"),
				new UrlArg(TipoServico.RetAutorizacao, "https://nfe.sefaz.ba.gov.br/webservices/NFeRetAutorizacao4/NFeRetAutorizacao4.asmx")
			}, TipoAmbiente.Producao, Estado.BA, ModeloDocumento.NFe);
			// These addresses already end in "?wsdl", so Url itself carries the suffix and both
			// WsdlUrl and WsdlUrlToImport return it unchanged.
			Register(new List<UrlArg>
			{
				new UrlArg(TipoServico.Inutilizacao, "https://homolog.sefaz.go.gov.br/nfe/services/NFeInutilizacao4?wsdl"),
				new UrlArg(TipoServico.Consulta, "https://homolog.sefaz.go.gov.br/nfe/services/NFeConsultaProtocolo4?wsdl"),
				new UrlArg(TipoServico.StatusServico, "https://homolog.sefaz.go.gov.br/nfe/services/NFeStatusServico4?wsdl"),
				new UrlArg(TipoServico.RecepcaoEvento, "https://homolog.sefaz.go.gov.br/nfe/services/NFeRecepcaoEvento4?wsdl"),
				new UrlArg(TipoServico.Autorizacao, "https://homolog.sefaz.go.gov.br/nfe/services/NFeAutorizacao4?wsdl"),
				new UrlArg(TipoServico.RetAutorizacao, "https://homolog.sefaz.go.gov.br/nfe/services/NFeRetAutorizacao4?wsdl")
			}, TipoAmbiente.Homologacao, Estado.GO, ModeloDocumento.NFe);
			Register(new List<UrlArg>
			{
				new UrlArg(TipoServico.Inutilizacao, "https://nfe.sefaz.go.gov.br/nfe/services/NFeInutilizacao4?wsdl"),
				new UrlArg(TipoServico.Consulta, "https://nfe.sefaz.go.gov.br/nfe/services/NFeConsultaProtocolo4?wsdl"),
				new UrlArg(TipoServico.StatusServico, "https://nfe.sefaz.go.gov.br/nfe/services/NFeStatusServico4?wsdl"),
				new UrlArg(TipoServico.RecepcaoEvento, "https://nfe.sefaz.go.gov.br/nfe/services/NFeRecepcaoEvento4?wsdl"),
				new UrlArg(TipoServico.Autorizacao, "https://nfe.sefaz.go.gov.br/nfe/services/NFeAutorizacao4?wsdl"),
				new UrlArg(TipoServico.RetAutorizacao, "https://nfe.sefaz.go.gov.br/nfe/services/NFeRetAutorizacao4?wsdl")
			}, TipoAmbiente.Producao, Estado.GO, ModeloDocumento.NFe);
			// Six services with default names; the lookup keys differ from the production list
			// below only in the environment part.
			Register(new List<UrlArg>
			{
				new UrlArg(TipoServico.Inutilizacao, "https://homologacao.sefaz.mt.gov.br/nfews/v2/services/NfeInutilizacao4"),
				new UrlArg(TipoServico.Consulta, "https://homologacao.sefaz.mt.gov.br/nfews/v2/services/NfeConsulta4"),
				new UrlArg(TipoServico.StatusServico, "https://homologacao.sefaz.mt.gov.br/nfews/v2/services/NfeStatusServico4"),
				new UrlArg(TipoServico.RecepcaoEvento, "https://homologacao.sefaz.mt.gov.br/nfews/v2/services/RecepcaoEvento4"),
				new UrlArg(TipoServico.Autorizacao, "https://homologacao.sefaz.mt.gov.br/nfews/v2/services/NfeAutorizacao4"),
				new UrlArg(TipoServico.RetAutorizacao, "https://homologacao.sefaz.mt.gov.br/nfews/v2/services/NfeRetAutorizacao4")
			}, TipoAmbiente.Homologacao, Estado.MT, ModeloDocumento.NFe);
			Register(new List<UrlArg>
			{
				new UrlArg(TipoServico.Inutilizacao, "https://nfe.sefaz.mt.gov.br/nfews/v2/services/NfeInutilizacao4"),
				new UrlArg(TipoServico.Consulta, "https://nfe.sefaz.mt.gov.br/nfews/v2/services/NfeConsulta4"),
				new UrlArg(TipoServico.StatusServico, "https://nfe.sefaz.mt.gov.br/nfews/v2/services/NfeStatusServico4"),
				new UrlArg(TipoServico.RecepcaoEvento, "https://nfe.sefaz.mt.gov.br/nfews/v2/services/RecepcaoEvento4"),
				new UrlArg(TipoServico.Autorizacao, "https://nfe.sefaz.mt.gov.br/nfews/v2/services/NfeAutorizacao4"),
				new UrlArg(TipoServico.RetAutorizacao, "https://nfe.sefaz.mt.gov.br/nfews/v2/services/NfeRetAutorizacao4")
			}, TipoAmbiente.Producao, Estado.MT, ModeloDocumento.NFe);
			// MS uses RegisterNFCeSefaz even for the NFe model: requests go to the addresses
			// listed here, while WsdlUrlToImport points at the NFe GetUrlSVRS address for the same
			// environment and service, plus "?wsdl".
			RegisterNFCeSefaz(new List<UrlArg>
			{
				new UrlArg(TipoServico.Inutilizacao, "https://hom.nfe.sefaz.ms.gov.br/ws/NFeInutilizacao4"),
				new UrlArg(TipoServico.Consulta, "https://hom.nfe.sefaz.ms.gov.br/ws/NFeConsultaProtocolo4"),
				new UrlArg(TipoServico.StatusServico, "https://hom.nfe.sefaz.ms.gov.br/ws/NFeStatusServico4"),
				new UrlArg(TipoServico.RecepcaoEvento, "https://hom.nfe.sefaz.ms.gov.br/ws/NFeRecepcaoEvento4"),
				new UrlArg(TipoServico.Autorizacao, "https://hom.nfe.sefaz.ms.gov.br/ws/NFeAutorizacao4"),
				new UrlArg(TipoServico.RetAutorizacao, "https://hom.nfe.sefaz.ms.gov.br/ws/NFeRetAutorizacao4")
			}, TipoAmbiente.Homologacao, Estado.MS, ModeloDocumento.NFe);
			RegisterNFCeSefaz(new List<UrlArg>
			{
				new UrlArg(TipoServico.Inutilizacao, "https://nfe.sefaz.ms.gov.br/ws/NFeInutilizacao4"),
				new UrlArg(TipoServico.Consulta, "https://nfe.sefaz.ms.gov.br/ws/NFeConsultaProtocolo4"),
				new UrlArg(TipoServico.StatusServico, "https://nfe.sefaz.ms.gov.br/ws/NFeStatusServico4"),
				new UrlArg(TipoServico.RecepcaoEvento, "https://nfe.sefaz.ms.gov.br/ws/NFeRecepcaoEvento4"),
				new UrlArg(TipoServico.Autorizacao, "https://nfe.sefaz.ms.gov.br/ws/NFeAutorizacao4"),
				new UrlArg(TipoServico.RetAutorizacao, "https://nfe.sefaz.ms.gov.br/ws/NFeRetAutorizacao4")
			}, TipoAmbiente.Producao, Estado.MS, ModeloDocumento.NFe);
			// MA NFe entries are generated from the GetUrlSVAN table, which does not depend on the
			// model.
			RegisterNfeSefaz(TipoAmbiente.Homologacao, Estado.MA, ModeloDocumento.NFe);
			RegisterNfeSefaz(TipoAmbiente.Producao, Estado.MA, ModeloDocumento.NFe);
			// PA NFe entries are generated from the GetUrlSVRS table, like AC and AP.
			RegisterSefaz(TipoAmbiente.Homologacao, Estado.PA, ModeloDocumento.NFe);
			RegisterSefaz(TipoAmbiente.Producao, Estado.PA, ModeloDocumento.NFe);
			// As in BA, only the event service overrides its method name with nfeRecepcaoEventoNF.
			Register(new List<UrlArg>
			{
				new UrlArg(TipoServico.Inutilizacao, "https://homologacao.nfe.sefa.pr.gov.br/nfe/NFeInutilizacao4"),
				new UrlArg(TipoServico.Consulta, "https://homologacao.nfe.sefa.pr.gov.br/nfe/NFeConsultaProtocolo4"),
				new UrlArg(TipoServico.StatusServico, "https://homologacao.nfe.sefa.pr.gov.br/nfe/NFeStatusServico4"),
				new UrlArg(TipoServico.RecepcaoEvento, "https://homologacao.nfe.sefa.pr.gov.br/nfe/NFeRecepcaoEvento4", "nfeRecepcaoEventoNF"),
				new UrlArg(TipoServico.Autorizacao, "https://homologacao.nfe.sefa.pr.gov.br/nfe/NFeAutorizacao4"),
				new UrlArg(TipoServico.RetAutorizacao, "https://homologacao.nfe.sefa.pr.gov.br/nfe/NFeRetAutorizacao4")
			}, TipoAmbiente.Homologacao, Estado.PR, ModeloDocumento.NFe);
			Register(new List<UrlArg>
			{
				new UrlArg(TipoServico.Inutilizacao, "https://nfe.sefa.pr.gov.br/nfe/NFeInutilizacao4"),
				new UrlArg(TipoServico.Consulta, "https://nfe.sefa.pr.gov.br/nfe/NFeConsultaProtocolo4"),
				new UrlArg(TipoServico.StatusServico, "https://nfe.sefa.pr.gov.br/nfe/NFeStatusServico4"),
				new UrlArg(TipoServico.RecepcaoEvento, "https://nfe.sefa.pr.gov.br/nfe/NFeRecepcaoEvento4", "nfeRecepcaoEventoNF"),
				new UrlArg(TipoServico.Autorizacao, "https://nfe.sefa.pr.gov.br/nfe/NFeAutorizacao4"),
				new UrlArg(TipoServico.RetAutorizacao, "https://nfe.sefa.pr.gov.br/nfe/NFeRetAutorizacao4")
			}, TipoAmbiente.Producao, Estado.PR, ModeloDocumento.NFe);
			// Six services with default names, including the default nfeRecepcaoEvento method for
			// events.
			Register(new List<UrlArg>
			{
				new UrlArg(TipoServico.Inutilizacao, "https://nfehomolog.sefaz.pe.gov.br/nfe-service/services/NFeInutilizacao4"),
				new UrlArg(TipoServico.Consulta, "https://nfehomolog.sefaz.pe.gov.br/nfe-service/services/NFeConsultaProtocolo4"),
				new UrlArg(TipoServico.StatusServico, "https://nfehomolog.sefaz.pe.gov.br/nfe-service/services/NFeStatusServico4"),
				new UrlArg(TipoServico.RecepcaoEvento, "https://nfehomolog.sefaz.pe.gov.br/nfe-service/services/NFeRecepcaoEvento4"),
				new UrlArg(TipoServico.Autorizacao, "https://nfehomolog.sefaz.pe.gov.br/nfe-service/services/NFeAutorizacao4"),
				new UrlArg(TipoServico.RetAutorizacao, "https://nfehomolog.sefaz.pe.gov.br/nfe-service/services/NFeRetAutorizacao4")
			}, TipoAmbiente.Homologacao, Estado.PE, ModeloDocumento.NFe);
			Register(new List<UrlArg>
			{
				new UrlArg(TipoServico.Inutilizacao, "https://nfe.sefaz.pe.gov.br/nfe-service/services/NFeInutilizacao4"),
				new UrlArg(TipoServico.Consulta, "https://nfe.sefaz.pe.gov.br/nfe-service/services/NFeConsultaProtocolo4"),
				new UrlArg(TipoServico.StatusServico, "https://nfe.sefaz.pe.gov.br/nfe-service/services/NFeStatusServico4"),
				new UrlArg(TipoServico.RecepcaoEvento, "https://nfe.sefaz.pe.gov.br/nfe-service/services/NFeRecepcaoEvento4"),
				new UrlArg(TipoServico.Autorizacao, "https://nfe.sefaz.pe.gov.br/nfe-service/services/NFeAutorizacao4"),
				new UrlArg(TipoServico.RetAutorizacao, "https://nfe.sefaz.pe.gov.br/nfe-service/services/NFeRetAutorizacao4")
			}, TipoAmbiente.Producao, Estado.PE, ModeloDocumento.NFe);
			// RN, RO and TO NFe, in both environments, are generated from the GetUrlSVRS table.
			RegisterSefaz(TipoAmbiente.Homologacao, Estado.RN, ModeloDocumento.NFe);
			RegisterSefaz(TipoAmbiente.Producao, Estado.RN, ModeloDocumento.NFe);
			RegisterSefaz(TipoAmbiente.Homologacao, Estado.RO, ModeloDocumento.NFe);
			RegisterSefaz(TipoAmbiente.Producao, Estado.RO, ModeloDocumento.NFe);
			RegisterSefaz(TipoAmbiente.Homologacao, Estado.TO, ModeloDocumento.NFe);
			RegisterSefaz(TipoAmbiente.Producao, Estado.TO, ModeloDocumento.NFe);
			// From here on the states are registered for the NFCe model. The model's value string
			// is part of the key, so these entries are kept apart from the NFe ones above as long
			// as the two models' strings differ.
			RegisterSefaz(TipoAmbiente.Homologacao, Estado.AC, ModeloDocumento.NFCe);
			RegisterSefaz(TipoAmbiente.Producao, Estado.AC, ModeloDocumento.NFCe);
			RegisterSefaz(TipoAmbiente.Homologacao, Estado.AP, ModeloDocumento.NFCe);
			RegisterSefaz(TipoAmbiente.Producao, Estado.AP, ModeloDocumento.NFCe);
			// The list order differs from the NFe lists, which does not matter: each entry is
			// stored under its own key.
			Register(new List<UrlArg>
			{
				new UrlArg(TipoServico.Autorizacao, "https://homnfce.sefaz.am.gov.br/nfce-services/services/NfeAutorizacao4"),
				new UrlArg(TipoServico.RetAutorizacao, "https://homnfce.sefaz.am.gov.br/nfce-services/services/NfeRetAutorizacao4"),
				new UrlArg(TipoServico.Inutilizacao, "https://homnfce.sefaz.am.gov.br/nfce-services/services/NfeInutilizacao4"),
				new UrlArg(TipoServico.Consulta, "https://homnfce.sefaz.am.gov.br/nfce-services/services/NfeConsulta4"),
				new UrlArg(TipoServico.StatusServico, "https://homnfce.sefaz.am.gov.br/nfce-services/services/NfeStatusServico4"),
				new UrlArg(TipoServico.RecepcaoEvento, "https://homnfce.sefaz.am.gov.br/nfce-services/services/RecepcaoEvento4")
			}, TipoAmbiente.Homologacao, Estado.AM, ModeloDocumento.NFCe);
			Register(new List<UrlArg>
			{
				new UrlArg(TipoServico.Autorizacao, "https://nfce.sefaz.am.gov.br/nfce-services/services/NfeAutorizacao4"),
				new UrlArg(TipoServico.RetAutorizacao, "https://nfce.sefaz.am.gov.br/nfce-services/services/NfeRetAutorizacao4"),
				new UrlArg(TipoServico.Inutilizacao, "https://nfce.sefaz.am.gov.br/nfce-services/services/NfeInutilizacao4"),
				new UrlArg(TipoServico.Consulta, "https://nfce.sefaz.am.gov.br/nfce-services/services/NfeConsulta4"),
				new UrlArg(TipoServico.StatusServico, "https://nfce.sefaz.am.gov.br/nfce-services/services/NfeStatusServico4"),
				new UrlArg(TipoServico.RecepcaoEvento, "https://nfce.sefaz.am.gov.br/nfce-services/services/RecepcaoEvento4")
			}, TipoAmbiente.Producao, Estado.AM, ModeloDocumento.NFCe);
			// BA's NFCe entries are generated from the NFCe branch of GetUrlSVRS, while its NFe
			// entries above use explicit addresses.
			RegisterSefaz(TipoAmbiente.Homologacao, Estado.BA, ModeloDocumento.NFCe);
			RegisterSefaz(TipoAmbiente.Producao, Estado.BA, ModeloDocumento.NFCe);
			// Same addresses as the GO NFe entries above, stored under keys that differ only in
			// the model part.
			Register(new List<UrlArg>
			{
				new UrlArg(TipoServico.Autorizacao, "https://homolog.sefaz.go.gov.br/nfe/services/NFeAutorizacao4?wsdl"),
				new UrlArg(TipoServico.RetAutorizacao, "https://homolog.sefaz.go.gov.br/nfe/services/NFeRetAutorizacao4?wsdl"),
				new UrlArg(TipoServico.Inutilizacao, "https://homolog.sefaz.go.gov.br/nfe/services/NFeInutilizacao4?wsdl"),
				new UrlArg(TipoServico.Consulta, "https://homolog.sefaz.go.gov.br/nfe/services/NFeConsultaProtocolo4?wsdl"),
				new UrlArg(TipoServico.StatusServico, "https://homolog.sefaz.go.gov.br/nfe/services/NFeStatusServico4?wsdl"),
				new UrlArg(TipoServico.RecepcaoEvento, "https://homolog.sefaz.go.gov.br/nfe/services/NFeRecepcaoEvento4?wsdl")
			}, TipoAmbiente.Homologacao, Estado.GO, ModeloDocumento.NFCe);
			Register(new List<UrlArg>
			{
				new UrlArg(TipoServico.Autorizacao, "https://nfe.sefaz.go.gov.br/nfe/services/NFeAutorizacao4?wsdl"),
				new UrlArg(TipoServico.RetAutorizacao, "https://nfe.sefaz.go.gov.br/nfe/services/NFeRetAutorizacao4?wsdl"),
				new UrlArg(TipoServico.Inutilizacao, "https://nfe.sefaz.go.gov.br/nfe/services/NFeInutilizacao4?wsdl"),
				new UrlArg(TipoServico.Consulta, "https://nfe.sefaz.go.gov.br/nfe/services/NFeConsultaProtocolo4?wsdl"),
				new UrlArg(TipoServico.StatusServico, "https://nfe.sefaz.go.gov.br/nfe/services/NFeStatusServico4?wsdl"),
				new UrlArg(TipoServico.RecepcaoEvento, "https://nfe.sefaz.go.gov.br/nfe/services/NFeRecepcaoEvento4?wsdl")
			}, TipoAmbiente.Producao, Estado.GO, ModeloDocumento.NFCe);
			// Six services with default names for MT NFCe.
			Register(new List<UrlArg>
			{
				new UrlArg(TipoServico.Autorizacao, "https://homologacao.sefaz.mt.gov.br/nfcews/services/NfeAutorizacao4"),
				new UrlArg(TipoServico.RetAutorizacao, "https://homologacao.sefaz.mt.gov.br/nfcews/services/NfeRetAutorizacao4"),
				new UrlArg(TipoServico.Inutilizacao, "https://homologacao.sefaz.mt.gov.br/nfcews/services/NfeInutilizacao4"),
				new UrlArg(TipoServico.Consulta, "https://homologacao.sefaz.mt.gov.br/nfcews/services/NfeConsulta4"),
				new UrlArg(TipoServico.StatusServico, "https://homologacao.sefaz.mt.gov.br/nfcews/services/NfeStatusServico4"),
				new UrlArg(TipoServico.RecepcaoEvento, "https://homologacao.sefaz.mt.gov.br/nfcews/services/RecepcaoEvento4")
			}, TipoAmbiente.Homologacao, Estado.MT, ModeloDocumento.NFCe);
			Register(new List<UrlArg>
			{
				new UrlArg(TipoServico.Autorizacao, "https://nfce.sefaz.mt.gov.br/nfcews/services/NfeAutorizacao4"),
				new UrlArg(TipoServico.RetAutorizacao, "https://nfce.sefaz.mt.gov.br/nfcews/services/NfeRetAutorizacao4"),
				new UrlArg(TipoServico.Inutilizacao, "https://nfce.sefaz.mt.gov.br/nfcews/services/NfeInutilizacao4"),
				new UrlArg(TipoServico.Consulta, "https://nfce.sefaz.mt.gov.br/nfcews/services/NfeConsulta4"),
				new UrlArg(TipoServico.StatusServico, "https://nfce.sefaz.mt.gov.br/nfcews/services/NfeStatusServico4"),
				new UrlArg(TipoServico.RecepcaoEvento, "https://nfce.sefaz.mt.gov.br/nfcews/services/RecepcaoEvento4")
			}, TipoAmbiente.Producao, Estado.MT, ModeloDocumento.NFCe);
			// RegisterNFCeSefaz with the NFCe model, so the import addresses come from the NFCe
			// branch of GetUrlSVRS.
			RegisterNFCeSefaz(new List<UrlArg>
			{
				new UrlArg(TipoServico.Autorizacao, "https://hom.nfce.sefaz.ms.gov.br/ws/NFeAutorizacao4"),
				new UrlArg(TipoServico.RetAutorizacao, "https://hom.nfce.sefaz.ms.gov.br/ws/NFeRetAutorizacao4"),
				new UrlArg(TipoServico.Inutilizacao, "https://hom.nfce.sefaz.ms.gov.br/ws/NFeInutilizacao4"),
				new UrlArg(TipoServico.Consulta, "https://hom.nfce.sefaz.ms.gov.br/ws/NFeConsultaProtocolo4"),
				new UrlArg(TipoServico.StatusServico, "https://hom.nfce.sefaz.ms.gov.br/ws/NFeStatusServico4"),
				new UrlArg(TipoServico.RecepcaoEvento, "https://hom.nfce.sefaz.ms.gov.br/ws/NFeRecepcaoEvento4")
			}, TipoAmbiente.Homologacao, Estado.MS, ModeloDocumento.NFCe);
			// Production counterpart of the MS NFCe list, with the same import-address handling.
			RegisterNFCeSefaz(new List<UrlArg>
			{
				new UrlArg(TipoServico.Autorizacao, "https://nfce.sefaz.ms.gov.br/ws/NFeAutorizacao4"),
				new UrlArg(TipoServico.RetAutorizacao, "https://nfce.sefaz.ms.gov.br/ws/NFeRetAutorizacao4"),
				new UrlArg(TipoServico.Inutilizacao, "https://nfce.sefaz.ms.gov.br/ws/NFeInutilizacao4"),
				new UrlArg(TipoServico.Consulta, "https://nfce.sefaz.ms.gov.br/ws/NFeConsultaProtocolo4"),
				new UrlArg(TipoServico.StatusServico, "https://nfce.sefaz.ms.gov.br/ws/NFeStatusServico4"),
				new UrlArg(TipoServico.RecepcaoEvento, "https://nfce.sefaz.ms.gov.br/ws/NFeRecepcaoEvento4")
			}, TipoAmbiente.Producao, Estado.MS, ModeloDocumento.NFCe);
			// MA NFCe uses the GetUrlSVRS table, whereas MA NFe above used GetUrlSVAN.
			RegisterSefaz(TipoAmbiente.Homologacao, Estado.MA, ModeloDocumento.NFCe);
			RegisterSefaz(TipoAmbiente.Producao, Estado.MA, ModeloDocumento.NFCe);
			RegisterSefaz(TipoAmbiente.Homologacao, Estado.PA, ModeloDocumento.NFCe);
			RegisterSefaz(TipoAmbiente.Producao, Estado.PA, ModeloDocumento.NFCe);
			// The event service again overrides its method name with nfeRecepcaoEventoNF; the rest
			// use defaults.
			Register(new List<UrlArg>
			{
				new UrlArg(TipoServico.Autorizacao, "https://homologacao.nfce.sefa.pr.gov.br/nfce/NFeAutorizacao4"),
				new UrlArg(TipoServico.RetAutorizacao, "https://homologacao.nfce.sefa.pr.gov.br/nfce/NFeRetAutorizacao4"),
				new UrlArg(TipoServico.Consulta, "https://homologacao.nfce.sefa.pr.gov.br/nfce/NFeConsultaProtocolo4"),
				new UrlArg(TipoServico.Inutilizacao, "https://homologacao.nfce.sefa.pr.gov.br/nfce/NFeInutilizacao4"),
				new UrlArg(TipoServico.StatusServico, "https://homologacao.nfce.sefa.pr.gov.br/nfce/NFeStatusServico4"),
				new UrlArg(TipoServico.RecepcaoEvento, "https://homologacao.nfce.sefa.pr.gov.br/nfce/NFeRecepcaoEvento4", "nfeRecepcaoEventoNF")
			}, TipoAmbiente.Homologacao, Estado.PR, ModeloDocumento.NFCe);
			Register(new List<UrlArg>
			{
				new UrlArg(TipoServico.Autorizacao, "https://nfce.sefa.pr.gov.br/nfce/NFeAutorizacao4"),
				new UrlArg(TipoServico.RetAutorizacao, "https://nfce.sefa.pr.gov.br/nfce/NFeRetAutorizacao4"),
				new UrlArg(TipoServico.Consulta, "https://nfce.sefa.pr.gov.br/nfce/NFeConsultaProtocolo4"),
				new UrlArg(TipoServico.Inutilizacao, "https://nfce.sefa.pr.gov.br/nfce/NFeInutilizacao4"),
				new UrlArg(TipoServico.StatusServico, "https://nfce.sefa.pr.gov.br/nfce/NFeStatusServico4"),
				new UrlArg(TipoServico.RecepcaoEvento, "https://nfce.sefa.pr.gov.br/nfce/NFeRecepcaoEvento4", "nfeRecepcaoEventoNF")
			}, TipoAmbiente.Producao, Estado.PR, ModeloDocumento.NFCe);
			// PE NFCe is generated from GetUrlSVRS, unlike PE NFe above, which lists its own
			// addresses.
			RegisterSefaz(TipoAmbiente.Homologacao, Estado.PE, ModeloDocumento.NFCe);
			RegisterSefaz(TipoAmbiente.Producao, Estado.PE, ModeloDocumento.NFCe);
			// RN, RO and TO NFCe, in both environments, are generated from GetUrlSVRS.
			RegisterSefaz(TipoAmbiente.Homologacao, Estado.RN, ModeloDocumento.NFCe);
			RegisterSefaz(TipoAmbiente.Producao, Estado.RN, ModeloDocumento.NFCe);
			RegisterSefaz(TipoAmbiente.Homologacao, Estado.RO, ModeloDocumento.NFCe);
			RegisterSefaz(TipoAmbiente.Producao, Estado.RO, ModeloDocumento.NFCe);
			RegisterSefaz(TipoAmbiente.Homologacao, Estado.TO, ModeloDocumento.NFCe);
			RegisterSefaz(TipoAmbiente.Producao, Estado.TO, ModeloDocumento.NFCe);
		}

		/// <summary>
		/// Fixed address table for the six standard services, chosen by model, then environment,
		/// then service. Any model other than NFe takes the second pair of tables, and any
		/// environment other than Homologacao takes the production table.
		/// </summary>
		private static string GetUrlSVRS(ModeloDocumento modelo, TipoAmbiente ambiente, TipoServico servico)
		{
			if (modelo == ModeloDocumento.NFe)
			{
				if (ambiente == TipoAmbiente.Homologacao)
				{
					switch (servico)
					{
					case TipoServico.RecepcaoEvento:
						return "https://nfe-homologacao.svrs.rs.gov.br/ws/recepcaoevento/recepcaoevento4.asmx";
					case TipoServico.Inutilizacao:
						return "https://nfe-homologacao.svrs.rs.gov.br/ws/nfeinutilizacao/nfeinutilizacao4.asmx";
					case TipoServico.Consulta:
						return "https://nfe-homologacao.svrs.rs.gov.br/ws/NfeConsulta/NfeConsulta4.asmx";
					case TipoServico.Autorizacao:
						return "https://nfe-homologacao.svrs.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao4.asmx";
					case TipoServico.RetAutorizacao:
						return "https://nfe-homologacao.svrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao4.asmx";
					case TipoServico.StatusServico:
						return "https://nfe-homologacao.svrs.rs.gov.br/ws/NfeStatusServico/NfeStatusServico4.asmx";
					}
				}
				else
				{
					switch (servico)
					{
					case TipoServico.RecepcaoEvento:
						return "https://nfe.svrs.rs.gov.br/ws/recepcaoevento/recepcaoevento4.asmx";
					case TipoServico.Inutilizacao:
						return "https://nfe.svrs.rs.gov.br/ws/nfeinutilizacao/nfeinutilizacao4.asmx";
					case TipoServico.Consulta:
						return "https://nfe.svrs.rs.gov.br/ws/NfeConsulta/NfeConsulta4.asmx";
					case TipoServico.Autorizacao:
						return "https://nfe.svrs.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao4.asmx";
					case TipoServico.RetAutorizacao:
						return "https://nfe.svrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao4.asmx";
					case TipoServico.StatusServico:
						return "https://nfe.svrs.rs.gov.br/ws/NfeStatusServico/NfeStatusServico4.asmx";
					}
				}
			}
			else if (ambiente == TipoAmbiente.Homologacao)
			{
				switch (servico)
				{
				case TipoServico.RecepcaoEvento:
					return "https://nfce-homologacao.svrs.rs.gov.br/ws/recepcaoevento/recepcaoevento4.asmx";
				case TipoServico.Inutilizacao:
					return "https://nfce-homologacao.svrs.rs.gov.br/ws/nfeinutilizacao/nfeinutilizacao4.asmx";
				case TipoServico.Consulta:
					return "https://nfce-homologacao.svrs.rs.gov.br/ws/NfeConsulta/NfeConsulta4.asmx";
				case TipoServico.Autorizacao:
					return "https://nfce-homologacao.svrs.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao4.asmx";
				case TipoServico.RetAutorizacao:
					return "https://nfce-homologacao.svrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao4.asmx";
				case TipoServico.StatusServico:
					return "https://nfce-homologacao.svrs.rs.gov.br/ws/NfeStatusServico/NfeStatusServico4.asmx";
				}
			}
			else
			{
				switch (servico)
				{
				case TipoServico.RecepcaoEvento:
					return "https://nfce.svrs.rs.gov.br/ws/recepcaoevento/recepcaoevento4.asmx";
				case TipoServico.Inutilizacao:
					return "https://nfce.svrs.rs.gov.br/ws/nfeinutilizacao/nfeinutilizacao4.asmx";
				case TipoServico.Consulta:
					return "https://nfce.svrs.rs.gov.br/ws/NfeConsulta/NfeConsulta4.asmx";
				case TipoServico.Autorizacao:
					return "https://nfce.svrs.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao4.asmx";
				case TipoServico.RetAutorizacao:
					return "https://nfce.svrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao4.asmx";
				case TipoServico.StatusServico:
					return "https://nfce.svrs.rs.gov.br/ws/NfeStatusServico/NfeStatusServico4.asmx";
				}
			}
			// Reached only for a service none of the switches handles, such as NFeDistribuicaoDFe;
			// callers get an empty address instead of an exception.
			return string.Empty;
		}

		/// <summary>
		/// Same shape as GetUrlSVRS but with no model parameter, so NFe and NFCe callers get
		/// identical addresses. Any environment other than Homologacao gets the production table.
		/// </summary>
		private static string GetUrlSVAN(TipoAmbiente ambiente, TipoServico servico)
		{
			if (ambiente == TipoAmbiente.Homologacao)
			{
				switch (servico)
				{
				case TipoServico.RecepcaoEvento:
					return "https://hom.sefazvirtual.fazenda.gov.br/NFeRecepcaoEvento4/NFeRecepcaoEvento4.asmx";
				case TipoServico.Inutilizacao:
					return "https://hom.sefazvirtual.fazenda.gov.br/NFeInutilizacao4/NFeInutilizacao4.asmx";
				case TipoServico.Consulta:
					return "https://hom.sefazvirtual.fazenda.gov.br/NFeConsultaProtocolo4/NFeConsultaProtocolo4.asmx";
				case TipoServico.Autorizacao:
					return "https://hom.sefazvirtual.fazenda.gov.br/NFeAutorizacao4/NFeAutorizacao4.asmx";
				case TipoServico.RetAutorizacao:
					return "https://hom.sefazvirtual.fazenda.gov.br/NFeRetAutorizacao4/NFeRetAutorizacao4.asmx";
				case TipoServico.StatusServico:
					return "https://hom.sefazvirtual.fazenda.gov.br/NFeStatusServico4/NFeStatusServico4.asmx";
				}
			}
			else
			{
				switch (servico)
				{
				case TipoServico.RecepcaoEvento:
					return "https://www.sefazvirtual.fazenda.gov.br/NFeRecepcaoEvento4/NFeRecepcaoEvento4.asmx";
				case TipoServico.Inutilizacao:
					return "https://www.sefazvirtual.fazenda.gov.br/NFeInutilizacao4/NFeInutilizacao4.asmx";
				case TipoServico.Consulta:
					return "https://www.sefazvirtual.fazenda.gov.br/NFeConsultaProtocolo4/NFeConsultaProtocolo4.asmx";
				case TipoServico.Autorizacao:
					return "https://www.sefazvirtual.fazenda.gov.br/NFeAutorizacao4/NFeAutorizacao4.asmx";
				case TipoServico.RetAutorizacao:
					return "https://www.sefazvirtual.fazenda.gov.br/NFeRetAutorizacao4/NFeRetAutorizacao4.asmx";
				case TipoServico.StatusServico:
					return "https://www.sefazvirtual.fazenda.gov.br/NFeStatusServico4/NFeStatusServico4.asmx";
				}
			}
			// Reached only for a service outside the six handled above.
			return string.Empty;
		}

		/// <summary>
		/// Default service name per standard service, applied by the constructor only when null is
		/// passed; a service outside the six gets an empty string.
		/// </summary>
		private static string GetDefaultServiceName(TipoServico tipoServico)
		{
			return tipoServico switch
			{
				TipoServico.Inutilizacao => "NFeInutilizacao4", 
				TipoServico.Consulta => "NFeConsultaProtocolo4", 
				TipoServico.StatusServico => "NFeStatusServico4", 
				TipoServico.RecepcaoEvento => "NFeRecepcaoEvento4", 
				TipoServico.Autorizacao => "NFeAutorizacao4", 
				TipoServico.RetAutorizacao => "NFeRetAutorizacao4", 
				_ => string.Empty, 
			};
		}

		/// <summary>
		/// Default operation name. The event default is nfeRecepcaoEvento, which the AN, BA and PR
		/// lists replace with nfeRecepcaoEventoNF through UrlArg.
		/// </summary>
		private static string GetDefaultMethodName(TipoServico tipoServico)
		{
			return tipoServico switch
			{
				TipoServico.Inutilizacao => "nfeInutilizacaoNF", 
				TipoServico.Consulta => "nfeConsultaNF", 
				TipoServico.StatusServico => "nfeStatusServicoNF", 
				TipoServico.RecepcaoEvento => "nfeRecepcaoEvento", 
				TipoServico.Autorizacao => "nfeAutorizacaoLote", 
				TipoServico.RetAutorizacao => "nfeRetAutorizacaoLote", 
				_ => string.Empty, 
			};
		}

		/// <summary>
		/// Creates the list on the first call and returns that same list afterwards. Its order only
		/// sets the order in which entries are added, not how they are found. NFeDistribuicaoDFe is
		/// not in it, so generated states get no key for that service.
		/// </summary>
		private static IList<TipoServico> GetTiposServicos()
		{
			if (tiposServicos == null)
			{
				tiposServicos = new List<TipoServico>
				{
					TipoServico.RecepcaoEvento,
					TipoServico.Inutilizacao,
					TipoServico.Consulta,
					TipoServico.Autorizacao,
					TipoServico.RetAutorizacao,
					TipoServico.StatusServico
				};
			}
			return tiposServicos;
		}

		/// <summary>
		/// Entry whose address comes from GetUrlSVRS. Passing the defaults here gives the same
		/// names the constructor would fill from null. If the table has no address for the service,
		/// Url is an empty string and WsdlUrl becomes just "?wsdl".
		/// </summary>
		private static NFeServiceURL NFeServiceSVRS(string key, TipoServico tipoServico, ModeloDocumento modelo, TipoAmbiente ambiente)
		{
			string urlSVRS = GetUrlSVRS(modelo, ambiente, tipoServico);
			string defaultServiceName = GetDefaultServiceName(tipoServico);
			string defaultMethodName = GetDefaultMethodName(tipoServico);
			return new NFeServiceURL(key, tipoServico, urlSVRS, defaultServiceName, defaultMethodName);
		}

		/// <summary>
		/// Entry whose address comes from GetUrlSVAN; the model plays no part in the address, only
		/// in the key chosen by the caller.
		/// </summary>
		private static NFeServiceURL NFeServiceSVAN(string key, TipoServico tipoServico, TipoAmbiente ambiente)
		{
			string urlSVAN = GetUrlSVAN(ambiente, tipoServico);
			string defaultServiceName = GetDefaultServiceName(tipoServico);
			string defaultMethodName = GetDefaultMethodName(tipoServico);
			return new NFeServiceURL(key, tipoServico, urlSVAN, defaultServiceName, defaultMethodName);
		}

		/// <summary>
		/// Turns the model enum into its value string through EnumUtils before formatting, so
		/// registration keys hold that string rather than the enum member name.
		/// </summary>
		private static string FormatNFeUrl(TipoAmbiente ambiente, TipoServico tipoServico, Estado estado, ModeloDocumento modelo)
		{
			return FormatNFeUrl(ambiente, tipoServico, estado, EnumUtils.GetValueAsString(modelo));
		}

		/// <summary>
		/// Joins environment, state, model and service, in that order, with double underscores; the
		/// enums render as member names. Example: Producao, PR, model text &lt;model&gt;, Consulta
		/// gives Producao__PR__&lt;model&gt;__Consulta.
		/// </summary>
		private static string FormatNFeUrl(TipoAmbiente ambiente, TipoServico tipoServico, Estado estado, string modelo)
		{
			return $"{ambiente}__{estado}__{modelo}__{tipoServico}";
		}

		/// <summary>
		/// Adds one entry per service from GetTiposServicos, each pointing at the GetUrlSVRS
		/// address for the given model and environment. Internal, so it can also be called from
		/// elsewhere in the assembly after the static constructor has run.
		/// </summary>
		internal static void RegisterSefaz(TipoAmbiente ambiente, Estado estado, ModeloDocumento modelo)
		{
			foreach (TipoServico tiposServico in GetTiposServicos())
			{
				string text = FormatNFeUrl(ambiente, tiposServico, estado, modelo);
				NFeServiceURL value = NFeServiceSVRS(text, tiposServico, modelo, ambiente);
				ServicesURLDict.Add(text, value);
			}
		}

		/// <summary>
		/// Same loop as RegisterSefaz, but addresses come from GetUrlSVAN, so the model changes
		/// only the key and not the address.
		/// </summary>
		internal static void RegisterNfeSefaz(TipoAmbiente ambiente, Estado estado, ModeloDocumento modelo)
		{
			foreach (TipoServico tiposServico in GetTiposServicos())
			{
				string text = FormatNFeUrl(ambiente, tiposServico, estado, modelo);
				NFeServiceURL value = NFeServiceSVAN(text, tiposServico, ambiente);
				ServicesURLDict.Add(text, value);
			}
		}

		/// <summary>
		/// Adds one entry per UrlArg using its own address; names left null in the UrlArg are
		/// defaulted by the constructor. Only listed services get keys, so a list that omits a
		/// service leaves no entry for it.
		/// </summary>
		private static void Register(IList<UrlArg> pArgs, TipoAmbiente ambiente, Estado estado, ModeloDocumento modelo)
		{
			foreach (UrlArg pArg in pArgs)
			{
				TipoServico tipoServico = pArg.TipoServico;
				string url = pArg.Url;
				string serviceName = pArg.ServiceName;
				string methodName = pArg.MethodName;
				string text = FormatNFeUrl(ambiente, tipoServico, estado, modelo);
				NFeServiceURL value = new NFeServiceURL(text, tipoServico, url, serviceName, methodName);
				ServicesURLDict.Add(text, value);
			}
		}

		/// <summary>
		/// Like Register, but each entry also gets the GetUrlSVRS address for the same model,
		/// environment and service as its WSDL import address, while requests still go to the
		/// UrlArg address.
		/// </summary>
		private static void RegisterNFCeSefaz(IList<UrlArg> pArgs, TipoAmbiente ambiente, Estado estado, ModeloDocumento modelo)
		{
			foreach (UrlArg pArg in pArgs)
			{
				TipoServico tipoServico = pArg.TipoServico;
				string url = pArg.Url;
				string serviceName = pArg.ServiceName;
				string methodName = pArg.MethodName;
				string text = FormatNFeUrl(ambiente, tipoServico, estado, modelo);
				NFeServiceURL value = new NFeServiceURL(text, tipoServico, url, serviceName, methodName, GetUrlSVRS(modelo, ambiente, tipoServico));
				ServicesURLDict.Add(text, value);
			}
		}

		/// <summary>
		/// Registration record for one service of one state and environment; properties left null
		/// here are later defaulted by the NFeServiceURL constructor.
		/// </summary>
		private sealed class UrlArg
		{
			public TipoServico TipoServico { get; set; }

			public string Url { get; set; }

			public string MethodName { get; set; }

			public string ServiceName { get; set; }

			/// <summary>
			/// Address only: MethodName and ServiceName stay null and get the defaults.
			/// </summary>
			public UrlArg(TipoServico tipoServico, string url)
			{
				TipoServico = tipoServico;
				Url = url;
			}

			/// <summary>
			/// Overrides only the method name; ServiceName stays null and is defaulted.
			/// </summary>
			public UrlArg(TipoServico tipoServico, string url, string methodName)
			{
				TipoServico = tipoServico;
				Url = url;
				MethodName = methodName;
			}

			/// <summary>
			/// Takes methodName before serviceName, the reverse of the NFeServiceURL constructor.
			/// Register and RegisterNFCeSefaz copy the values by property name, so the order
			/// matters only to callers of this constructor.
			/// </summary>
			public UrlArg(TipoServico tipoServico, string url, string methodName, string serviceName)
			{
				TipoServico = tipoServico;
				Url = url;
				MethodName = methodName;
				ServiceName = serviceName;
			}
		}
	}
}
