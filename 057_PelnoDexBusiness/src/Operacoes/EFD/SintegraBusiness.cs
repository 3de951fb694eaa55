using Newtonsoft.Json;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using System;
using System.Linq;
using System.Collections.Generic;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Fiscal.SpedFiscal.Registros;
using PelnoDex.Fiscal.Enums;

namespace PelnoDex.Business.Operacoes.EFD
{
    /// <summary>
    /// Helpers for the interstate sales file. The string clean-up matches the other export classes,
    /// so a field cleaned here comes out the same as one cleaned there.
    /// </summary>
    public static class SintegraBusiness
    {
        /// <summary>
        /// Null turns into an empty string, then the value is trimmed and special characters are
        /// removed. The result is never null.
        /// </summary>
        public static string TratarString(string value)
        {
            if (value == null)
                value = "";
            value = value.Trim();
            value = Veltatec.Base.Utils.StringUtils.RemoveSpecials(value);
            return value;
        }

        /// <summary>
        /// Returns only the digit characters of the trimmed input. Null input gives an empty
        /// string.
        /// </summary>
        public static string TratarStringNumerica(string value)
        {
            if (value == null)
                value = "";
            value = value.Trim();
            value = Veltatec.Base.Utils.StringUtils.OnlyNumericChars(value);
            return value;
        }

        /// <summary>
        /// Inserts the value only if it is absent. Repeated values are ignored.
        /// </summary>
        private static void AddHash<T>(this HashSet<T> hashSet, T value)
        {
            if (!hashSet.Contains(value))
            {
                hashSet.Add(value);
            }
        }

        /// <summary>
        /// The arguments select the company, an inclusive date range and two numeric codes for the
        /// file header. The catch rethrows with a bare throw, which keeps the original stack trace.
        /// </summary>
        public static string GerarSintegra(EmpresaVW empresa, DateTime dataInicial, DateTime dataFinal, int naturezaInformacoes, int finalidadeArquivo)
        {
            try
            {
                return "";

            }
            catch
            {
                throw;
            }
        }
    }
}
