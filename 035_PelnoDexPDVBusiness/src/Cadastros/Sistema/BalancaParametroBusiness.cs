/*
 * Reads weighing-scale label barcodes using the company's scale settings: the prefix digit, the
 * start position and length of the embedded value, and the product code length. Every public
 * method reloads those settings through GetBalancaParametros on each call.
 * GetProdutoLeituraBalanca ties the pieces together. It validates the EAN, cuts out the product
 * code, looks the product up, and derives quantity and unit price. Those come either from an
 * embedded total price or from an embedded weight, depending on the print-by-weight setting.
 */
using Veltatec.Base.Utils;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Domain.Entities.Cadastro.Sistema;
using PelnoDex.PDV.Business.BusinessResult;
using PelnoDex.PDV.Business.Cadastros.Produto;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data;
using System;
using System.Linq;
using Veltatec.Data.Framework.Criteria;
using System.Linq.Expressions;
using System.Collections.Generic;
using Veltatec.Base.Validators;

namespace PelnoDex.PDV.Business.Cadastros.Sistema
{
    public static class BalancaParametroBusiness
    {
        #region Métodos estáticos públicos
        /// <summary>
        /// Selects only the five scale columns, limited to one row, and returns the first row or
        /// null when none exists.
        /// </summary>
        private static SistemaEmpresaParametroVO GetBalancaParametros(IEntityManager em)
        {
            var parametro = new SistemaEmpresaParametroVO();

            ICollection<Expression<Func<object>>> expressions =
                ExpressionList.New<Expression<Func<object>>>(
                    () => parametro.BalancaImpressaoPorPeso,
                    () => parametro.BalancaPosicaoInicialPeso,
                    () => parametro.BalancaTamanhoPeso,
                    () => parametro.BalancaTamanhoCodigo,
                    () => parametro.BalancaPrefixoEan
                );

            return em.Query(parametro, expressions, 1).ToArray<SistemaEmpresaParametroVO>().FirstOrDefault();
        }

        public static bool IsImpressaoPorPrecoTotal(IEntityManager em)
        {
            var parametro = GetBalancaParametros(em);
            if (parametro == null)
            {
                // With no settings row, labels are treated as carrying a total price.
                return true;
            }

            return !parametro.BalancaImpressaoPorPeso;
        }

        public static bool IsImpressaoPorPeso(IEntityManager em)
        {
            // Yields false when no settings row exists, which agrees with IsImpressaoPorPrecoTotal
            // returning true in that case.
            return GetBalancaParametros(em)?.BalancaImpressaoPorPeso ?? false;
        }
        public static bool IsCodigoBalanca(string ean)
        {
            // Defaults to checking the EAN check digit before looking at the prefix.
            return IsCodigoBalanca(ean, true);
        }

        public static bool IsCodigoBalanca(string ean, bool isValidarEan)
        {
            SistemaEmpresaParametroVO parametro;
            // The entity manager is disposed right after the settings load, because the check
            // itself needs no database.
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                parametro = GetBalancaParametros(em);
            }
            return IsCodigoBalanca(parametro, ean, isValidarEan); ;
        }

        public static bool IsCodigoBalanca(IEntityManager em, string ean, bool isValidarEan)
        {
            return IsCodigoBalanca(GetBalancaParametros(em), ean, isValidarEan);
        }

        private static bool IsCodigoBalanca(SistemaEmpresaParametroVO parametro, string ean, bool isValidarEan)
        {
            if (parametro == null)
            {
                return false;
            }

            if (isValidarEan && !ValidatorHelper.ValidarEan(ean))
            {
                return false;
            }

            // Only when both the value position and the value length are set is the first
            // character compared with the prefix. With prefix 2, an EAN starting with "2" matches
            // and one starting with "7" does not.
            if (parametro.BalancaPosicaoInicialPeso > 0 && parametro.BalancaTamanhoPeso > 0)
            {
                string primeorCaracter = ean.Substring(0, 1);
                return Int32.TryParse(primeorCaracter, out int outValue) && outValue == parametro.BalancaPrefixoEan;
            }

            return false;
        }

        public static string GetCodigoProduto(IEntityManager em, string ean)
        {
            var parametro = GetBalancaParametros(em);
            // The code starts just after the prefix digit. With BalancaTamanhoCodigo 4,
            // "2123450015005" gives "1234". Without settings the result is an empty string.
            var cod = parametro != null ? ean.Substring(1, parametro.BalancaTamanhoCodigo) : String.Empty;
            return cod;
        }

