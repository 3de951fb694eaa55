/*
 * Classifies fuel items by CFOP, CST and ANP product code and, for ANP codes the tax helper
 * reports as monophasic, copies the helper's description, biofuel percentage and taxable unit into
 * the product arguments. It also splits a final meter reading into two values and builds the item
 * description with a nozzle suffix.
 */
using Veltatec.NFe.Business.BusinessArgs.InfNFeDetProduto;
using System;
using static Veltatec.NFe.Resource.Helpers.TributacaoHelper;

namespace Veltatec.NFe.Business.Utils
{
    public static class CombustivelUtils
    {
        const string CFOP_COMBUSTIVEL_CONSUMIDOR_OU_USUARIO_FINAL_OUTRA_UF = "5667";
        private const string COD_ANP_GLP = "210203001";

        public static string GetCfopDeCombustivelComsumidorOuUsuarioFinalOutraUf() => CFOP_COMBUSTIVEL_CONSUMIDOR_OU_USUARIO_FINAL_OUTRA_UF;


        /// <summary>
        /// A null string converts to 0 and so yields false; a non-numeric string makes
        /// Convert.ToInt32 throw instead of returning false.
        /// </summary>
        public static bool IsCfopDeCombustivel(string cfop) => IsCfopDeCombustivel(Convert.ToInt32(cfop));

        /// <summary>
        /// Plain membership test over a fixed code list, e.g. 6667 gives true while 6659 gives
        /// false, because only 5659 is listed.
        /// </summary>
        public static bool IsCfopDeCombustivel(int cfop)
        {
            switch (cfop)
            {
                case 5655:
                case 5656:
                case 5659:
                case 5661:
                case 5662:
                case 5667:
                case 6655:
                case 6656:
                case 6661:
                case 6667:
                case 6926:
                case 1652:
                case 1661:
                case 1662:
                case 1663:
                case 1664:
                    return true;
                default:
                    return false;
            }
        }






        public static bool IsCstCombustivelSujeitoTributacaoMonofasica(string cst) => cst == "02" || cst == "15" || cst == "53" || cst == "61";

        /// <summary>
        /// adRemICMSRet stays null when cProdANP is null or empty; otherwise it holds whatever the
        /// helper lookup returned.
        /// </summary>
        public static bool IsCombustivelSujeitoTributacaoMonofasica(InfNFeDetProdutoArgs produtoArgs, out decimal? adRemICMSRet)
        {
            adRemICMSRet = null;

            if (string.IsNullOrEmpty(produtoArgs.cProdANP)) return false;

            // The local function is only called after a successful lookup, so it reads the out
            // values that call assigned, and produtoArgs is changed only on that path.
            return GetCombustivelSujeitoTributacaoMonofasica(produtoArgs.cProdANP, out string descANP, out decimal? pBio, out string unidadeTributavel, out adRemICMSRet) ? PreencheParametrosDoProdutoCombustivelDetalhado() : false;

            bool PreencheParametrosDoProdutoCombustivelDetalhado()
            {
                produtoArgs.ContemCombustivelSujeitoTributacaoMonofasica = true;

                produtoArgs.descANP = descANP;
                produtoArgs.pBio = pBio;
                produtoArgs.UnidadeTributavel = unidadeTributavel;

                return true;
            }
        }

        public static bool IsProdAnpGlp(this string cProdANP)
        {
            return cProdANP == COD_ANP_GLP;
        }


        /// <summary>
        /// With vEncFin 1500 and qCom 40 the result is (1460, 1500); Math.Abs keeps the first value
        /// non-negative even when qCom exceeds vEncFin.
        /// </summary>
        public static (decimal qBico, decimal encInicial) GetEncerrantes(decimal? vEncFin, decimal qCom)
        {
            if (!vEncFin.HasValue) return (0, qCom);

            var qBico = Math.Abs(vEncFin.Value - qCom);

            return (qBico, vEncFin.Value);
        }

        /// <summary>
        /// E.g. "Diesel" and "3" give "Diesel BC 3".
        /// </summary>
        public static string FormatCombustivelDescricao(string descricao, string bicoId)
        {
            return descricao + " BC " + bicoId;
        }
    }
}
