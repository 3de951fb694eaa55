/*
 * Reads one company's fiscal and electronic-invoice settings. Each setting is stored under a fixed
 * key and fetched as a string through PreferenciaEmpresaBusiness.GetParametroConfig, then turned
 * into what the caller needs: an entity loaded with that string as its key, an enum member chosen
 * by its integer value, or an int, double, decimal, bool or formatted string. Most settings come
 * as a pair of overloads. The overload taking an IEntityManager does the read. The one without it
 * either opens a PelnoDexEntity manager and delegates, or, for the SMTP and e-mail settings, calls
 * the empresa-only GetParametroConfig directly. Where usarPreferenciaBancoDados is a parameter, it
 * is forwarded unchanged to GetParametroConfig.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Dapper;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Core.Enums;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Enums.EFD;

namespace PelnoDex.Business.Preferencias.Empresa.EFD
{
	/// <summary>
	/// Holds no fields, so every call does a fresh read. Callers that need several settings in one
	/// unit of work can share one IEntityManager across the em overloads instead of opening a
	/// manager per setting.
	/// </summary>
	public static class PreferenciaEmpresaEFDBusiness
	{
		/// <summary>
		/// Convenience overload that forwards usarPreferenciaBancoDados, so both overloads read
		/// from the same preference source.
		/// </summary>
		public static EfdRegimeFiscalVO GetRegimeFiscal(EmpresaVO empresa, bool usarPreferenciaBancoDados = false)
		{
			// The manager exists only for this single lookup. The using block disposes it as soon
			// as the em overload returns.
			using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
			{
				return GetRegimeFiscal(em, empresa, usarPreferenciaBancoDados);
			}
		}
		/// <summary>
		/// retorna o regime fiscal do sistema
		/// </summary>
		public static EfdRegimeFiscalVO GetRegimeFiscal(IEntityManager em, EmpresaVO empresa, bool usarPreferenciaBancoDados = false)
		{
			// The stored preference text is used directly as the primary key of the regime table.
			// For example, a stored "3" asks for the EfdRegimeFiscalVO whose key is "3".
			string codigo = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "RegimeFiscal", usarPreferenciaBancoDados);

			// A blank instance tells GetEntityByKeys which entity type and key mapping to query.
			// The method returns whatever GetEntityByKeys returns.
			EfdRegimeFiscalVO regimeFiscal = new EfdRegimeFiscalVO();

			return EntityUtils.GetEntityByKeys(em, regimeFiscal, codigo);
		}

		/// <summary>
		/// Opens its own manager and forwards the flag, like the GetRegimeFiscal pair.
		/// </summary>
		public static CertificadoDigitalVO GetCertificadoDigitalNFe(EmpresaVO empresa, bool usarPreferenciaBancoDados = false)
		{
			using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
			{
				return GetCertificadoDigitalNFe(em, empresa, usarPreferenciaBancoDados);
			}
		}

		public static CertificadoDigitalVO GetCertificadoDigitalNFe(IEntityManager em, EmpresaVO empresa, bool usarPreferenciaBancoDados = false)
		{
			// Follows the same key-lookup pattern as GetRegimeFiscal. Here the generic overload of
			// GetEntityByKeys takes the entity type from its type argument, so no template
			// instance is built.
			string codigo = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "CertificadoDigitalNFe", usarPreferenciaBancoDados);

			return EntityUtils.GetEntityByKeys<CertificadoDigitalVO>(em, codigo);
		}

		/// <summary>
		/// Takes no flag, so the em overload runs with usarPreferenciaBancoDados left at false.
		/// </summary>
		public static string GetCertificadoDigitalSerialNFe(EmpresaVO empresa)
		{
			using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
			{
				return GetCertificadoDigitalSerialNFe(em, empresa);
			}
		}
		/// <summary>
		/// Throws instead of returning an empty serial. A missing certificate and a certificate
		/// whose Serial is null or empty raise the same Exception, so callers get either a
		/// non-empty serial or an exception.
		/// </summary>
		public static string GetCertificadoDigitalSerialNFe(IEntityManager em, EmpresaVO empresa)
		{
			CertificadoDigitalVO certificado = GetCertificadoDigitalNFe(em, empresa);

			// The null-conditional covers both failure cases in one test. When certificado is
			// null, certificado?.Serial is null and IsNullOrEmpty returns true.
			if (string.IsNullOrEmpty(certificado?.Serial))
			{
				throw new Exception("Certificado fiscal não configurado nas preferências.");
			}

			return certificado.Serial;
		}

		public static MensagemNFeVO GetMensagemNFe(EmpresaVO empresa, bool usarPreferenciaBancoDados = false)
		{
			using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
			{
				return GetMensagemNFe(em, empresa, usarPreferenciaBancoDados);
			}
		}

		/// <summary>
		/// Loads the message entity filtered by the stored key, but requests only the Id, Descricao
		/// and Observacao columns.
		/// </summary>
		public static MensagemNFeVO GetMensagemNFe(IEntityManager em, EmpresaVO empresa, bool usarPreferenciaBancoDados = false)
		{
			string codigo = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "MensagemNfe", usarPreferenciaBancoDados);

			// The lambdas below capture this local and act as property selectors naming the
			// columns to load. The same instance is the template DetachedCriteria.NewFromKeys uses
			// to build the key filter.
			MensagemNFeVO mensagemNFe = new MensagemNFeVO();

			mensagemNFe = EntityUtils.GetEntityByCriteria(
				em,
				mensagemNFe,
				ExpressionList.New(
					() => mensagemNFe.Id,
					() => mensagemNFe.Descricao,
					() => mensagemNFe.Observacao),
				DetachedCriteria.NewFromKeys(mensagemNFe, codigo));
			
			// Returns the entity produced by GetEntityByCriteria, which replaced the blank
			// template in the assignment above.
			return mensagemNFe;
		}

		/// <summary>
		/// Opens a manager for one read and forwards the flag.
		/// </summary>
		public static int GetPacoteLiberacaoNFe(EmpresaVO empresa, bool usarPreferenciaBancoDados = false)
		{
			using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
			{
				return GetPacoteLiberacaoNFe(em, empresa, usarPreferenciaBancoDados);
			}
		}

		/// <summary>
		/// Converts the stored text with ConvertibleUtils.ToInteger. How empty or non-numeric text
		/// converts is decided by that helper.
		/// </summary>
		public static int GetPacoteLiberacaoNFe(IEntityManager em, EmpresaVO empresa, bool usarPreferenciaBancoDados = false)
		{
			string codigo = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "PacoteLiberacaoNFe", usarPreferenciaBancoDados);

			return ConvertibleUtils.ToInteger(codigo);
		}

		/// <summary>
		/// Takes no flag, so the em overload runs with its default of false.
		/// </summary>
		public static int GetAmbienteNFe(EmpresaVO empresa)
		{
			using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
			{
				return GetAmbienteNFe(em, empresa);
			}
		}
		/// <summary>
		/// Reads the stored text and converts it with ConvertibleUtils.ToInteger, the same
		/// conversion GetPacoteLiberacaoNFe uses.
		/// </summary>
		public static int GetAmbienteNFe(IEntityManager em, EmpresaVO empresa, bool usarPreferenciaBancoDados = false)
		{
			string codigo = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "AmbienteNFe", usarPreferenciaBancoDados);

			return ConvertibleUtils.ToInteger(codigo);
		}

		/// <summary>
		/// Has no flag parameter, because the em overload does not take one either.
		/// </summary>
		public static TipoImpressaoDanfe GetModeloDANFE(EmpresaVO empresa)
		{
			using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
			{
				return GetModeloDANFE(em, empresa);
			}
		}
		/// <summary>
		/// Converts the stored text to an integer, then maps that integer to a TipoImpressaoDanfe
		/// member with EnumUtils.GetEnumByValue. For example, a stored "1" selects the member whose
		/// underlying value is 1. It calls the three-argument GetParametroConfig, so the caller
		/// cannot choose the preference source.
		/// </summary>
		public static TipoImpressaoDanfe GetModeloDANFE(IEntityManager em, EmpresaVO empresa)
		{
			string codigo = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "TipoImpressaoDANFE");

			return EnumUtils.GetEnumByValue<TipoImpressaoDanfe>(ConvertibleUtils.ToInteger(codigo));
		}

		

		/// <summary>
		/// Opens a manager for one read, like the other paired overloads.
		/// </summary>
		public static TipoEmissaoNFe GetTipoEmissaoNFe(EmpresaVO empresa)
		{
			using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
			{
				return GetTipoEmissaoNFe(em, empresa);
			}
		}
		/// <summary>
		/// Uses the same two-step conversion as GetModeloDANFE (text to integer to enum member),
		/// here producing TipoEmissaoNFe.
		/// </summary>
		public static TipoEmissaoNFe GetTipoEmissaoNFe(IEntityManager em, EmpresaVO empresa)
		{
			string codigo = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "TipoEmissaoNFe");

			return EnumUtils.GetEnumByValue<TipoEmissaoNFe>(ConvertibleUtils.ToInteger(codigo));
		}

		/// <summary>
		/// Unlike most pairs, this overload opens no IEntityManager. It calls the empresa-only
		/// GetParametroConfig, and the value passes through FormaterUtils.FormatString before it is
		/// returned.
		/// </summary>
		public static string GetSmtpHostNFe(EmpresaVO empresa)
		{
			string valor = PreferenciaEmpresaBusiness.GetParametroConfig(empresa, "SmtpHostNFe");
			return FormaterUtils.FormatString(valor);
		}

		/// <summary>
		/// Reads the same key as the overload above and formats it the same way, but through the
		/// caller's manager and with usarPreferenciaBancoDados honored.
		/// </summary>
		public static string GetSmtpHostNFe(IEntityManager em, EmpresaVO empresa, bool usarPreferenciaBancoDados = false)
		{
			string valor = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "SmtpHostNFe", usarPreferenciaBancoDados);
			return FormaterUtils.FormatString(valor);
		}

		/// <summary>
		/// Reads the port through the empresa-only GetParametroConfig and converts it with
		/// ConvertibleUtils.ToInteger.
		/// </summary>
		public static int GetSmtpPortNFe(EmpresaVO empresa)
		{
			string valor = PreferenciaEmpresaBusiness.GetParametroConfig(empresa, "SmtpPortNFe");
			return ConvertibleUtils.ToInteger(valor);
		}

		/// <summary>
		/// Uses the same conversion as the overload above, but reads through the caller's manager
		/// and forwards the flag.
		/// </summary>
		public static int GetSmtpPortNFe(IEntityManager em, EmpresaVO empresa, bool usarPreferenciaBancoDados = false)
		{
			string valor = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "SmtpPortNFe", usarPreferenciaBancoDados);
			return ConvertibleUtils.ToInteger(valor);
		}

		/// <summary>
		/// Like the SMTP host, the stored text goes through FormaterUtils.FormatString. No other
		/// validation happens here.
		/// </summary>
		public static string GetSmtpUsuario(EmpresaVO empresa)
		{
			string valor = PreferenciaEmpresaBusiness.GetParametroConfig(empresa, "SmtpUsuario");
			return FormaterUtils.FormatString(valor);
		}

		public static string GetSmtpUsuario(IEntityManager em, EmpresaVO empresa, bool usarPreferenciaBancoDados = false)
		{
			string valor = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "SmtpUsuario", usarPreferenciaBancoDados);
			return FormaterUtils.FormatString(valor);
		}

		/// <summary>
		/// Reads the SmtpEmail key and applies FormatString, following the same pattern as the user
		/// name.
		/// </summary>
		public static string GetSmtpEmail(EmpresaVO empresa)
		{
			string valor = PreferenciaEmpresaBusiness.GetParametroConfig(empresa, "SmtpEmail");
			return FormaterUtils.FormatString(valor);
		}

		public static string GetSmtpEmail(IEntityManager em, EmpresaVO empresa, bool usarPreferenciaBancoDados = false)
		{
			string valor = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "SmtpEmail", usarPreferenciaBancoDados);
			return FormaterUtils.FormatString(valor);
		}

		/// <summary>
		/// The value is returned as stored, apart from FormaterUtils.FormatString. Nothing here
		/// converts it.
		/// </summary>
		public static string GetSmtpPasswordNFe(EmpresaVO empresa)
		{
			string valor = PreferenciaEmpresaBusiness.GetParametroConfig(empresa, "SmtpPasswordNFe");
			return FormaterUtils.FormatString(valor);
		}

		public static string GetSmtpPasswordNFe(IEntityManager em, EmpresaVO empresa, bool usarPreferenciaBancoDados = false)
		{
			string valor = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "SmtpPasswordNFe", usarPreferenciaBancoDados);
			return FormaterUtils.FormatString(valor);
		}

		/// <summary>
		/// The key string is "SmtpReplayTo", spelled that way. The getter must keep this spelling
		/// to match the stored preference.
		/// </summary>
		public static string GetSmtpReplayTo(EmpresaVO empresa)
		{
			string valor = PreferenciaEmpresaBusiness.GetParametroConfig(empresa, "SmtpReplayTo");
			return FormaterUtils.FormatString(valor);
		}

		public static string GetSmtpReplayTo(IEntityManager em, EmpresaVO empresa, bool usarPreferenciaBancoDados = false)
		{
			string valor = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "SmtpReplayTo", usarPreferenciaBancoDados);
			return FormaterUtils.FormatString(valor);
		}
		/// <summary>
		/// ToBoolean is an extension method on string, so the stored text alone determines the
		/// flag.
		/// </summary>
		public static bool GetSmtpEnableSsl(EmpresaVO empresa)
		{
			string valor = PreferenciaEmpresaBusiness.GetParametroConfig(empresa, "SmtpEnableSsl");
			return valor.ToBoolean();
		}
		public static bool GetSmtpEnableSsl(IEntityManager em, EmpresaVO empresa, bool usarPreferenciaBancoDados = false)
		{
			string valor = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "SmtpEnableSsl", usarPreferenciaBancoDados);
			return valor.ToBoolean();
		}

		/// <summary>
		/// Uses the same empresa-only read and ToBoolean conversion as GetSmtpEnableSsl.
		/// </summary>
		public static bool IsEnviarParaTodosEmailPessoa(EmpresaVO empresa)
		{
			string valor = PreferenciaEmpresaBusiness.GetParametroConfig(empresa, "EnviarParaTodosEmailPessoa");
			return valor.ToBoolean();
		}

		public static bool IsEnviarParaTodosEmailPessoa(IEntityManager em, EmpresaVO empresa, bool usarPreferenciaBancoDados = false)
		{
			string valor = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "EnviarParaTodosEmailPessoa", usarPreferenciaBancoDados);
			return valor.ToBoolean();
		}

		/// <summary>
		/// Takes no flag, so the em overload reads with usarPreferenciaBancoDados set to false.
		/// </summary>
		public static string GetSerieNFeVenda(EmpresaVO empresa)
		{
			using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
			{
				return GetSerieNFeVenda(em, empresa);
			}
		}

		/// <summary>
		/// Normalizes a numeric series. int.TryParse with its default style accepts an optional
		/// sign and surrounding spaces, so a stored "001" or " 1 " comes back as "1". Text that is
		/// not a valid Int32 is returned exactly as stored, including null, empty, "A1" or a number
		/// beyond Int32's range.
		/// </summary>
		public static string GetSerieNFeVenda(IEntityManager em, EmpresaVO empresa, bool usarPreferenciaBancoDados = false)
		{
			string serieNFe = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "SerieNFeVenda", usarPreferenciaBancoDados);
            // Parsing and formatting again removes leading zeros and surrounding whitespace. The
            // parsed number itself is not used elsewhere.
            if(int.TryParse(serieNFe, out int serieNFeInt))
            {
				return Convert.ToString(serieNFeInt);
            }
            else
            {
				return serieNFe;
			}
		}

		/// <summary>
		/// Takes no flag, like GetSerieNFeVenda.
		/// </summary>
		public static string GetSerieNFCeVenda(EmpresaVO empresa)
		{
			using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
			{
				return GetSerieNFCeVenda(em, empresa);
			}
		}

		/// <summary>
		/// Applies the same normalization as GetSerieNFeVenda under a different key. A stored "010"
		/// becomes "10", and "B2" is returned unchanged.
		/// </summary>
		public static string GetSerieNFCeVenda(IEntityManager em, EmpresaVO empresa, bool usarPreferenciaBancoDados = false)
		{
			string serieNFCe = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "SerieNFCeVenda", usarPreferenciaBancoDados);
			if (int.TryParse(serieNFCe, out int serieNFCeInt))
			{
				return Convert.ToString(serieNFCeInt);
			}
			else
			{
                return serieNFCe;
			}
		}

		public static double? GetNumeroInicialNFe(IEntityManager em, EmpresaVO empresa, bool usarPreferenciaBancoDados = false)
		{
			string valorPreferencia = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "NumeroInicialNFe", usarPreferenciaBancoDados);
			if(StringUtils.IsEmpty(valorPreferencia))
			{
				return null;
			}

			return ConvertibleUtils.ToDouble(valorPreferencia);
		}

		/// <summary>
		/// Mirrors GetNumeroInicialNFe under the NFC-e key, with the same null-when-empty rule.
		/// </summary>
		public static double? GetNumeroInicialNFCe(IEntityManager em, EmpresaVO empresa, bool usarPreferenciaBancoDados = false)
		{
			string valorPreferencia = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "NumeroInicialNFCe", usarPreferenciaBancoDados);
			if (StringUtils.IsEmpty(valorPreferencia))
			{
				return null;
			}

			return ConvertibleUtils.ToDouble(valorPreferencia);
		}


		/// <summary>
		/// Returns the stored text with no conversion or formatting, so whatever GetParametroConfig
		/// returns reaches the caller unchanged.
		/// </summary>
		public static string GetToken(IEntityManager em, EmpresaVO empresa, bool usarPreferenciaBancoDados = false)
		{
			return PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "Token", usarPreferenciaBancoDados);
		}

		/// <summary>
		/// Like GetToken, passes the stored text through unchanged.
		/// </summary>
		public static string GetCSC(IEntityManager em, EmpresaVO empresa, bool usarPreferenciaBancoDados = false)
		{
			return PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "CSC", usarPreferenciaBancoDados);
		}

		/// <summary>
		/// Opens a manager for one read. This pair has no flag parameter.
		/// </summary>
		public static EfdCfopVO GetCfopDevolucaoPadraoFornecedor(EmpresaVO empresa)
		{
			using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
			{
				return GetCfopDevolucaoPadraoFornecedor(em, empresa);
			}
		}
		/// <summary>
		/// Uses the stored value as the EfdCfopVO key, the same way GetCfopDevolucaoPadraoPropria
		/// does. The two differ only in the preference key they read.
		/// </summary>
		public static EfdCfopVO GetCfopDevolucaoPadraoFornecedor(IEntityManager em, EmpresaVO empresa)
		{
			string codigo = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "CfopPadraoDevolucaoFornecedor");

			return EntityUtils.GetEntityByKeys<EfdCfopVO>(em, codigo);
		}

		/// <summary>
		/// Opens a manager for one read and delegates.
		/// </summary>
		public static EfdCfopVO GetCfopDevolucaoPadraoPropria(EmpresaVO empresa)
		{
			using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
			{
				return GetCfopDevolucaoPadraoPropria(em, empresa);
			}
		}
		public static EfdCfopVO GetCfopDevolucaoPadraoPropria(IEntityManager em, EmpresaVO empresa)
		{
			string codigo = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "CfopPadraoDevolucaoPropria");

			return EntityUtils.GetEntityByKeys<EfdCfopVO>(em, codigo);
		}

		/// <summary>
		/// Opens a manager for one read. The em overload takes no flag.
		/// </summary>
		public static PerfilSpedFiscal GetPerfilSpedFiscal(EmpresaVO empresa)
		{
			using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
			{
				return GetPerfilSpedFiscal(em, empresa);
			}
		}
		/// <summary>
		/// Converts the text to an integer and then to a PerfilSpedFiscal member through
		/// EnumUtils.GetEnumByValue, the same path as GetModeloDANFE.
		/// </summary>
		public static PerfilSpedFiscal GetPerfilSpedFiscal(IEntityManager em, EmpresaVO empresa)
		{
			string codigo = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "PerfilSpedFiscal");

			return EnumUtils.GetEnumByValue<PerfilSpedFiscal>(ConvertibleUtils.ToInteger(codigo));
		}
		/// <summary>
		/// Converts with ConvertibleUtils.ToBoolean rather than the string extension ToBoolean that
		/// most other flags in this class use.
		/// </summary>
		public static bool IsVincularProdutosInativos(IEntityManager em, EmpresaVO empresa)
		{
			string codigo = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "VincularProdutosInativos");

			return ConvertibleUtils.ToBoolean(codigo);
		}

		/// <summary>
		/// Calls the em overload without the flag, so its default of false applies.
		/// </summary>
		public static bool IsEnviarEmailContador(EmpresaVO empresa)
		{
			using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
			{
				return IsEnviarEmailContador(em, empresa);
			}
		}

		/// <summary>
		/// Reads the key through the caller's manager and converts it with the ToBoolean extension.
		/// </summary>
		public static bool IsEnviarEmailContador(IEntityManager em, EmpresaVO empresa, bool usarPreferenciaBancoDados = false)
		{
			string valor = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "EnviarEmailContador", usarPreferenciaBancoDados);
			return valor.ToBoolean();
		}

		public static bool IsUsarDuasDatasSped(EmpresaVO empresa)
		{
			using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
			{
				return IsUsarDuasDatasSped(em, empresa);
			}
		}

		/// <summary>
		/// Always reads with the three-argument GetParametroConfig, so there is no source flag.
		/// </summary>
		public static bool IsUsarDuasDatasSped(IEntityManager em, EmpresaVO empresa)
		{
			string valor = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "UsarDuasDatasSped");
			return valor.ToBoolean();
		}

		/// <summary>
		/// Offered only with an IEntityManager. Callers without one have no manager-free overload
		/// to use.
		/// </summary>
		public static bool IsEfetuarPartilhaIcmsInterestadual(IEntityManager em, EmpresaVO empresa)
		{
			string valor = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "EfetuarPartilhaIcmsInterestadual");
			return valor.ToBoolean();
		}

		public static bool IsEscolherNotaFiscalContabilizaEstoque(EmpresaVO empresa)
		{
			using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
			{
				return IsEscolherNotaFiscalContabilizaEstoque(em, empresa);
			}
		}

		/// <summary>
		/// Converts the flag with the same ToBoolean extension as the neighboring boolean settings.
		/// </summary>
		public static bool IsEscolherNotaFiscalContabilizaEstoque(IEntityManager em, EmpresaVO empresa)
		{
			string valor = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "EscolherNotaFiscalContabilizaEstoque");
			return valor.ToBoolean();
		}

		public static bool IsUtilizarValoresNFeDevolucaoFornecedor(EmpresaVO empresa)
		{
			using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
			{
				return IsUtilizarValoresNFeDevolucaoFornecedor(em, empresa);
			}
		}

		/// <summary>
		/// Reads the key and converts it with ToBoolean. No source flag is involved.
		/// </summary>
		public static bool IsUtilizarValoresNFeDevolucaoFornecedor(IEntityManager em, EmpresaVO empresa)
		{
			string valor = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "UtilizarValoresNFeDevolucaoFornecedor");
			return valor.ToBoolean();
		}

		public static bool IsImprimirHistoricoClienteDANFE(EmpresaVO empresa)
		{
			using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
			{
				return IsImprimirHistoricoClienteDANFE(em, empresa);
			}
		}

		/// <summary>
		/// Reads the key and converts it with ToBoolean, like the other DANFE and NF flags.
		/// </summary>
		public static bool IsImprimirHistoricoClienteDANFE(IEntityManager em, EmpresaVO empresa)
		{
			string valor = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "ImprimirHistoricoClienteDANFE");
			return valor.ToBoolean();
		}

		public static bool IsChecarRegraTributariaNFFornecedor(EmpresaVO empresa)
		{
			using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
			{
				return IsChecarRegraTributariaNFFornecedor(em, empresa);
			}
		}
		/// <summary>
		/// Reads the key and converts it with ToBoolean.
		/// </summary>
		public static bool IsChecarRegraTributariaNFFornecedor(IEntityManager em, EmpresaVO empresa)
		{
			string valor = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "ChecarRegraTributariaNFFornecedor");
			return valor.ToBoolean();
		}

		public static RegraTributariaVO GetRegraTributariaEntregaFuturaFaturamento(EmpresaVO empresa)
		{
			using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
			{
				return GetRegraTributariaEntregaFuturaFaturamento(em, empresa);
			}
		}
		/// <summary>
		/// Passes a blank RegraTributariaVO together with an explicit type argument. This is a
		/// third form of GetEntityByKeys, alongside the instance-only call in GetRegimeFiscal and
		/// the type-argument-only call in GetCertificadoDigitalNFe.
		/// </summary>
		public static RegraTributariaVO GetRegraTributariaEntregaFuturaFaturamento(IEntityManager em, EmpresaVO empresa)
		{
			string codigo = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "RegraTributariaEntregaFuturaFaturamento");

			RegraTributariaVO regraTributariaVO = new RegraTributariaVO();

			return EntityUtils.GetEntityByKeys<RegraTributariaVO>(em, regraTributariaVO, codigo);
		}
		/// <summary>
		/// Passes expressions through untouched. A null here still selects the default column list
		/// inside the em overload.
		/// </summary>
		public static RegraTributariaVO GetRegraTributariaEntregaFuturaEntrega(EmpresaVO empresa, ICollection<Expression<Func<object>>> expressions = null)
		{
			using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
			{
				return GetRegraTributariaEntregaFuturaEntrega(em, empresa, expressions);
			}
		}
		/// <summary>
		/// Loads the rule by its stored key, but only the columns named in expressions. When
		/// expressions is null, TributacaoBusiness.RegraTributariaExpressionList is used. Callers
		/// can pass a shorter list to fetch fewer fields.
		/// </summary>
		public static RegraTributariaVO GetRegraTributariaEntregaFuturaEntrega(IEntityManager em, EmpresaVO empresa, ICollection<Expression<Func<object>>> expressions = null)
		{
			string codigo = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "RegraTributariaEntregaFuturaEntrega");

			RegraTributariaVO regraTributariaVO = new RegraTributariaVO();

			return EntityUtils.GetEntityByCriteria(
				em, 
				regraTributariaVO, 
				expressions ?? TributacaoBusiness.RegraTributariaExpressionList,
				DetachedCriteria.NewFromKeys(regraTributariaVO, codigo));
		}

		/// <summary>
		/// Forwards expressions unchanged, including null, which selects the default list in the em
		/// overload.
		/// </summary>
		public static RegraTributariaVO GetRegraTributariaPadrao(EmpresaVO empresa, ICollection<Expression<Func<object>>> expressions = null)
		{
			using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
			{
				return GetRegraTributariaPadrao(em, empresa, expressions);
			}
		}
		/// <summary>
		/// Has the same shape as GetRegraTributariaEntregaFuturaEntrega. Only the preference key,
		/// "RegraTributariaPadrao", differs.
		/// </summary>
		public static RegraTributariaVO GetRegraTributariaPadrao(IEntityManager em, EmpresaVO empresa, ICollection<Expression<Func<object>>> expressions = null)
		{
			string codigo = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "RegraTributariaPadrao");

			RegraTributariaVO regraTributariaVO = new RegraTributariaVO();

			return EntityUtils.GetEntityByCriteria(
				em,
				regraTributariaVO,
                expressions ?? TributacaoBusiness.RegraTributariaExpressionList,
                DetachedCriteria.NewFromKeys(regraTributariaVO, codigo));
		}

		
		/// <summary>
		/// Opens a manager for one read and delegates.
		/// </summary>
		public static bool IsCadastrarProdutoAtivoNFFornecedor(EmpresaVO empresa)
		{
			using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
			{
				return IsCadastrarProdutoAtivoNFFornecedor(em, empresa);
			}
		}

		/// <summary>
		/// Reads the key and converts it with ToBoolean.
		/// </summary>
		public static bool IsCadastrarProdutoAtivoNFFornecedor(IEntityManager em, EmpresaVO empresa)
		{
			string valor = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "CadastrarProdutoAtivoNFFornecedor");
			return valor.ToBoolean();
		}

		public static bool IsNfeAutorizarAutomaticamenteNaVenda(EmpresaVO empresa)
		{
			using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
			{
				return IsNfeAutorizarAutomaticamenteNaVenda(em, empresa);
			}
		}

		/// <summary>
		/// Reads the key and converts it with ToBoolean.
		/// </summary>
		public static bool IsNfeAutorizarAutomaticamenteNaVenda(IEntityManager em, EmpresaVO empresa)
		{
			string valor = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "NfeAutorizarAutomaticamenteNaVenda");
			return valor.ToBoolean();
		}

		public static bool IsAgruparItensImportadosDaVenda(EmpresaVO empresa)
		{
			using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
			{
				return IsAgruparItensImportadosDaVenda(em, empresa);
			}
		}

		/// <summary>
		/// Reads the key and converts it with ToBoolean.
		/// </summary>
		public static bool IsAgruparItensImportadosDaVenda(IEntityManager em, EmpresaVO empresa)
		{
			string valor = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "AgruparItensImportadosDaVenda");
			return valor.ToBoolean();
		}

		public static bool IsConsiderarQtdTributavelNFFornecedor(EmpresaVO empresa)
		{
			using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
			{
				return IsConsiderarQtdTributavelNFFornecedor(em, empresa);
			}
		}

		/// <summary>
		/// Reads the key and converts it with ToBoolean.
		/// </summary>
		public static bool IsConsiderarQtdTributavelNFFornecedor(IEntityManager em, EmpresaVO empresa)
		{
			string valor = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "ConsiderarQtdTributavelNFFornecedor");
			return valor.ToBoolean();
		}

		public static bool IsGerarFaturamentoAoImportarNFFornecedor(EmpresaVO empresa)
		{
			using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
			{
				return IsGerarFaturamentoAoImportarNFFornecedor(em, empresa);
			}
		}

        /// <summary>
        /// Reads the key and converts it with ToBoolean.
        /// </summary>
        public static bool IsGerarFaturamentoAoImportarNFFornecedor(IEntityManager em, EmpresaVO empresa)
        {
            string valor = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "GerarFaturamentoAoImportarNFFornecedor");
            return valor.ToBoolean();
        }

        /// <summary>
        /// Offered only with an IEntityManager, like IsEfetuarPartilhaIcmsInterestadual.
        /// </summary>
        public static bool IsAtualizarNcmCestAoImportarNFFornecedor(IEntityManager em, EmpresaVO empresa)
        {
            string valor = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "AtualizarNcmCestAoImportarNFFornecedor");
            return valor.ToBoolean();
        }

        public static bool IsDesconsiderarIcmsDesoneradoNoCalculoAoImportarNFFornecedor(EmpresaVO empresa)
		{
			using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
			{
				return IsDesconsiderarIcmsDesoneradoNoCalculoAoImportarNFFornecedor(em, empresa);
			}
		}
		/// <summary>
		/// Reads the key and converts it with ToBoolean.
		/// </summary>
		public static bool IsDesconsiderarIcmsDesoneradoNoCalculoAoImportarNFFornecedor(IEntityManager em, EmpresaVO empresa)
		{
			string valor = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "DesconsiderarIcmsDesoneradoNoCalculoAoImportarNFFornecedor");
			return valor.ToBoolean();
		}

		public static bool IsExcluirIcmsDaBaseCalculoPisCofins(EmpresaVO empresa)
		{
			using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
			{
				return IsExcluirIcmsDaBaseCalculoPisCofins(em, empresa);
			}
		}
        /// <summary>
        /// Parses with bool.TryParse instead of the ToBoolean extension. Only "true" or "false", in
        /// any letter case and with surrounding whitespace, are recognized. Anything else, such as
        /// null, empty, "1" or "S", gives false.
        /// </summary>
        public static bool IsExcluirIcmsDaBaseCalculoPisCofins(IEntityManager em, EmpresaVO empresa)
        {
            string valor = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "ExcluirIcmsDaBaseCalculoPisCofins");
			if(bool.TryParse(valor, out bool returnValue))
            {
				return returnValue;
            }

            // Reached when TryParse fails. TryParse also sets returnValue to false in that case,
            // so false is returned either way.
            return false;
		}

		public static bool IsGerarArquivoLogServicoNFe(EmpresaVO empresa)
		{
			using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
			{
				return IsGerarArquivoLogServicoNFe(em, empresa);
			}
		}

		/// <summary>
		/// Reads the key and converts it with ToBoolean.
		/// </summary>
		public static bool IsGerarArquivoLogServicoNFe(IEntityManager em, EmpresaVO empresa)
		{
			string valor = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "GerarArquivoLogServicoNFe");
			return valor.ToBoolean();
		}

		public static bool IsImprimirNFSe(EmpresaVO empresa)
		{
			using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
			{
				return IsImprimirNFSe(em, empresa);
			}
		}

		/// <summary>
		/// Reads the key and converts it with ToBoolean.
		/// </summary>
		public static bool IsImprimirNFSe(IEntityManager em, EmpresaVO empresa)
		{
			string valor = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "ImprimirNFSe");
			return valor.ToBoolean();
		}

		public static bool IsPreencherResponsavelTecnicoNFe(EmpresaVO empresa)
		{
			using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
			{
				return IsPreencherResponsavelTecnicoNFe(em, empresa);
			}
		}

		/// <summary>
		/// Reads the key and converts it with ToBoolean.
		/// </summary>
		public static bool IsPreencherResponsavelTecnicoNFe(IEntityManager em, EmpresaVO empresa)
		{
			string valor = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "PreencherResponsavelTecnicoNFe");
			return valor.ToBoolean();
		}

		public static bool IsNotaFiscalPropriaNaoContabilizaEstoquePorPadrao(EmpresaVO empresa)
		{
			using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
			{
				return IsNotaFiscalPropriaNaoContabilizaEstoquePorPadrao(em, empresa);
			}
		}

		/// <summary>
		/// Reads the key and converts it with ToBoolean.
		/// </summary>
		public static bool IsNotaFiscalPropriaNaoContabilizaEstoquePorPadrao(IEntityManager em, EmpresaVO empresa)
		{
			string valor = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "NotaFiscalPropriaNaoContabilizaEstoquePorPadrao");
			return valor.ToBoolean();
		}

		public static bool IsNotaFiscalPropriaDescontoVendaEmbutidoValorLiquido(EmpresaVO empresa)
		{
			using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
			{
				return IsNotaFiscalPropriaDescontoVendaEmbutidoValorLiquido(em, empresa);
			}
		}

		/// <summary>
		/// Reads the key and converts it with ToBoolean.
		/// </summary>
		public static bool IsNotaFiscalPropriaDescontoVendaEmbutidoValorLiquido(IEntityManager em, EmpresaVO empresa)
		{
			string valor = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "NotaFiscalPropriaDescontoVendaEmbutidoValorLiquido");
			return valor.ToBoolean();
		}

		public static bool IsNotaFiscalFornecedorFaturamentoValorExato(EmpresaVO empresa)
		{
			using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
			{
				return IsNotaFiscalFornecedorFaturamentoValorExato(em, empresa);
			}
		}
		/// <summary>
		/// Reads the key and converts it with ToBoolean.
		/// </summary>
		public static bool IsNotaFiscalFornecedorFaturamentoValorExato(IEntityManager em, EmpresaVO empresa)
		{
			string valor = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "NotaFiscalFornecedorFaturamentoValorExato");
			return valor.ToBoolean();
		}

        public static bool IsNotaFiscalFornecedorValidarDistribuicaoCombustivel(EmpresaVO empresa)
        {
            using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return IsNotaFiscalFornecedorValidarDistribuicaoCombustivel(em, empresa);
            }
        }
        /// <summary>
        /// Reads the key and converts it with ToBoolean.
        /// </summary>
        public static bool IsNotaFiscalFornecedorValidarDistribuicaoCombustivel(IEntityManager em, EmpresaVO empresa)
        {
            string valor = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "NotaFiscalFornecedorValidarDistribuicaoCombustivel");
            return valor.ToBoolean();
        }

        public static bool IsSubstituirReferenciaFornecedorImportacao(EmpresaVO empresa)
        {
            using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return IsSubstituirReferenciaFornecedorImportacao(em, empresa);
            }
        }
        /// <summary>
        /// Reads the key and converts it with ToBoolean.
        /// </summary>
        public static bool IsSubstituirReferenciaFornecedorImportacao(IEntityManager em, EmpresaVO empresa)
        {
            string valor = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "SubstituirReferenciaFornecedorImportacao");
            return valor.ToBoolean();
        }

        public static bool IsDesconsiderarReferenciaFornecedorImportacao(EmpresaVO empresa)
        {
            using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return IsDesconsiderarReferenciaFornecedorImportacao(em, empresa);
            }
        }
        /// <summary>
        /// Reads the key and converts it with ToBoolean.
        /// </summary>
        public static bool IsDesconsiderarReferenciaFornecedorImportacao(IEntityManager em, EmpresaVO empresa)
        {
            string valor = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "DesconsiderarReferenciaFornecedorImportacao");
            return valor.ToBoolean();
        }

        public static bool IsAtivarNaoRealizarCalculosAoEditarItemNFFornecedor(EmpresaVO empresa)
        {
            using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return IsAtivarNaoRealizarCalculosAoEditarItemNFFornecedor(em, empresa);
            }
        }
        /// <summary>
        /// Reads the key and converts it with ToBoolean.
        /// </summary>
        public static bool IsAtivarNaoRealizarCalculosAoEditarItemNFFornecedor(IEntityManager em, EmpresaVO empresa)
        {
            string valor = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "AtivarNaoRealizarCalculosAoEditarItemNFFornecedor");
            return valor.ToBoolean();
        }

        /// <summary>
        /// Opens a manager for one read and returns the percentage as a decimal.
        /// </summary>
        public static decimal AproveitamentoIcmsStPercentual(EmpresaVO empresa)
        {
            using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return AproveitamentoIcmsStPercentual(em, empresa);
            }
        }
        /// <summary>
        /// An empty stored value returns decimal.Zero without reaching ToDecimal, so an unset
        /// percentage reads as 0. Any other text is converted by the ToDecimal extension on string.
        /// </summary>
        public static decimal AproveitamentoIcmsStPercentual(IEntityManager em, EmpresaVO empresa)
        {
            string valor = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "AproveitamentoICMSSTPercentual");
            if (StringUtils.IsEmpty(valor))
            {
                return decimal.Zero;
            }

            return valor.ToDecimal();
        }

    }
}
