/*
 * Builds a Sintegra text file for one company and period from fixed-width records: the company
 * record (10), the address record (11), one record 50 per CFOP and ICMS rate group of each own
 * model-55 invoice, and a closing totals record (90). Numero, Texto and Valor pad or cut each
 * field to its exact width so the record lengths hold. Invoice and item data come from
 * SpedFiscalBusiness, so its query decides which invoices and columns are read.
 */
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
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;

namespace PelnoDex.Business.Operacoes.EFD
{
    public static class SintegraBusiness
    {
        /// <summary>
        /// Null becomes empty, and the value is trimmed before special characters are removed.
        /// </summary>
        public static string TratarString(string value)
        {
            if (value == null)
                value = "";
            value = value.Trim();
            value = Veltatec.Base.Utils.StringUtils.RemoveSpecials(value);
            return value;
        }

        public static string TratarStringNumerica(string value)
        {
            if (value == null)
                value = "";
            value = value.Trim();
            value = Veltatec.Base.Utils.StringUtils.OnlyNumericChars(value);
            return value;
        }

        /// <summary>
        /// The digits of the value, right-aligned in zeros; the rightmost digits when longer.
        /// </summary>
        private static string Numero(string value, int tamanho)
        {
            // E.g. Numero("12.345-6", 5): the digits "123456" are longer than 5, so the result is
            // "23456"; a null or digitless value gives all zeros, as Numero(null, 10) does for the
            // blank fields below.
            string digitos = TratarStringNumerica(value);
            return digitos.Length > tamanho ? digitos.Substring(digitos.Length - tamanho) : digitos.PadLeft(tamanho, '0');
        }

        /// <summary>
        /// The text left-aligned in blanks, cut to the size.
        /// </summary>
        private static string Texto(string value, int tamanho)
        {
            value = value ?? string.Empty;
            return value.Length > tamanho ? value.Substring(0, tamanho) : value.PadRight(tamanho);
        }

