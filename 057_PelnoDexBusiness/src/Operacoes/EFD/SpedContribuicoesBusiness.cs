/*
 * Builds the in-memory EFD-Contribuições file for one company and period, which a writer turns
 * into text in a fresh temporary folder. Block 0 takes the company data and the regime arguments;
 * block C gets a single C010 for the company's CNPJ holding one C100 per own invoice found by
 * SpedFiscalBusiness, and only regular invoices get totals and, when asked, C170 items. PIS and
 * COFINS of regular output invoices are summed as the loop runs and then passed, with the
 * carried-in credits, to PreencherApuracao to fill M200 and M600.
 */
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
using Registro0000 = PelnoDex.Fiscal.SpedContribuicoes.Registros.Registro0000;
using RegistroC100 = PelnoDex.Fiscal.SpedContribuicoes.Registros.RegistroC100;
using RegistroC170 = PelnoDex.Fiscal.SpedContribuicoes.Registros.RegistroC170;

namespace PelnoDex.Business.Operacoes.EFD
{
    public static class SpedContribuicoesBusiness
    {
        /// <summary>
        /// Null becomes empty, and trimming comes before special characters are removed.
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

        private static void AddHash<T>(this HashSet<T> hashSet, T value)
        {
            if (!hashSet.Contains(value))
            {
                hashSet.Add(value);
            }
        }

        /// <summary>
        /// The EFD-Contribuições (PIS/COFINS) file of the company for the period: the company
        /// (0000, 0110 with the regime chosen, 0140), its own invoices of the period by the date chosen (C010/C100,
        /// with C170 when asked) and the contributions they bear (M200 PIS, M600 COFINS), less the
        /// credits carried in from before, never below zero. The 9 block and the counters come
        /// from the writer.
        /// </summary>
        public static SpedContribuicoes GerarSpedContribuicoes(EmpresaVW empresa, DateTime dataInicial, DateTime dataFinal, decimal pisSaldoAnterior, decimal cofinsSaldoAnterior,
            CodIncidenciaTributaria codIncidenciaTributaria, CodTipoContribuicao? codTipoContribuicao, IndicadorApropriacaoCredito? indicadorApropriacaoCredito,
            IndicadorRegimeCumulativo? indicadorRegimeCumulativo, SpedContribuicoesArgs args)
        {
            // Each call gets its own GUID-named folder under the temp path, ending with the
            // separator so the file name can be appended.
            SpedContribuicoes sped = new SpedContribuicoes
            {
                Pasta = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "SPED-" + Guid.NewGuid().ToString("N")) + System.IO.Path.DirectorySeparatorChar,
                Arquivo = "SPED-CONTRIBUICOES.txt",
                DelimitadorLinha = "|\r\n",
                DT_INI = dataInicial.Date,
                DT_FIN = dataFinal.Date
            };
            // The writer opens its file in the folder as it is, so the folder is made here
            System.IO.Directory.CreateDirectory(sped.Pasta);

            string cnpj = TratarStringNumerica(empresa.PessoaJuridica.Pessoa.CpfCnpj);
            // Falls back to the municipality's own Sigla when it has no UF.
            string uf = empresa.Endereco.Municipio.UF?.Sigla ?? empresa.Endereco.Municipio.Sigla;

            Registro0000 r0000 = sped.Bloco_0.Registro0000;
            r0000.COD_VER = args.VersaoLayout;
            r0000.TIPO_ESCRIT = args.TipoEscrituracao;
            // The layout field is left empty rather than holding an empty string.
            r0000.NUM_REC_ANTERIOR = string.IsNullOrEmpty(args.ReciboAnterior) ? null : args.ReciboAnterior;
            r0000.NOME = TratarString(empresa.PessoaJuridica.Pessoa.NomeRazao);
            r0000.CNPJ = cnpj;
            r0000.UF = uf;
            r0000.COD_MUN = Convert.ToInt32(empresa.Endereco.Municipio.Id);
            r0000.IND_NAT_PJ = IndicadorNaturezaPessoaJuridica.PessoaJuridica;
            r0000.IND_ATIV = AtividadeContribuicoes.AtividadeComercio;

