using Veltatec.Base.Utils;
using Veltatec.NFe.Model.InfNFe.Identificacao;
using Veltatec.NFe.Model.InfNFe.Transporte;
using System.Linq;
using System;
using System.Text;
using System.Xml;

namespace Veltatec.NFe.Util.Utils
{
    /// <summary>
    /// Auxiliar para tarefas comuns relacionadas a NF
    /// </summary>
    public static class NFeUtils
    {
        #region Métodos Privados

        /// <summary>
        /// Load string XML para XmlDocument.
        /// </summary>
        /// <param name="xml">XML a ser convertido.</param>
        /// <returns>Retorna <see cref="XmlDocument"/>.</returns>
        private static XmlDocument LoadXml(string xml)
            => XmlUtils.LoadXml(xml);

        /// <summary>
        /// Método para realizar o calculo do Digito Verificador no Módulo 11.
        /// </summary>
        /// <param name="value">Valor a realizar o calculo.</param>
        /// <returns>Dígito verificador formatado pelo calculo no modelo 11.</returns>
        private static string CalcularDvModulo11(string value)
        {
            // Weights run 2,3,...,9 from the rightmost digit and then wrap back to 2. Every
            // character must be a digit, or Convert.ToInt32 throws.
            var peso = 2;
            var soma = 0;
            for (var i = value.Length - 1; i >= 0; i--)
            {
                soma += Convert.ToInt32(value[i].ToString()) * peso;
                if (peso < 9)
                {
                    peso++;
                }
                else
                {
                    peso = 2;
                }
            }

            // A remainder of 0 or 1 would give 11 or 10, and both map to 0. Example: sum 100 gives
            // 100 % 11 = 1, so 11 - 1 = 10, and the digit becomes 0.
            var dv = 11 - (soma % 11);
            if (dv > 9)
            {
                dv = 0;
            }

            return dv.ToString();
        }

        /// <summary>
        /// Método para obter uma determinada informação contida na Chave de acesso da NF-e.
        /// </summary>
        /// <param name="chave">Chave de acesso da NF-e</param>
        /// <param name="startIndex">Index inicial da informação na chave.</param>
        /// <param name="length">Tamanho da informação.</param>
        /// <returns>Retorna informação da chave.</returns>
        private static string GetValueFromChave(string chave, int startIndex, int length)
        {
            // Null, empty or too-short keys give an empty string instead of throwing, so the
            // callers below never fail on a bad key.
            if (string.IsNullOrEmpty(chave))
                return string.Empty;

            try
            {
                return chave.Substring(startIndex, length);
            }
            catch
            {
                return string.Empty;
            }
        }

        #endregion Métodos Privados

        #region Métodos Públicos

        /// <summary>
        /// Método para obter o número randomico da Chave da NF-e.
        /// </summary>
        /// <param name="chave">Chave de acesso da NF-e</param>
        /// <returns>Número randomico da chave.</returns>
        public static string GetNumeroRandomicoFromChave(this string chave)
        {
            // Key layout used by these getters: cUF 0-1, AAMM 2-5, CNPJ 6-19, modelo 20-21, série
            // 22-24, número 25-33, tpEmis 34, código 35-42, DV 43.
            return GetValueFromChave(chave, 35, 8);
        }

        /// <summary>
        /// Método para obter o UF Código da Chave de acesso da NF-e.
        /// </summary>
        /// <param name="chave">Chave de acesso da NF-e</param>
        /// <returns>UF Código da chave da NF-e.</returns>
        public static string GetUfFromChave(string chave)
        {
            return GetValueFromChave(chave, 0, 2);
        }

        /// <summary>
        /// Método para obter o Ano/Mês de emissão contido na Chave de acesso da NF-e.
        /// </summary>
        /// <param name="chave">Chave de acesso da NF-e</param>
        /// <returns>Ano/Mês de emissão contido da chave da NF-e.</returns>
        public static string GetAnoMesFromChave(string chave)
        {
            return GetValueFromChave(chave, 2, 4);
        }

        /// <summary>
        /// Método para obter o CNPJ da Chave de acesso da NF-e.
        /// </summary>
        /// <param name="chave">Chave de acesso da NF-e</param>
        /// <returns>CNPJ da chave da NF-e.</returns>
        public static string GetCnpjFromChave(string chave)
        {
            return GetValueFromChave(chave, 6, 14);
        }

        /// <summary>
        /// Método para obter o modelo da NF-e da Chave de acesso da NF-e.
        /// </summary>
        /// <param name="chave">Chave de acesso da NF-e</param>
        /// <returns>Modelo da NF-e de acordo com a chave de acesso da NF-e.</returns>
        public static string GetModeloFromChave(string chave)
        {
            return GetValueFromChave(chave, 20, 2);
        }

        /// <summary>
        /// Método para obter a série da NF-e da Chave de acesso da NF-e.
        /// </summary>
        /// <param name="chave">Chave de acesso da NF-e</param>
        /// <returns>Série da NF-e de acordo com a chave de acesso da NF-e.</returns>
        public static string GetSerieFromChave(this string chave)
        {
            return GetValueFromChave(chave, 22, 3);
        }

