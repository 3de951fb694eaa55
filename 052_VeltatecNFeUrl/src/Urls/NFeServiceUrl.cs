/*
 * Builds a lookup table, filled once in the static constructor, that maps a composed text key to a
 * web service endpoint and method name for NFe and NFCe services, and answers lookups by
 * environment, Estado, model and service type. Init registers each combination in one of three
 * ways: from explicit UrlArg lists through FillNFeDictionary, or from the fixed per-service tables
 * in GetUrlSVRS and GetUrlSVAN through FillSVRSUrlDictionary and FillSVANUrlDictionary. Every path
 * builds its key with FormatNFeUrl, and GetNFeServiceUrl rebuilds the same key from its arguments,
 * so a lookup succeeds only when both sides produce identical text. A missing method name is
 * filled from the service type by GetMetodoPadrao, and WsdlUrl is recomputed from Url on every
 * read.
 */
namespace Veltatec.NFe.Url.Urls
{
	using System;
	using System.Collections.Generic;
	using Veltatec.Base.Utils;
	using Veltatec.NFe.Model.Enums;
	using Veltatec.NFe.Model.InfNFe.Identificacao;
	using NFe.Url.Enums;

	/// <summary>
	/// Representa a URL de um serviço da NFe
	/// </summary>
	public class NFeServiceUrl
	{
		/// <summary>
		/// Dicionário de urls.
		/// </summary>
		private static readonly NFeServiceUrlDictionary servicesUrlDict;

		/// <summary>
		/// Chave do serviço no dicionário de urls.
		/// </summary>
		private string Key { get; }
		
		/// <summary>
		/// Url do WSDL
		/// </summary>
		public string WsdlUrl => this.GetWsdlUrl();

		/// <summary>
		/// Url do serviço.
		/// </summary>
		public string Url { get; set; }

		/// <summary>
		/// Nome do método.
		/// </summary>
		public string Metodo { get; set; }

		/// <summary>
		/// Inicializa uma instância de NFeServiceUrl.
		/// </summary>
		/// <param name="key">Chave.</param>
		/// <param name="tipoServico">Tipo de serviço.</param>
		/// <param name="url">URL do serviço.</param>
		/// <param name="metodo">Nome do método.</param>
		protected NFeServiceUrl(string key, TipoServico tipoServico, string url, string metodo)
		{
			// Key is the same dictionary key under which this instance is stored, so ToString of a
			// registered entry returns that key.
			this.Key = key;
			this.Url = url;
			// UrlArg entries built with the two-argument constructor carry a null Metodo, and this
			// fallback gives them the default method for their service type. For example, an AM
			// RecepcaoEvento entry gets "nfeRecepcaoEvento", while the BA entry's explicit
			// "nfeRecepcaoEventoNF" is kept. Entries created through NFeService already pass
			// GetMetodoPadrao's result, which is never null, so the fallback does not change them.
			this.Metodo = metodo ?? GetMetodoPadrao(tipoServico);
		}

		/// <summary>
		/// Inicializa a classe.
		/// </summary>
		static NFeServiceUrl()
		{
			// The dictionary must exist before Init runs, because every Fill method adds straight
			// into servicesUrlDict. Reversing these two lines would make the first Add dereference
			// a null field. The runtime runs this static constructor before the first static
			// member access or instance creation, so GetNFeServiceUrl always sees a filled table.
			servicesUrlDict = new NFeServiceUrlDictionary();
			// Init registers every endpoint eagerly. Any entry it does not add cannot be found
			// later, because nothing else in this class writes to the dictionary.
			Init();
		}