        public static decimal GetPrecoTotalProduto(IEntityManager em, string ean)
        {
            var parametro = GetBalancaParametros(em);
            if (parametro == null)
            {
                return Decimal.Zero;
            }

            // BalancaPosicaoInicialPeso counts from 1, hence the -1. The digits are a whole number
            // with two implied decimals: at position 8 with length 5, "01500" reads as 1500 and
            // returns 15.00.
            var valorString = ean.Substring(parametro.BalancaPosicaoInicialPeso - 1, parametro.BalancaTamanhoPeso);
            if (!ConvertibleUtils.TryParse(valorString, out decimal valor, CultureUtils.EN_US))
            {
                return Decimal.Zero;
            }

            return valor / 100;
        }

        public static decimal GetQuantidadeTotalProduto(IEntityManager em, string ean)
        {
            var parametro = GetBalancaParametros(em);
            if (parametro == null)
            {
                return Decimal.Zero;
            }

            // Reads the same field as GetPrecoTotalProduto but with three implied decimals, so
            // "01500" returns 1.500.
            var valorString = ean.Substring(parametro.BalancaPosicaoInicialPeso - 1, parametro.BalancaTamanhoPeso);
            if (!ConvertibleUtils.TryParse(valorString, out decimal valor, CultureUtils.EN_US))
            {
                return Decimal.Zero;
            }

            return valor / 1000;
        }

        public static ProdutoLeituraBalancaResult GetProdutoLeituraBalanca(string ean, double? produtoDiversoId, double tabelaPrecoId)
        {
            // Opens and disposes its own entity manager for callers that have none.
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return GetProdutoLeituraBalanca(em, ean, produtoDiversoId, tabelaPrecoId);
            }
        }

        public static ProdutoLeituraBalancaResult GetProdutoLeituraBalanca(IEntityManager em, string ean, double? produtoDiversoId, double tabelaPrecoId)
        {
            if (!ValidatorHelper.ValidarEan(ean))
            {
                // An invalid EAN throws instead of returning null; null is reserved for a zero
                // code with no fallback product.
                throw new InvalidOperationException($"EAN '{ean}' inválido.");
            }

            var codigoProduto = GetCodigoProduto(em, ean);
            // A product code that parses to zero marks a generic item. It is replaced by
            // produtoDiversoId, and without one the method returns null.
            if (Int32.TryParse(codigoProduto, out int valor) && valor == default)
            {
                if (!produtoDiversoId.HasValue)
                {
                    return null;
                }
                codigoProduto = Convert.ToString(produtoDiversoId);
            }

            var produto = ProdutoBusiness.GetProdutoByCodigoEtiquetaBalanca(em, codigoProduto, tabelaPrecoId, null);
            if (produto == null)
            {
                // An unknown product still returns a result carrying the code that was searched.
                return new ProdutoLeituraBalancaResult(codigoProduto);
            }

            var result = new ProdutoLeituraBalancaResult
            {
                Produto = produto,
                PrecoUnitario = produto.PrecoTabela,
                CodigoProdutoEtiquetaBalanca = codigoProduto,
            };

            // For a generic item, the embedded value is the item's price, so it becomes the unit
            // price and the quantity is 1.
            var isProdutoDiverso = valor == default && produtoDiversoId.HasValue;
            if (isProdutoDiverso || IsImpressaoPorPrecoTotal(em))
            {
                var precoTotal = GetPrecoTotalProduto(em, ean);
                if (isProdutoDiverso)
                {
                    result.PrecoUnitario = precoTotal;
                    result.Quantidade = Decimal.One;
                    return result;
                }

                // On price-total labels, quantity is the total divided by the table price, rounded
                // to 3 places: 15.00 / 30.00 gives 0.500. At a zero table price the quantity is
                // left unset.
                if (produto.PrecoTabela > Decimal.Zero)
                {
                    result.Quantidade = MathUtils.RoundD(precoTotal / produto.PrecoTabela, 3);
                }
            }
            else
            {
                // On weight labels, the quantity is read directly in thousandths, and the unit
                // price stays the table price.
                result.Quantidade = GetQuantidadeTotalProduto(em, ean);
            }

            return result;
        }
        #endregion
    }
}
