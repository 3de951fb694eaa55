/*
 * Builds the in-memory SPED ICMS/IPI file for one company and period, and holds the invoice
 * queries and field helpers that SpedContribuicoesBusiness and SintegraBusiness also call.
 * GerarSPED fills the company record, then for each own invoice from GetNotasFiscaisProprias adds
 * a C100 from GetRegistroC100; only regular invoices load their items through
 * GetNotaFiscalPropriaItens and get totals, optional C170s and C190 groups. The ICMS of each C190
 * is added to debits for outputs and to credits for entries, and these two sums alone produce the
 * E110 assessment and an optional E116.
 */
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
using PelnoDex.Fiscal.EnumsFiscal;
using PelnoDex.Business.Arguments;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.Domain.Enums.NotaFiscal;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;

namespace PelnoDex.Business.Operacoes.EFD
{
    public static class SpedFiscalBusiness
    {
        /// <summary>
        /// Null becomes empty, and trimming comes before special characters are removed.
        /// </summary>
        public static string TratarString(string value)
        {
            if (value == null)
                value = string.Empty;
            value = value.Trim();
            value = Veltatec.Base.Utils.StringUtils.RemoveSpecials(value);
            return value;
        }

        public static string TratarStringNumerica(string value)
        {
            if (value == null)
                value = string.Empty;
            value = value.Trim();
            value = Veltatec.Base.Utils.StringUtils.OnlyNumericChars(value);
            return value;
        }

        /// <summary>
        /// The SPED ICMS/IPI file of the company for the period: the company (0000), its own
        /// invoices of the period (C100, with C170 when asked and C190 per CST/CFOP/rate) and the
        /// ICMS assessment (E100/E110) from them. Lines end with the field delimiter, as the layout
        /// asks; the 9 block and the counters come from the writer.
        /// </summary>
        public static SpedFiscal GerarSPED(SpedIcmsArgs args)
        {
            EmpresaVW empresa = args.Empresa;
            // Each call gets its own GUID-named folder under the temp path, ending with the
            // separator so the file name can be appended.
            SpedFiscal sped = new SpedFiscal
            {
                Pasta = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "SPED-" + Guid.NewGuid().ToString("N")) + System.IO.Path.DirectorySeparatorChar,
                Arquivo = "SPED-FISCAL.txt",
                DelimitadorLinha = "|\r\n",
                DT_INI = args.DataInicial.Date,
                DT_FIN = args.DataFinal.Date
            };

            Registro0000 r0000 = sped.Bloco_0.Registro0000;
            r0000.COD_VER = args.VersaoLeiaute;
            r0000.COD_FIN = args.CodFinalidade;
            r0000.NOME = TratarString(empresa.PessoaJuridica.Pessoa.NomeRazao);
            r0000.CNPJ = TratarStringNumerica(empresa.PessoaJuridica.Pessoa.CpfCnpj);
            r0000.UF = empresa.Endereco.Municipio.UF?.Sigla ?? empresa.Endereco.Municipio.Sigla;
            r0000.IE = TratarStringNumerica(empresa.PessoaJuridica.Pessoa.RgIe);
            r0000.COD_MUN = Convert.ToInt32(empresa.Endereco.Municipio.Id);
            // The preference value is converted through its integer, so the two enums must use the
            // same numbers for each profile.
            r0000.IND_PERFIL = (PerfilFiscal)(int)PreferenciaEmpresaEFDBusiness.GetPerfilSpedFiscal(empresa);
            r0000.IND_ATIV = PelnoDex.Fiscal.EnumsFiscal.AtividadeFiscal.Outros;

            decimal debitos = 0m, creditos = 0m;
            foreach (NotaFiscalPropriaVO nota in GetNotasFiscaisProprias(args))
            {
                RegistroC100 c100 = GetRegistroC100(nota);
                // Added before the situation check, so non-regular invoices keep their identifying
                // C100 and nothing more.
                sped.Bloco_C.InvoiceOpening.RegistroC100.Add(c100);

                if (c100.COD_SIT != SituacaoDoctoFiscal.Regular)
                    continue;

                // PIS/COFINS bases are not needed here, so the short column list is loaded.
                IList<NotaFiscalPropriaItemVO> itens = GetNotaFiscalPropriaItens(nota);
                PreencherTotaisC100(c100, itens);

                if (args.IsPreencherC170ParaTodasNFs)
                {
                    // Numbering restarts at 1 per invoice.
                    int numeroItem = 1;
                    foreach (NotaFiscalPropriaItemVO item in itens)
                        c100.RegistroC170.Add(GetRegistroC170(item, numeroItem++));
                }

                // Debits and credits come from the C190 groups, so they equal the item ICMS of the
                // regular invoices.
                foreach (RegistroC190 c190 in GetRegistrosC190(itens))
                {
                    c100.RegistroC190.Add(c190);
                    if (c100.IND_OPER == TipoOperacaoFiscal.SaidaPrestacao)
                        debitos += c190.VL_ICMS;
                    else
                        creditos += c190.VL_ICMS;
                }
            }