		/// <summary>
		/// Inicializa o dicionário
		/// </summary>
		private static void Init()
		{
			// This is the six-service set used for every SVRS registration below.
			// FillSVRSUrlDictionary only reads it, so one list serves all calls. GetUrlSVRS has a
			// URL for each of these six, so no SVRS entry gets an empty Url.
			var tiposServicos = new List<TipoServico>
			{
				TipoServico.RecepcaoEvento,
				TipoServico.Inutilizacao,
				TipoServico.Consulta,
				TipoServico.Autorizacao,
				TipoServico.RetAutorizacao,
				TipoServico.StatusServico
			};

			// The AN homologation environment registers only RecepcaoEvento, so a lookup for any
			// other AN homologation service has no key in the table. The explicit method name
			// overrides the default that GetMetodoPadrao would give.
			var urls = new List<UrlArg>
			{
				new UrlArg(TipoServico.RecepcaoEvento,
					"https://hom.nfe.fazenda.gov.br/NFeRecepcaoEvento4/NFeRecepcaoEvento4.asmx", "nfeRecepcaoEventoNF")
			};
			// Each UrlArg becomes one dictionary entry whose key combines this environment,
			// Estado, model and the arg's own service type.
			FillNFeDictionary(urls, TipoAmbiente.Homologacao, Estado.AN, ModeloDocumento.NFe);

			// Reusing the local variable is safe because FillNFeDictionary has already copied each
			// arg's values into new NFeServiceUrl instances before the list is replaced.
			urls = new List<UrlArg>
			{
				new UrlArg(TipoServico.RecepcaoEvento,
					"https://www.nfe.fazenda.gov.br/NFeRecepcaoEvento4/NFeRecepcaoEvento4.asmx", "nfeRecepcaoEventoNF"),
				new UrlArg(TipoServico.NFeDistribuicaoDFe,
                    "https://www1.nfe.fazenda.gov.br/NFeDistribuicaoDFe/NFeDistribuicaoDFe.asmx",
                    "nfeDistDFeInteresse")
			};
			// NFeDistribuicaoDFe needs its explicit method name because GetMetodoPadrao falls to
			// its default branch for this service and would return an empty string. It is
			// registered only here, for AN in production, since the shared six-service lists do
			// not include it.
			FillNFeDictionary(urls, TipoAmbiente.Producao, Estado.AN, ModeloDocumento.NFe);

			#region SVRS
			// An Estado served through SVRS is registered as a Homologacao call and a Producao
			// call. Each call adds six entries whose URLs come from GetUrlSVRS, and for NFe the
			// NFe hosts are chosen.
			FillSVRSUrlDictionary(TipoAmbiente.Homologacao, Estado.AC, ModeloDocumento.NFe, ref tiposServicos);
			FillSVRSUrlDictionary(TipoAmbiente.Producao, Estado.AC, ModeloDocumento.NFe, ref tiposServicos);

			// This is the same SVRS pattern for AP: two calls and twelve entries in total.
			FillSVRSUrlDictionary(TipoAmbiente.Homologacao, Estado.AP, ModeloDocumento.NFe, ref tiposServicos);
			FillSVRSUrlDictionary(TipoAmbiente.Producao, Estado.AP, ModeloDocumento.NFe, ref tiposServicos);
			#endregion

			#region AM, BA, GO, MT, MS, MA, PA, PR, PE
			// These lists give no method names, so each entry falls back to GetMetodoPadrao in the
			// constructor. For example, Autorizacao gets "nfeAutorizacaoLote".
			urls = new List<UrlArg>
			{
				new UrlArg(TipoServico.Inutilizacao,
					"https://homnfe.sefaz.am.gov.br/services2/services/NfeInutilizacao4"),
				new UrlArg(TipoServico.Consulta,
					"https://homnfe.sefaz.am.gov.br/services2/services/NfeConsulta4"),
				new UrlArg(TipoServico.StatusServico,
					"https://homnfe.sefaz.am.gov.br/services2/services/NfeStatusServico4"),
				new UrlArg(TipoServico.RecepcaoEvento,
					"https://homnfe.sefaz.am.gov.br/services2/services/RecepcaoEvento4"),
				new UrlArg(TipoServico.Autorizacao,
					"https://homnfe.sefaz.am.gov.br/services2/services/NfeAutorizacao4"),
				new UrlArg(TipoServico.RetAutorizacao,
					"https://homnfe.sefaz.am.gov.br/services2/services/NfeRetAutorizacao4")
			};
			// Six entries for AM, NFe, homologation, one for each service type in the list.
			FillNFeDictionary(urls, TipoAmbiente.Homologacao, Estado.AM, ModeloDocumento.NFe);

			// The production list mirrors the homologation list service for service. Only the host
			// differs.
			urls = new List<UrlArg>
			{
				new UrlArg(TipoServico.Inutilizacao,
					"https://nfe.sefaz.am.gov.br/services2/services/NfeInutilizacao4"),
				new UrlArg(TipoServico.Consulta,
					"https://nfe.sefaz.am.gov.br/services2/services/NfeConsulta4"),
				new UrlArg(TipoServico.StatusServico,
					"https://nfe.sefaz.am.gov.br/services2/services/NfeStatusServico4"),
				new UrlArg(TipoServico.RecepcaoEvento,
					"https://nfe.sefaz.am.gov.br/services2/services/RecepcaoEvento4"),
				new UrlArg(TipoServico.Autorizacao,
					"https://nfe.sefaz.am.gov.br/services2/services/NfeAutorizacao4"),
				new UrlArg(TipoServico.RetAutorizacao,
					"https://nfe.sefaz.am.gov.br/services2/services/NfeRetAutorizacao4")
			};
			// These are keyed with TipoAmbiente.Producao, so they never collide with the
			// homologation keys added above for the same Estado and model.
			FillNFeDictionary(urls, TipoAmbiente.Producao, Estado.AM, ModeloDocumento.NFe);

			// Only RecepcaoEvento carries an explicit method here, and it replaces the default
			// "nfeRecepcaoEvento". The other five services use their defaults.
			urls = new List<UrlArg>
			{
				new UrlArg(TipoServico.Inutilizacao,
					"https://hnfe.sefaz.ba.gov.br/webservices/NFeInutilizacao4/NFeInutilizacao4.asmx"),
				new UrlArg(TipoServico.Consulta,
					"https://hnfe.sefaz.ba.gov.br/webservices/NFeConsultaProtocolo4/NFeConsultaProtocolo4.asmx"),
				new UrlArg(TipoServico.StatusServico,
					"https://hnfe.sefaz.ba.gov.br/webservices/NFeStatusServico4/NFeStatusServico4.asmx"),
				new UrlArg(TipoServico.RecepcaoEvento,
					"https://hnfe.sefaz.ba.gov.br/webservices/NFeRecepcaoEvento4/NFeRecepcaoEvento4.asmx",
					"nfeRecepcaoEventoNF"),
				new UrlArg(TipoServico.Autorizacao,
					"https://hnfe.sefaz.ba.gov.br/webservices/NFeAutorizacao4/NFeAutorizacao4.asmx"),
				new UrlArg(TipoServico.RetAutorizacao,
					"https://hnfe.sefaz.ba.gov.br/webservices/NFeRetAutorizacao4/NFeRetAutorizacao4.asmx")
			};
			// Six entries for BA, NFe, homologation.
			FillNFeDictionary(urls, TipoAmbiente.Homologacao, Estado.BA, ModeloDocumento.NFe);

			urls = new List<UrlArg>
			{
				new UrlArg(TipoServico.Inutilizacao,
					"https://nfe.sefaz.ba.gov.br/webservices/NFeInutilizacao4/NFeInutilizacao4.asmx"),
				new UrlArg(TipoServico.Consulta,
					"https://nfe.sefaz.ba.gov.br/webservices/NFeConsultaProtocolo4/NFeConsultaProtocolo4.asmx"),
				new UrlArg(TipoServico.StatusServico,
					"https://nfe.sefaz.ba.gov.br/webservices/NFeStatusServico4/NFeStatusServico4.asmx"),
				new UrlArg(TipoServico.RecepcaoEvento,
					"https://nfe.sefaz.ba.gov.br/webservices/NFeRecepcaoEvento4/NFeRecepcaoEvento4.asmx",
					"nfeRecepcaoEventoNF"),
				new UrlArg(TipoServico.Autorizacao,
					"https://nfe.sefaz.ba.gov.br/webservices/NFeAutorizacao4/NFeAutorizacao4.asmx"),
				new UrlArg(TipoServico.RetAutorizacao,
					"https://nfe.sefaz.ba.gov.br/webservices/NFeRetAutorizacao4/NFeRetAutorizacao4.asmx")
			};
			// Six entries for BA, NFe, production, with the same explicit RecepcaoEvento method as
			// in homologation.
			FillNFeDictionary(urls, TipoAmbiente.Producao, Estado.BA, ModeloDocumento.NFe);

			// These URLs already contain "?wsdl", so GetWsdlUrl returns them unchanged instead of
			// appending a second suffix. Url itself keeps the suffix too.
			urls = new List<UrlArg>
			{
				new UrlArg(TipoServico.Inutilizacao,
					"https://homolog.sefaz.go.gov.br/nfe/services/NFeInutilizacao4?wsdl"),
				new UrlArg(TipoServico.Consulta,
					"https://homolog.sefaz.go.gov.br/nfe/services/NFeConsultaProtocolo4?wsdl"),
				new UrlArg(TipoServico.StatusServico,
					"https://homolog.sefaz.go.gov.br/nfe/services/NFeStatusServico4?wsdl"),
				new UrlArg(TipoServico.RecepcaoEvento,
					"https://homolog.sefaz.go.gov.br/nfe/services/NFeRecepcaoEvento4?wsdl"),
				new UrlArg(TipoServico.Autorizacao,
					"https://homolog.sefaz.go.gov.br/nfe/services/NFeAutorizacao4?wsdl"),
				new UrlArg(TipoServico.RetAutorizacao,
					"https://homolog.sefaz.go.gov.br/nfe/services/NFeRetAutorizacao4?wsdl"),
			};
			// Six entries for GO, NFe, homologation.
			FillNFeDictionary(urls, TipoAmbiente.Homologacao, Estado.GO, ModeloDocumento.NFe);

			urls = new List<UrlArg>
			{
				new UrlArg(TipoServico.Inutilizacao,
					"https://nfe.sefaz.go.gov.br/nfe/services/NFeInutilizacao4?wsdl"),
				new UrlArg(TipoServico.Consulta,
					"https://nfe.sefaz.go.gov.br/nfe/services/NFeConsultaProtocolo4?wsdl"),
				new UrlArg(TipoServico.StatusServico,
					"https://nfe.sefaz.go.gov.br/nfe/services/NFeStatusServico4?wsdl"),
				new UrlArg(TipoServico.RecepcaoEvento,
					"https://nfe.sefaz.go.gov.br/nfe/services/NFeRecepcaoEvento4?wsdl"),
				new UrlArg(TipoServico.Autorizacao,
					"https://nfe.sefaz.go.gov.br/nfe/services/NFeAutorizacao4?wsdl"),
				new UrlArg(TipoServico.RetAutorizacao,
					"https://nfe.sefaz.go.gov.br/nfe/services/NFeRetAutorizacao4?wsdl"),
			};
			// Six entries for GO, NFe, production.
			FillNFeDictionary(urls, TipoAmbiente.Producao, Estado.GO, ModeloDocumento.NFe);

			// All six MT services here use default method names.
			urls = new List<UrlArg>
			{
				new UrlArg(TipoServico.Inutilizacao,
					"https://homologacao.sefaz.mt.gov.br/nfews/v2/services/NfeInutilizacao4"),
				new UrlArg(TipoServico.Consulta,
					"https://homologacao.sefaz.mt.gov.br/nfews/v2/services/NfeConsulta4"),
				new UrlArg(TipoServico.StatusServico,
					"https://homologacao.sefaz.mt.gov.br/nfews/v2/services/NfeStatusServico4"),
				new UrlArg(TipoServico.RecepcaoEvento,
					"https://homologacao.sefaz.mt.gov.br/nfews/v2/services/RecepcaoEvento4"),
				new UrlArg(TipoServico.Autorizacao,
					"https://homologacao.sefaz.mt.gov.br/nfews/v2/services/NfeAutorizacao4"),
				new UrlArg(TipoServico.RetAutorizacao,
					"https://homologacao.sefaz.mt.gov.br/nfews/v2/services/NfeRetAutorizacao4"),
			};
			// Six entries for MT, NFe, homologation.
			FillNFeDictionary(urls, TipoAmbiente.Homologacao, Estado.MT, ModeloDocumento.NFe);

			urls = new List<UrlArg>
			{
				new UrlArg(TipoServico.Inutilizacao,
					"https://nfe.sefaz.mt.gov.br/nfews/v2/services/NfeInutilizacao4"),
				new UrlArg(TipoServico.Consulta,
					"https://nfe.sefaz.mt.gov.br/nfews/v2/services/NfeConsulta4"),
				new UrlArg(TipoServico.StatusServico,
					"https://nfe.sefaz.mt.gov.br/nfews/v2/services/NfeStatusServico4"),
				new UrlArg(TipoServico.RecepcaoEvento,
					"https://nfe.sefaz.mt.gov.br/nfews/v2/services/RecepcaoEvento4"),
				new UrlArg(TipoServico.Autorizacao,
					"https://nfe.sefaz.mt.gov.br/nfews/v2/services/NfeAutorizacao4"),
				new UrlArg(TipoServico.RetAutorizacao,
					"https://nfe.sefaz.mt.gov.br/nfews/v2/services/NfeRetAutorizacao4"),
			};
			// Six entries for MT, NFe, production.
			FillNFeDictionary(urls, TipoAmbiente.Producao, Estado.MT, ModeloDocumento.NFe);

			// All six MS services here use default method names.
			urls = new List<UrlArg>
			{
				new UrlArg(TipoServico.Inutilizacao,
					"https://hom.nfe.sefaz.ms.gov.br/ws/NFeInutilizacao4"),
				new UrlArg(TipoServico.Consulta,
					"https://hom.nfe.sefaz.ms.gov.br/ws/NFeConsultaProtocolo4"),
				new UrlArg(TipoServico.StatusServico,
					"https://hom.nfe.sefaz.ms.gov.br/ws/NFeStatusServico4"),
				new UrlArg(TipoServico.RecepcaoEvento,
					"https://hom.nfe.sefaz.ms.gov.br/ws/NFeRecepcaoEvento4"),
				new UrlArg(TipoServico.Autorizacao,
					"https://hom.nfe.sefaz.ms.gov.br/ws/NFeAutorizacao4"),
				new UrlArg(TipoServico.RetAutorizacao,
					"https://hom.nfe.sefaz.ms.gov.br/ws/NFeRetAutorizacao4"),
			};
			// Six entries for MS, NFe, homologation.
			FillNFeDictionary(urls, TipoAmbiente.Homologacao, Estado.MS, ModeloDocumento.NFe);

			urls = new List<UrlArg>
			{
				new UrlArg(TipoServico.Inutilizacao,
					"https://nfe.sefaz.ms.gov.br/ws/NFeInutilizacao4"),
				new UrlArg(TipoServico.Consulta,
					"https://nfe.sefaz.ms.gov.br/ws/NFeConsultaProtocolo4"),
				new UrlArg(TipoServico.StatusServico,
					"https://nfe.sefaz.ms.gov.br/ws/NFeStatusServico4"),
				new UrlArg(TipoServico.RecepcaoEvento,
					"https://nfe.sefaz.ms.gov.br/ws/NFeRecepcaoEvento4"),
				new UrlArg(TipoServico.Autorizacao,
					"https://nfe.sefaz.ms.gov.br/ws/NFeAutorizacao4"),
				new UrlArg(TipoServico.RetAutorizacao,
					"https://nfe.sefaz.ms.gov.br/ws/NFeRetAutorizacao4"),
			};
			// Six entries for MS, NFe, production.
			FillNFeDictionary(urls, TipoAmbiente.Producao, Estado.MS, ModeloDocumento.NFe);

			// MA NFe is registered through SVAN, which takes its URLs from GetUrlSVAN. That table
			// does not depend on the model, and the six services come from FillSVANUrlDictionary's
			// own list.
			FillSVANUrlDictionary(TipoAmbiente.Homologacao, Estado.MA, ModeloDocumento.NFe);
			FillSVANUrlDictionary(TipoAmbiente.Producao, Estado.MA, ModeloDocumento.NFe);
			
			// PA NFe uses SVRS, even though it sits in the same region block as the Estados that
			// have explicit lists.
			FillSVRSUrlDictionary(TipoAmbiente.Homologacao, Estado.PA, ModeloDocumento.NFe, ref tiposServicos);
			FillSVRSUrlDictionary(TipoAmbiente.Producao, Estado.PA, ModeloDocumento.NFe, ref tiposServicos);

			// As in BA, only RecepcaoEvento overrides the default method here.
			urls = new List<UrlArg>
			{
				new UrlArg(TipoServico.Inutilizacao,
					"https://homologacao.nfe.sefa.pr.gov.br/nfe/NFeInutilizacao4"),
				new UrlArg(TipoServico.Consulta,
					"https://homologacao.nfe.sefa.pr.gov.br/nfe/NFeConsultaProtocolo4"),
				new UrlArg(TipoServico.StatusServico,
					"https://homologacao.nfe.sefa.pr.gov.br/nfe/NFeStatusServico4"),
				new UrlArg(TipoServico.RecepcaoEvento,
					"https://homologacao.nfe.sefa.pr.gov.br/nfe/NFeRecepcaoEvento4",
					"nfeRecepcaoEventoNF"),
				new UrlArg(TipoServico.Autorizacao,
					"https://homologacao.nfe.sefa.pr.gov.br/nfe/NFeAutorizacao4"),
				new UrlArg(TipoServico.RetAutorizacao,
					"https://homologacao.nfe.sefa.pr.gov.br/nfe/NFeRetAutorizacao4"),
			};
			// Six entries for PR, NFe, homologation.
			FillNFeDictionary(urls, TipoAmbiente.Homologacao, Estado.PR, ModeloDocumento.NFe);

			urls = new List<UrlArg>
			{
				new UrlArg(TipoServico.Inutilizacao,
					"https://nfe.sefa.pr.gov.br/nfe/NFeInutilizacao4"),
				new UrlArg(TipoServico.Consulta,
					"https://nfe.sefa.pr.gov.br/nfe/NFeConsultaProtocolo4"),
				new UrlArg(TipoServico.StatusServico,
					"https://nfe.sefa.pr.gov.br/nfe/NFeStatusServico4"),
				new UrlArg(TipoServico.RecepcaoEvento,
					"https://nfe.sefa.pr.gov.br/nfe/NFeRecepcaoEvento4",
					"nfeRecepcaoEventoNF"),
				new UrlArg(TipoServico.Autorizacao,
					"https://nfe.sefa.pr.gov.br/nfe/NFeAutorizacao4"),
				new UrlArg(TipoServico.RetAutorizacao,
					"https://nfe.sefa.pr.gov.br/nfe/NFeRetAutorizacao4"),
			};
			// Six entries for PR, NFe, production.
			FillNFeDictionary(urls, TipoAmbiente.Producao, Estado.PR, ModeloDocumento.NFe);

			// All six PE NFe services use default method names.
			urls = new List<UrlArg>
			{
				new UrlArg(TipoServico.Inutilizacao,
					"https://nfehomolog.sefaz.pe.gov.br/nfe-service/services/NFeInutilizacao4"),
				new UrlArg(TipoServico.Consulta,
					"https://nfehomolog.sefaz.pe.gov.br/nfe-service/services/NFeConsultaProtocolo4"),
				new UrlArg(TipoServico.StatusServico,
					"https://nfehomolog.sefaz.pe.gov.br/nfe-service/services/NFeStatusServico4"),
				new UrlArg(TipoServico.RecepcaoEvento,
					"https://nfehomolog.sefaz.pe.gov.br/nfe-service/services/NFeRecepcaoEvento4"),
				new UrlArg(TipoServico.Autorizacao,
					"https://nfehomolog.sefaz.pe.gov.br/nfe-service/services/NFeAutorizacao4"),
				new UrlArg(TipoServico.RetAutorizacao,
					"https://nfehomolog.sefaz.pe.gov.br/nfe-service/services/NFeRetAutorizacao4"),
			};
			// Six entries for PE, NFe, homologation.
			FillNFeDictionary(urls, TipoAmbiente.Homologacao, Estado.PE, ModeloDocumento.NFe);

			urls = new List<UrlArg>
			{
				new UrlArg(TipoServico.Inutilizacao,
					"https://nfe.sefaz.pe.gov.br/nfe-service/services/NFeInutilizacao4"),
				new UrlArg(TipoServico.Consulta,
					"https://nfe.sefaz.pe.gov.br/nfe-service/services/NFeConsultaProtocolo4"),
				new UrlArg(TipoServico.StatusServico,
					"https://nfe.sefaz.pe.gov.br/nfe-service/services/NFeStatusServico4"),
				new UrlArg(TipoServico.RecepcaoEvento,
					"https://nfe.sefaz.pe.gov.br/nfe-service/services/NFeRecepcaoEvento4"),
				new UrlArg(TipoServico.Autorizacao,
					"https://nfe.sefaz.pe.gov.br/nfe-service/services/NFeAutorizacao4"),
				new UrlArg(TipoServico.RetAutorizacao,
					"https://nfe.sefaz.pe.gov.br/nfe-service/services/NFeRetAutorizacao4"),
			};
			// Six entries for PE, NFe, production. PE NFCe is registered through SVRS further
			// down.
			FillNFeDictionary(urls, TipoAmbiente.Producao, Estado.PE, ModeloDocumento.NFe);
			#endregion

			#region RN, RO, TO
			// RN, RO and TO NFe all go through SVRS, twelve entries each.
			FillSVRSUrlDictionary(TipoAmbiente.Homologacao, Estado.RN, ModeloDocumento.NFe, ref tiposServicos);
			FillSVRSUrlDictionary(TipoAmbiente.Producao, Estado.RN, ModeloDocumento.NFe, ref tiposServicos);

			FillSVRSUrlDictionary(TipoAmbiente.Homologacao, Estado.RO, ModeloDocumento.NFe, ref tiposServicos);
			FillSVRSUrlDictionary(TipoAmbiente.Producao, Estado.RO, ModeloDocumento.NFe, ref tiposServicos);

			FillSVRSUrlDictionary(TipoAmbiente.Homologacao, Estado.TO, ModeloDocumento.NFe, ref tiposServicos);
			FillSVRSUrlDictionary(TipoAmbiente.Producao, Estado.TO, ModeloDocumento.NFe, ref tiposServicos);
			#endregion

			#region NFC-e
			// The NFCe registrations pass ModeloDocumento.NFCe. That changes the key's model part,
			// and GetUrlSVRS takes its non-NFe branch, so the NFCe hosts are used instead of the
			// NFe hosts.
			FillSVRSUrlDictionary(TipoAmbiente.Homologacao, Estado.AC, ModeloDocumento.NFCe, ref tiposServicos);
			FillSVRSUrlDictionary(TipoAmbiente.Producao, Estado.AC, ModeloDocumento.NFCe, ref tiposServicos);

			// AP NFCe: twelve SVRS entries.
			FillSVRSUrlDictionary(TipoAmbiente.Homologacao, Estado.AP, ModeloDocumento.NFCe, ref tiposServicos);
			FillSVRSUrlDictionary(TipoAmbiente.Producao, Estado.AP, ModeloDocumento.NFCe, ref tiposServicos);

			// The order of the args does not matter. Each arg is keyed by its own service type,
			// not by its position, so this reordered list still maps each service to its own URL.
			urls = new List<UrlArg>
			{
				new UrlArg(TipoServico.Autorizacao,
					"https://homnfce.sefaz.am.gov.br/nfce-services/services/NfeAutorizacao4"),
				new UrlArg(TipoServico.RetAutorizacao,
					"https://homnfce.sefaz.am.gov.br/nfce-services/services/NfeRetAutorizacao4"),
				new UrlArg(TipoServico.Inutilizacao,
					"https://homnfce.sefaz.am.gov.br/nfce-services/services/NfeInutilizacao4"),
				new UrlArg(TipoServico.Consulta,
					"https://homnfce.sefaz.am.gov.br/nfce-services/services/NfeConsulta4"),
				new UrlArg(TipoServico.StatusServico,
					"https://homnfce.sefaz.am.gov.br/nfce-services/services/NfeStatusServico4"),
				new UrlArg(TipoServico.RecepcaoEvento,
					"https://homnfce.sefaz.am.gov.br/nfce-services/services/RecepcaoEvento4"),
			};
			// Six entries for AM, NFCe, homologation.
			FillNFeDictionary(urls, TipoAmbiente.Homologacao, Estado.AM, ModeloDocumento.NFCe);

			urls = new List<UrlArg>
			{
				new UrlArg(TipoServico.Autorizacao,
					"https://nfce.sefaz.am.gov.br/nfce-services/services/NfeAutorizacao4"),
				new UrlArg(TipoServico.RetAutorizacao,
					"https://nfce.sefaz.am.gov.br/nfce-services/services/NfeRetAutorizacao4"),
				new UrlArg(TipoServico.Inutilizacao,
					"https://nfce.sefaz.am.gov.br/nfce-services/services/NfeInutilizacao4"),
				new UrlArg(TipoServico.Consulta,
					"https://nfce.sefaz.am.gov.br/nfce-services/services/NfeConsulta4"),
				new UrlArg(TipoServico.StatusServico,
					"https://nfce.sefaz.am.gov.br/nfce-services/services/NfeStatusServico4"),
				new UrlArg(TipoServico.RecepcaoEvento,
					"https://nfce.sefaz.am.gov.br/nfce-services/services/RecepcaoEvento4"),
			};
			// Six entries for AM, NFCe, production.
			FillNFeDictionary(urls, TipoAmbiente.Producao, Estado.AM, ModeloDocumento.NFCe);

			// BA NFCe goes through SVRS, while BA NFe above uses its own explicit list. Both
			// coexist because the model is part of the key.
			FillSVRSUrlDictionary(TipoAmbiente.Homologacao, Estado.BA, ModeloDocumento.NFCe, ref tiposServicos);
			FillSVRSUrlDictionary(TipoAmbiente.Producao, Estado.BA, ModeloDocumento.NFCe, ref tiposServicos);

			// GO NFCe uses the same URLs as GO NFe. They are still stored as separate entries,
			// because the key's model part differs.
			urls = new List<UrlArg>
			{
				new UrlArg(TipoServico.Autorizacao,
					"https://homolog.sefaz.go.gov.br/nfe/services/NFeAutorizacao4?wsdl"),
				new UrlArg(TipoServico.RetAutorizacao,
					"https://homolog.sefaz.go.gov.br/nfe/services/NFeRetAutorizacao4?wsdl"),
				new UrlArg(TipoServico.Inutilizacao,
					"https://homolog.sefaz.go.gov.br/nfe/services/NFeInutilizacao4?wsdl"),
				new UrlArg(TipoServico.Consulta,
					"https://homolog.sefaz.go.gov.br/nfe/services/NFeConsultaProtocolo4?wsdl"),
				new UrlArg(TipoServico.StatusServico,
					"https://homolog.sefaz.go.gov.br/nfe/services/NFeStatusServico4?wsdl"),
				new UrlArg(TipoServico.RecepcaoEvento,
					"https://homolog.sefaz.go.gov.br/nfe/services/NFeRecepcaoEvento4?wsdl"),
			};
			// Six entries for GO, NFCe, homologation.
			FillNFeDictionary(urls, TipoAmbiente.Homologacao, Estado.GO, ModeloDocumento.NFCe);

			urls = new List<UrlArg>
			{
				new UrlArg(TipoServico.Autorizacao,
					"https://nfe.sefaz.go.gov.br/nfe/services/NFeAutorizacao4?wsdl"),
				new UrlArg(TipoServico.RetAutorizacao,
					"https://nfe.sefaz.go.gov.br/nfe/services/NFeRetAutorizacao4?wsdl"),
				new UrlArg(TipoServico.Inutilizacao,
					"https://nfe.sefaz.go.gov.br/nfe/services/NFeInutilizacao4?wsdl"),
				new UrlArg(TipoServico.Consulta,
					"https://nfe.sefaz.go.gov.br/nfe/services/NFeConsultaProtocolo4?wsdl"),
				new UrlArg(TipoServico.StatusServico,
					"https://nfe.sefaz.go.gov.br/nfe/services/NFeStatusServico4?wsdl"),
				new UrlArg(TipoServico.RecepcaoEvento,
					"https://nfe.sefaz.go.gov.br/nfe/services/NFeRecepcaoEvento4?wsdl"),
			};
			// Six entries for GO, NFCe, production.
			FillNFeDictionary(urls, TipoAmbiente.Producao, Estado.GO, ModeloDocumento.NFCe);
			
			// MT NFCe uses its own list, separate from the MT NFe list above.
			urls = new List<UrlArg>
			{
				new UrlArg(TipoServico.Autorizacao,
					"https://homologacao.sefaz.mt.gov.br/nfcews/services/NfeAutorizacao4"),
				new UrlArg(TipoServico.RetAutorizacao,
					"https://homologacao.sefaz.mt.gov.br/nfcews/services/NfeRetAutorizacao4"),
				new UrlArg(TipoServico.Inutilizacao,
					"https://homologacao.sefaz.mt.gov.br/nfcews/services/NfeInutilizacao4"),
				new UrlArg(TipoServico.Consulta,
					"https://homologacao.sefaz.mt.gov.br/nfcews/services/NfeConsulta4"),
				new UrlArg(TipoServico.StatusServico,
					"https://homologacao.sefaz.mt.gov.br/nfcews/services/NfeStatusServico4"),
				new UrlArg(TipoServico.RecepcaoEvento,
					"https://homologacao.sefaz.mt.gov.br/nfcews/services/RecepcaoEvento4"),
			};
			// Six entries for MT, NFCe, homologation.
			FillNFeDictionary(urls, TipoAmbiente.Homologacao, Estado.MT, ModeloDocumento.NFCe);

			urls = new List<UrlArg>
			{
				new UrlArg(TipoServico.Autorizacao,
					"https://nfce.sefaz.mt.gov.br/nfcews/services/NfeAutorizacao4"),
				new UrlArg(TipoServico.RetAutorizacao,
					"https://nfce.sefaz.mt.gov.br/nfcews/services/NfeRetAutorizacao4"),
				new UrlArg(TipoServico.Inutilizacao,
					"https://nfce.sefaz.mt.gov.br/nfcews/services/NfeInutilizacao4"),
				new UrlArg(TipoServico.Consulta,
					"https://nfce.sefaz.mt.gov.br/nfcews/services/NfeConsulta4"),
				new UrlArg(TipoServico.StatusServico,
					"https://nfce.sefaz.mt.gov.br/nfcews/services/NfeStatusServico4"),
				new UrlArg(TipoServico.RecepcaoEvento,
					"https://nfce.sefaz.mt.gov.br/nfcews/services/RecepcaoEvento4"),
			};
			// Six entries for MT, NFCe, production.
			FillNFeDictionary(urls, TipoAmbiente.Producao, Estado.MT, ModeloDocumento.NFCe);

			// All six MS NFCe services use default method names.
			urls = new List<UrlArg>
			{
				new UrlArg(TipoServico.Autorizacao,
					"https://hom.nfce.sefaz.ms.gov.br/ws/NFeAutorizacao4"),
				new UrlArg(TipoServico.RetAutorizacao,
					"https://hom.nfce.sefaz.ms.gov.br/ws/NFeRetAutorizacao4"),
				new UrlArg(TipoServico.Inutilizacao,
					"https://hom.nfce.sefaz.ms.gov.br/ws/NFeInutilizacao4"),
				new UrlArg(TipoServico.Consulta,
					"https://hom.nfce.sefaz.ms.gov.br/ws/NFeConsultaProtocolo4"),
				new UrlArg(TipoServico.StatusServico,
					"https://hom.nfce.sefaz.ms.gov.br/ws/NFeStatusServico4"),
				new UrlArg(TipoServico.RecepcaoEvento,
					"https://hom.nfce.sefaz.ms.gov.br/ws/NFeRecepcaoEvento4"),
			};
			// Six entries for MS, NFCe, homologation.
			FillNFeDictionary(urls, TipoAmbiente.Homologacao, Estado.MS, ModeloDocumento.NFCe);

			urls = new List<UrlArg>
			{
				new UrlArg(TipoServico.Autorizacao,
					"https://nfce.sefaz.ms.gov.br/ws/NFeAutorizacao4"),
				new UrlArg(TipoServico.RetAutorizacao,
					"https://nfce.sefaz.ms.gov.br/ws/NFeRetAutorizacao4"),
				new UrlArg(TipoServico.Inutilizacao,
					"https://nfce.sefaz.ms.gov.br/ws/NFeInutilizacao4"),
				new UrlArg(TipoServico.Consulta,
					"https://nfce.sefaz.ms.gov.br/ws/NFeConsultaProtocolo4"),
				new UrlArg(TipoServico.StatusServico,
					"https://nfce.sefaz.ms.gov.br/ws/NFeStatusServico4"),
				new UrlArg(TipoServico.RecepcaoEvento,
					"https://nfce.sefaz.ms.gov.br/ws/NFeRecepcaoEvento4"),
			};
			// Six entries for MS, NFCe, production.
			FillNFeDictionary(urls, TipoAmbiente.Producao, Estado.MS, ModeloDocumento.NFCe);

			// MA NFCe uses SVRS, unlike MA NFe, which uses SVAN.
			FillSVRSUrlDictionary(TipoAmbiente.Homologacao, Estado.MA, ModeloDocumento.NFCe, ref tiposServicos);
			FillSVRSUrlDictionary(TipoAmbiente.Producao, Estado.MA, ModeloDocumento.NFCe, ref tiposServicos);
			
			// PA NFCe: twelve SVRS entries.
			FillSVRSUrlDictionary(TipoAmbiente.Homologacao, Estado.PA, ModeloDocumento.NFCe, ref tiposServicos);
			FillSVRSUrlDictionary(TipoAmbiente.Producao, Estado.PA, ModeloDocumento.NFCe, ref tiposServicos);

			// As in the PR NFe lists, only RecepcaoEvento overrides the default method.
			urls = new List<UrlArg>
			{
				new UrlArg(TipoServico.Autorizacao,
					"https://homologacao.nfce.sefa.pr.gov.br/nfce/NFeAutorizacao4"),
				new UrlArg(TipoServico.RetAutorizacao,
					"https://homologacao.nfce.sefa.pr.gov.br/nfce/NFeRetAutorizacao4"),
				new UrlArg(TipoServico.Consulta,
					"https://homologacao.nfce.sefa.pr.gov.br/nfce/NFeConsultaProtocolo4"),
				new UrlArg(TipoServico.Inutilizacao,
					"https://homologacao.nfce.sefa.pr.gov.br/nfce/NFeInutilizacao4"),
				new UrlArg(TipoServico.StatusServico,
					"https://homologacao.nfce.sefa.pr.gov.br/nfce/NFeStatusServico4"),
				new UrlArg(TipoServico.RecepcaoEvento,
					"https://homologacao.nfce.sefa.pr.gov.br/nfce/NFeRecepcaoEvento4",
					"nfeRecepcaoEventoNF"),
			};
			// Six entries for PR, NFCe, homologation.
			FillNFeDictionary(urls, TipoAmbiente.Homologacao, Estado.PR, ModeloDocumento.NFCe);

			urls = new List<UrlArg>
			{
				new UrlArg(TipoServico.Autorizacao,
					"https://nfce.sefa.pr.gov.br/nfce/NFeAutorizacao4"),
				new UrlArg(TipoServico.RetAutorizacao,
					"https://nfce.sefa.pr.gov.br/nfce/NFeRetAutorizacao4"),
				new UrlArg(TipoServico.Consulta,
					"https://nfce.sefa.pr.gov.br/nfce/NFeConsultaProtocolo4"),
				new UrlArg(TipoServico.Inutilizacao,
					"https://nfce.sefa.pr.gov.br/nfce/NFeInutilizacao4"),
				new UrlArg(TipoServico.StatusServico,
					"https://nfce.sefa.pr.gov.br/nfce/NFeStatusServico4"),
				new UrlArg(TipoServico.RecepcaoEvento,
					"https://nfce.sefa.pr.gov.br/nfce/NFeRecepcaoEvento4",
					"nfeRecepcaoEventoNF"),
			};
			// Six entries for PR, NFCe, production.
			FillNFeDictionary(urls, TipoAmbiente.Producao, Estado.PR, ModeloDocumento.NFCe);

			// PE NFCe goes through SVRS, unlike PE NFe, which uses an explicit list.
			FillSVRSUrlDictionary(TipoAmbiente.Homologacao, Estado.PE, ModeloDocumento.NFCe, ref tiposServicos);
			FillSVRSUrlDictionary(TipoAmbiente.Producao, Estado.PE, ModeloDocumento.NFCe, ref tiposServicos);

			// RN, RO and TO NFCe each add twelve SVRS entries, the same as their NFe
			// registrations.
			FillSVRSUrlDictionary(TipoAmbiente.Homologacao, Estado.RN, ModeloDocumento.NFCe, ref tiposServicos);
			FillSVRSUrlDictionary(TipoAmbiente.Producao, Estado.RN, ModeloDocumento.NFCe, ref tiposServicos);

			FillSVRSUrlDictionary(TipoAmbiente.Homologacao, Estado.RO, ModeloDocumento.NFCe, ref tiposServicos);
			FillSVRSUrlDictionary(TipoAmbiente.Producao, Estado.RO, ModeloDocumento.NFCe, ref tiposServicos);

			FillSVRSUrlDictionary(TipoAmbiente.Homologacao, Estado.TO, ModeloDocumento.NFCe, ref tiposServicos);
			FillSVRSUrlDictionary(TipoAmbiente.Producao, Estado.TO, ModeloDocumento.NFCe, ref tiposServicos);
			#endregion
		}

