/*
 * Returns the text of two embedded select scripts under Operacao.Venda. It joins the folder and
 * file names into a dotted path and hands that path to PdvResourceUtils.GetSelectTextFromResource,
 * which throws if the text is empty.
 */
using System.Linq;
using System.Text;
using Veltatec.Base.Utils;

namespace PelnoDex.PDV.Resources.Utils
{
    public static class SelectUtils
    {
        internal static string OPERACAO = "Operacao";
        internal static string VENDA = "Venda";

        /// <summary>
        /// Appends each part followed by a dot, then strips the final dot. ("Operacao", "Venda",
        /// "SelectVendaItensCanceladosTotais.sql") gives
        /// Operacao.Venda.SelectVendaItensCanceladosTotais.sql. With no parts the result is an
        /// empty string, and the length check avoids a Substring on it.
        /// </summary>
        private static string FormatResourceName(params string[] parametros)
        {
            var formatacao = new StringBuilder();
            for (var i = 0; i < parametros.Length; i++)
            {
                var parametro = parametros[i];
                formatacao.Append($"{parametro}.");
            }

            var result = formatacao.ToString();
            if (result.Length > 0)
                result = result.Substring(0, result.Length - 1);

            return result;
        }

        public static string GetSelectVendaItensCanceladosTotais()
        {
            var result = PdvResourceUtils.GetSelectTextFromResource(FormatResourceName(OPERACAO, VENDA, "SelectVendaItensCanceladosTotais.sql"));
            return result;
        }

        public static string GetSelectVendaItensCanceladosContador()
        {
            var result = PdvResourceUtils.GetSelectTextFromResource(FormatResourceName(OPERACAO, VENDA, "SelectVendaItensCanceladosContador.sql"));
            return result;
        }
    }
}