            // Without invoices the C block keeps its default movement indicator.
            if (sped.Bloco_C.InvoiceOpening.RegistroC100.Count > 0)
                sped.Bloco_C.InvoiceOpening.IND_MOV = IndicadorMovimentoFiscal.ComDados;

            // A single E100 spans the whole period of the file.
            RegistroE100 e100 = new RegistroE100 { DT_INI = sped.DT_INI, DT_FIN = sped.DT_FIN };
            RegistroE110 e110 = e100.RegistroE110;
            e110.VL_TOT_DEBITOS = debitos;
            e110.VL_TOT_CREDITOS = creditos;
            // Debits 1000 and credits 1200 give a balance and amount due of 0 and 200 of credit
            // carried; debits 1200 and credits 1000 give 200 due and nothing carried.
            e110.VL_SLD_APURADO = Math.Max(debitos - creditos, 0m);
            e110.VL_ICMS_RECOLHER = e110.VL_SLD_APURADO;
            e110.VL_SLD_CREDOR_TRANSPORTAR = Math.Max(creditos - debitos, 0m);
            // E116 is written only when something is due and a revenue code was given; it falls
            // due on the last day of the period, and MES_REF is the start date's month and year as
            // MMyyyy.
            if (e110.VL_ICMS_RECOLHER > 0m && !string.IsNullOrEmpty(args.CodigoReceitaE116))
            {
                e110.RegistroE116.Add(new RegistroE116
                {
                    COD_OR = "000",
                    VL_OR = e110.VL_ICMS_RECOLHER,
                    DT_VCTO = sped.DT_FIN,
                    COD_REC = args.CodigoReceitaE116,
                    MES_REF = sped.DT_INI.ToString("MMyyyy")
                });
            }
            sped.Bloco_E.RegistroE001.RegistroE100.Add(e100);
            // The E block is always marked with data, since an E100 is always added.
            sped.Bloco_E.RegistroE001.IND_MOV = IndicadorMovimentoFiscal.ComDados;

            return sped;
        }

        /// <summary>
        /// The company's own invoices whose document date (or authorization date, as asked) falls
        /// in the period, in number order.
        /// </summary>
        internal static IList<NotaFiscalPropriaVO> GetNotasFiscaisProprias(SpedIcmsArgs args)
        {
            // The instance serves only as the template for the typed criteria and column
            // expressions.
            NotaFiscalPropriaVO nota = new NotaFiscalPropriaVO();
            double? empresaId = args.Empresa.Id;
            // The end bound is midnight after the final day and is exclusive, so an invoice at
            // 23:59 on the final day is included whatever time DataFinal carries.
            DateTime inicio = args.DataInicial.Date, fim = args.DataFinal.Date.AddDays(1);

            // Any TipoData other than DataAutorizacao filters by issue date.
            DetachedCriteria criteria = args.TipoData == SpedTipoDataEnum.DataAutorizacao
                ? DetachedCriteria.New(() => nota.Empresa.Id == empresaId, () => nota.DataAutorizacao >= inicio, () => nota.DataAutorizacao < fim)
                : DetachedCriteria.New(() => nota.Empresa.Id == empresaId, () => nota.DataEmissao >= inicio, () => nota.DataEmissao < fim);

            // Only the listed columns are loaded, so the recipient has just its Id (Sintegra
            // fetches the rest itself); ordering by model, series and number happens in memory.
            return EntityUtils.GetAll(nota, ExpressionList.New(
                    () => nota.Numero, () => nota.Serie, () => nota.Modelo.Id, () => nota.Empresa.Id, () => nota.Chave,
                    () => nota.DataEmissao, () => nota.DataSaida, () => nota.Estado, () => nota.IsEntrada,
                    () => nota.DestinatarioPessoa.Id, () => nota.TotalNotaValor, () => nota.TotalProdutosValor,
                    () => nota.DescontoValor, () => nota.FreteValor, () => nota.SeguroValor, () => nota.OutrasDespesasValor,
                    () => nota.TipoPagamento, () => nota.TransportadoraModalidadeFrete), criteria)
                .OrderBy(x => x.Modelo.Id).ThenBy(x => x.Serie).ThenBy(x => x.Numero).ToList();
        }

