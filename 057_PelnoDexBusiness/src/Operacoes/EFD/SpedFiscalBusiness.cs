using Newtonsoft.Json;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Fiscal.SpedFiscal;
using PelnoDex.Fiscal.SpedFiscal.Registros;
using System;
using System.Linq;
using System.Collections.Generic;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Fiscal.Enums;

namespace PelnoDex.Business.Operacoes.EFD
{
    public static class SpedFiscalBusiness
    {
        /// <summary>
        /// Uses string.Empty for null input, then trims and removes special characters. Output is
        /// never null.
        /// </summary>
        public static string TratarString(string value)
        {
            if (value == null)
                value = string.Empty;
            value = value.Trim();
            value = Veltatec.Base.Utils.StringUtils.RemoveSpecials(value);
            return value;
        }

        /// <summary>
        /// Strips everything except digits after trimming. Null or whitespace input gives an empty
        /// string.
        /// </summary>
        public static string TratarStringNumerica(string value)
        {
            if (value == null)
                value = string.Empty;
            value = value.Trim();
            value = Veltatec.Base.Utils.StringUtils.OnlyNumericChars(value);
            return value;
        }

        /// <summary>
        /// Adds only when the set does not hold the value yet. Duplicates are silently skipped.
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