        /// <summary>
        /// A value in cents, zero-padded.
        /// </summary>
        private static string Valor(decimal value, int tamanho)
        {
            // Rounds to whole cents with Math.Round's default banker's rounding: 1234.565 becomes
            // 123456.5 and then 123456; a rate of 18 with size 4 gives "1800".
            return Numero(Math.Round(value * 100m).ToString("0"), tamanho);
        }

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
        /// The file (Convênio ICMS 57/95), one 126-character record a line: the company (10) and
        /// its address (11), one 50 per own NF-e of the period and CFOP/rate (its values, the
        /// cancelled ones with situation S) and the totals (90).
        /// </summary>
        public static string GerarSintegra(EmpresaVW empresa, DateTime dataInicial, DateTime dataFinal, int naturezaInformacoes, int finalidadeArquivo)
        {
            try
            {
                var pessoa = empresa.PessoaJuridica.Pessoa;
                var endereco = empresa.Endereco;
                string cnpj = Numero(pessoa.CpfCnpj, 14);
                string ie = Texto(TratarStringNumerica(pessoa.RgIe), 14);
                var registros = new List<string>();

                // Widths 2+14+14+35+30+2+10+8+8+1 make 124 characters; the two integer codes are
                // appended as written, so the record reaches 126 only when each is one digit.
                registros.Add("10" + cnpj + ie + Texto(TratarString(pessoa.NomeRazao), 35) + Texto(TratarString(endereco.Municipio.Nome), 30)
                    + Texto(endereco.Municipio.UF?.Sigla ?? endereco.Municipio.Sigla, 2) + Numero(null, 10) + dataInicial.ToString("yyyyMMdd") + dataFinal.ToString("yyyyMMdd")
                    + "3" + naturezaInformacoes + finalidadeArquivo);
                // Widths 2+34+5+22+15+8+28+12 add up to 126.
                registros.Add("11" + Texto(TratarString(endereco.Descricao), 34) + Numero(endereco.Numero, 5) + Texto(TratarString(endereco.Complemento), 22)
                    + Texto(TratarString(endereco.Bairro?.Nome), 15) + Numero(endereco.Cep, 8) + Texto(TratarString(pessoa.NomeRazao), 28) + Numero(null, 12));

                // TipoData is left at its default, and only model 55 invoices are kept; the query
                // already orders them by model, series and number.
                var notas = SpedFiscalBusiness.GetNotasFiscaisProprias(new Arguments.SpedIcmsArgs { Empresa = empresa, DataInicial = dataInicial, DataFinal = dataFinal })
                    .Where(x => x.Modelo.Id == "55");

                foreach (NotaFiscalPropriaVO nota in notas)
                {
                    bool isCancelada = nota.Estado == Domain.Enums.NotaFiscal.NotaFiscalPropriaEstado.Cancelada;
                    var destinatario = nota.DestinatarioPessoa;
                    // The invoice query loads only the recipient's Id, so the CPF/CNPJ and IE are
                    // fetched here before they are written.
                    if (destinatario != null)
                        destinatario = EntityUtils.FillEntity(destinatario, ExpressionList.New(() => destinatario.CpfCnpj, () => destinatario.RgIe));

                    // An invoice without items (a cancelled one) still gets its record.
                    foreach (var grupo in SpedFiscalBusiness.GetNotaFiscalPropriaItens(nota).GroupBy(x => new { Cfop = x.Cfop?.Id, x.IcmsPercentual }).DefaultIfEmpty())
                    {
                        // DefaultIfEmpty yields one null group for an item-less invoice; it
                        // becomes an empty list so the sums are zero, and the null key gives a
                        // CFOP of "0000" and a rate of zero.
                        var itens = grupo ?? Enumerable.Empty<NotaFiscalPropriaItemVO>();
                        decimal total = itens.Sum(i => i.ValorTotalLiquido + i.FreteValor + i.SeguroValor + i.OutrasDespesas + i.IcmsStValor + i.IpiValor);
                        decimal baseIcms = itens.Sum(i => i.BaseCalculoIcms);

                        // A recipient without IE is written as ISENTO. For a cancelled invoice
                        // every value except the rate is zeroed and the last field is S. The fifth
                        // value is what the total exceeds the ICMS base by, floored at zero: total
                        // 1000 and base 800 give 200, base 1200 gives 0.
                        registros.Add("50" + Numero(destinatario?.CpfCnpj, 14) + Texto(StringUtils.IsEmpty(destinatario?.RgIe) ? "ISENTO" : TratarStringNumerica(destinatario.RgIe), 14)
                            + nota.DataEmissao.ToString("yyyyMMdd") + Texto(nota.DestinatarioUF ?? endereco.Municipio.Sigla, 2) + nota.Modelo.Id + Texto(nota.Serie, 3)
                            + Numero(SpedFiscalBusiness.FormaterUtilsNumero(nota.Numero), 6) + Numero(SpedFiscalBusiness.FormaterUtilsNumero(grupo?.Key.Cfop), 4) + "P"
                            + Valor(isCancelada ? 0m : total, 13) + Valor(isCancelada ? 0m : baseIcms, 13) + Valor(isCancelada ? 0m : itens.Sum(i => i.IcmsValor), 13)
                            + Valor(0m, 13) + Valor(isCancelada ? 0m : Math.Max(total - baseIcms, 0m), 13) + Valor(grupo?.Key.IcmsPercentual ?? 0m, 4) + (isCancelada ? "S" : "N"));
                    }
                }

                int quantidade50 = registros.Count(x => x.StartsWith("50"));
                // The 90 record counts itself, hence Count + 1: with records 10, 11 and three 50s,
                // Count is 5 and the total written is 6; the 50 part is left out when there is no
                // record 50.
                string totais = (quantidade50 > 0 ? "50" + Numero(quantidade50.ToString(), 8) : string.Empty) + "99" + Numero((registros.Count + 1).ToString(), 8);
                registros.Add("90" + cnpj + ie + totais.PadRight(95) + "1");

                // Records are joined with CRLF and the file also ends with one.
                return string.Join("\r\n", registros) + "\r\n";
            }
            catch
            {
                throw;
            }
        }
    }
}