        /// <summary>
        /// Método para obter o número da NF-e da Chave de acesso da NF-e.
        /// </summary>
        /// <param name="chave">Chave de acesso da NF-e</param>
        /// <returns>Número da NF-e de acordo com a chave de acesso da NF-e.</returns>
        public static string GetNumeroFromChave(this string chave)
        {
            return GetValueFromChave(chave, 25, 9);
        }

        /// <summary>
        /// Método para obter o TipoEmissao da NF-e da Chave de acesso da NF-e.
        /// </summary>
        /// <param name="chave">Chave de acesso da NF-e</param>
        /// <returns>Tipo de emissão da NF-e de acordo com a chave de acesso da NF-e.</returns>
        public static TipoEmissao? GetTipoEmissaoFromChave(this string chave)
        {
            // An empty result means the key was too short; it is returned as null rather than
            // passed to the enum lookup.
            string valor = GetValueFromChave(chave, 34, 1);

            if (string.IsNullOrEmpty(valor))
            {
                return null;
            }

            return EnumUtils.GetEnumByValue<TipoEmissao>(valor);
        }

        /// <summary>
        /// Método para informar se é nota modelo 55.
        /// </summary>
        /// <param name="modelo">Modelo a ser verificado.</param>
        /// <returns>Verdadeiro caso seja nota modelo 55.</returns>
        public static bool IsModelo55(string modelo)
        {
            return modelo == "55";
        }

        /// <summary>
        /// Método para informar se é nota modelo 65.
        /// </summary>
        /// <param name="modelo">Modelo a ser verificado.</param>
        /// <returns>Verdadeiro caso seja nota modelo 65.</returns>
        public static bool IsModelo65(string modelo)
        {
            return modelo == "65";
        }

        /// <summary>
        /// Método para informar se o tipo de emissão é emissão normal.
        /// </summary>
        /// <param name="tipoEmissao">Tipo de Emissão da NF-e.</param>
        /// <returns><see cref="TipoEmissao.TipoEmissaoNormal"/> é verdadeiro caso contrário <see cref="TipoEmissao.TipoEmissaoContigenciaOffLine"/> é falso.</returns>
        public static bool IsTipoEmissaoNormal(string tipoEmissao)
        {
            return tipoEmissao == "1";
        }

        /// <summary>
        /// Método para informar se o tipo de emissão é emissão contigência Off-Line.
        /// </summary>
        /// <param name="tipoEmissao">Tipo de Emissão da NF-e.</param>
        /// <returns><see cref="TipoEmissao.TipoEmissaoContigenciaOffLine"/> é verdadeiro caso contrário <see cref="TipoEmissao.TipoEmissaoNormal"/> é falso.</returns>
        public static bool IsTipoEmissaoOffLine(string tipoEmissao)
        {
            return tipoEmissao == "9";
        }

        /// <summary>
        /// Método para geração da nova Chave de Acesso da NFe.
        /// </summary>
        /// <param name="uf">Codigo da UF a unidade da federação.</param>
        /// <param name="dataEmissao">Data de emissão da nota.</param>
        /// <param name="cnpj">Cnpj da empresa que emitiu a nota.</param>
        /// <param name="modelo">Modelo do documento</param>
        /// <param name="serie">Série da nota.</param>
        /// <param name="numeroNF">Número da nota.</param>
        /// <param name="tipoEmissao">Tipo de Emissão do documento, sendo 1 para normal e 9 para eventual.</param>
        /// <param name="codigoNF">Codigo Númerico da nota.</param>
        /// <returns>Retorna Chave de Acesso preenchida.</returns>
        public static string GerarChaveAcessoNFe(int uf, DateTime dataEmissao, string cnpj, string modelo, string serie, string numeroNF, string tipoEmissao, string codigoNF )
        {
            // The emission type string must parse as an integer, or Convert.ToInt32 throws.
            return GerarChaveAcessoNFe(uf, dataEmissao, cnpj, Convert.ToString(modelo), serie, numeroNF, Convert.ToInt32(tipoEmissao), codigoNF);
        }

        /// <summary>
        /// Método para geração da nova Chave de Acesso da NFe.
        /// </summary>
        /// <param name="uf">Codigo da UF.</param>
        /// <param name="dataEmissao">Data de emissão da nota.</param>
        /// <param name="cnpj">Cnpj da empresa que emitiu a nota.</param>
        /// <param name="modelo">Modelo do documento</param>
        /// <param name="serie">Série da nota.</param>
        /// <param name="numeroNF">Número da nota.</param>
        /// <param name="tipoEmissao">Tipo de Emissão do documento, sendo 1 para normal e 9 para eventual.</param>
        /// <param name="codigoNF">Codigo Númerico da nota.</param>
        /// <returns>Retorna Chave de Acesso preenchida.</returns>
        public static string GerarChaveAcessoNFe(int uf, DateTime dataEmissao, string cnpj, string modelo, string serie, string numeroNF, int tipoEmissao, string codigoNF)
        {
            // The issue date contributes only a two-digit year and a month, e.g. March 2024 gives
            // "2403".
            var aamm = dataEmissao.ToString("yyMM");

            // Only serie, numeroNF and codigoNF are padded. uf, the CNPJ and modelo must already
            // have their full width (2, 14 and 2) or every later field shifts; the result should
            // be 43 digits before the check digit.
            var chave = uf.ToString() +
                        aamm +
                        StringUtils.OnlyNumericChars(cnpj) +
                        modelo +
                        serie.PadLeft(3, '0') +
                        numeroNF.PadLeft(9, '0') +
                        tipoEmissao.ToString() +
                        codigoNF.PadLeft(8, '0');

            // The check digit is computed over the whole 43-digit body, so any change to the
            // fields above changes it.
            chave += CalcularDvModulo11(chave);

            return chave;
        }