		/// <summary>
		/// Monta a URL a partir de SVRS.
		/// </summary>
		/// <param name="modelo">Modelo da nota fiscal.</param>
		/// <param name="ambiente">Tipo de ambiente.</param>
		/// <param name="servico">Tipo de serviço.</param>
		/// <returns></returns>
		private static string GetUrlSVRS(ModeloDocumento modelo, TipoAmbiente ambiente, TipoServico servico)
		{
			// Only ModeloDocumento.NFe picks the NFe hosts. Every other model value falls to the
			// else branch and gets the NFCe hosts.
			if (modelo == ModeloDocumento.NFe)
			{
				// Any environment other than Homologacao takes the production branch.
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
			else
			{
				// This is the NFCe branch, split by environment in the same way as the NFe branch.
				if (ambiente == TipoAmbiente.Homologacao)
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
			}

			// This empty string is reached only for a service type outside the six cases of the
			// chosen branch. The SVRS calls in Init pass only those six, so none of them gets it.
			return String.Empty;
		}

		/// <summary>
		/// Monta a URL a partir do SVAN.
		/// </summary>
		/// <param name="ambiente">Tipo de ambiente.</param>
		/// <param name="servico">Tipo de serviço.</param>
		/// <returns></returns>
		private static string GetUrlSVAN(TipoAmbiente ambiente, TipoServico servico)
		{
			// The result depends only on the environment and service, so SVAN registrations for
			// different models would share the same URLs.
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

			// A service type outside the six cases falls through to this empty string.
			// FillSVANUrlDictionary passes only those six.
			return String.Empty;
		}

		/// <summary>
		/// Recupera o nome do método padrão.
		/// </summary>
		/// <param name="tipoServico">Tipo de serviço.</param>
		/// <returns></returns>
		private static string GetMetodoPadrao(TipoServico tipoServico)
		{
			// This default is used when a UrlArg has no explicit method and by every SVRS and SVAN
			// entry. Service types without a case, such as NFeDistribuicaoDFe, get an empty
			// string, which is why that entry passes its method explicitly.
			switch (tipoServico)
			{
				case TipoServico.Inutilizacao:
					return "nfeInutilizacaoNF";
				case TipoServico.Consulta:
					return "nfeConsultaNF";
				case TipoServico.StatusServico:
					return "nfeStatusServicoNF";
				case TipoServico.RecepcaoEvento:
					return "nfeRecepcaoEvento";
				case TipoServico.Autorizacao:
					return "nfeAutorizacaoLote";
				case TipoServico.RetAutorizacao:
					return "nfeRetAutorizacaoLote";
				// The empty string here means the constructor's null fallback is never applied to
				// entries created through NFeService.
				default:
					return String.Empty;
			}
		}

		/// <summary>
		/// Cria uma URL de serviço (NFe, NFCe, SVRS e SVAN).
		/// </summary>
		/// <param name="key">Chave.</param>
		/// <param name="tipoServico">Tipo de serviço.</param>
		/// <param name="url">URL do serviço.</param>
		/// <returns>Instância de NFeServiceUrl configurada.</returns>
		private static NFeServiceUrl NFeService(string key, TipoServico tipoServico, string url)
		{
			// The method name is resolved here rather than by passing null, which gives the same
			// result because the constructor would apply the same default.
			return new NFeServiceUrl(key, tipoServico, url, GetMetodoPadrao(tipoServico));
		}

		/// <summary>
		/// Creates an SVRS entry whose URL depends on the model, the environment and the service.
		/// </summary>
		private static NFeServiceUrl NFeServiceSVRS(string key, TipoServico tipoServico, ModeloDocumento modelo, TipoAmbiente ambiente)
		{
			// The URL is chosen by model, environment and service, and the method name is the
			// default for the service.
			return NFeService(key, tipoServico, GetUrlSVRS(modelo, ambiente, tipoServico));
		}

		/// <summary>
		/// Creates an SVAN entry. No model is passed, because GetUrlSVAN does not vary by model.
		/// </summary>
		private static NFeServiceUrl NFeServiceSVAN(string key, TipoServico tipoServico, TipoAmbiente ambiente)
		{
			// The URL comes from the SVAN table by environment and service, and the method name is
			// the default for the service.
			return NFeService(key, tipoServico, GetUrlSVAN(ambiente, tipoServico));
		}

		/// <summary>
		/// Formata a chave do dicionário de urls.
		/// </summary>
		/// <param name="ambiente">Tipo de ambiente.</param>
		/// <param name="tipoServico">Tipo de serviço.</param>
		/// <param name="estado">Estado.</param>
		/// <param name="modelo">ModeloDocumento.</param>
		/// <exception cref="ArgumentException">Se o modelo for nulo ou vazio.</exception>
		private static string FormatNFeUrl(TipoAmbiente ambiente, TipoServico tipoServico, Estado estado,
			ModeloDocumento modelo)
		{
			// The model enum is converted to text with GetValueAsString, and the string overload's
			// null-or-empty check then applies to that text. Callers of GetNFeServiceUrl must pass
			// the same text for the model, or the keys will not match.
			return FormatNFeUrl(ambiente, tipoServico, estado, modelo.GetValueAsString());
		}

		/// <summary>
		/// Formata a chave do dicionário de urls.
		/// </summary>
		/// <param name="ambiente">Tipo de ambiente.</param>
		/// <param name="tipoServico">Tipo de serviço.</param>
		/// <param name="estado">Estado.</param>
		/// <param name="modelo">ModeloDocumento.</param>
		/// <exception cref="ArgumentException">Se o modelo for nulo ou vazio.</exception>
		private static string FormatNFeUrl(TipoAmbiente ambiente, TipoServico tipoServico, Estado estado, string modelo)
		{
			// Rejecting a null or empty model here stops a lookup from building a key with an
			// empty model part. It also makes GetNFeServiceUrl throw before the dictionary is
			// touched.
			if (String.IsNullOrEmpty(modelo))
				throw new ArgumentException("O modelo do documento deve ser informado.", nameof(modelo));

			// The key is built with double underscores between the four parts, and the enum values
			// are turned into text by their ToString. For example, Producao, BA, model text m and
			// Autorizacao give "Producao__BA__m__Autorizacao". Init and GetNFeServiceUrl both come
			// through here, so changing this layout changes both sides together.
			return $"{ambiente}__{estado}__{modelo}__{tipoServico}";
		}

		/// <summary>
		/// Retorna o Uri com o method "?wsdl"
		/// </summary>
		/// <returns></returns>
		private string GetWsdlUrl()
		{
			// The stored Url is not changed. WsdlUrl builds a new string on each read.
			string wsdlUrl = this.Url;
			// The check is an ordinal, case-sensitive substring test, so a URL containing "?WSDL"
			// in capitals would still get the suffix. For example, a URL ending in ".asmx" becomes
			// ".asmx?wsdl", while a GO URL already holding "?wsdl" is returned as is.
			if (!wsdlUrl.Contains("?wsdl"))
				wsdlUrl += "?wsdl";

			return wsdlUrl;
		}

		/// <summary>
		/// Recupera a URL de um serviço da NFe.
		/// </summary>
		/// <param name="ambiente">Tipo de ambiente.</param>
		/// <param name="tipoServico">Tipo de serviço.</param>
		/// <param name="estado">Estado.</param>
		/// <param name="modelo">Modelo da NFe.</param>
		/// <returns></returns>
		public static NFeServiceUrl GetNFeServiceUrl(int ambiente, TipoServico tipoServico, Estado estado, string modelo)
		{
			// The int is converted to TipoAmbiente by GetEnumByValue, so the key uses the enum's
			// name, the same as the keys Init built from enum values.
			var tipoAmbiente = ambiente.GetEnumByValue<TipoAmbiente>();
			// The modelo text must equal what GetValueAsString produced for the model at
			// registration, or no registered key will match.
			var key = FormatNFeUrl(tipoAmbiente, tipoServico, estado, modelo);
			// This returns the instance stored during Init. Combinations that Init never
			// registered, such as most AN services in homologation, have no entry under this key.
			return servicesUrlDict[key];
		}

		/// <summary>
		/// ToString returns the dictionary key this instance was registered under.
		/// </summary>
		public override string ToString()
		{
			// The fallback covers an instance whose Key is null. Instances built in Init always
			// receive a key from FormatNFeUrl.
			return Key ?? base.ToString();
		}

		/// <summary>
		/// Adds one SVRS entry per service in the given list for a single environment, Estado and
		/// model. Init calls it with its six-service list.
		/// </summary>
		private static void FillSVRSUrlDictionary(TipoAmbiente ambiente, Estado estado, ModeloDocumento modelo,
			ref List<TipoServico> tiposServicos)
		{
			// The list is only read here, and each service in it becomes one entry whose key and
			// URL both come from the same four values.
			foreach (var tipoServico in tiposServicos)
			{
				var url = FormatNFeUrl(ambiente, tipoServico, estado, modelo);
				var urlObj = NFeServiceSVRS(url, tipoServico, modelo, ambiente);
				// The entry is stored under the same string that the instance keeps as its Key.
				servicesUrlDict.Add(url, urlObj);
			}
		}

		/// <summary>
		/// Adds the six SVAN entries for one environment, Estado and model, using its own service
		/// list instead of taking one from the caller.
		/// </summary>
		private static void FillSVANUrlDictionary(TipoAmbiente ambiente, Estado estado,
			ModeloDocumento modelo)
		{
			// These are the same six services as Init's list. GetUrlSVAN has a URL for each of
			// them, so every entry gets a non-empty Url.
			var tiposServicos = new List<TipoServico>
			{
				TipoServico.RecepcaoEvento,
				TipoServico.Inutilizacao,
				TipoServico.Consulta,
				TipoServico.Autorizacao,
				TipoServico.RetAutorizacao,
				TipoServico.StatusServico
			};
			foreach (var tipoServico in tiposServicos)
			{
				// The model takes part only in the key, not in choosing the URL.
				var url = FormatNFeUrl(ambiente, tipoServico, estado, modelo);
				var urlObj = NFeServiceSVAN(url, tipoServico, ambiente);
				servicesUrlDict.Add(url, urlObj);
			}
		}

		/// <summary>
		/// Turns each UrlArg into one entry for the given environment, Estado and model. The arg
		/// supplies only the service type, URL and optional method.
		/// </summary>
		private static void FillNFeDictionary(IList<UrlArg> pArgs, TipoAmbiente ambiente, Estado estado, ModeloDocumento modelo)
		{
			// Each arg gives one key. Listing the same service twice in one list would attempt a
			// second Add under an identical key.
			foreach (var arg in pArgs)
			{
				var tipoServico = arg.TipoServico;
				var url = FormatNFeUrl(ambiente, tipoServico, estado, modelo);
				// A null arg.Metodo makes the constructor fall back to the default method for the
				// service, while an explicit name is kept as is.
				var urlObj = new NFeServiceUrl(url, tipoServico, arg.Url, arg.Metodo);
				servicesUrlDict.Add(url, urlObj);
			}
		}

		/// <summary>
		/// Argumenta uma url
		/// </summary>
		private sealed class UrlArg
		{
			/// <summary>
			/// Tipo de serviço.
			/// </summary>
			public TipoServico TipoServico { get; set; }

			/// <summary>
			/// Url do serviço.
			/// </summary>
			public string Url { get; set; }

			/// <summary>
			/// Método do WebService.
			/// </summary>
			public string Metodo { get; set; }

			/// <summary>
			/// Cria uma instância de UrlArg.
			/// </summary>
			/// <param name="tipoServico">Tipo de serviço.</param>
			/// <param name="url">URL do serviço.</param>
			public UrlArg(TipoServico tipoServico, string url)
			{
				this.TipoServico = tipoServico;
				this.Url = url;
			}

			/// <summary>
			/// Cria uma instância de UrlArg.
			/// </summary>
			/// <param name="tipoServico">Tipo de serviço.</param>
			/// <param name="url">URL do serviço.</param>
			/// <param name="methodName">Nome do método do WebService.</param>
			public UrlArg(TipoServico tipoServico, string url, string methodName)
				: this(tipoServico, url)
			{
				// An explicit method name set here takes precedence over the default, as with the
				// "nfeRecepcaoEventoNF" entries.
				this.Metodo = methodName;
			}
		}
	}
}