            Registro0110 r0110 = sped.Bloco_0.Registro0001.Registro0110;
            r0110.COD_INC_TRIB = codIncidenciaTributaria;
            r0110.IND_APRO_CRED = indicadorApropriacaoCredito;
            r0110.COD_TIPO_CONT = codTipoContribuicao;
            r0110.IND_REG_CUM = indicadorRegimeCumulativo;

            // 0140 repeats the 0000 name, CNPJ and UF for the one establishment written, with its
            // IE as digits only.
            sped.Bloco_0.Registro0001.Registro0140.Add(new Registro0140
            {
                NOME = r0000.NOME,
                CNPJ = cnpj,
                UF = uf,
                IE = TratarStringNumerica(empresa.PessoaJuridica.Pessoa.RgIe),
                COD_MUN = r0000.COD_MUN.ToString()
            });

            // One C010 gathers every invoice under the company's CNPJ, recorded individually
            // (C100/C170).
            RegistroC010 c010 = new RegistroC010 { CNPJ = cnpj, IND_ESCRI = IndicadorEscrituracao.RegistroIndividualizadoC100C170C400 };
            decimal pis = 0m, cofins = 0m;

            // Unlike the Sintegra file, TipoData is passed on, so invoices may be chosen by
            // authorization date, and every model is kept.
            var notas = SpedFiscalBusiness.GetNotasFiscaisProprias(new Arguments.SpedIcmsArgs { Empresa = empresa, DataInicial = dataInicial, DataFinal = dataFinal, TipoData = args.TipoData });
            foreach (NotaFiscalPropriaVO nota in notas)
            {
                RegistroC100 c100 = new RegistroC100
                {
                    IND_ESCRI = nota.IsEntrada ? IndicadorOperacao.Entrada : IndicadorOperacao.Saida,
                    IND_EMIT = IndicadorEmissao.Propria,
                    COD_MOD = nota.Modelo.Id,
                    COD_SIT = SpedFiscalBusiness.GetSituacao(nota.Estado),
                    SER = nota.Serie,
                    NUM_DOC = SpedFiscalBusiness.FormaterUtilsNumero(nota.Numero),
                    CHV_NFE = nota.Chave
                };
                // Added before the situation check, so cancelled, denied and voided invoices still
                // appear with only their identifying fields.
                c010.RegistroC100.Add(c100);

                if (c100.COD_SIT != PelnoDex.Fiscal.EnumsFiscal.SituacaoDoctoFiscal.Regular)
                    continue;

                // The second argument makes the query also load PIS/COFINS bases and rates, which
                // only C170 needs.
                IList<NotaFiscalPropriaItemVO> itens = SpedFiscalBusiness.GetNotaFiscalPropriaItens(nota, args.IsPreencherC170ParaTodasNFs);
                // The participant code is the recipient Id as an integer string; no recipient
                // leaves it null.
                c100.COD_PART = nota.DestinatarioPessoa?.Id == null ? null : SpedFiscalBusiness.FormaterUtilsNumero(nota.DestinatarioPessoa.Id);
                c100.DT_DOC = nota.DataEmissao.Date;
                // Without an exit date the issue date is used.
                c100.DT_E_S = (nota.DataSaida ?? nota.DataEmissao).Date;
                c100.VL_DOC = nota.TotalNotaValor;
                c100.VL_DESC = nota.DescontoValor;
                c100.VL_MERC = nota.TotalProdutosValor;
                c100.VL_FRT = nota.FreteValor;
                c100.VL_SEG = nota.SeguroValor;
                c100.VL_OUT_DA = nota.OutrasDespesasValor;
                c100.VL_BC_ICMS = itens.Sum(x => x.BaseCalculoIcms);
                c100.VL_ICMS = itens.Sum(x => x.IcmsValor);
                c100.VL_BC_ICMS_ST = itens.Sum(x => x.BaseCalculoIcmsSt);
                c100.VL_ICMS_ST = itens.Sum(x => x.IcmsStValor);
                c100.VL_IPI = itens.Sum(x => x.IpiValor);
                c100.VL_PIS = itens.Sum(x => x.PisValor);
                c100.VL_COFINS = itens.Sum(x => x.CofinsValor);

                // Only outputs build the contribution; entries keep their C100 values but add
                // nothing, e.g. an output with PIS 10 and an entry with PIS 4 give pis = 10.
                if (!nota.IsEntrada)
                {
                    // The field was just set from a Sum, which never yields null, so Value is
                    // defined.
                    pis += c100.VL_PIS.Value;
                    cofins += c100.VL_COFINS.Value;
                }

                if (args.IsPreencherC170ParaTodasNFs)
                {
                    // Numbering restarts at 1 per invoice and follows the item Id order of the
                    // query.
                    int numeroItem = 1;
                    foreach (NotaFiscalPropriaItemVO item in itens)
                    {
                        c100.RegistroC170.Add(new RegistroC170
                        {
                            NUM_ITEM = numeroItem++,
                            COD_ITEM = TratarString(item.CodigoProduto),
                            DESCR_COMPL = TratarString(item.Descricao),
                            QTD = item.Quantidade,
                            UNID = TratarString(item.Unidade),
                            VL_ITEM = item.ValorTotalLiquido,
                            VL_DESC = item.DescontoValor,
                            IND_MOV = IndicadorMovimentacaoFisica.Sim,
                            CST_ICMS = SpedFiscalBusiness.GetCstIcms(item),
                            CFOP = SpedFiscalBusiness.FormaterUtilsNumero(item.Cfop?.Id),
                            VL_BC_ICMS = item.BaseCalculoIcms,
                            ALIQ_ICMS = item.IcmsPercentual,
                            VL_ICMS = item.IcmsValor,
                            CST_PIS = item.CstPis?.Id,
                            VL_BC_PIS = item.BaseCalculoPis,
                            ALIQ_PIS = item.PisPercentual,
                            VL_PIS = item.PisValor,
                            CST_COFINS = item.CstCofins?.Id,
                            VL_BC_COFINS = item.BaseCalculoCofins,
                            ALIQ_COFINS = item.CofinsPercentual,
                            VL_COFINS = item.CofinsValor,
                            COD_CTA = args.ContaContabilApuracao?.CodigoConta
                        });
                    }
                }
            }