        /// <summary>
        /// Método para geração do Númerico da Chave de Acesso se a NF não for emitia em contigência.
        /// </summary>
        /// <param name="chave">Chave da nota.</param>
        /// <returns>Retorna Chave de Acesso preenchida.</returns>
        public static string GerarChaveAcessoNFeEmissaoNormal(this string chave)
        {
            var tipoEmissao = GetTipoEmissaoFromChave(chave);
            // A key that already has normal emission is returned as is; any other type, or an
            // unreadable one, is rebuilt.
            if (tipoEmissao is TipoEmissao.Normal)
                return chave;

            var aamm = GetAnoMesFromChave(chave);
            var uf = GetUfFromChave(chave);
            var cnpj = GetCnpjFromChave(chave);
            var modelo = GetModeloFromChave(chave);
            var serie = GetSerieFromChave(chave);
            var numero = GetNumeroFromChave(chave);
            var randomicNro = GetNumeroRandomicoFromChave(chave);
            // The same fields are reassembled with the emission type forced to "1", and the check
            // digit is recomputed, since changing position 34 changes it.
            var codigoNormal = uf + aamm + cnpj + modelo + serie + numero + "1" + randomicNro;
            codigoNormal += CalcularDvModulo11(codigoNormal);

            return codigoNormal;
        }

        /// <summary>
        /// Obtém a Chave de Acesso da NFe. 
        /// </summary>
        /// <param name="xml">XML da NFe, <see cref="XmlDocument"/></param>
        /// <returns>Chave da NFe.</returns>
        public static string GetChaveFromXml(XmlDocument xml)
        {
            // The Id attribute carries a text prefix before the key; keeping only digits leaves
            // the 44-digit key.
            return StringUtils.OnlyNumericChars(XmlUtils.GetAttributeValueByTagName(xml, "infNFe", "Id"));
        }

        /// <summary>
        /// Obtém a Chave de Acesso da NFe. 
        /// </summary>
        /// <param name="xml">XML autorizado de distribuição da NFe, apenas a string.</param>
        /// <returns>Chave da NFe.</returns>
        public static string? GetChaveFromXml(string xml)
        {
            if (string.IsNullOrEmpty(xml))
                return null;

            return GetChaveFromXml(LoadXml(xml));
        }

        /// <summary>
        /// Obtém o email do destinatário da NF-e. 
        /// </summary>
        /// <param name="xml">XML da NFe, <see cref="XmlDocument"/></param>
        /// <returns>Informações obtidas na TAG do XML da NFe.</returns>
        public static string? GetEmailDestinatarioFromXml(XmlDocument xml)
        {
            return XmlUtils.GetElementValueByTagName(xml, "dest", "email");
        }

        /// <summary>
        /// Obtém o email do destinatário da NF-e. 
        /// </summary>
        /// <param name="xml">XML autorizado de distribuição da NFe, apenas a string.</param>
        /// <returns>Informações obtidas na TAG do XML da NFe.</returns>
        public static string? GetEmailDestinatarioFromXml(string xml)
        {
            if (string.IsNullOrEmpty(xml))
                return null;

            return GetEmailDestinatarioFromXml(LoadXml(xml));
        }

        /// <summary>
        /// Obtém a Versão usado na emissão da NFe. 
        /// </summary>
        /// <param name="xml">XML da NFe, <see cref="XmlDocument"/></param>
        /// <returns>Informações obtidas na TAG do XML da NFe.</returns>
        public static string? GetVersaoFromXml(XmlDocument xml)
        {
            return XmlUtils.GetAttributeValueByTagName(xml, "infNFe", "versao");
        }

        /// <summary>
        /// Obtém a Versão usado na emissão da NFe. 
        /// </summary>
        /// <param name="xml">XML autorizado de distribuição da NFe, apenas a string.</param>
        /// <returns>Informações obtidas na TAG do XML da NFe.</returns>
        public static string? GetVersaoFromXml(string xml)
        {
            if (string.IsNullOrEmpty(xml))
                return null;

            return GetVersaoFromXml(LoadXml(xml));
        }

        /// <summary>
        /// Obtém o Ambiente sendo utilizado na NFe. 
        /// </summary>
        /// <param name="xml">XML autorizado de distribuição da NFe, <see cref="XmlDocument"/></param>
        /// <returns>Informações obtidas na TAG do XML da NFe.</returns>
        public static string? GetAmbienteFromXml(XmlDocument xml)
        {
            return XmlUtils.GetElementValueByTagName(xml, "ide", "tpAmb");
        }