        /// <summary>
        /// The items of the invoice; with the PIS/COFINS bases and rates when asked.
        /// </summary>
        internal static IList<NotaFiscalPropriaItemVO> GetNotaFiscalPropriaItens(NotaFiscalPropriaVO nota, bool isComPisCofins = false)
        {
            // Template instance for the expressions, as in GetNotasFiscaisProprias.
            NotaFiscalPropriaItemVO item = new NotaFiscalPropriaItemVO();
            var expressoes = ExpressionList.New(
                    () => item.Id, () => item.CodigoProduto, () => item.Descricao, () => item.Quantidade, () => item.Unidade,
                    () => item.ValorTotalLiquido, () => item.DescontoValor, () => item.FreteValor, () => item.SeguroValor,
                    () => item.OutrasDespesas, () => item.Origem, () => item.CstIcms.Id, () => item.Cfop.Id,
                    () => item.BaseCalculoIcms, () => item.IcmsPercentual, () => item.IcmsValor, () => item.ValorReducaoIcms,
                    () => item.BaseCalculoIcmsSt, () => item.IcmsStValor, () => item.IpiValor, () => item.PisValor, () => item.CofinsValor,
                    () => item.CstIpi.Id, () => item.CstPis.Id, () => item.CstCofins.Id);

            // Adds four columns used only by the EFD-Contribuições C170.
            if (isComPisCofins)
                expressoes = expressoes.Concat(ExpressionList.New(() => item.BaseCalculoPis, () => item.PisPercentual, () => item.BaseCalculoCofins, () => item.CofinsPercentual)).ToList();

            // Items are matched by the invoice key of number, series, model and company, and are
            // ordered by Id, which fixes the C170 numbering.
            return EntityUtils.GetAll(item, expressoes,
                DetachedCriteria.New(
                    () => item.NotaFiscalPropria.Numero == nota.Numero,
                    () => item.NotaFiscalPropria.Serie == nota.Serie,
                    () => item.NotaFiscalPropria.Modelo.Id == nota.Modelo.Id,
                    () => item.NotaFiscalPropria.Empresa.Id == nota.Empresa.Id))
                .OrderBy(x => x.Id).ToList();
        }

        /// <summary>
        /// A cancelled, denied or voided invoice keeps only its operation, issuer, model, situation,
        /// series, number and key, as the layout asks.
        /// </summary>
        private static RegistroC100 GetRegistroC100(NotaFiscalPropriaVO nota)
        {
            RegistroC100 c100 = new RegistroC100
            {
                IND_OPER = nota.IsEntrada ? TipoOperacaoFiscal.EntradaAquisicao : TipoOperacaoFiscal.SaidaPrestacao,
                IND_EMIT = EmitenteFiscal.EmissaoPropria,
                COD_MOD = nota.Modelo.Id,
                COD_SIT = GetSituacao(nota.Estado),
                SER = nota.Serie,
                NUM_DOC = FormaterUtilsNumero(nota.Numero),
                CHV_NFE = nota.Chave
            };

            if (c100.COD_SIT != SituacaoDoctoFiscal.Regular)
                return c100;

            // No recipient leaves the participant code null.
            c100.COD_PART = nota.DestinatarioPessoa?.Id == null ? null : FormaterUtilsNumero(nota.DestinatarioPessoa.Id);
            c100.DT_DOC = nota.DataEmissao.Date;
            c100.DT_E_S = (nota.DataSaida ?? nota.DataEmissao).Date;
            c100.VL_DOC = nota.TotalNotaValor;
            // Payment type and freight mode are converted through their integer values, so each
            // domain enum must match the fiscal one number for number.
            c100.IND_PGTO = (TipoPagamentoFiscal)(int)nota.TipoPagamento;
            c100.VL_DESC = nota.DescontoValor;
            // Written as zero for every invoice.
            c100.VL_ABAT_NT = 0m;
            c100.VL_MERC = nota.TotalProdutosValor;
            c100.IND_FRT = (TipoFreteFiscal)(int)nota.TransportadoraModalidadeFrete;
            c100.VL_FRT = nota.FreteValor;
            c100.VL_SEG = nota.SeguroValor;
            c100.VL_OUT_DA = nota.OutrasDespesasValor;

            return c100;
        }

        /// <summary>
        /// Shared with the EFD-Contribuições generator; every state other than cancelled, denied
        /// and voided counts as regular, and only regular invoices get values.
        /// </summary>
        internal static SituacaoDoctoFiscal GetSituacao(NotaFiscalPropriaEstado estado)
        {
            switch (estado)
            {
                case NotaFiscalPropriaEstado.Cancelada:
                    return SituacaoDoctoFiscal.Cancelado;
                case NotaFiscalPropriaEstado.Denegada:
                    return SituacaoDoctoFiscal.DoctoDenegado;
                case NotaFiscalPropriaEstado.Inutilizada:
                    return SituacaoDoctoFiscal.DoctoNumInutilizada;
                default:
                    return SituacaoDoctoFiscal.Regular;
            }
        }

