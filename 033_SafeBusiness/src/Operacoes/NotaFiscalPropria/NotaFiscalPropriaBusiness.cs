/*
 * Builds the data for Brazilian electronic invoices (NF-e model 55 and NFC-e model 65) from
 * invoice rows stored in the database, and records the result afterwards. GerarInfNFeArgs is the
 * central path. Through the caller's entity manager it reads the invoice, its items and the
 * related product, NCM, customer, sale and payment rows. It normalises tax codes, writes a few
 * item columns back and returns an InfNFeArgs bundle for the NF-e library. The company,
 * tax-regime, municipality and tax-base helpers feed that path, and GravarNfeXml later stores the
 * access key and XML on the same invoice row. GerarNotaFiscalPropria runs invoice creation inside
 * its own transaction.
 */
using Dapper;
using Veltatec.Base.Utils;
using Veltatec.Base.Validators;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.NFe.Business;
using Veltatec.NFe.Business.BusinessArgs;
using Veltatec.NFe.Business.Utils;
using Veltatec.NFe.Model;
using Veltatec.NFe.Model.Enums;
using Veltatec.NFe.Model.InfNFe;
using Veltatec.NFe.Model.InfNFe.Emitente;
using Veltatec.NFe.Model.InfNFe.Identificacao;
using Veltatec.NFe.Model.InfNFe.Pagamento;
using Veltatec.NFe.Model.InfNFe.Transporte;
using Veltatec.NFe.Util.Utils;
using PelnoDex.Domain.Enums.EFD;
using Safe.Domain.Contracts;
using Safe.Domain.Entities.Cadastro.Atendimento;
using Safe.Domain.Entities.Cadastro.Cliente;
using Safe.Domain.Entities.Cadastro.Contabilista;
using Safe.Domain.Entities.Cadastro.Empresa;
using Safe.Domain.Entities.Cadastro.Financeiro;
using Safe.Domain.Entities.Cadastro.Produto;
using Safe.Domain.Entities.Operacao.NFe;
using Safe.Domain.Entities.Operacao.Venda;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Safe.Business.Operacoes.NotaFiscalPropria
{
    public static partial class NotaFiscalPropriaBusiness
    {
        #region Métodos Públicos

        /// <summary>
        /// Returns the larger of the highest stored NumeroNF for the given modelo and serie and the
        /// caller's numeroUltNFE. For example, a stored maximum of 120 with 118 passed returns 120,
        /// a stored maximum of 100 returns 118, and no stored rows also returns 118.
        /// </summary>
        public static double GetUltimoNumeroNFeSistemaGestor(
            IEntityManager em, string modelo, string serie, double numeroUltNFE)
        {
            var notaFiscalPropriaSafe = new SafeNotaFiscalPropriaVO();
            // Sorting NumeroNF descending and asking for one row starting at offset 0 fetches only
            // the highest number. The serie text is converted to a number first, so it can be
            // compared with the numeric Serie column.
            var consultaNumeroNotaFiscalPropria = em.Query(
                notaFiscalPropriaSafe,
                ExpressionList.New(
                    () => notaFiscalPropriaSafe.NumeroNF
                ),
                DetachedCriteria.New(
                    () => notaFiscalPropriaSafe.Modelo == modelo,
                    () => notaFiscalPropriaSafe.Serie == ConvertibleUtils.ToDouble(serie)
                ),
                OrderByDesc.New(
                    () => notaFiscalPropriaSafe.NumeroNF
                ),
                0, 1);

            var notaFiscalPropriaResult = consultaNumeroNotaFiscalPropria.ToArray<SafeNotaFiscalPropriaVO>().FirstOrDefault();
            // With no invoice for this modelo and serie, the caller's number is returned
            // unchanged.
            if (notaFiscalPropriaResult != null)
            {
                if (notaFiscalPropriaResult.NumeroNF > numeroUltNFE)
                {
                    return ConvertibleUtils.ToDouble(notaFiscalPropriaResult.NumeroNF);
                }
            }
            return numeroUltNFE;
        }

        /// <summary>
        /// Opens its own entity manager and transaction, and loads the company row with the lowest
        /// Id (only Id and RegimeTributario). It hands that row to the six-argument overload, then
        /// commits. Any exception rolls back the transaction and is rethrown, so a caller never
        /// receives a half-written invoice.
        /// </summary>
        public static SafeNotaFiscalPropriaVO GerarNotaFiscalPropria(double vendaId, string modelo, double serie, double numero)
        {
            SafeNotaFiscalPropriaVO notaFiscalPropria = null;

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(SafeEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    EmpresaSafeVO empresa = new EmpresaSafeVO();
                    var consultaEmpresa = QueryCommand.Of(em, empresa);

                    consultaEmpresa.Select(
                        () => empresa.Id,
                        () => empresa.RegimeTributario
                    );

                    // Ordering by Id and capping the result at one row makes the choice of company
                    // deterministic when several rows exist. If the table is empty, empresa
                    // becomes null and is passed on as null.
                    consultaEmpresa.OrderBy(
                        OrderBy.New(
                            () => empresa.Id
                        )
                    );

                    consultaEmpresa.Max(1);
                    empresa = consultaEmpresa.ToArray<EmpresaSafeVO>().FirstOrDefault();

                    notaFiscalPropria = GerarNotaFiscalPropria(em, vendaId, modelo, serie, numero, empresa);
                    em.CommitTransaction();
                }
                catch
                {
                    // The bare throw keeps the original exception and stack trace after the
                    // rollback.
                    em.RollbackTransaction();
                    throw;
                }
            }

            return notaFiscalPropria;
        }

        /// <summary>
        /// Resolves the issuer's municipality row by matching the company's municipality name and
        /// UF. Its Id is later used as the municipality code in the identification and issuer
        /// blocks.
        /// </summary>
        private static MunicipioVO GetMunicipioEmitente(IEntityManager em, EmpresaSafeVO empresa)
        {
            var ufEmitente = empresa.UF;
            // Both failures are reported with the company's Razao in the message, so the user can
            // tell which registration needs fixing.
            if (StringUtils.IsEmpty(ufEmitente))
            {
                throw new InvalidOperationException(string.Format("UF da empresa {0} não informada.", FormaterUtils.FormatString(empresa.Razao)));
            }

            var municipio = new MunicipioVO();
            municipio = EntityUtils.GetEntityByCriteria(em, municipio,
                ExpressionList.New(
                    () => municipio.Id,
                    () => municipio.Descricao,
                    () => municipio.Uf
                    ),
                DetachedCriteria.New(
                    () => municipio.Descricao == empresa.Municipio,
                    () => municipio.Uf == ufEmitente)
                );

            if (municipio == null)
            {
                throw new InvalidOperationException(string.Format("Munícipio da empresa {0} inválido ou não informado.", FormaterUtils.FormatString(empresa.Razao)));
            }

            return municipio;
        }

        /// <summary>
        /// Loads one company row, limited to the given column expressions, and guarantees a
        /// non-null result. It throws a plain Exception that names the connection's database if the
        /// query fails or returns nothing.
        /// </summary>
        public static EmpresaSafeVO GetEmpresa(IEntityManager em, ICollection<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            var empresa = new EmpresaSafeVO();
            try
            {
                empresa = em.Query(empresa, expressions, 1).ToList<EmpresaSafeVO>().FirstOrDefault();
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                try
                {
                    // Only the first line of the database message is kept. For example, "Invalid
                    // column\nat ..." becomes "Invalid column". Because the test is index > 0, a
                    // message that starts with a newline is kept whole.
                    int index = message.IndexOf('\n');
                    if (index > 0)
                    {
                        message = message.Substring(0, index);
                    }
                }
                catch
                {
                    message = ex.Message;
                }

                throw new Exception(string.Format("Erro ao carregar empresa '{0}':\n\n{1}",
                    em.Connection.Database, message));
            }

            // A successful query with no rows is also treated as an error, so callers never have
            // to null-check the result.
            if (empresa == null)
            {
                throw new Exception(string.Format("Empresa '{0}' inválida no Sistema Gestor.", em.Connection.Database));
            }

            return empresa;
        }

        /// <summary>
        /// Prefers the RegimeTributario already loaded on the given company. Only when it is
        /// missing or empty does it query the company table for that single column, in which case
        /// an empty table makes GetEmpresa throw.
        /// </summary>
        public static string GetRegimeTributario(IEntityManager em, EmpresaSafeVO empresa = null)
        {
            if (empresa != null && !string.IsNullOrEmpty(empresa.RegimeTributario))
            {
                var regimeTributario = FormaterUtils.FormatString(empresa.RegimeTributario);
                return regimeTributario;
            }
            else
            {
                empresa = new EmpresaSafeVO();
                var empresaEntity = GetEmpresa(em, ExpressionList.New(() => empresa.RegimeTributario));
                var regimeTributario = FormaterUtils.FormatString(empresaEntity.RegimeTributario);
                return regimeTributario;
            }
        }

        /// <summary>
        /// Maps a CRT code to a regime name: 1 and 3 have names of their own, and every other
        /// value, including 2 and 4, falls through to "Lucro Presumido".
        /// </summary>
        public static string GetRegimeTributario(int crt)
        {
            if (crt == 1)
                return "Simples Nacional";
            else if (crt == 3)
                return "Regime Normal";
            else
                return "Lucro Presumido";
        }

        /// <summary>
        /// Inverse of the method above, compared after normalising and upper-casing: any text other
        /// than the two names gives 2. So a CRT of 4 turned into text and back comes out as 2, and
        /// 1 and 3 survive the round trip.
        /// </summary>
        public static int GetCrt(string regimeTributario)
        {
            regimeTributario = FormaterUtils.FormatString(regimeTributario).ToUpper().Trim();
            if (regimeTributario == "SIMPLES NACIONAL")
                return 1;
            else if (regimeTributario == "REGIME NORMAL")
                return 3;
            else
                return 2;
        }

        /// <summary>
        /// Computes the ICMS calculation base for an item. "00" taxes the full total, "20" reduces
        /// it by the reduction percentage, and every other CST gives 0.
        /// </summary>
        public static decimal ValorBaseCalculoIcms(string cst, decimal reducaoBaseCalculo, decimal precoTotal, string modelo)
        {
            // For models 55 and 65 these CST/CSOSN codes are rejected outright. For any other
            // model they fall through and return 0.
            if ((modelo == "55" || modelo == "65") &&
                (cst == "10" || cst == "30" || cst == "51" || cst == "70" ||
                 cst == "101" || cst == "201" || cst == "202" || cst == "203"))
            {
                // Two-digit codes are reported as ICMS CST and three-digit codes as CSOSN.
                string origemCst = cst.Length == 2 ? "ICMS" : "CSOSN";
                throw new Exception(string.Format("CST {0} '{1}' não suportado.", origemCst, cst));
            }
            if (cst == "00")
            {
                return precoTotal;
            }
            else if (cst == "20")
            {
                // Example: a 30 percent reduction on a total of 200 gives (70 / 100) * 200 = 140.
                return ((100 - reducaoBaseCalculo) / 100) * precoTotal;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// PIS base: CST "03" is rejected, "01" and "02" use the full item total, and anything
        /// else, including null, gives 0.
        /// </summary>
        public static decimal ValorBaseCalculoPis(string cst, decimal precoTotal)
        {
            if (cst == "03")
            {
                throw new Exception(string.Format("CST PIS '{0}' não suportada.", cst));
            }
            if (cst == "01" || cst == "02")
            {
                return precoTotal;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// COFINS base follows exactly the same rules as the PIS base above.
        /// </summary>
        public static decimal ValorBaseCalculoCofins(string cst, decimal precoTotal)
        {
            if (cst == "03")
            {
                throw new Exception(string.Format("CST COFINS '{0}' não suportada.", cst));
            }
            if (cst == "01" || cst == "02")
            {
                return precoTotal;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Combines the issue date of Emissao with the time of HoraSaida into the emission
        /// timestamp. A null invoice or any failure while building the value yields
        /// DateTime.MinValue.
        /// </summary>
        private static DateTime GetDataHora(this SafeNotaFiscalPropriaVO notaFiscalPropria)
        {
            if (notaFiscalPropria == null)
                return DateTime.MinValue;

            try
            {
                var dataEmissao = notaFiscalPropria.Emissao;
                var horaSaida = notaFiscalPropria.HoraSaida.TimeOfDay;
                // The sum truncates to 0 only when the stored time is under one second, for
                // example 00:00:00; in that case the current time of day is used. A time of
                // 14:30:00 gives 14.5 + 870 + 0 = 884, so it is kept.
                horaSaida = ((int)(horaSaida.TotalHours + horaSaida.TotalMinutes + horaSaida.Seconds) == 0) ? DateTime.Now.TimeOfDay : horaSaida;

                var dataHora = new DateTime(dataEmissao.Year, dataEmissao.Month, dataEmissao.Day,
                    horaSaida.Hours, horaSaida.Minutes, horaSaida.Seconds, DateTimeKind.Unspecified);

                // SpecifyKind only relabels the value as UTC without shifting it, so 14:30 stays
                // 14:30 with Kind set to Utc.
                return DateTime.SpecifyKind(dataHora, DateTimeKind.Utc);
            }
            catch
            {
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Fallback reader for a product's IBS/CBS taxation. It opens a separate entity manager on
        /// the given connection, runs the SQL through Dapper, and returns the first row or null.
        /// The manager is disposed on exit.
        /// </summary>
        private static PdvProdutosTribCbsIbsVW GetProdutosTribCbsIbs(DbConnectionInfo dbConnectionInfo, double produtoId)
        {
            using (var emCbsIbs = EntityManagerHelper.CreateEntityManager(new PdvProdutosTribCbsIbsVW(), dbConnectionInfo))
            {
                // The class code is taken from ClasseIbs, or from ClasseCbs when ClasseIbs is
                // null. The left join keeps products with no matching class row, and in that case
                // both base-reduction columns come back as 0 through COALESCE.
                string selectStatement = @"
                    SELECT
	                    IBS_CBS.Produto,
	                    C.CST AS CstIbsCbs,
	                    COALESCE(IBS_CBS.ClasseIbs, IBS_CBS.ClasseCbs) AS ClassTribIbsCbs,
	                    IBS_CBS.AliqIbsUF AS AliquotaIbsUf,
	                    IBS_CBS.AliqIbsMun AS AliquotaIbsMun,
	                    IBS_CBS.AliqIbsUFRed AS ReducaoIbs,
	                    COALESCE(C.pRedIBS, 0) AS ReducaoBaseCalculoIbs,
	                    IBS_CBS.AliqCbs AS AliquotaCbs,
	                    IBS_CBS.AliqCbsRed AS ReducaoCbs,
	                    COALESCE(C.pRedCBS, 0) AS ReducaoBaseCalculoCbs
                    FROM ProdutosTribCbsIbs IBS_CBS
                    LEFT OUTER JOIN CSTIbsCbsClasses C ON C.Codigo = COALESCE(IBS_CBS.ClasseIbs, IBS_CBS.ClasseCbs)
                    WHERE
	                    IBS_CBS.Produto = @Produto";

                var dictParameters = new Dictionary<string, object>() { { "@Produto", produtoId } };
                var produtosTribCbsIbsVW = emCbsIbs.Connection.Query<PdvProdutosTribCbsIbsVW>(selectStatement, dictParameters).FirstOrDefault();

                return produtosTribCbsIbsVW;
            }
        }


        /// <summary>
        /// Assembles every block of the invoice (identification, issuer, recipient, items, totals,
        /// transport, payment, additional info and authorised XML readers) for one stored invoice.
        /// It returns null when there is no invoice, when XML was already generated, or when the
        /// number was voided. Item rows are updated through em along the way, so the caller's
        /// transaction decides whether those writes persist.
        /// </summary>
        public static InfNFeArgs GerarInfNFeArgs(IEntityManager em, SafeNotaFiscalPropriaVO notaFiscalPropria, EmpresaSafeVO empresa, PacoteLiberacao pacoteLiberacao, bool isRequerResponsavelTecnico, bool isValidarXml, string serverPath)
        {
            if (notaFiscalPropria == null || !string.IsNullOrEmpty(notaFiscalPropria.NFeXml) || notaFiscalPropria.NFeInutilizada) return null;

            var modelo = FormaterUtils.FormatString(notaFiscalPropria.Modelo);
            var cIdToken = empresa.NfceToken;
            var csc = empresa.NfceCsc;
            var notaFiscalPropriaItem = new SafeNotaFiscalPropriaItemVO();

            // Items are matched on the invoice's full key (EntradaSaida, Modelo, Serie, NumeroNF)
            // and ordered by Id. That order sets the item sequence numbers assigned in the loop
            // below.
            var arrayProdutosNotaFiscal = em.GetAllArray(notaFiscalPropriaItem,
                OrderBy.New(() => notaFiscalPropriaItem.Id),
                ExpressionList.New(
                    () => notaFiscalPropriaItem.Produto,
                    () => notaFiscalPropriaItem.Descricao,
                    () => notaFiscalPropriaItem.Unidade,
                    () => notaFiscalPropriaItem.Cfop,
                    () => notaFiscalPropriaItem.Quantidade,
                    () => notaFiscalPropriaItem.PrecoBruto,
                    () => notaFiscalPropriaItem.Preco,
                    () => notaFiscalPropriaItem.DescontoGeral,
                    () => notaFiscalPropriaItem.OutrasDespesas,
                    () => notaFiscalPropriaItem.ValorTotalBruto,
                    () => notaFiscalPropriaItem.ValorTotalLiquido,
                    () => notaFiscalPropriaItem.IcmsCst,
                    () => notaFiscalPropriaItem.IcmsValorBaseCalculo,
                    () => notaFiscalPropriaItem.IcmsReducaoBaseCalculo,
                    () => notaFiscalPropriaItem.IcmsAliquota,
                    () => notaFiscalPropriaItem.IcmsValor,
                    () => notaFiscalPropriaItem.BaseMva,
                    () => notaFiscalPropriaItem.MvaAliquota,
                    () => notaFiscalPropriaItem.IcmsMva,
                    () => notaFiscalPropriaItem.PisCst,
                    () => notaFiscalPropriaItem.PisValorBaseCalculo,
                    () => notaFiscalPropriaItem.PisAliquota,
                    () => notaFiscalPropriaItem.PisValor,
                    () => notaFiscalPropriaItem.CofinsCst,
                    () => notaFiscalPropriaItem.CofinsValorBaseCalculo,
                    () => notaFiscalPropriaItem.CofinsAliquota,
                    () => notaFiscalPropriaItem.CofinsValor
                ),
                DetachedCriteria.New(
                        () => notaFiscalPropriaItem.EntradaSaida == notaFiscalPropria.EntradaSaida,
                        () => notaFiscalPropriaItem.Modelo == notaFiscalPropria.Modelo,
                        () => notaFiscalPropriaItem.Serie == notaFiscalPropria.Serie,
                        () => notaFiscalPropriaItem.NumeroNF == notaFiscalPropria.NumeroNF
                        )
                );

            // An invoice without items cannot be issued, so this fails before any recipient or
            // item work is done.
            if (arrayProdutosNotaFiscal.Length == 0)
            {
                throw new Exception(string.Format("NF-e modelo {0} série {1} número {2} não contém itens no Sistema Gestor.",
                    modelo, notaFiscalPropria.Serie, notaFiscalPropria.NumeroNF));
            }

            var naturezaOper = new ProdutoCfopVO();

            // The nature of operation must exist; its description is upper-cased into the
            // identification block.
            naturezaOper = EntityUtils.GetEntityByCriteria(em, naturezaOper,
                ExpressionList.New(
                    () => naturezaOper
                ),
                DetachedCriteria.New(
                    () => naturezaOper.Id == notaFiscalPropria.NaturezaOperacao
                )
            );

            if (naturezaOper == null)
            {
                throw new Exception(string.Format("Natureza Operação '{0}' não cadastrada no Sistema Gestor.", notaFiscalPropria.NaturezaOperacao));
            }

            ClienteSafeVO cliente = null;
            // A recipient is looked up for every model 55 invoice. For NFC-e it is looked up only
            // when the invoice has not been flagged to omit the consumer's CPF; otherwise cliente
            // stays null and no recipient data is filled.
            if (modelo == "55" || !notaFiscalPropria.IsNaoInformarCPFNFCe)
            {
                cliente = new ClienteSafeVO();
                cliente = EntityUtils.GetEntityByCriteria(em, cliente, ExpressionList.New(
                        () => cliente.NomeRazao,
                        () => cliente.CpfCnpj,
                        () => cliente.Endereco,
                        () => cliente.Bairro,
                        () => cliente.UF,
                        () => cliente.Municipio,
                        () => cliente.Cep,
                        () => cliente.Email,
                        () => cliente.Fone
                    ),
                    DetachedCriteria.New(
                        () => cliente.Id == notaFiscalPropria.Cliente
                    )
                );
                if (cliente == null)
                {
                    throw new Exception(string.Format("Cliente '{0}' não cadastrado no Sistema Gestor.",
                        notaFiscalPropria.Cliente));
                }

                var identificaConsumidor = new VendaEcfVO();
                // If the sale has its own consumer identification record, that data overrides the
                // registered customer's name, document, UF and CEP. Otherwise the registered
                // customer itself is validated.
                identificaConsumidor = EntityUtils.GetEntityByCriteria(em, identificaConsumidor, ExpressionList.New(
                        () => identificaConsumidor
                    ),
                    DetachedCriteria.New(
                        () => identificaConsumidor.Venda == notaFiscalPropria.Venda
                    )
                );

                if (identificaConsumidor != null)
                {
                    var cpfCnpj = StringUtils.OnlyNumericChars(FormaterUtils.FormatString(identificaConsumidor.CpfCnpj));
                    // An invalid CPF/CNPJ on the sale's identification drops the recipient, so the
                    // invoice continues without recipient data for either model.
                    if (!ValidatorHelper.ValidarCnpjCpf(cpfCnpj))
                    {
                        cliente = null;
                    }
                    else
                    {
                        MunicipioVO municipioClienteVO = null;
                        // A positive IBGE city code must resolve to a municipality row. If it does
                        // not, the user is told to identify the customer again rather than issuing
                        // with a wrong city.
                        if (identificaConsumidor.IBGECidade > 0)
                        {
                            var municipioIbge = new MunicipioVO();
                            var criteriaMunicipio = DetachedCriteria.New(
                                    () => municipioIbge.Id == identificaConsumidor.IBGECidade
                                );

                            municipioClienteVO = EntityUtils.GetEntityByCriteria(em, municipioIbge, criteriaMunicipio);

                            if (municipioClienteVO == null)
                            {
                                throw new Exception(string.Format("Município do IBGE '{0}' não encontrado no Sistema Gestor. É necessário reidentificar o cliente.",
                                    identificaConsumidor.IBGECidade));
                            }
                        }

                        var nomeRazao = FormaterUtils.FormatString(identificaConsumidor.NomeRazao);
                        var endereco = FormaterUtils.FormatString(identificaConsumidor.Endereco);
                        var numero = FormaterUtils.FormatString(identificaConsumidor.Numero);
                        var bairro = FormaterUtils.FormatString(identificaConsumidor.Bairro);
                        var cep = FormaterUtils.FormatString(identificaConsumidor.CEP);
                        var uf = FormaterUtils.FormatString(identificaConsumidor.UF);

                        // The street number is appended only when both parts are present. For
                        // example, "RUA A" and "12" give "RUA A, 12".
                        if (!StringUtils.IsEmpty(endereco) && !StringUtils.IsEmpty(numero))
                        {
                            endereco = endereco + ", " + numero;
                        }

                        cliente.NomeRazao = nomeRazao;
                        cliente.CpfCnpj = cpfCnpj;
                        cliente.UF = uf;
                        cliente.Cep = cep;

                        // Street, district and city from the identification replace the registered
                        // ones only when its municipality was resolved; otherwise the values
                        // loaded from the customer row stay. UF falls back to the municipality's
                        // UF only when the identification left it empty.
                        if (municipioClienteVO != null)
                        {
                            cliente.Endereco = endereco;
                            cliente.Bairro = bairro;
                            cliente.Municipio = FormaterUtils.FormatString(municipioClienteVO.Descricao);
                            if (string.IsNullOrEmpty(cliente.UF))
                            {
                                cliente.UF = FormaterUtils.FormatString(municipioClienteVO.Uf);
                            }
                        }
                    }
                }
                else
                {
                    // The company's default consumer customer cannot be a model 55 recipient. For
                    // NFC-e it simply means the invoice has no recipient.
                    if (empresa.ClienteConsumidor == cliente.Id)
                    {
                        if (modelo == "55")
                        {
                            throw new Exception(string.Format("Cliente '{0} ({1})' inválido para NF-e modelo 55.",
                               cliente.Id, cliente.DefaultText));
                        }
                        cliente = null;
                    }
                    else
                    {
                        // For a registered customer, an invalid document stops a model 55 invoice
                        // with an error naming CNPJ (14 digits) or CPF; an NFC-e continues without
                        // a recipient.
                        var cpfCnpj = StringUtils.OnlyNumericChars(FormaterUtils.FormatString(cliente.CpfCnpj));
                        if (!ValidatorHelper.ValidarCnpjCpf(cpfCnpj))
                        {
                            if (modelo == "55")
                            {
                                throw new Exception(string.Format("Cliente '{0} ({1})' com {2} '{3}' inválido.",
                                   cliente.Id, cliente.DefaultText, cpfCnpj.Length == 14 ? "CNPJ" : "CPF", cpfCnpj));
                            }

                            cliente = null;
                        }
                        else
                        {
                            cliente.NomeRazao = FormaterUtils.FormatString(cliente.NomeRazao);
                            cliente.CpfCnpj = cpfCnpj;
                            cliente.Endereco = FormaterUtils.FormatString(cliente.Endereco);
                            cliente.Bairro = FormaterUtils.FormatString(cliente.Bairro);
                        }
                    }
                }
            }

            // Resolving the issuer's municipality here throws early if the company's UF or city is
            // missing. The CRT is then derived from the regime text, so a regime name not
            // recognised by GetCrt becomes CRT 2.
            var municipioEmitenteVO = GetMunicipioEmitente(em, empresa);
            var regimeTributario = GetRegimeTributario(em, empresa);
            var crtStr = FormaterUtils.FormatInteger(GetCrt(regimeTributario));
            var crt = EnumUtils.GetEnumByValue<CRT>(crtStr);
            //Ref. para IBS/CBS: CRT 1 (Simples Nacional) e CRT 4 (MEI)

            var EhCrtSimplesOuMEI = crt == CRT.SimplesNacional || crt == CRT.MicroempreendedorIndividual;

            var infNFeIdeArgs = new InfNFeIdeArgs();
            var infNFeEmitArgs = new InfNFeEmitArgs();
            var infNFeDestArgs = new InfNFeDestArgs();
            var infNFeDetArgsList = new List<InfNFeDetArgs>();
            var infNFeTotalArgs = new InfNFeTotalArgs();
            var infNFeTranspArgs = new InfNFeTranspArgs();
            var infNFeInfAdicArgs = new InfNFeInfAdicArgs();
            var infNFePagArgs = new InfNFePagArgs();

            // Computed once, so the identification block receives the same timestamp however often
            // it is read.
            var dataHora = GetDataHora(notaFiscalPropria);

            // The numeric UF code comes from the Estado enum member whose name matches the
            // company's UF text.
            infNFeIdeArgs.Uf = (int)EnumUtils.GetEnumByName<Estado>(empresa.UF);
            infNFeIdeArgs.Cnpj = StringUtils.OnlyNumericChars(empresa.Cnpj);
            infNFeIdeArgs.NaturezaOperacao = FormaterUtils.FormatString(naturezaOper.Descricao).ToUpper();
            infNFeIdeArgs.Modelo = modelo;
            infNFeIdeArgs.Serie = FormaterUtils.FormatInteger(notaFiscalPropria.Serie);
            infNFeIdeArgs.NumeroNF = FormaterUtils.FormatInteger(notaFiscalPropria.NumeroNF);
            infNFeIdeArgs.ChaveNFe = notaFiscalPropria.NFeNumero;
            infNFeIdeArgs.DataHoraEmissao = dataHora;
            // Only "E" marks an inbound operation ("0"); any other value is treated as outbound
            // ("1").
            infNFeIdeArgs.TipoOperacao = notaFiscalPropria.EntradaSaida.Equals("E") ? "0" : "1";
            infNFeIdeArgs.Municipio = municipioEmitenteVO.Id.ToString();

            // These defaults describe an NFC-e: normal emission, NFC-e print layout, final
            // consumer and an in-state operation. Model 55 changes the print layout and the
            // consumer flag, and only a non-55 invoice can switch to offline contingency emission.
            var tipoEmissao = (int)TipoEmissao.Normal;
            var tipoImpressaoDanfe = (int)TipoImpressaoDanfe.NFCe;
            var indicaOperacaoConsumidorFinal = (int)IndicaConsumidorFinal.SimConsumidorFinal;
            var indicadorLocalDestinatario = (int)IdentificadorDestinoOperacao.OperacaoInterna;

            if (modelo == "55")
            {
                tipoImpressaoDanfe = (int)TipoImpressaoDanfe.Retrato;
                indicaOperacaoConsumidorFinal = (int)IndicaConsumidorFinal.Normal;
            }
            else
            {
                if (notaFiscalPropria.NFeContingencia)
                {
                    tipoEmissao = (int)TipoEmissao.ContingenciaOffLine;
                }
            }
            infNFeIdeArgs.TipoImpressaoDanfe = Convert.ToString(tipoImpressaoDanfe);
            infNFeIdeArgs.TipoEmissao = Convert.ToString(tipoEmissao);
            infNFeIdeArgs.IndicaOperacaoConsumidorFinal = Convert.ToString(indicaOperacaoConsumidorFinal);
            infNFeIdeArgs.IndicaPresencaComprador = Convert.ToString((int)IndicadorPresencaComprador.OperacaoPresencial);

            infNFeEmitArgs.CnpjCpf = empresa.Cnpj;
            infNFeEmitArgs.Nome = empresa.Razao;
            infNFeEmitArgs.Fantasia = empresa.Fantasia;
            infNFeEmitArgs.Endereco.Logradouro = empresa.Endereco;
            infNFeEmitArgs.Endereco.Numero = empresa.Numero;
            infNFeEmitArgs.Endereco.Bairro = empresa.Bairro;
            infNFeEmitArgs.Endereco.Complemento = empresa.Complemento;
            infNFeEmitArgs.Endereco.Municipio = municipioEmitenteVO.Id.ToString();
            infNFeEmitArgs.Endereco.MunicipioNome = FormaterUtils.FormatString(municipioEmitenteVO.Descricao);
            infNFeEmitArgs.Endereco.Uf = empresa.UF;
            infNFeEmitArgs.Endereco.Cep = empresa.CEP;
            infNFeEmitArgs.Endereco.Fone = empresa.Fone;
            infNFeEmitArgs.Ie = empresa.Ie;
            infNFeEmitArgs.Crt = crtStr;

            if (cliente != null)
            {
                infNFeDestArgs.CpfCnpj = cliente.CpfCnpj;
                infNFeDestArgs.Nome = cliente.NomeRazao;
                infNFeDestArgs.Email = FormaterUtils.FormatString(cliente.Email);
                // A destination address is sent only when street, city and UF are all filled and
                // the city-and-UF pair resolves to a municipality row. Otherwise the recipient
                // carries only document, name and e-mail.
                if (!StringUtils.IsEmpty(cliente.Endereco) && !StringUtils.IsEmpty(cliente.Municipio) && !StringUtils.IsEmpty(cliente.UF))
                {
                    var municipioClienteVO = new MunicipioVO();
                    var criteria = DetachedCriteria.New(
                        () => municipioClienteVO.Descricao == FormaterUtils.FormatString(cliente.Municipio),
                        () => municipioClienteVO.Uf == cliente.UF
                    );

                    var municipio = EntityUtils.GetEntityByCriteria(em, municipioClienteVO, criteria);
                    if (municipio != null)
                    {
                        infNFeDestArgs.Endereco.Logradouro = cliente.Endereco.ToUpper();
                        infNFeDestArgs.Endereco.Bairro = FormaterUtils.FormatString(cliente.Bairro).ToUpper();
                        infNFeDestArgs.Endereco.Municipio = municipio.Id.ToString();
                        infNFeDestArgs.Endereco.MunicipioNome = FormaterUtils.FormatString(municipio.Descricao).ToUpper();
                        infNFeDestArgs.Endereco.Uf = FormaterUtils.FormatString(cliente.UF).ToUpper();
                        infNFeDestArgs.Endereco.Cep = StringUtils.OnlyNumericChars(FormaterUtils.FormatString(cliente.Cep));
                        infNFeDestArgs.Endereco.Fone = FormaterUtils.FormatString(cliente.Fone);
                        // The destination country is fixed as the pair of code and name given
                        // here.
                        infNFeDestArgs.Endereco.Pais = "1058";
                        infNFeDestArgs.Endereco.PaisNome = "BRASIL";

                        // An interstate destination is flagged only for model 55 when the
                        // recipient's UF differs from the issuer's. NFC-e always stays in-state.
                        if (modelo == "55" && !StringUtils.IsEmpty(infNFeDestArgs.Endereco.Uf) && infNFeDestArgs.Endereco.Uf != infNFeEmitArgs.Endereco.Uf)
                        {
                            indicadorLocalDestinatario = (int)IdentificadorDestinoOperacao.OperacaoInterestadual;
                        }
                    }
                }
                // The destination indicator is written only when there is a recipient. Without
                // one, the field keeps whatever default InfNFeIdeArgs has.
                infNFeIdeArgs.IndicadorLocalDestinatario = Convert.ToString(indicadorLocalDestinatario);
            }

            // A freight mode that cannot be mapped from the invoice's FreteConta falls back to
            // Isento.
            infNFeTranspArgs.ModalidadeFrente = ObterModalidadeFrete(ModalidadeFrete.Isento, notaFiscalPropria);

            // These two totals accumulate, across all items, the federal and the state shares of
            // the approximate tax. They are later passed, in that order, to
            // AddTributosAproximados.
            var valorItensST = 0m;
            var valorItensSubstituicaoTributaria = 0m;
            var seq = 0;
            foreach (var item in arrayProdutosNotaFiscal)
            {
                seq++;

                //Produtos
                var produtoVO = new ProdutoVO();
                var produtoEntity = EntityUtils.GetEntityByCriteria(em, produtoVO, ExpressionList.New(
                    () => produtoVO.EANNF,
                    () => produtoVO.UnidadeNF,
                    () => produtoVO.FatorUnNF,
                    () => produtoVO.Origem,
                    () => produtoVO.Ncm,
                    () => produtoVO.Ean,
                    () => produtoVO.Numero,
                    () => produtoVO.Unidade,
                    () => produtoVO.cBenef,
                    () => produtoVO.cProdANP
                ),
                DetachedCriteria.New(
                    () => produtoVO.Id == item.Produto
                    )
                );
                if (produtoEntity == null)
                {
                    throw new Exception(string.Format("Produto '{0}' não cadastrado no Sistema Gestor.",
                        item.Produto));
                }

                // The product's own code stands in when it has no EAN, and a null result becomes
                // an empty string.
                var ean = (string.IsNullOrEmpty(produtoEntity.Ean) ? produtoEntity.Numero : produtoEntity.Ean) ?? string.Empty;
                // Units keep letters only. A null Unidade stays null, while a null UnidadeNF
                // becomes empty, which disables the conversion branch below.
                var unidade = produtoEntity.Unidade == null ? null : StringUtils.OnlyAlphaChars(produtoEntity.Unidade);
                var unidadeNF = StringUtils.OnlyAlphaChars(produtoEntity.UnidadeNF ?? string.Empty);

                string produtoEAN, produotUnidadeComercial;
                decimal produtoQuantidadeComercial, produtoValorUnitarioComercial;

                // When the product has an invoice unit with a positive factor, the taxable fields
                // use that unit. For example, 2 units at a factor of 12 give a taxable quantity of
                // 24, and a gross price of 30 becomes 30 / 12 = 2.5 per taxable unit, rounded to
                // 10 decimal places. Otherwise the taxable fields repeat the commercial ones.
                if (!string.IsNullOrEmpty(unidadeNF) && produtoEntity.FatorUnNF > 0)
                {
                    produtoEAN = produtoEntity.EANNF?.Trim();
                    produotUnidadeComercial = unidadeNF;
                    produtoQuantidadeComercial = item.Quantidade * produtoEntity.FatorUnNF;
                    produtoValorUnitarioComercial = MathUtils.Round(item.PrecoBruto / produtoEntity.FatorUnNF, 10);
                }
                else
                {
                    produtoEAN = ean;
                    produotUnidadeComercial = unidade;
                    produtoQuantidadeComercial = item.Quantidade;
                    produtoValorUnitarioComercial = item.PrecoBruto;
                }

                // The ANP product code defaults to the product's own code when none is registered.
                var cProdANP = produtoEntity.cProdANP;
                if (string.IsNullOrEmpty(cProdANP))
                {
                    cProdANP = produtoEntity.Numero;
                }

                var infNFeDetArgs = new InfNFeDetArgs();
                infNFeDetArgs.NumeroItem = FormaterUtils.FormatInteger(seq);
                infNFeDetArgs.Produto.Produto = item.Produto.ToString();
                infNFeDetArgs.Produto.Descricao = FormaterUtils.FormatString(item.Descricao);
                infNFeDetArgs.Produto.Ean = ean;
                infNFeDetArgs.Produto.Ncm = FormaterUtils.FormatString(produtoEntity.Ncm);
                infNFeDetArgs.Produto.Cfop = item.Cfop;
                infNFeDetArgs.Produto.UnidadeComercial = unidade;
                // The commercial quantity and price always come from the item as sold; only the
                // taxable fields above carry the converted unit.
                infNFeDetArgs.Produto.QuantidadeComercial = item.Quantidade;
                infNFeDetArgs.Produto.ValorUnitarioComercial = item.PrecoBruto;
                infNFeDetArgs.Produto.ValorProduto = item.ValorTotalBruto;
                infNFeDetArgs.Produto.ValorDesconto = MathUtils.Round(item.DescontoGeral, 2);
                infNFeDetArgs.Produto.ValorOutrasDespesas = MathUtils.Round(item.OutrasDespesas, 2);
                infNFeDetArgs.Produto.ValorFrete = MathUtils.Round(item.Frete, 2);
                infNFeDetArgs.Produto.EanTributavel = produtoEAN;
                infNFeDetArgs.Produto.UnidadeTributavel = produotUnidadeComercial;
                infNFeDetArgs.Produto.QuantidadeTributavel = produtoQuantidadeComercial;
                infNFeDetArgs.Produto.ValorUnitarioTributavel = produtoValorUnitarioComercial;
                infNFeDetArgs.Produto.IndicaTotal = "1";
                infNFeDetArgs.Produto.cProdANP = cProdANP;
                infNFeDetArgs.Produto.cBenef = produtoEntity.cBenef;

                // The sequence number, NCM, EAN and unit actually sent are written back to the
                // item row. Only these four columns are saved, and the write happens before any
                // later step in this loop can throw.
                item.NItem = seq;
                item.Ncm = infNFeDetArgs.Produto.Ncm;
                item.Ean = infNFeDetArgs.Produto.Ean;
                item.Unidade = infNFeDetArgs.Produto.UnidadeComercial;
                em.Save(item,
                    () => item.NItem,
                    () => item.Ncm,
                    () => item.Ean,
                    () => item.Unidade
                    );

                // Only the NCM entry with an empty Ex is used, first by Id. It supplies the CEST
                // and the federal and state shares for the approximate tax.
                var produtoNcm = new ProdutoNcmVO();
                var query = em.Query(produtoNcm,
                    ExpressionList.New(
                        () => produtoNcm.FederalAliqNac,
                        () => produtoNcm.EstadualAliq,
                        () => produtoNcm.MunicipalAliq,
                        () => produtoNcm.Cest
                    ),
                    DetachedCriteria.New(
                        () => produtoNcm.Id == infNFeDetArgs.Produto.Ncm,
                        () => produtoNcm.Ex == string.Empty
                    ),
                    OrderBy.New(
                        () => produtoNcm.Id)
                        , 0, 1);

                produtoNcm = query.ToArray<ProdutoNcmVO>().FirstOrDefault();

                if (produtoNcm != null)
                {
                    infNFeDetArgs.Produto.Cest = StringUtils.OnlyNumericChars(FormaterUtils.FormatString(produtoNcm.Cest));
                }

                // A non-numeric CST stops generation and the message names the product.
                if (!int.TryParse(item.IcmsCst, out var cst))
                {
                    throw new Exception(string.Format("CST '{0}' inválida (Produto: {1}).", item.IcmsCst, produtoEntity.Id));
                }
                // Under excess-sublimit or normal regime, a three-digit code loses its first
                // digit, so 160 becomes 60. Codes under 100 are then left-padded to two digits,
                // for example 0 becomes "00", while three-digit codes kept for Simples Nacional
                // stay as stored.
                if (TypeUtils.IsIn<CRT>(crt, CRT.SimplesNacionalExcessoSublimite, CRT.RegimeTributarioNormal) && Convert.ToString(cst).Length == 3)
                {
                    cst = Convert.ToInt32(Convert.ToString(cst).Substring(1));
                }
                if (cst < 100)
                {
                    item.IcmsCst = StringUtils.PadLeftZero(cst, 2);
                }
                // On an NFC-e, CST 10 is sent as 60 with all ICMS and ST values zeroed. These
                // changes are made on the in-memory item, so the ICMS totals summed after the loop
                // include the zeros.
                if (modelo == "65" && cst == 10)
                {
                    item.IcmsCst = "60";
                    item.IcmsAliquota = 0;
                    item.IcmsValorBaseCalculo = 0;
                    item.IcmsValor = 0;
                    item.BaseMva = 0;
                    item.MvaAliquota = 0;
                    item.IcmsMva = 0;
                }

                // The ICMS group is built from the item after the normalisation above, with the
                // origin taken from the product.
                var icmsArgs = new Veltatec.NFe.Business.BusinessArgs.IcmsArgs()
                {
                    orig = produtoEntity.Origem,
                    cst = item.IcmsCst,
                    vBC = item.IcmsValorBaseCalculo,
                    pRedBC = item.IcmsReducaoBaseCalculo,
                    pICMS = item.IcmsAliquota,
                    vICMS = item.IcmsValor,
                    vBCST = item.BaseMva,
                    pICMSST = item.MvaAliquota,
                    vICMSST = item.IcmsMva,
                };

                // For single-phase fuel CSTs the retained ICMS is quantity times the ad rem rate,
                // e.g. 40 units at 1.2 give 48. It is set only when the rate was found.
                if (CombustivelUtils.IsCstCombustivelSujeitoTributacaoMonofasica(item.IcmsCst))
                {
                    if (CombustivelUtils.IsCombustivelSujeitoTributacaoMonofasica(infNFeDetArgs.Produto, out var adRemICMSRet))
                    {
                        icmsArgs.adRemICMSRet = adRemICMSRet;
                    }

                    icmsArgs.qBCMonoRet = item.Quantidade;
                    if (icmsArgs.adRemICMSRet.HasValue)
                        icmsArgs.vICMSMonoRet = icmsArgs.qBCMonoRet.Value * icmsArgs.adRemICMSRet.Value;
                }

                infNFeDetArgs.Impostos.AddIcms(icmsArgs);

                infNFeDetArgs.Impostos.AddPis(item.PisCst, item.PisValorBaseCalculo, item.PisAliquota, item.PisValor);
                infNFeDetArgs.Impostos.AddCofins(item.CofinsCst, item.CofinsValorBaseCalculo, item.CofinsAliquota, item.CofinsValor);

                // IBS/CBS is added only for issuers outside Simples Nacional and MEI.
                if (!EhCrtSimplesOuMEI)
                {
                    var produtosTribCbsIbsVW = new PdvProdutosTribCbsIbsVW();
                    // The typed query through em is tried first. If it fails for any reason, the
                    // same data is read with raw SQL on a separate entity manager, which requires
                    // item.Produto to have a value.
                    try
                    {
                        var consultaCbsIbs = QueryCommand.Of(em, produtosTribCbsIbsVW);

                        consultaCbsIbs.Select(
                            () => produtosTribCbsIbsVW.CstIbsCbs,
                            () => produtosTribCbsIbsVW.ClassTribIbsCbs,
                            () => produtosTribCbsIbsVW.AliquotaIbsUf,
                            () => produtosTribCbsIbsVW.AliquotaIbsMun,
                            () => produtosTribCbsIbsVW.ReducaoIbs,
                            () => produtosTribCbsIbsVW.AliquotaCbs,
                            () => produtosTribCbsIbsVW.ReducaoCbs
                        );

                        consultaCbsIbs.Where(
                            DetachedCriteria.New(
                                () => produtosTribCbsIbsVW.Produto == item.Produto
                            )
                        );

                        consultaCbsIbs.Max(1);
                        produtosTribCbsIbsVW = consultaCbsIbs.ToArray<PdvProdutosTribCbsIbsVW>().FirstOrDefault();
                    }
                    catch
                    {
                        produtosTribCbsIbsVW = GetProdutosTribCbsIbs(em.ConnectionInfo, item.Produto.Value);
                    }

                    if (produtosTribCbsIbsVW != null)
                    {
                        var cstIbsCbs = produtosTribCbsIbsVW.CstIbsCbs;
                        var classTribIbsCbs = produtosTribCbsIbsVW.ClassTribIbsCbs;
                        var aliquotaIbsUf = produtosTribCbsIbsVW.AliquotaIbsUf;
                        var aliquotaIbsMun = produtosTribCbsIbsVW.AliquotaIbsMun;
                        var reducaoIbs = produtosTribCbsIbsVW.ReducaoIbs;
                        var aliquotaCbs = produtosTribCbsIbsVW.AliquotaCbs;
                        var reducaoCbs = produtosTribCbsIbsVW.ReducaoCbs;
                        // The IBS/CBS base is net unit price times quantity, for example 3 units
                        // at 10.50 give 31.50. It does not include the freight and other charges
                        // that are added on the invoice header.
                        var vBC = item.Preco * item.Quantidade;

                        var ibsCbsArgs = new Veltatec.NFe.Business.BusinessArgs.IbsCbsArgs()
                        {
                            cst = cstIbsCbs,
                            cClassTrib = classTribIbsCbs,
                            vBC = vBC,
                            pIBSUF = aliquotaIbsUf,
                            pIBSMun = aliquotaIbsMun,
                            pRedAliqIBS = reducaoIbs,
                            pCBS = aliquotaCbs,
                            pRedAliqCBS = reducaoCbs
                        };

                        infNFeDetArgs.Impostos.AddIbsCbs(ibsCbsArgs);
                    }
                }

                // Items without an NCM entry report 0 as their approximate tax. Otherwise the
                // amount is computed on the item value after its discount.
                decimal aproximadoTributos = 0;
                if (produtoNcm != null)
                {
                    var valorItem = (item.ValorTotalBruto - item.DescontoGeral);

                    var valorTaxaFederal = produtoNcm.FederalAliqNac;
                    var valorTaxaEstadual = produtoNcm.EstadualAliq;

                    var taxaFederalImposto = FinancialsUtils.GetRealValue(valorItem, valorTaxaFederal);
                    var taxaEstadualImposto = FinancialsUtils.GetRealValue(valorItem, valorTaxaEstadual);

                    // The federal share goes to valorItensST and the state share to
                    // valorItensSubstituicaoTributaria, despite their names.
                    valorItensST += taxaFederalImposto;
                    valorItensSubstituicaoTributaria += taxaEstadualImposto;
                    aproximadoTributos = taxaFederalImposto + taxaEstadualImposto;
                }
                infNFeDetArgs.ValorTotalTributos = aproximadoTributos;

                infNFeDetArgsList.Add(infNFeDetArgs);
            }

            // The product value is summed from the items, but discount, other charges and freight
            // come from the invoice header.
            var valorProduto = arrayProdutosNotaFiscal.Sum(x => x.ValorTotalBruto);
            var valorDesconto = notaFiscalPropria.DescontoProdutosValor;
            var valorOutrasDespesas = notaFiscalPropria.OutrasDespesasValor;
            var valorFrete = notaFiscalPropria.FreteValor;
            // Example: products 100, other charges 5, freight 10 and discount 15 give an invoice
            // value of 100 + 5 + 10 - 15 = 100. The single payment entry below uses this value
            // too.
            var valorNotaFiscal = valorProduto + valorOutrasDespesas + valorFrete - valorDesconto;
            var valorBcIcms = arrayProdutosNotaFiscal.Sum(x => x.IcmsValorBaseCalculo);
            var valorIcms = arrayProdutosNotaFiscal.Sum(x => x.IcmsValor);
            var valorPis = arrayProdutosNotaFiscal.Sum(x => x.PisValor);
            var valorCofins = arrayProdutosNotaFiscal.Sum(x => x.CofinsValor);
            var valorTotalTributos = infNFeDetArgsList.Sum(x => x.ValorTotalTributos);

            // Single-phase fuel totals are summed from the item args. ValorOuNulo turns a zero
            // total into null, so invoices without such items carry no value there.
            var qBCMonoRetTotal = infNFeDetArgsList.Sum(x => x.qBCMonoRet);
            var vICMSMonoRetTotal = infNFeDetArgsList.Sum(x => x.vICMSMonoRet);

            infNFeTotalArgs.Icms = new Veltatec.NFe.Business.BusinessArgs.InfNFeTotalIcms.InfNFeTotalIcmsArgs()
            {
                vBC = valorBcIcms,
                vICMS = valorIcms,
                vPIS = valorPis,
                vCOFINS = valorCofins,
                vProd = valorProduto,
                vDesc = valorDesconto,
                vOutro = valorOutrasDespesas,
                vFrete = valorFrete,
                vNF = valorNotaFiscal,
                vFCP = 0M, //Não suportado
                vFCPST = 0M, //Não suportado
                vFCPSTRet = 0M, //Não suportado
                vIPIDevol = 0M, //Não suportado
                qBCMonoRet = NotaFiscalPropriaBusiness.ValorOuNulo(qBCMonoRetTotal),
                vICMSMonoRet = NotaFiscalPropriaBusiness.ValorOuNulo(vICMSMonoRetTotal),
            };
            // The approximate-tax total is the sum of the per-item values set in the loop.
            infNFeTotalArgs.Icms.vTotTrib = valorTotalTributos;

            // The IBS/CBS totals are derived from the same item list, so items skipped for Simples
            // or MEI issuers contribute nothing.
            infNFeTotalArgs.IbsCbs = Veltatec.NFe.Business.BusinessArgs.InfNFeTotalIcms.InfNFeTotalIbsCbsArgsExtension.CreateTotalIbsCbsArgsFromDetArgsList(infNFeDetArgsList);

            VendaVO venda = null;
            // A sale is loaded only for a positive sale id; its payment plan, seller and
            // observations are used below.
            if (notaFiscalPropria.Venda > 0)
            {
                venda = new VendaVO();
                venda = EntityUtils.GetEntityByCriteria(em, venda, ExpressionList.New(
                        () => venda.Vendedor,
                        () => venda.Observacoes,
                        () => venda.Data,
                        () => venda.PlanoPagamento
                    ),
                    DetachedCriteria.New(
                        () => venda.Id == notaFiscalPropria.Venda
                    )
                );
            }

            var formaId = string.Empty;
            string credloja = null;
            // Payment type precedence: the sale's payment plan first, then the service order's
            // financial totals, then the type stored on the invoice itself.
            if (venda != null)
            {
                try
                {
                    var formaPagamento = new FinanceiroPlanosPagamentosVO();
                    formaPagamento = EntityUtils.GetEntityByCriteria(em, formaPagamento, ExpressionList.New(
                            () => formaPagamento.Descricao,
                            () => formaPagamento.NFeTPag
                        ),
                        DetachedCriteria.New(
                            () => formaPagamento.Id == venda.PlanoPagamento
                        )
                    );

                    // A missing plan gives an empty code, and its description is kept for the
                    // free-text field once invalid characters are removed.
                    formaId = formaPagamento?.NFeTPag ?? string.Empty;
                    credloja = formaPagamento?.Descricao == null ? null : StringUtils.RemoveInvalidChars(formaPagamento.Descricao);
                }
                catch
                {
                    // A failure while reading the plan leaves an empty payment code instead of
                    // stopping generation.
                    formaId = string.Empty;
                }
            }
            else if (notaFiscalPropria.OS > 0)
            {
                // The first positive amount in the order Pix, card, cash, instalment, cheque,
                // credit decides the type. For example, Pix 0 and card 50 pick credit card. If
                // every amount is zero, formaId stays empty.
                var tot = GetOSFinanceiro(em, notaFiscalPropria.OS);
                if (tot.Pix > 0)
                    formaId = ObterStrFormaPagamento(FormaPagamento.PagamentoInstantaneoPix);
                else if (tot.Cartao > 0)
                    formaId = ObterStrFormaPagamento(FormaPagamento.CartaoCredito);
                else if (tot.Dinheiro > 0)
                    formaId = ObterStrFormaPagamento(FormaPagamento.Dinheiro);
                else if (tot.Prazo > 0)
                    formaId = ObterStrFormaPagamento(FormaPagamento.CreditoLoja);
                else if (tot.Cheque > 0)
                    formaId = ObterStrFormaPagamento(FormaPagamento.Cheque);
                else if (tot.Credito > 0)
                    formaId = ObterStrFormaPagamento(FormaPagamento.CreditoLoja);
            }
            else
            {
                formaId = notaFiscalPropria.NFeTPag ?? string.Empty;
            }

            // The code is padded to two digits; then "00" is replaced by "01" and "17" by "20".
            formaId = StringUtils.PadLeftZero(formaId, 2);
            if (formaId == "00")
            {
                formaId = "01";
            }
            else if (formaId == "17")
            {
                formaId = "20";
            }
            // Code "99" always gets a description, defaulting to "CreditoLoja" when the plan
            // supplied none.
            if (formaId == "99" && string.IsNullOrEmpty(credloja))
            {
                credloja = "CreditoLoja";
            }

            // A code that does not match any FormaPagamento value is sent as Outro.
            var formaPagamentoEnum = FormaPagamento.Outro;
            string credLoja = null;

            if (EnumUtils.TryGetEnumByValue<FormaPagamento>(formaId, out var formaPagamentoEnumTmp))
            {
                formaPagamentoEnum = formaPagamentoEnumTmp;
            }
            // The free-text payment description is sent only for the "other" type and only from
            // release package PL_009k up (as the ERP's invoice does); otherwise xPag gets null.
            if (formaPagamentoEnum == FormaPagamento.Outro && pacoteLiberacao >= PacoteLiberacao.PL_009k)
            {
                //Para formas de pagamento OUTROS, somente PREMIUM e superior podem gravar o campo da descrição
                credLoja = credloja;
            }

            var pag = new Veltatec.NFe.Model.InfNFe.Pagamento.pag();

            // A single payment entry covers the whole invoice value. The free-text description is
            // cleaned and cut to 60 characters.
            var detPag = new detPag()
            {
                tPag = formaPagamentoEnum,
                xPag = StringUtils.StrMax(StringUtils.RemoveSpecials(credLoja), 60),
                vPag = valorNotaFiscal,
            };

            // Credit and debit card payments get a card group marked as not integrated; other
            // payment types have none.
            if (CollectionUtils.In(formaPagamentoEnum, new[] { FormaPagamento.CartaoCredito, FormaPagamento.CartaoDebito }))
            {
                detPag.card = new Veltatec.NFe.Model.InfNFe.Pagamento.card()
                {
                    tpIntegra = TipoIntegracaoPagamento.NaoIntegrado,
                };
            }

            pag.detPag.Add(detPag);
            infNFePagArgs.pag = pag;

            // The additional-information text is built in a fixed order: this uppercased constant,
            // the sale id, the seller, the sale observations, the invoice observations, the
            // consumer-protection text and finally the approximate taxes.
            infNFeInfAdicArgs.InformacoesComplemetares.AddMd5("0354cdca1d69c1f4f2f0f2027cbd21d9".ToUpper());
            infNFeInfAdicArgs.InformacoesComplemetares.AddDav(notaFiscalPropria.Venda);

            // The seller and the sale observations are added only when the invoice is tied to a
            // sale. The seller line is skipped if the seller row is missing.
            if (venda != null)
            {
                var vendedor = new VendedorVO();
                vendedor = EntityUtils.GetEntityByCriteria(em, vendedor, ExpressionList.New(
                        () => vendedor.Descricao
                    ),
                    DetachedCriteria.New(
                        () => vendedor.Id == venda.Vendedor
                    )
                );
                if (vendedor != null)
                {
                    infNFeInfAdicArgs.InformacoesComplemetares.AddVendedor(StringUtils.RemoveInvalidChars(FormaterUtils.FormatString(vendedor.DefaultText)));
                }

                // Observations are flattened to a single upper-case line with invalid characters
                // removed.
                var informacoesComplementares = StringUtils.RemoveNewLines(StringUtils.RemoveInvalidChars(FormaterUtils.FormatString(venda.Observacoes))).ToUpper();
                infNFeInfAdicArgs.InformacoesComplemetares.Add(informacoesComplementares);
            }

            var obs = StringUtils.RemoveNewLines(StringUtils.RemoveInvalidChars(FormaterUtils.FormatString(notaFiscalPropria.Observacoes))).ToUpper();
            infNFeInfAdicArgs.InformacoesComplemetares.Add(obs);

            // The company's two consumer-protection texts are joined with a space. The result is
            // passed to Add even when both are empty.
            string procon1 = StringUtils.RemoveInvalidChars(FormaterUtils.FormatString(empresa.Procon1));
            string procon2 = StringUtils.RemoveInvalidChars(FormaterUtils.FormatString(empresa.Procon2));
            var textLei = new StringBuilder();
            if (!StringUtils.IsEmpty(procon1))
            {
                textLei.Append(procon1);
            }
            if (!StringUtils.IsEmpty(procon2))
            {
                // When only procon2 is present, the joined text starts with the separating space.
                textLei.Append(' ').Append(procon2);
            }
            infNFeInfAdicArgs.InformacoesComplemetares.Add(FormaterUtils.FormatString(textLei.ToString()).ToUpper());
            // The federal and state approximate-tax totals are added last.
            infNFeInfAdicArgs.InformacoesComplemetares.AddTributosAproximados(valorItensST, valorItensSubstituicaoTributaria);

            // Every accountant row is read, and each one can authorise XML download by CPF, by
            // CNPJ or by both.
            var contabilistaVO = new ContabilistaVO();
            var contabilistas = em.GetAllArray(contabilistaVO,
                ExpressionList.New(
                        () => contabilistaVO.Cpf,
                        () => contabilistaVO.Cnpj
                    ));

            var autXMLList = new List<autXML>();
            foreach (var contabilista in contabilistas)
            {
                // Each valid CPF and each valid CNPJ becomes its own autXML entry, so one
                // accountant with both documents yields two entries. A null document is passed to
                // the validator as null.
                var cpf = contabilista.Cpf == null ? null : StringUtils.OnlyNumericChars(contabilista.Cpf);
                if (ValidatorHelper.ValidarCpf(cpf))
                {
                    autXMLList.Add(new autXML { CPF = cpf });
                }

                var cnpj = contabilista.Cnpj == null ? null : StringUtils.OnlyNumericChars(contabilista.Cnpj);
                if (ValidatorHelper.ValidarCnpj(cnpj))
                {
                    autXMLList.Add(new autXML { CNPJ = cnpj });
                }
            }

            // The NFC-e token id and CSC are copied from the company, and the validation and
            // technical-contact flags from the caller.
            var infNFeArgs = new InfNFeArgs
            {
                cIdToken = cIdToken,
                Csc = csc,
                Ide = infNFeIdeArgs,
                Emit = infNFeEmitArgs,
                Dest = infNFeDestArgs,
                Det = infNFeDetArgsList,
                Total = infNFeTotalArgs,
                Transp = infNFeTranspArgs,
                InfAdic = infNFeInfAdicArgs,
                Pag = infNFePagArgs,
                IsValidarXml = isValidarXml,
                IsRequerResponsavelTecnico = isRequerResponsavelTecnico,
                AutXML = autXMLList,
            };

            return infNFeArgs;
        }

        /// <summary>
        /// Stores the access key and both XML texts on the invoice and saves only those fields plus
        /// Estado and NFeContingencia. The number encoded in the key must equal NumeroNF, compared
        /// as long values. When it does not, the method throws before saving, but the object's key
        /// and XML fields have already been assigned in memory.
        /// </summary>
        public static void GravarNfeXml(IEntityManager em, SafeNotaFiscalPropriaVO notaFiscalPropria, string chNFe, string nfeXml, string nfeXmlAssinado)
        {
            notaFiscalPropria.NFeNumero = chNFe;
            notaFiscalPropria.NFeXml = nfeXml;
            notaFiscalPropria.NFeXmlAssinado = nfeXmlAssinado;

            var numeroNFe = NFeUtils.GetNumeroFromChave(chNFe);
            if (!ConvertibleUtils.ToLong(notaFiscalPropria.NumeroNF).Equals(ConvertibleUtils.ToLong(numeroNFe)))
            {
                throw new Exception(string.Format("NF-e modelo {0} série {1} número {2} com divergência na formação da chave.",
                    notaFiscalPropria.Modelo, notaFiscalPropria.Serie, notaFiscalPropria.NumeroNF));
            }

            // Estado 999 is preserved; any other state becomes 1.
            notaFiscalPropria.Estado = notaFiscalPropria.Estado == 999 ? notaFiscalPropria.Estado : 1;

            em.Save(notaFiscalPropria,
                () => notaFiscalPropria.NFeNumero,
                () => notaFiscalPropria.NFeXml,
                () => notaFiscalPropria.NFeXmlAssinado,
                () => notaFiscalPropria.Estado,
                () => notaFiscalPropria.NFeContingencia
                );
        }

        /// <summary>
        /// Reads the financial totals of a service order through the embedded OSFinanceiro.sql
        /// script, inside the entity manager's current transaction. Each column is read by name
        /// from the first row, and with no row every total is 0.
        /// </summary>
        public static (decimal Dinheiro, decimal Pix, decimal Cartao, decimal Prazo, decimal Cheque, decimal Credito)
            GetOSFinanceiro(IEntityManager em, double os)
        {
            var selectStatementFile = GetSelectTextFromResource("OSFinanceiro.sql");
            var dictParameters = new Dictionary<string, object>() { { "@OS", os } };

            // The result is dynamic, so column names are resolved only when each property is read
            // below.
            dynamic totais = em.Connection.Query(selectStatementFile, new DynamicParameters(dictParameters), em.Transaction).FirstOrDefault();

            decimal Dinheiro = 0;
            decimal Pix = 0;
            decimal Cartao = 0;
            decimal Prazo = 0;
            decimal Cheque = 0;
            decimal Credito = 0;

            if (totais != null)
            {
                Dinheiro = totais.Dinheiro;
                Pix = totais.Pix;
                Cartao = totais.Cartao;
                Prazo = totais.Prazo;
                Cheque = totais.Cheque;
                Credito = totais.Credito;
            }

            return (Dinheiro, Pix, Cartao, Prazo, Cheque, Credito);
        }

        /// <summary>
        /// Loads SQL text embedded in this assembly under the Safe.Business.Resources.Selects
        /// prefix. It throws InvalidOperationException, naming the full resource name, when the
        /// text comes back null or empty.
        /// </summary>
        private static string GetSelectTextFromResource(string name)
        {
            var resource = "Safe.Business.Resources.Selects." + name;
            var assembly = Assembly.GetExecutingAssembly();
            var result = ResourceUtils.GetTextFromResource(assembly, resource);
            if (string.IsNullOrEmpty(result))
            {
                throw new InvalidOperationException("Recurso '" + resource + "' inválido.");
            }

            return result;
        }
        #endregion

        #region Métodos Auxiliares
        /// <summary>
        /// Turns null and zero into null and returns other values unchanged, so 0m gives null and
        /// 12.5m gives 12.5m.
        /// </summary>
        internal static decimal? ValorOuNulo(decimal? pValue)
        {
            return (pValue == null || pValue == 0) ? null : pValue;
        }

        /// <summary>
        /// Maps the invoice's FreteConta to a freight mode and returns its numeric value as text.
        /// Any exception during the lookup falls back to defaultModalidade.
        /// </summary>
        internal static string ObterModalidadeFrete(ModalidadeFrete defaultModalidade, SafeNotaFiscalPropriaVO notaFiscalPropria)
        {
            ModalidadeFrete modalidadeFrete;
            try
            {
                modalidadeFrete = EnumUtils.GetEnumByValue<ModalidadeFrete>(notaFiscalPropria.FreteConta);
            }
            catch
            {
                modalidadeFrete = defaultModalidade;
            }

            return Convert.ToString((int)modalidadeFrete);
        }

        /// <summary>
        /// Returns the enum's numeric value left-padded to two digits, so a value of 3 becomes
        /// "03", matching the padded codes compared in GerarInfNFeArgs.
        /// </summary>
        internal static string ObterStrFormaPagamento(FormaPagamento pFormaPagamento)
        {
            return StringUtils.PadLeftZero(Convert.ToString((int)pFormaPagamento), 2);
        }
        #endregion
    }
}