        /// <summary>
        /// Obtém o Ambiente sendo utilizado na NFe. 
        /// </summary>
        /// <param name="xml">XML autorizado de distribuição da NFe, apenas a string.</param>
        /// <returns>Informações obtidas na TAG do XML da NFe.</returns>
        public static string? GetAmbienteFromXml(string xml)
        {
            if (string.IsNullOrEmpty(xml))
                return null;

            return GetAmbienteFromXml(LoadXml(xml));
        }

        /// <summary>
        /// Obtém o código da UF da NFe. 
        /// </summary>
        /// <param name="xml">XML autorizado de distribuição da NFe, <see cref="XmlDocument"/></param>
        /// <returns>Informações obtidas na TAG do XML da NFe.</returns>
        public static string? GetcUFFromXml(XmlDocument xml)
        {
            return XmlUtils.GetElementValueByTagName(xml, "ide", "cUF");
        }

        /// <summary>
        /// Obtém o tipo de emissão da NFe. 
        /// </summary>
        /// <param name="xml">XML autorizado de distribuição da NFe, apenas a string.</param>
        /// <returns>Informações obtidas na TAG do XML da NFe.</returns>
        public static TipoEmissao? GetTipoEmissaoFromXml(string xml)
        {
            if (string.IsNullOrEmpty(xml))
                return null;

            return GetTipoEmissaoFromXml(LoadXml(xml));
        }

        /// <summary>
        /// Obtém o tipo de emissão da NFe. 
        /// </summary>
        /// <param name="xml">XML autorizado de distribuição da NFe, <see cref="XmlDocument"/></param>
        /// <returns>Informações obtidas na TAG do XML da NFe.</returns>
        public static TipoEmissao? GetTipoEmissaoFromXml(XmlDocument xml)
        {
            var valor = XmlUtils.GetElementValueByTagName(xml, "ide", "tpEmis");
            if (string.IsNullOrEmpty(valor))
            {
                return null;
            }

            return EnumUtils.GetEnumByValue<TipoEmissao>(valor);
        }

        /// <summary>
        /// Obtém o modelo da NF (55 ou 65) da NFe. 
        /// </summary>
        /// <param name="xml">XML autorizado de distribuição da NFe, <see cref="XmlDocument"/></param>
        /// <returns>Informações obtidas na TAG do XML da NFe.</returns>
        public static string GetModeloFromXml(XmlDocument xml)
        {
            return XmlUtils.GetElementValueByTagName(xml, "ide", "mod");
        }

        /// <summary>
        /// Obtém o Código de Regime Tributário
        /// </summary>
        /// <remarks>
        /// Este campo será obrigatoriamente preenchido com:
        ///     1 – Simples Nacional;
        ///     2 – Simples Nacional – excesso de sublimite de receita bruta;
        ///     3 – Regime Normal.
        /// Em caso de contribuinte individual sem informação no CNAE principal a aplicação deve preencher este campo com o valor 1.
        /// </remarks>
        /// <param name="xml">XML autorizado de distribuição da NFe, <see cref="XmlDocument"/></param>
        /// <returns>Informações obtidas na TAG do XML da NFe.</returns>
        public static string GetCrtFromXml(XmlDocument xml)
        {
            return XmlUtils.GetElementValueByTagName(xml, "emit", "CRT");
        }

        /// <summary>
        /// Obtém a Data Emissão da NFe. 
        /// </summary>
        /// <param name="xml">XML da NFe, <see cref="XmlDocument"/></param>
        /// <returns>Informações obtidas na TAG do XML da NFe.</returns>
        public static DateTime? GetDataHoraEmissaoFromXml(XmlDocument xml)
        {
            if (xml == null)
                return null;

            var data = XmlUtils.GetElementValueByTagName(xml, "ide", "dhEmi");
            if (string.IsNullOrEmpty(data))
                return null;

            // The exact format requires seconds and a numeric offset such as -03:00; anything else
            // makes ParseExact throw instead of returning null.
            return DateTime.ParseExact(
                    data,
                    "yyyy-MM-ddTHH:mm:sszzz",
                    CultureUtils.EN_US);
        }

        /// <summary>
        /// Obtém a Data Emissão da NFe. 
        /// </summary>
        /// <param name="xml">XML autorizado de distribuição da NFe, apenas a string.</param>
        /// <returns>Informações obtidas na TAG do XML da NFe.</returns>
        public static DateTime? GetDataHoraEmissaoFromXml(string xml)
        {
            if (string.IsNullOrEmpty(xml))
                return null;

            return GetDataHoraEmissaoFromXml(LoadXml(xml));
        }

        /// <summary>
        /// Obtém a Data do Protocolo título infProt do XML. 
        /// </summary>
        /// <param name="xml">XML da NFe, <see cref="XmlDocument"/></param>
        /// <returns>Informações obtidas na TAG do XML da NFe.</returns>
        public static DateTime? GetDataHoraProtocoloFromXml(XmlDocument xml)
        {
            var data = XmlUtils.GetElementValueByTagName(xml, "infProt", "dhRecbto");
            if (string.IsNullOrEmpty(data))
                return null;

            return DateTime.ParseExact(data,
                    "yyyy-MM-ddTHH:mm:sszzz",
                    CultureUtils.EN_US);
        }