        private static void PreencherTotaisC100(RegistroC100 c100, IList<NotaFiscalPropriaItemVO> itens)
        {
            // Totals are the sums over the items loaded for the invoice; PIS and COFINS ST are
            // fixed at zero.
            c100.VL_BC_ICMS = itens.Sum(x => x.BaseCalculoIcms);
            c100.VL_ICMS = itens.Sum(x => x.IcmsValor);
            c100.VL_BC_ICMS_ST = itens.Sum(x => x.BaseCalculoIcmsSt);
            c100.VL_ICMS_ST = itens.Sum(x => x.IcmsStValor);
            c100.VL_IPI = itens.Sum(x => x.IpiValor);
            c100.VL_PIS = itens.Sum(x => x.PisValor);
            c100.VL_COFINS = itens.Sum(x => x.CofinsValor);
            c100.VL_PIS_ST = 0m;
            c100.VL_COFINS_ST = 0m;
        }

        private static RegistroC170 GetRegistroC170(NotaFiscalPropriaItemVO item, int numeroItem)
        {
            // Carries the item's codes, quantity and value but no tax amounts; the item number is
            // written as text.
            return new RegistroC170
            {
                NUM_ITEM = numeroItem.ToString(),
                COD_ITEM = TratarString(item.CodigoProduto),
                DESCR_COMPL = TratarString(item.Descricao),
                QTD = item.Quantidade,
                UNID = TratarString(item.Unidade),
                VL_ITEM = item.ValorTotalLiquido,
                IND_MOV = MovimentacaoFisicaFiscal.Sim,
                CST_ICMS = GetCstIcms(item),
                CFOP = FormaterUtilsNumero(item.Cfop?.Id),
                CST_IPI = item.CstIpi?.Id,
                CST_PIS = item.CstPis?.Id,
                CST_COFINS = item.CstCofins?.Id
            };
        }

        /// <summary>
        /// One C190 per CST ICMS, CFOP and ICMS rate. The operation value is the item total with
        /// its freight, insurance, other expenses, ICMS ST and IPI.
        /// </summary>
        private static IEnumerable<RegistroC190> GetRegistrosC190(IList<NotaFiscalPropriaItemVO> itens)
        {
            // Groups by CST, CFOP and rate and orders in that sequence: with one CST, two items at
            // CFOP 5102 and 18% with totals 100 and 50 and one at 12% give two records, the 12%
            // one first, and the 18% one with VL_OPR 150 when they have no freight, insurance,
            // other expenses, ST or IPI.
            return itens
                .GroupBy(x => new { Cst = GetCstIcms(x), Cfop = FormaterUtilsNumero(x.Cfop?.Id), Aliquota = x.IcmsPercentual })
                .OrderBy(x => x.Key.Cst).ThenBy(x => x.Key.Cfop).ThenBy(x => x.Key.Aliquota)
                .Select(x => new RegistroC190
                {
                    CST_ICMS = x.Key.Cst,
                    CFOP = x.Key.Cfop,
                    ALIQ_ICMS = x.Key.Aliquota,
                    VL_OPR = x.Sum(i => i.ValorTotalLiquido + i.FreteValor + i.SeguroValor + i.OutrasDespesas + i.IcmsStValor + i.IpiValor),
                    VL_BC_ICMS = x.Sum(i => i.BaseCalculoIcms),
                    VL_ICMS = x.Sum(i => i.IcmsValor),
                    VL_BC_ICMS_ST = x.Sum(i => i.BaseCalculoIcmsSt),
                    VL_ICMS_ST = x.Sum(i => i.IcmsStValor),
                    VL_RED_BC = x.Sum(i => i.ValorReducaoIcms),
                    VL_IPI = x.Sum(i => i.IpiValor)
                })
                .ToList();
        }

        /// <summary>
        /// The goods' origin digit followed by the CST (or CSOSN) of the item.
        /// </summary>
        internal static string GetCstIcms(NotaFiscalPropriaItemVO item)
        {
            // Origin 0 and CST "00" give "000"; with no CST only the origin digit is left.
            return ((int)item.Origem).ToString() + (item.CstIcms?.Id ?? string.Empty);
        }

        internal static string FormaterUtilsNumero(double? value)
        {
            // Convert.ToInt64 rounds a double to the nearest whole number, so 123.0 gives "123"
            // with no decimal part; null stays null.
            return value == null ? null : Convert.ToInt64(value).ToString();
        }

        private static void AddHash<T>(this HashSet<T> hashSet, T value)
        {
            // Adds only when absent, the same outcome as a plain HashSet.Add.
            if (!hashSet.Contains(value))
            {
                hashSet.Add(value);
            }
        }
    }
}
