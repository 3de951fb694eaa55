/*
 * Collects NF-e/NFC-e emission settings from AppConfig into one static helper: a shared SEFAZ
 * service, the issuer's CNPJ and UF, the digital certificate, and conversions and tests for
 * document model and emission type. GetWsService builds the service once under a lock, then on
 * every call copies the current Ambiente and PacoteLiberacao from config onto it. The UF flows
 * from GetUFSigla to GetEstado to GetUf, and a missing CNPJ or UF throws
 * InvalidOperationException. Model and emission-type checks accept a string, an enum or a VO
 * object.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Veltatec.Base.Utils;
using Veltatec.NFe.Client.Servicos;
using Veltatec.NFe.Model.Enums;
using Veltatec.NFe.Model.InfNFe.Identificacao;
using Veltatec.NFe.Util.Utils;
using PelnoDex.PDV.Domain.Entities.Operacao.NFe;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Utils;

namespace PelnoDex.PDV.Helpers
{
    public static partial class NFeHelper
    {
        /// <summary>
        /// Created once by GetWsService and then reused by every caller; later calls only update
        /// its Ambiente and PacoteLiberacao.
        /// </summary>
        private static ISefazServico _service;

        /// <summary>
        /// Obtém a quantidade de linhas a serem impressas entre o último Item e a informação do Consumidor no Extrato Fiscal.
        /// Assim tem-se o espaçamento necessário para o corte do papel, feito em sequência, pela Guilhotina no momento da impressão.
        /// </summary>
        /// <returns>int - Quantidade de Linhas necessárias em Branco</returns>
        private static int GetLinhasEntreCupons() {
            return AppConfig.NaoFiscal.LinhasEntreCupons;
        }

        public static ISefazServico GetWsService()
        {
            // Double-checked locking: the outer test skips the lock once the service exists, and
            // the inner test stops two threads that both saw null from each creating one. If
            // GetUFSigla throws here, _service stays null and the next call tries again.
            if (_service == null)
            {
                lock (_serviceLock)
                {
                    if (_service == null)
                    {
                        _service = SefazServicoFactory.CreateService(
                            AppConfig.Nfce.PacoteLiberacao,
                            AppConfig.Nfce.AmbienteNFe,
                            GetUFSigla(),
                            Directory.GetCurrentDirectory(),
                            AppConfig.Nfce.IsGravarLog
                        );
                    }
                }
            }

            // Atualizações de ambiente/pacote podem mudar em runtime (config)
            _service.Ambiente = AppConfig.Nfce.AmbienteNFe;
            _service.PacoteLiberacao = AppConfig.Nfce.PacoteLiberacao;

            return _service;
        }

        private static string GetCnpj()
        {
            // IsNullOrEmpty lets a whitespace-only CNPJ through to the caller.
            if (string.IsNullOrEmpty(AppConfig.Empresa.Cnpj))
            {
                throw new InvalidOperationException("CNPJ do emissor não informado.");
            }
            return AppConfig.Empresa.Cnpj;
        }

        private static Estado GetEstado()
        {
            // Resolves the UF abbreviation by enum member name, so "SP" must match an Estado
            // member named SP; GetUf then casts that member to its integer value.
            return EnumUtils.GetEnumByName<Estado>(GetUFSigla());
        }

        private static int GetUf()
        {
            return (int)GetEstado();
        }

        public static string GetUFSigla()
        {
            if (string.IsNullOrEmpty(AppConfig.Empresa.Uf))
            {
                throw new InvalidOperationException("UF do emissor não informada.");
            }
            return AppConfig.Empresa.Uf;
        }

        public static X509Certificate2 GetCertificadoDigital()
        {
            // Default overload checks the expiry date and does not reset the certificate.
            return GetCertificadoDigital(true, false);
        }

        public static X509Certificate2 GetCertificadoDigital(bool isValidarDataExpiracao, bool isResetar)
        {
           return CertificadoUtils.GetCertificadoDigital(AppConfig.Nfce.CertificadoDigital, AppConfig.Nfce.CertificadoDigitalPin, isValidarDataExpiracao, isResetar);
        }

        public static ModeloDocumento GetModeloDocumento(int modelo) => EnumUtils.GetEnumByValue<ModeloDocumento>(modelo);

        public static ModeloDocumento GetModeloDocumento(string modelo) => EnumUtils.GetEnumByValue<ModeloDocumento>(modelo);

        /// <summary>
        /// Reads venda.Modelo without a null check, so a null venda throws, unlike
        /// IsModelo55(VendaVO), which passes a null Modelo on through ?.
        /// </summary>
        public static ModeloDocumento GetModeloDocumento(VendaVO venda) => GetModeloDocumento(venda.Modelo);

        public static bool IsModelo55(string modelo) => NFeUtils.IsModelo55(modelo);
        /// <summary>
        /// The enum overload compares the underlying integer with 55 directly, while the string
        /// overload delegates to NFeUtils.
        /// </summary>
        public static bool IsModelo55(ModeloDocumento modelo) => (int)modelo == 55;
        public static bool IsModelo55(VendaVO venda) => IsModelo55(venda?.Modelo);

        public static bool IsModelo65(string modelo) => NFeUtils.IsModelo65(modelo);
        public static bool IsModelo65(ModeloDocumento modelo) => (int)modelo == 65;
        public static bool IsModelo65(VendaVO venda) => IsModelo65(venda?.Modelo);

        public static bool IsModelo2(ModeloDocumento modelo) => (int)modelo == 2;

        public static TipoEmissao GetTipoEmissao(string tipoEmissao) => EnumUtils.GetEnumByValue<TipoEmissao>(tipoEmissao);

        /// <summary>
        /// As with GetModeloDocumento(VendaVO), a null nfe throws here rather than being passed on
        /// as null.
        /// </summary>
        public static TipoEmissao GetTipoEmissao(NfeVO nfe) => GetTipoEmissao(nfe.TipoEmissao);

        public static bool IsTipoEmissaoOffLine(string tipoEmissao) => NFeUtils.IsTipoEmissaoOffLine(tipoEmissao);

        public static bool IsTipoEmissaoOffLine(NfeVO nfe) => IsTipoEmissaoOffLine(nfe?.TipoEmissao);
        
        public static bool IsTipoEmissaoNormal(string tipoEmissao) => NFeUtils.IsTipoEmissaoNormal(tipoEmissao);

        public static bool IsTipoEmissaoNormal(NfeVO nfe) => IsTipoEmissaoNormal(nfe?.TipoEmissao);

        /// <summary>
        /// Compares against the enum member directly, while the string and NfeVO forms delegate to
        /// NFeUtils.
        /// </summary>
        public static bool IsTipoEmissaoNormal(TipoEmissao tipoEmissao) => tipoEmissao == TipoEmissao.Normal;
    }
}