        /// <summary>
        /// Obtém a Data do Protocolo título infProt do XML. 
        /// </summary>
        /// <param name="xml">XML autorizado de distribuição da NFe, apenas a string.</param>
        /// <returns>Informações obtidas na TAG do XML da NFe.</returns>
        public static DateTime? GetDataHoraProtocoloFromXml(string xml)
        {
            if (string.IsNullOrEmpty(xml))
                return null;

            return GetDataHoraProtocoloFromXml(LoadXml(xml));
        }

        /// <summary>
        /// Obtém a Data do Evento título infEvento do XML. 
        /// </summary>
        /// <param name="xml">XML da NFe, <see cref="XmlDocument"/></param>
        /// <returns>Informações obtidas na TAG do XML da NFe.</returns>
        public static DateTime? GetDataHoraEventoFromXml(XmlDocument xml)
        {
            var data = XmlUtils.GetElementValueByTagName(xml, "infEvento", "dhRegEvento");
            if (string.IsNullOrEmpty(data))
                return null;

            return DateTime.ParseExact(data,
                    "yyyy-MM-ddTHH:mm:sszzz",
                    CultureUtils.EN_US);
        }

        /// <summary>
        /// Obtém a Data do Evento título infEvento do XML. 
        /// </summary>
        /// <param name="xml">XML autorizado de distribuição da NFe, apenas a string.</param>
        /// <returns>Informações obtidas na TAG do XML da NFe.</returns>
        public static DateTime? GetDataHoraEventoFromXml(string xml)
        {
            if (string.IsNullOrEmpty(xml))
            {
                return null;
            }

            return GetDataHoraEventoFromXml(LoadXml(xml));
        }

        /// <summary>
        /// Obtém o Código do Status do Protocolo infProt do XML. 
        /// </summary>
        /// <param name="xml">XML autorizado de distribuição da NFe, apenas a string.</param>
        /// <returns>Informações obtidas na TAG do XML da NFe.</returns>
        public static int? GetCodigoStatusProtocoloFromXml(string xml)
        {
            if (string.IsNullOrEmpty(xml))
                return null;

            return GetCodigoStatusProtocoloFromXml(LoadXml(xml));
        }

        /// <summary>
        /// Obtém o Código do Status do Protocolo infProt do XML. 
        /// </summary>
        /// <param name="xml">XML da NFe, <see cref="XmlDocument"/></param>
        /// <returns>Informações obtidas na TAG do XML da NFe.</returns>
        public static int? GetCodigoStatusProtocoloFromXml(XmlDocument xml)
        {
            if (xml == null)
                return null;

            var codStatus = XmlUtils.GetElementValueByTagName(xml, "infProt", "cStat");
            if (string.IsNullOrEmpty(codStatus))
                return null;

            // A non-numeric cStat throws here; only a missing or empty value gives null.
            return Convert.ToInt32(codStatus);
        }

        /// <summary>
        /// Obtém a Mensagem sobre o Status do Protocolo infProt do XML. 
        /// </summary>
        /// <param name="xml">XML autorizado de distribuição da NFe, apenas a string.</param>
        /// <returns>Informações obtidas na TAG do XML da NFe.</returns>
        public static string GetMotivoProtocoloFromXml(string xml)
        {
            if (string.IsNullOrEmpty(xml))
                return null;

            return GetMotivoProtocoloFromXml(LoadXml(xml));
        }

        /// <summary>
        /// Obtém a Mensagem sobre o Status do Protocolo infProt do XML. 
        /// </summary>
        /// <param name="xml">XML autorizado de distribuição da NFe, <see cref="XmlDocument"/></param>
        /// <returns>Informações obtidas na TAG do XML da NFe.</returns>
        public static string GetMotivoProtocoloFromXml(XmlDocument xml)
        {
            if (xml == null)
                return null;

            var motivo = XmlUtils.GetElementValueByTagName(xml, "infProt", "xMotivo");
            if (string.IsNullOrEmpty(motivo))
                return null;

            return motivo;
        }

        /// <summary>
        /// Obtém a Informações do Destinatário. 
        /// Ex: CPF ou CNPJ ou idEstrangeiro.
        /// </summary>
        /// <param name="xml">XML autorizado de distribuição da NFe, apenas a string.</param>
        /// <returns>Informações obtidas na TAG do XML da NFe.</returns>
        public static string GetTpIdDestFromXml(string xml)
        {
            if (string.IsNullOrEmpty(xml))
                return null;

            return GetTpIdDestFromXml(LoadXml(xml));
        }

