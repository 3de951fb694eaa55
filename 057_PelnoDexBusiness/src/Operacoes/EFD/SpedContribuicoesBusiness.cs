using Newtonsoft.Json;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Fiscal.SpedContribuicoes;
using PelnoDex.Fiscal.SpedContribuicoes.Registros;
using System;
using System.Linq;
using System.Collections.Generic;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Fiscal.SpedFiscal.Registros;
using PelnoDex.Fiscal.Enums;

namespace PelnoDex.Business.Operacoes.EFD
{
    public static class SpedContribuicoesBusiness
    {
        /// <summary>
        /// Prepares free text for a field of the file. Null becomes empty before trimming, so the
        /// result is never null and callers need no null check.
        /// </summary>
        public static string TratarString(string value)
        {
            if (value == null)
                value = "";
            value = value.Trim();
            // Special characters are removed only after the trim, so a value that holds nothing
            // but spaces reaches this call already empty.
            value = Veltatec.Base.Utils.StringUtils.RemoveSpecials(value);
            return value;
        }

        /// <summary>
        /// Keeps only the digits of a value, such as a tax ID or postal code. Null or blank input
        /// gives an empty string, never null.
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
        /// Adds the value only when it is not already in the set. A duplicate leaves the set
        /// unchanged and raises no error.
        /// </summary>
        private static void AddHash<T>(this HashSet<T> hashSet, T value)
        {
            if (!hashSet.Contains(value))
            {
                hashSet.Add(value);
            }
        }
    }
}
