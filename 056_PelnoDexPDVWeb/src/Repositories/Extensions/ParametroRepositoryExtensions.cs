/*
 * Builds a column-restricted query over a company-parameter table and pairs it with two validation
 * callbacks for the rows it returns. The private builder fixes the selected columns and ordering,
 * adding an Id filter only when a company id is given. The public method wraps that query in a
 * tuple alongside a check that the result set is non-empty and a per-company check that rejects
 * missing consumer-client or município ids before normalizing document and address fields.
 * Executing the query and invoking the callbacks are left to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.PDV.Model.Models.Cadastros.Empresa;
using PelnoDex.PDV.Model.Models.Cadastros.Sistema;
using static PelnoDex.PDV.Web.Data.QueryExtension;
using static PelnoDex.PDV.Web.Repositories.Extensions.ModelExtension;

namespace PelnoDex.PDV.Web.Repositories.Extensions
{
    static class ParametroRepositoryExtensions
    {
        /// <summary>
        /// The constraint to EmpresaParametro lets every selector below refer to the same
        /// properties that the public method later validates and normalizes.
        /// </summary>
        static Query<T> ParametroCsvQuery<T>(this T model, string tableName, int? empresaId) where T : EmpresaParametro
        {
            // Only the listed properties are selected, grouped by feature area, and rows come back
            // ordered by Id.
            var query = model.Of(tableName)
                .Select(m => m.Id,
                        m => m.Razao,
                        m => m.Fantasia,
                        m => m.Cnpj,
                        m => m.Ie,
                        m => m.Im,
                        m => m.Endereco,
                        m => m.Numero,
                        m => m.Complemento,
                        m => m.Bairro,
                        m => m.MunicipioId,
                        m => m.MunicipioNome,
                        m => m.Uf,
                        m => m.Cep,
                        m => m.Fone,
                        m => m.Crt,
                        m => m.TaxaJuros,
                        m => m.TaxaMulta,
                        m => m.FinanceiroNaoEstornarPix,
                        m => m.DescontoMaximo,
                        m => m.ManterVencimentoOriginalDplRefatura,
                        m => m.VendaClienteConsumidorId,
                        m => m.VendaExcluirIcmsDaBaseCalculoPisCofins,
                        m => m.VendaAproveitamentoIcmsStPercentual,

                        // NFCE
                        m => m.NfceMensagemPromocional,
                        m => m.NfceMensagemProcon,
                        m => m.NfceMensagemPadrao,
                        m => m.NfceAmbiente,
                        m => m.NfcePacoteLiberacao,
                        m => m.NfceToken,
                        m => m.NfceCsc,
                        m => m.NfceCertificadoDigital,

                        // Gourmet
                        m => m.GourmetBloquearAtendimentoConsumidor,
                        m => m.GourmetMensagemSaida,
                        m => m.GourmetLancarItensIndividualmente,
                        m => m.GourmetTaxaServicoGarcom,
                        m => m.GourmetCouvertArtistico,
                        m => m.GourmetTaxaEntregaPercentual,
                        m => m.GourmetTaxaEntregaValor,

                        // Balança
                        m => m.BalancaPrefixoEan,
                        m => m.BalancaTamanhoCodigo,
                        m => m.BalancaPosicaoInicialPeso,
                        m => m.BalancaTamanhoPeso,
                        m => m.BalancaImpressaoPorPeso,

                        // E-pharma
                        m => m.EpharmaCodigoFarmacia,
                        m => m.EpharmaLogin,
                        m => m.EpharmaSenha,
                        m => m.EpharmaClienteId,
                        m => m.EpharmaPlanoId,

                        // TABELA DE PREÇO PADRÃO:
                        m => m.TabelaPrecoPadraoId,

                        // ZÉ DELIVERY
                        m => m.VendaClienteZeDeliveryId
                        )
                .OrderBy(m => m.Id);

            // A null id leaves the query unfiltered, so every company row in the table is
            // returned. For example, an empresaId of 3 narrows the query to the row whose Id is 3.
            if (empresaId is not null)
                query.WhereAnd(m => m.Id, empresaId);

            return query;
        }

        /// <summary>
        /// The generic repository type only needs to satisfy both interfaces; it is captured by the
        /// closures so that error messages can name the source repository.
        /// </summary>
        public static (Query<EmpresaParametro> Query,
            Action<IEnumerable<EmpresaParametro>> ValidEmpresas,
            Action<EmpresaParametro> ValidEmpresa) ParametroCsvQueryTyple<TRep>(this TRep repository, string tableName, int? empresaId = default) where TRep : IRepository, IParametroRepository
        {
            // A fresh instance serves as the model the query builder starts from, giving Of and
            // Select a concrete EmpresaParametro to work with.
            var model = new EmpresaParametro();
            var query = ParametroCsvQuery(model, tableName, empresaId);

            return (query
                , entities =>
                {
                    // An empty sequence means no company row matched, whether the table had none
                    // or the empresaId filter excluded them all.
                    if (!entities.Any())
                    {
                        throw new InvalidOperationException($"Não foi encontrada a empresa padrão no Sistema Gestor ({repository}).");
                    }
                }
                , empresa =>
                {
                    // GetValueOrDefault maps null to 0, so a null id and an explicit 0 are both
                    // rejected. For example, a row with VendaClienteConsumidorId null throws here
                    // before any normalization runs.
                    if (empresa.VendaClienteConsumidorId.GetValueOrDefault() == 0)
                    {
                        throw new InvalidOperationException($"O Cliente Consumidor ({empresa.VendaClienteConsumidorId}) padrão da empresa '{empresa.Id}' está inválido no Sistema Gestor ({repository}).");
                    }

                    // The município check uses the same null-or-zero rule as the consumer-client
                    // check, and it only runs once that earlier check has passed.
                    if (empresa.MunicipioId.GetValueOrDefault() == 0)
                    {
                        throw new InvalidOperationException($"O endereço da empresa '{empresa.Id}' está com município ({empresa.MunicipioId}) inválido no Sistema Gestor ({repository}).");
                    }

                    // Normalization happens only after both id checks pass, so a rejected company
                    // is left unmodified. Each property is passed as a lambda so the helper can
                    // identify and update the field on the same instance.
                    empresa.OnlyNumber(() => empresa.Cnpj);
                    empresa.OnlyNumber(() => empresa.Ie);
                    // Only name and address text fields are passed through RemoveInvalidChars.
                    // Cnpj and Ie go through OnlyNumber above, and all other selected fields are
                    // left as read.
                    empresa.RemoveInvalidChars(() => empresa.Razao);
                    empresa.RemoveInvalidChars(() => empresa.Fantasia);
                    empresa.RemoveInvalidChars(() => empresa.Endereco);
                    empresa.RemoveInvalidChars(() => empresa.Numero);
                    empresa.RemoveInvalidChars(() => empresa.Complemento);
                    empresa.RemoveInvalidChars(() => empresa.Bairro);
                    empresa.RemoveInvalidChars(() => empresa.MunicipioNome);
                    empresa.RemoveInvalidChars(() => empresa.Uf);
                });
        }
    }
}