        /// <summary>
        /// Obtém a Informações do Destinatário. 
        /// Ex: CPF ou CNPJ ou idEstrangeiro.
        /// </summary>
        /// <param name="xml">XML autorizado de distribuição da NFe, <see cref="XmlDocument"/></param>
        /// <returns>Informações obtidas na TAG do XML da NFe.</returns>
        public static string GetTpIdDestFromXml(XmlDocument xml)
        {
            if (xml == null)
                return null;

            // The order matters: the first non-empty tag among CPF, CNPJ and idEstrangeiro decides
            // the result.
            var tiposParaValidar = new string[] { "CPF", "CNPJ", "idEstrangeiro" };

            foreach (var tipo in tiposParaValidar)
            {
                var idDest = XmlUtils.GetElementValueByTagName(xml, "dest", tipo);
                if (!string.IsNullOrEmpty(idDest))
                    return tipo;
            }

            return null;
        }

        /// <summary>
        /// Verifica se um XML de NFe contém tag de identificação do destinatário (CPF ou CNPJ ou idEstrangeiro).
        /// </summary>
        /// <param name="xml">XML da NFe para validar.</param>
        /// <returns>True se o XML possuir alguma das tags de destinatario na NFe.</returns>
        public static bool ContemIdentificacaoDestinatario(string xml)
        {
            if (string.IsNullOrEmpty(xml))
                return false;

            var tipo = GetTpIdDestFromXml(xml);

            return !string.IsNullOrEmpty(tipo);
        }

        /// <summary>
        /// Método para obter o código e a mensagem de retorno do processo de autorização na AutorizacaoNFe pelo XML.
        /// </summary>
        /// <param name="xml">XML a ser obtido a resposta da autorização.</param>
        /// <returns>(Codigo de retorno, Motivo em string, Data da Autorização)</returns>
        public static (int codStatus, string motivo, DateTime dataAuth) GetAutorizacaoUsoNFeFromXml(string xml)
        {
            return GetAutorizacaoUsoNFeFromXml(XmlUtils.LoadXml(xml));
        }

        /// <summary>
        /// Método para obter o código e a mensagem de retorno do processo de autorização na AutorizacaoNFe pelo XML.
        /// </summary>
        /// <param name="xml">XML a ser obtido a resposta da autorização.</param>
        /// <returns>(Codigo de retorno, Motivo em string, Data da Autorização)</returns>
        public static (int codStatus, string motivo, DateTime dataAuth) GetAutorizacaoUsoNFeFromXml(XmlDocument xml)
        {
            // When a field is missing, success values are assumed: status 100, the default message
            // and the current local time.
            var codStatus = GetCodigoStatusProtocoloFromXml(xml) ?? 100;
            var motivo = GetMotivoProtocoloFromXml(xml) ?? "Autorizado o uso da NF-e";
            var data = GetDataHoraProtocoloFromXml(xml) ?? DateTime.Now;

            return (codStatus, motivo, data);
        }

        /// <summary>
        /// Método para retorno da Observação da NFe infCpl do XML. 
        /// </summary>
        /// <param name="xml">XML autorizado de distribuição da NFe, <see cref="XmlDocument"/></param>
        /// <param name="removePipe">True para formatar texto para remover pipes e incluir quebras de linhas.</param>
        /// <returns>Informações obtidas na TAG do XML da NFe.</returns>
        public static string GetInformacoesComplementaresFromXml(XmlDocument xml, bool removePipe = true)
        {
            if (xml == null)
                return null;

            string infCpl = XmlUtils.GetElementValueByTagName(xml, "infAdic", "infCpl");

            if (removePipe && !string.IsNullOrEmpty(infCpl))
            {
                var observacaoParaFormatar = infCpl;

                try
                {
                    var estrutura = new StringBuilder();
                    // Each '|' becomes a line break and each segment is trimmed, e.g. "a | b"
                    // becomes "a", newline, "b". No trailing break is added after the last
                    // segment.
                    var linhasSplit = observacaoParaFormatar.Split('|');

                    for (var i = 0; i < linhasSplit.Length; i++)
                    {
                        var aux = linhasSplit[i].Trim();

                        if (i + 1 == linhasSplit.Length)  // Caso ultima linha não acrescenta quebra de linha
                        {
                            estrutura.Append(aux);
                        }
                        else
                        {
                            estrutura.AppendFormat("{0}{1}", aux, Environment.NewLine);
                        }
                    }

                    infCpl = estrutura.ToString();
                }
                catch
                {
                    infCpl = observacaoParaFormatar;
                }
            }

            return infCpl;
        }

        /// <summary>
        /// Método para retorno da modalidade do frete.
        /// </summary>
        /// <param name="xml">XML autorizado de distribuição da NFe, <see cref="XmlDocument"/></param>
        /// <returns>Informações obtidas na TAG do XML da NFe.</returns>
        public static string GetModalidadeFreteFromXml(XmlDocument xml)
        {
            return XmlUtils.GetElementValueByTagName(xml, "transp", "modFrete");
        }

