/*
 * Fills the recipient fields of a NotaFiscalPropriaVO from either a person view or a client view,
 * and adds small conversion helpers. Both PreencherDestinatario overloads take the names, CPF/CNPJ
 * and RG/IE from notaFiscalPropria.DestinatarioPessoa, which must already be set, and take the
 * address, e-mail and phone from the view passed in. The address, neighbourhood, municipality,
 * e-mail and phone assignments are skipped when their source object is null, so values already on
 * the invoice stay as they were rather than being cleared. The enum helpers map by numeric value,
 * and NuloSeZero turns zero into null.
 */
using Veltatec.Base.Utils;
using Veltatec.NFe.Model.Enums;
using Veltatec.NFe.Model.InfNFe.Destinatario;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.Pessoa.Views;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Domain.Enums.NotaFiscal;

namespace PelnoDex.Business.Operacoes.NotaFiscal
{
    public static partial class NotaFiscalPropriaBusiness
    {
        /// <summary>
        /// Person-view variant: names are cut to NFE_XML_XNOME_MAX_LENGTH characters with StrMax,
        /// and a non-empty Distrito replaces the municipality name.
        /// </summary>
        public static void PreencherDestinatario(NotaFiscalPropriaVO notaFiscalPropria, PessoaVW destinatarioVW)
        {
            notaFiscalPropria.DestinatarioApelidoFantasia = notaFiscalPropria.DestinatarioPessoa.ApelidoFantasia.StrMax(NFE_XML_XNOME_MAX_LENGTH);
            notaFiscalPropria.DestinatarioNomeRazao = notaFiscalPropria.DestinatarioPessoa.NomeRazao.StrMax(NFE_XML_XNOME_MAX_LENGTH);
            notaFiscalPropria.DestinatarioCpfCnpj = notaFiscalPropria.DestinatarioPessoa.CpfCnpj;

            // For TipoPessoa "F" the IE field comes from IeProdutor; any other value, including
            // null, uses RgIe.
            if (notaFiscalPropria.DestinatarioPessoa.TipoPessoa == "F")
            {
                notaFiscalPropria.DestinatarioRgIe = notaFiscalPropria.DestinatarioPessoa.IeProdutor;
            }
            else
            {
                notaFiscalPropria.DestinatarioRgIe = notaFiscalPropria.DestinatarioPessoa.RgIe;
            }

            if (destinatarioVW.Endereco != null)
            {
                notaFiscalPropria.DestinatarioCep = destinatarioVW.Endereco.Cep;
                notaFiscalPropria.DestinatarioEndereco = destinatarioVW.Endereco.Descricao;
                notaFiscalPropria.DestinatarioNumero = destinatarioVW.Endereco.Numero;
                notaFiscalPropria.DestinatarioComplemento = destinatarioVW.Endereco.Complemento;

                if (destinatarioVW.Endereco.Bairro is object)
                {
                    notaFiscalPropria.DestinatarioBairro = destinatarioVW.Endereco.Bairro.Nome;
                }

                if (destinatarioVW.Endereco.Municipio is object)
                {
                    notaFiscalPropria.DestinatarioMunicipioId = destinatarioVW.Endereco.Municipio.Id;

                    // Only the displayed name changes when Distrito is set, while MunicipioId and
                    // UF still come from Municipio. For example, Distrito "X" with Municipio "Y"
                    // stores the name "X" together with Y's Id and Sigla.
                    if (destinatarioVW.Endereco.Distrito.IsEmpty())
                    {
                        notaFiscalPropria.DestinatarioMunicipio = destinatarioVW.Endereco.Municipio.Nome;
                    }
                    else
                    {
                        notaFiscalPropria.DestinatarioMunicipio = destinatarioVW.Endereco.Distrito;
                    }

                    notaFiscalPropria.DestinatarioUF = destinatarioVW.Endereco.Municipio.Sigla;
                }
            }

            if (destinatarioVW.Email != null)
            {
                notaFiscalPropria.DestinatarioEmail = destinatarioVW.Email.Email;
            }

            if (destinatarioVW.Fone != null)
            {
                notaFiscalPropria.DestinatarioTelefone = destinatarioVW.Fone.Fone;
            }
        }