            // With no invoice, no C010 is added and the C block keeps its default movement
            // indicator.
            if (c010.RegistroC100.Count > 0)
            {
                sped.Bloco_C.RegistroC001.RegistroC010.Add(c010);
                sped.Bloco_C.RegistroC001.IND_MOV = IndicadorMovimento.ComDados;
            }

            RegistroM001 m001 = sped.Bloco_M.RegistroM001;
            PreencherApuracao(m001.RegistroM200, pis, pisSaldoAnterior, codIncidenciaTributaria);
            PreencherApuracao(m001.RegistroM600, cofins, cofinsSaldoAnterior, codIncidenciaTributaria);
            // The M block is marked with data even when both contributions are zero.
            m001.IND_MOV = IndicadorMovimento.ComDados;

            return sped;
        }

        /// <summary>
        /// The contribution of the period under its regime (non-cumulative unless the incidence is
        /// only cumulative), less the credits carried in, what is left being the amount due.
        /// </summary>
        private static void PreencherApuracao(dynamic apuracao, decimal contribuicao, decimal saldoAnterior, CodIncidenciaTributaria codIncidenciaTributaria)
        {
            // The carried-in credit is used only up to the contribution: contribution 500 with 800
            // carried gives 500 discounted and 0 due, and the other 300 is not kept here; with 200
            // carried, 200 is discounted and 300 is due. apuracao is dynamic because M200 and M600
            // share these property names, so a wrong name fails only at run time.
            decimal descontado = Math.Min(saldoAnterior, contribuicao);

            // Only the purely cumulative incidence fills the cumulative fields; every other code
            // goes to the non-cumulative ones.
            if (codIncidenciaTributaria == CodIncidenciaTributaria.Cumulativo)
            {
                apuracao.VL_TOT_CONT_CUM_PER = contribuicao;
                apuracao.VL_OUT_DED_CUM = descontado;
                apuracao.VL_CONT_CUM_REC = contribuicao - descontado;
            }
            else
            {
                apuracao.VL_TOT_CONT_NC_PER = contribuicao;
                apuracao.VL_TOT_CRED_DESC_ANT = descontado;
                apuracao.VL_CONT_NC_REC = contribuicao - descontado;
            }

            // The total due is set in both regimes.
            apuracao.VL_TOT_CONT_REC = contribuicao - descontado;
        }
    }
}