        /// <summary>
        /// Método para retorno do Código do Produto na NFe de acordo com seu item
        /// </summary>
        /// <param name="xml">XML autorizado de distribuição da NFe, <see cref="XmlDocument"/></param>
        /// <param name="nItem">Número do item a obter o código do produto.</param>
        /// <returns>Informações obtidas na TAG do XML da NFe.</returns>
        public static string GetProdutoIdFromXml(XmlDocument xml, int nItem)
        {
            string produtoId = null;
            // Items are matched by their nItem attribute, not by position in the document; null is
            // returned when no item matches.
            var dets = xml.GetElementsByTagName("det").Cast<XmlElement>().ToArray();
            foreach (var det in dets)
            {
                var atributoNumero = det.GetAttribute("nItem");
                var numero = ConvertibleUtils.ToInteger(atributoNumero);

                if (numero == nItem)
                {
                    produtoId = XmlUtils.GetElementValueByTagName(det, "prod", "cProd");
                    break;
                }
            }
            return produtoId;
        }

        /// <summary>
        /// Método para retorno do Código do Produto na NFe de acordo com seu item
        /// </summary>
        /// <param name="xml">XML autorizado de distribuição da NFe, apenas a string.</param>
        /// <param name="nItem">Número do item a obter o código do produto.</param>
        /// <returns>Informações obtidas na TAG do XML da NFe.</returns>
        public static string? GetProdutoIdFromXml(string xml, int nItem)
        {
            if (string.IsNullOrEmpty(xml))
                return null;

            return GetProdutoIdFromXml(LoadXml(xml), nItem);
        }


        /// <summary>
        /// Método para retorno do Identificador da Inutilização no XML de Retorno retornado pela SEFAZ
        /// </summary>
        /// <param name="xml">XML autorizado de retorno da inutilização via SEFAZ, <see cref="XmlDocument"/></param>
        /// <returns>Informações obtidas na TAG do XML de retorno da inutilização via SEFAZ.</returns>
        public static string GetInutilizacaoIdFromXml(XmlDocument xml)
        {
            return StringUtils.OnlyNumericChars(XmlUtils.GetAttributeValueByTagName(xml, "infInut", "Id"));
        }

        /// <summary>
        /// Método para retorno do Identificador do Evento no XML de Retorno retornado pela SEFAZ
        /// </summary>
        /// <param name="xml">XML autorizado de retorno do evento via SEFAZ, <see cref="XmlDocument"/></param>
        /// <returns>Informações obtidas na TAG do XML de retorno do evento via SEFAZ.</returns>
        public static string GetEventoIdFromXml(XmlDocument xml)
        {

            return StringUtils.OnlyNumericChars(XmlUtils.GetAttributeValueByTagName(xml, "infEvento", "Id"));
        }

        /// <summary>
        /// Método para retorno do valor de um determinado campo no Motivo de retorno na consulta.
        /// </summary>
        /// <param name="xMotivo">Mensagem recebida no retorno da consulta</param>
        /// <param name="strFindStart">Parâmetro inicial para eu o valor a ser obtido.</param>
        /// <param name="strFindEnd">Parâmetro final para eu o valor a ser obtido.</param>
        /// <returns>Valor do campo retornado na consula, caso não seja encontrado será retornado null.</returns>
        private static string GetFromMotivo(string xMotivo, string strFindStart, string strFindEnd)
        {
            string result = null;

            try
            {
                // Ordinal search keeps the match independent of culture.
                int indRefUtilizaNFe = xMotivo.IndexOf(strFindStart, StringComparison.Ordinal);
                if (indRefUtilizaNFe < 0)
                {
                    return result;
                }

                // The end marker is searched only after the start marker, so a ']' earlier in the
                // text is ignored. An end index of 0 or less means there is no value.
                var strUtilizaNNRe = xMotivo.Substring(indRefUtilizaNFe);
                int indUtilizaNFe = strUtilizaNNRe.IndexOf(strFindEnd, StringComparison.Ordinal);
                if (!(indUtilizaNFe > 0))
                {
                    return result;
                }

                indRefUtilizaNFe = strFindStart.Length;
                // The value is the text between the two markers, with surrounding spaces trimmed.
                result = strUtilizaNNRe.Substring(indRefUtilizaNFe, indUtilizaNFe - indRefUtilizaNFe).TrimStart().TrimEnd();
            }
            catch
            {
                result = null;
            }

            return result;
        }

        private static string FormatResultFromMotivo(string value, int length)
        {
            // The parsed value must have exactly the expected digit count (44 for a key, 15 for a
            // receipt or protocol), or null is returned.
            var valor = StringUtils.OnlyNumber(value);
            if (valor.Length != length)
                valor = null;

            return valor;
        }

        /// <summary>
        /// Método para retorno da chave da NFe em um consulta.
        /// </summary>
        /// <param name="xMotivo">Mensagem recebida no retorno da consulta: string com start " [chNFe:" e end "]"</param>
        /// <returns>Chave da NFe em uma consulta.</returns>
        public static string GetChaveFromMotivo(this string xMotivo)
        {
            string result;

            try
            {
                // The patterns are tried from most to least specific; the plain " [" ... "]" is
                // last because it would match any bracketed text.
                result = GetFromMotivo(xMotivo, " [chNFe:", "]");
                if (string.IsNullOrEmpty(result))
                {
                    result = GetFromMotivo(xMotivo, " [ ", "] ");
                }
                if (string.IsNullOrEmpty(result))
                {
                    result = GetFromMotivo(xMotivo, " [", "]");
                }
            }
            catch
            {
                // This fallback runs only if an exception was thrown; an empty result from the
                // patterns does not reach it.
                result = GetChaveOuReciboOuProtocoloFromMotivo(xMotivo);
            }

            return string.IsNullOrEmpty(result) ? null : FormatResultFromMotivo(result, 44);
        }