        /// <summary>
        /// Client-view variant: the mapping is the same, except that the names are copied without
        /// StrMax truncation and Distrito is ignored, so the municipality name always comes from
        /// Municipio.Nome.
        /// </summary>
        public static void PreencherDestinatario(NotaFiscalPropriaVO notaFiscalPropria, ClienteVW destinatarioVW)
        {
            notaFiscalPropria.DestinatarioApelidoFantasia = notaFiscalPropria.DestinatarioPessoa.ApelidoFantasia;
            notaFiscalPropria.DestinatarioNomeRazao = notaFiscalPropria.DestinatarioPessoa.NomeRazao;
            notaFiscalPropria.DestinatarioCpfCnpj = notaFiscalPropria.DestinatarioPessoa.CpfCnpj;

            if (notaFiscalPropria.DestinatarioPessoa.TipoPessoa == "F")
            {
                notaFiscalPropria.DestinatarioRgIe = notaFiscalPropria.DestinatarioPessoa.IeProdutor;
            }
            else
            {
                notaFiscalPropria.DestinatarioRgIe = notaFiscalPropria.DestinatarioPessoa.RgIe;
            }

            if (destinatarioVW.Endereco != null)
            {
                notaFiscalPropria.DestinatarioCep = destinatarioVW.Endereco.Cep;
                notaFiscalPropria.DestinatarioEndereco = destinatarioVW.Endereco.Descricao;
                notaFiscalPropria.DestinatarioNumero = destinatarioVW.Endereco.Numero;
                notaFiscalPropria.DestinatarioComplemento = destinatarioVW.Endereco.Complemento;

                if (destinatarioVW.Endereco.Bairro is object)
                {
                    notaFiscalPropria.DestinatarioBairro = destinatarioVW.Endereco.Bairro.Nome;
                }

                if (destinatarioVW.Endereco.Municipio is object)
                {
                    notaFiscalPropria.DestinatarioMunicipioId = destinatarioVW.Endereco.Municipio.Id;
                    notaFiscalPropria.DestinatarioMunicipio = destinatarioVW.Endereco.Municipio.Nome;
                    notaFiscalPropria.DestinatarioUF = destinatarioVW.Endereco.Municipio.Sigla;
                }
            }

            if (destinatarioVW.Email != null)
            {
                notaFiscalPropria.DestinatarioEmail = destinatarioVW.Email.Email;
            }

            if (destinatarioVW.Fone != null)
            {
                notaFiscalPropria.DestinatarioTelefone = destinatarioVW.Fone.Fone;
            }
        }

        /// <summary>
        /// Holds a correction-letter VO together with a message string.
        /// </summary>
        public class EnviarCartaCorrecaoResult
        {
            public NotaFiscalPropriaCartaCorrecaoVO CartaoCorrecao { get; set; }
            public string Msg { get; set; }
        }

        /// <summary>
        /// Converts through the underlying integer, so the result is right only while each
        /// NFeEstado value has a NotaFiscalPropriaEstado member with the same number; member names
        /// are never compared.
        /// </summary>
        public static NotaFiscalPropriaEstado GetEstado(NFeEstado estado)
        {
            return ((int)estado).GetEnumByValue<NotaFiscalPropriaEstado>();
        }

        /// <summary>
        /// Uses the same by-value lookup for an indicator that arrives as a plain int.
        /// </summary>
        internal static IndicadorIeDestinatario GetIndicadorIeDestinatario(int indIeDestinatario)
            => indIeDestinatario.GetEnumByValue<IndicadorIeDestinatario>();

        /// <summary>
        /// Returns null for null or for any zero value, since 0m and 0.00m both compare equal to
        /// decimal.Zero, and returns the input unchanged otherwise; for example, 0m gives null and
        /// 12.5m gives 12.5m.
        /// </summary>
        internal static decimal? NuloSeZero(decimal? pValue)
        {
            if (pValue.HasValue && pValue.Value != decimal.Zero)
            {
                return pValue;
            }

            return null;
        }
    }
}
