/*
 * Wraps the Veltatec boleto client so callers can create a client, create a carteira and register
 * a boleto by passing plain values instead of building argument objects. Each method copies its
 * parameters into the matching args type, converting values where the args expect a different
 * form, then awaits the BoletoHelper call and returns its result unchanged. The class keeps no
 * state between calls. Callers pass the same cnpj to every step, and the ideClient from
 * CriarClient and the carteira identifier feed the later calls. Every method forwards its
 * cancellation token so the caller can abort the remote call.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Veltatec.Api.Boleto.Client.Arguments;
using Veltatec.Api.Boleto.Client.Helpers;
using Veltatec.Api.Boleto.Client.Results;
using Veltatec.Base.Utils;

namespace PelnoDex.Web.Helpers
{
    /// <summary>
    /// Static and stateless, so concurrent requests can use it without coordination.
    /// </summary>
    internal static class VeltatecApiBoletoHelper
    {
        /// <summary>
        /// Puts only the cnpj into CriaClientArgs and returns the string BoletoHelper gives back.
        /// RegistrarBoleto and CriarCarteira take an ideClient parameter that this value can
        /// supply.
        /// </summary>
        public static async Task<string> CriarClient(string cnpj, CancellationToken cancellationToken = default)
        {
            // Cria argumentos de criação do cliente Boleto.
            var args = new CriaClientArgs(cnpj);

            // Cria cliente Boleto.
            return await BoletoHelper.CriarClient(args, cancellationToken);
        }

        /// <summary>
        /// Maps every parameter one to one onto CriaCarteiraArgs, with two conversions. bancoId is
        /// a double turned into text with Convert.ToString, which uses the current culture, so a
        /// whole number like 341 becomes "341", while a fractional value would get the culture's
        /// decimal separator. usarPix becomes a short through Convert.ToInt16, giving 1 for true
        /// and 0 for false. The credential and certificate strings are passed on as given, with no
        /// checks here.
        /// </summary>
        public static async Task<string> CriarCarteira(string cnpj,
                                                       string ideClient,
                                                       double bancoId,
                                                       string descricao,
                                                       string agencia,
                                                       string posto,
                                                       string conta,
                                                       string contaDv,
                                                       string carteira,
                                                       int diaProtesto,
                                                       decimal multa,
                                                       decimal juros,
                                                       bool usarPix,
                                                       string clientId,
                                                       string clientKey,
                                                       string devKey,
                                                       string clientSecretId,
                                                       string certificado,
                                                       string certificadoChavePrivada,
                                                       string certificadoSenha,
                                                       CancellationToken cancellationToken = default)
        {
            // Cria argumentos de criação de carteira do cliente Boleto.
            var args = new CriaCarteiraArgs(cnpj)
            {
                IdeClient = ideClient,
                BancoId = Convert.ToString(bancoId),
                Descricao = descricao,
                Agencia = agencia,
                Posto = posto,
                Conta = conta,
                ContaDv = contaDv,
                Carteira = carteira,
                DiaProtesto = diaProtesto,
                Multa = multa,
                Juros = juros,
                UsarPix = Convert.ToInt16(usarPix),
                ClientId = clientId,
                ClientKey = clientKey,
                DevKey = devKey,
                ClientSecretId = clientSecretId,
                Certificado = certificado,
                CertificadoChavePrivada = certificadoChavePrivada,
                CertificadoSenha = certificadoSenha
            };

            // Cria carteira Boleto.
            return await BoletoHelper.CriarCarteira(args, cancellationToken);
        }

        /// <summary>
        /// Overload for boletos without an early-payment discount. It keeps the same parameter
        /// order as the full overload, minus the three discount values.
        /// </summary>
        public static async Task<RegistraBoletoResult> RegistrarBoleto(string cnpj,
                                                                        string ideClient,
                                                                        string IdeCarteira,
                                                                        string referencia,
                                                                        string nossoNumero,
                                                                        string numeroDocumento,
                                                                        DateTime dataVencimento,
                                                                        decimal valor,
                                                                        string cpfCnpj,
                                                                        string nome,
                                                                        string cep,
                                                                        string endereco,
                                                                        string numero,
                                                                        string complemento,
                                                                        string bairro,
                                                                        string cidade,
                                                                        string estado,
                                                                        string telefone,
                                                                        string email,
                                                                        decimal multa,
                                                                        decimal juros,
                                                                        CancellationToken cancellationToken = default)
        {
            // Fills the discount slots with "N", no discount date and no discount value. The full
            // overload turns the null date into a null DataAntecipado instead of formatting a
            // default date.
            return await RegistrarBoleto(cnpj, ideClient, IdeCarteira, referencia, nossoNumero, numeroDocumento, dataVencimento, valor, cpfCnpj, nome, cep, endereco, numero, complemento, bairro, cidade, estado, telefone, email, "N", null, null, multa, juros, cancellationToken);
        }

        /// <summary>
        /// Builds RegistraBoletoArs field by field and sends it to BoletoHelper. Both dates are
        /// formatted with the pattern "yyyy.MM.dd" through FormaterUtils. DataAntecipado stays null
        /// when dataAntecipado is null, so GetValueOrDefault is reached only when a date exists.
        /// valorDescontoAntecipado stays nullable, while valor, multa and juros are copied as
        /// given.
        /// </summary>
        public static async Task<RegistraBoletoResult> RegistrarBoleto(string cnpj,
                                                                        string ideClient,
                                                                        string IdeCarteira,
                                                                        string referencia,
                                                                        string nossoNumero,
                                                                        string numeroDocumento,
                                                                        DateTime dataVencimento,
                                                                        decimal valor,
                                                                        string cpfCnpj,
                                                                        string nome,
                                                                        string cep,
                                                                        string endereco,
                                                                        string numero,
                                                                        string complemento,
                                                                        string bairro,
                                                                        string cidade,
                                                                        string estado,
                                                                        string telefone,
                                                                        string email,
                                                                        string antecipado,
                                                                        DateTime? dataAntecipado,
                                                                        decimal? valorDescontoAntecipado,
                                                                        decimal multa,
                                                                        decimal juros,
                                                                        CancellationToken cancellationToken = default)
        {
            // Cria argumentos de registro do boleto.
            var args = new RegistraBoletoArs(cnpj)
            {
                IdeClient = ideClient,
                IdeCarteira = IdeCarteira,
                Referencia = referencia,
                NossoNumero = nossoNumero,
                NumeroDocumento = numeroDocumento,
                DataVencimento = FormaterUtils.FormatDate(dataVencimento, "yyyy.MM.dd"),
                Valor = valor,
                CpfCnpj = cpfCnpj,
                Nome = nome,
                Cep = cep,
                Endereco = endereco,
                Numero = numero,
                Complemento = complemento,
                Bairro = bairro,
                Cidade = cidade,
                Estado = estado,
                Telefone = telefone,
                Email = email,
                Antecipado = antecipado,
                DataAntecipado = dataAntecipado == null ? null : FormaterUtils.FormatDate(dataAntecipado.GetValueOrDefault(), "yyyy.MM.dd"),
                ValorDescontoAntecipado = valorDescontoAntecipado,
                Multa = multa,
                Juros = juros
            };

            // Registra boleto.
            RegistraBoletoResult result = await BoletoHelper.RegistrarBoleto(args, cancellationToken);

            // Returns the library's result object unchanged, so the caller must check whether the
            // registration succeeded.
            return result;
        }
    }
}