        /// <summary>
        /// Método para retorno do número do recibo em um consulta.
        /// </summary>
        /// <param name="xMotivo">Mensagem recebida no retorno da consulta: string com start "[nRec:" e end "]"</param>
        /// <returns>Número do recibo em uma consulta.</returns>
        public static string GetNumeroReciboFromMotivo(this string xMotivo)
        {
            string result;

            try
            {
                result = GetFromMotivo(xMotivo, "[nRec:", "]");
                if (string.IsNullOrEmpty(result))
                {
                    result = GetFromMotivo(xMotivo, "[ ", " ]");
                }
                if (string.IsNullOrEmpty(result))
                {
                    result = GetFromMotivo(xMotivo, "[", "]");
                }
            }
            catch
            {
                result = GetChaveOuReciboOuProtocoloFromMotivo(xMotivo);
            }

            return string.IsNullOrEmpty(result) ? null : FormatResultFromMotivo(result, 15);

        }

        /// <summary>
        /// Método para retorno do número do protocolo em um consulta.
        /// </summary>
        /// <param name="xMotivo">Mensagem recebida no retorno da consulta: start "[nProt:" e end "]"</param>
        /// <returns>Número do protocolo em uma consulta.</returns>
        public static string GetNumeroProtocoloFromMotivo(this string xMotivo)
        {
            string result;

            try
            {
                result = GetFromMotivo(xMotivo, "[nProt:", "]");
                if (string.IsNullOrEmpty(result))
                {
                    result = GetFromMotivo(xMotivo, "[ ", " ]");
                }
                if (string.IsNullOrEmpty(result))
                {
                    result = GetFromMotivo(xMotivo, "[", "]");
                }
            }
            catch
            {
                result = GetChaveOuReciboOuProtocoloFromMotivo(xMotivo);
            }

            return string.IsNullOrEmpty(result) ? null : FormatResultFromMotivo(result, 15);
        }

        /// <summary>
        /// Método para retorno da Chave ou Número do Recibo ou Protocolo obtida em uma consulta.
        /// </summary>
        /// <param name="xMotivo">Mensagem recebida na consulta retornada pela SEFAZ.</param>
        /// <returns>Chave ou Número do Recibo ou Protocolo obtida em uma consulta.</returns>
        private static string GetChaveOuReciboOuProtocoloFromMotivo(string xMotivo)
        {
            string result = null;

            try
            {
                int start = xMotivo.IndexOf("[", StringComparison.Ordinal);
                int end = xMotivo.IndexOf("]", StringComparison.Ordinal);
                if (start >= 0 && end > 0)
                {
                    // The brackets are included in the substring and then dropped when only
                    // numeric characters are kept.
                    int length = end - start + 1;
                    result = xMotivo.Substring(start, length);
                    result = StringUtils.OnlyNumericChars(result);
                }
            }
            catch
            {
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Método para retorno do Código do Produto na NFe de acordo com seu item.
        /// </summary>
        /// <param name="xMotivo">Mensagem recebida na consulta retornada pela SEFAZ.</param>
        /// <param name="xml">XML do Documento a ser obtido o código do produto.</param>
        /// <returns>Informações obtidas na consulta retornada pela SEFAZ.</returns>
        public static string GetProdutoIdFromMotivo(this string xMotivo, string xml)
        {
            string cProd = null;

            var nItem = GetFromMotivo(xMotivo, "[nItem:", "]");
            // Only a positive item number that parses as an integer is looked up; otherwise the
            // result is null.
            if (!string.IsNullOrEmpty(nItem) && int.TryParse(nItem, out int nItemParsed) && nItemParsed > 0)
            {
                cProd = GetProdutoIdFromXml(xml, nItemParsed);
            }

            return cProd;
        }

        /// <summary>
        /// Método para retorno do NOme da TAG RAIZ do XML.
        /// </summary>
        /// <param name="type"><see cref="Type"/>.</param>
        /// <returns>Nome da TAG RAIZ do XML.</returns>
        public static string GetRootAttributeName(Type type)
        {
            var attribute = AttributeUtils.GetAttribute<System.Xml.Serialization.XmlRootAttribute>(type);

            // Without an XmlRoot attribute or element name, the type name is used as the root tag.
            var elementName = attribute?.ElementName;
            return string.IsNullOrEmpty(elementName) ? type.Name : elementName;
        }

        /// <summary>
        /// Método para retorno do NOme da TAG RAIZ do XML.
        /// </summary>
        /// <param name="obj"><see cref="Type"/>.</param>
        /// <returns>Nome da TAG RAIZ do XML.</returns>
        public static string GetRootAttributeName<T>(this T obj)
        {
            // The runtime type is used, so a derived object reports its own root name.
            return GetRootAttributeName(obj.GetType());
        }

        #endregion Métodos Públicos
    }
}
