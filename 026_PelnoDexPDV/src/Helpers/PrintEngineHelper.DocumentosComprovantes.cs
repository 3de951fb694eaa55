using Veltatec.Api.eCommerce.Client;
using Veltatec.Base;
using Veltatec.Base.Enums;
using Veltatec.Base.Printer;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using FastReport;
using FastReport.Utils;
using FastReport.WinForms;
using FastReport.WinForms.Forms;
using FastReport.WinForms.Enums;
using FastReport.WinForms.Utils;
using PelnoDex.PDV.Business;
using PelnoDex.PDV.Business.BusinessArgs;
using PelnoDex.PDV.Business.Cadastros;
using PelnoDex.PDV.Business.Cadastros.Financeiro;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;

namespace PelnoDex.PDV.Helpers
{
    public static partial class PrintEngineHelper
    {
        /// <summary>
        /// Loads the term payments for the sale and prints one duplicate slip per instalment. Only
        /// the id, sequence and payment method fields are fetched.
        /// </summary>
        public static void ImprimirVendaDpl(VendaVO venda, Boolean showDialog = false)
        {
            if (venda == null || venda.Id == null) return;
            // With no printer installed, this returns quietly unless a dialog was asked for. Then
            // the call goes on so the user can pick another output.
            if (System.Drawing.Printing.PrinterSettings.InstalledPrinters.Count == 0 && !showDialog) return;
            VendaPagamentoVO vendaPagamento = new VendaPagamentoVO();
            IList<VendaPagamentoVO> pagamentos = VendaBusiness.GetVendaPagamentoPrazoCollection(venda, ExpressionList.New(
               () => vendaPagamento.Id,
               () => vendaPagamento.Sequencia,
               () => vendaPagamento.FormaPagamento.Id,
               () => vendaPagamento.FormaPagamento.MeioPagamento)
            );
            ImprimirVendaDpl(venda, pagamentos);
        }

        /// <summary>
        /// Prints each payment's instalments with a single report instance, which is disposed at
        /// the end even if printing stops early.
        /// </summary>
        public static void ImprimirVendaDpl(VendaVO venda, IList<VendaPagamentoVO> pagamentos)
        {
            // An empty list returns before the report is loaded. A null list would throw here,
            // because there is no null check.
            if (pagamentos.Count == 0) return;
            Report report = LoadReportVendaDpl();

            try
            {
                String cVenda = Convert.ToString(venda.Id);
                String cEmpresa = Convert.ToString(AppConfig.Ambiente.EmpresaId);
                // This is worked out once per report, not per payment, because every payment uses
                // the same loaded template.
                Boolean containsParameterParcela = ContemParametroParcela(report);

                foreach (VendaPagamentoVO vendaPagamento in pagamentos)
                {
                    IList<VendaPagamentoParcelaVO> parcelas = GetParcelas(vendaPagamento, containsParameterParcela);
                    if (parcelas.Count == 0)
                    {
                        Rpt(
                            report: report,
                            fileParameterName: "Parcela=0",
                            cVenda: cVenda,
                            cEmpresa: cEmpresa,
                            vendaPagamento: vendaPagamento
                        );
                        // Only the first payment is tried when it has no instalments: one slip
                        // with Parcela=0 is printed and every later payment in the list is
                        // skipped.
                        break;
                    }

                    foreach (VendaPagamentoParcelaVO parcela in parcelas)
                    {
                        if (!Rpt(
                            report: report,
                            fileParameterName: $"{PARCELA_PARAMETER_NAME}={parcela.Parcela}",
                            cVenda: cVenda,
                            cEmpresa: cEmpresa,
                            vendaPagamento: vendaPagamento,
                            parcela: parcela.Parcela
                        ))
                        {
                            // A false result from Rpt stops every remaining instalment and
                            // payment, not just the current one.
                            return;
                        }
                    }
                }

                // Sets the sale, company, payment and instalment of one slip and prints it on the
                // configured printer; false when printing did not happen.
                bool Rpt(Report report, string fileParameterName, string cVenda, string cEmpresa, VendaPagamentoVO vendaPagamento, int? parcela = null)
                {
                    report.SetParameterValue("cVenda", cVenda);
                    report.SetParameterValue("cEmpresa", cEmpresa);
                    report.SetParameterValue("cVendaPagamento", Convert.ToString(vendaPagamento.Id));
                    report.SetParameterValue(PARCELA_PARAMETER_NAME, parcela ?? 0);
                    return report.Print(GetPrinterName(), UnlimitedHeight);
                }
            }
            finally
            {
                if (report != null) report.Dispose();
            }
        }

        private static Report LoadReportVendaCarne()
        {
            String path = Path.Combine(GetPathRpt(), "VendaCarne.frx");
            Report report = LoadReport(path);
            return report;
        }

        public static void ImprimirVendaCarne(VendaVO venda)
        {
            if (venda == null || venda.Id == null) return;
            VendaPagamentoVO vendaPagamento = new VendaPagamentoVO();
            IList<VendaPagamentoVO> pagamentos = VendaBusiness.GetVendaPagamentoPrazoCollection(venda, ExpressionList.New(
               () => vendaPagamento.Id,
               () => vendaPagamento.Sequencia,
               () => vendaPagamento.FormaPagamento.Id,
               () => vendaPagamento.FormaPagamento.MeioPagamento)
            );
            ImprimirVendaCarne(venda, pagamentos);
        }

        /// <summary>
        /// Unlike the duplicate slip, this needs an installed printer, and it prints nothing when
        /// the payment list is empty because the loop does not run.
        /// </summary>
        public static void ImprimirVendaCarne(VendaVO venda, IList<VendaPagamentoVO> pagamentos)
        {
            if (venda == null || venda.Id == null) return;
            if (System.Drawing.Printing.PrinterSettings.InstalledPrinters.Count == 0) return;
            Report report = LoadReportVendaCarne();
            try
            {
                DestinoImpressaoResult printResult = default(DestinoImpressaoResult);
                // The user picks the destination once, before the loop. Cancelling returns before
                // anything is printed, and the report is still disposed.
                if (FrmSelecionaDestinoImpressao.SelecionarDestinoImpressao(report, GetPrinterName(), out printResult) == false)
                {
                    return;
                }
                String impressora = printResult.Impressora;
                DestinoImpressaoTipo destinoImpressaoTipo = printResult.DestinoImpressaoTipo.Value;
                String cVenda = Convert.ToString(venda.Id);
                String cEmpresa = Convert.ToString(AppConfig.Ambiente.EmpresaId);
                Boolean containsParameterParcela = ContemParametroParcela(report);

                foreach (VendaPagamentoVO vendaPagamento in pagamentos)
                {
                    IList<VendaPagamentoParcelaVO> parcelas = GetParcelas(vendaPagamento, containsParameterParcela);
                    if (parcelas.Count == 0)
                    {
                        Rpt(
                            report: report,
                            fileParameterName: "Parcela=0",
                            cVenda: cVenda,
                            cEmpresa: cEmpresa,
                            vendaPagamento: vendaPagamento,
                            parcela: null
                        );
                        // Same rule as the duplicate slip: a payment with no instalments prints
                        // one booklet page with Parcela=0 and ends the loop over payments.
                        break;
                    }

                    foreach (VendaPagamentoParcelaVO parcela in parcelas)
                    {
                        if (!Rpt(
                            report: report,
                            fileParameterName: $"{PARCELA_PARAMETER_NAME}={parcela.Parcela}",
                            cVenda: cVenda,
                            cEmpresa: cEmpresa,
                            vendaPagamento: vendaPagamento,
                            parcela: parcela.Parcela
                        ))
                        {
                            // A false result from Rpt ends the whole print run; the finally block
                            // still disposes the report.
                            return;
                        }
                    }
                }

                // Same as the duplicate slip, but to the printer and destination chosen above.
                bool Rpt(Report report, string fileParameterName, string cVenda, string cEmpresa, VendaPagamentoVO vendaPagamento, int? parcela = null)
                {
                    report.SetParameterValue("cVenda", cVenda);
                    report.SetParameterValue("cEmpresa", cEmpresa);
                    report.SetParameterValue("cVendaPagamento", Convert.ToString(vendaPagamento.Id));
                    report.SetParameterValue(PARCELA_PARAMETER_NAME, parcela ?? 0);
                    return report.Print(impressora, UnlimitedHeight, destinoImpressaoTipo);
                }
            }
            finally
            {
                if (report != null) report.Dispose();
            }
        }

        public static void ImprimirVendaContrato(VendaVO venda)
        {
            if (venda == null || venda.Id == null) return;
            // The total is also passed as words because the contract template prints the amount in
            // full.
            String valorPorExtenso = NumericUtils.ToExtenso(venda.ValorTotal);
            var parameters = new Dictionary<string, object>
            {
                { "cVenda", (Double)venda.Id.Value},
                { "cEmpresa", AppConfig.Ambiente.EmpresaId },
                { "ValorPorExtenso", valorPorExtenso }
            };
            // printTickets is set only for the contract; gift and exchange receipts use the
            // helper's defaults.
            PrintEngineHelper.LoadAndPrinReport("VendaContrato.frx", parameters, printTickets: true);
        }

        public static void ImprimirVendaPresente(VendaVO venda)
        {
            if (venda == null || venda.Id == null) return;
            var parameters = new Dictionary<string, object>
            {
                { "cVenda", (Double)venda.Id.Value },
            };
            PrintEngineHelper.LoadAndPrinReport("VendaPresente.frx", parameters);
        }

        public static void ImprimirVendaTroca(VendaVO venda)
        {
            if (venda == null || venda.Id == null) return;
            var parameters = new Dictionary<string, object>
            {
                { "cVenda", (Double)venda.Id.Value }
            };
            PrintEngineHelper.LoadAndPrinReport("VendaTroca.frx", parameters);
        }

        private static Report LoadReportCupomSuprimentoSangria(DataSet dataSet)
        {
            return LoadReport(
                reportName: "CupomSuprimentoSangria.frx",
                dataSet: dataSet
            );
        }

        /// <summary>
        /// This overload opens and disposes its own entity manager. Callers that already hold one
        /// use the overload below.
        /// </summary>
        private static void ImprimirCupomSuprimentoOuSangriaOuCreditoOuBoleto(TipoComprovante tipoComprovante, OperadorVO operador, Decimal valor, String obs, Int32 vias, Action<String> onStatus = null)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                ImprimirCupomSuprimentoOuSangriaOuCreditoOuBoleto(em, tipoComprovante, operador, valor, obs, vias, onStatus);
            }
        }

        /// <summary>
        /// Shared by supply, withdrawal, check, boleto, credit, Pix and deposit slips. It builds a
        /// one-row Detalhe table next to the company table and prints the same report once per
        /// copy.
        /// </summary>
        private static void ImprimirCupomSuprimentoOuSangriaOuCreditoOuBoleto(IEntityManager em, TipoComprovante tipoComprovante, OperadorVO operador, Decimal valor, String obs, Int32 vias, Action<String> onStatus = null)
        {
            if (System.Drawing.Printing.PrinterSettings.InstalledPrinters.Count == 0) return;
            // The register is required because its id and description are printed on the slip.
            // Without it this throws instead of printing a slip with no register.
            if (operador.Registradora == null)
                throw new InvalidOperationException(string.Format("Registradora do operador '{0}' inválida.", operador.Id));
            FinanceiroRegistradoraVO registradora = FinanceiroRegistradoraBusiness.GetRegistradoraById(em, operador.Registradora.Id);
            DataSet dsetSuprimentoSangria = new DataSet("SuprimentoSangria");
            DataTable dtEmpresa = GetEmpresaDataTable(em);
            dsetSuprimentoSangria.Tables.Add(dtEmpresa);

            DataTable dtDetalhe = new DataTable("Detalhe");
            dtDetalhe.Columns.AddRange(new DataColumn[] {
                new DataColumn("Valor", typeof(Decimal)),
                new DataColumn("Obs", typeof(String)),
                new DataColumn("RegistradoraId", typeof(Int32)),
                new DataColumn("RegistradoraDescricao", typeof(String)),
                new DataColumn("OperadorNome", typeof(String))
            });
            DataRow drDetalhe = dtDetalhe.NewRow();
            drDetalhe["Valor"] = valor;
            drDetalhe["Obs"] = obs;
            drDetalhe["RegistradoraId"] = registradora.Id;
            drDetalhe["RegistradoraDescricao"] = registradora.Descricao;
            drDetalhe["OperadorNome"] = operador.Nome;
            dtDetalhe.Rows.Add(drDetalhe);

            dsetSuprimentoSangria.Tables.Add(dtDetalhe);
            using (Report report = LoadReportCupomSuprimentoSangria(dsetSuprimentoSangria))
            {
                String linhasEntreCupons = FormaterUtils.FormatInteger(AppConfig.NaoFiscal.LinhasEntreCupons);
                report.SetParameterValue("LinhasEntreCupons", linhasEntreCupons);
                // If vias is zero or negative, nothing prints and no error is raised.
                for (int i = 1; i <= vias; i++)
                {
                    String tpComprovante = EnumUtils.Description(tipoComprovante);
                    // The copy number is added only when there is more than one copy. For example,
                    // with vias = 2 the titles are "... (1º VIA)" and "... (2º VIA)"; with vias =
                    // 1 the plain description is used.
                    if (vias > 1)
                    {
                        tpComprovante += string.Format(" ({0}º VIA)", i);
                    }

                    onStatus?.Invoke($"Imprimindo cupom de {tpComprovante}");
                    report.SetParameterValue("TipoComprovante", tpComprovante);
                    PrintUtils.Print(report, GetPrinterName(), UnlimitedHeight);
                }
            }
        }

        public static void ImprimirCupomSuprimento(OperadorVO operador, Decimal valor, String obs)
        {
            ImprimirCupomSuprimentoOuSangriaOuCreditoOuBoleto(TipoComprovante.Suprimento, operador, valor, obs, AppConfig.Financeiro.QtdeViasSangriaSuprimento);
        }

        public static void ImprimirCupomSangria(OperadorVO operador, Decimal valor, String obs)
        {
            ImprimirCupomSuprimentoOuSangriaOuCreditoOuBoleto(TipoComprovante.Sangria, operador, valor, obs, AppConfig.Financeiro.QtdeViasSangriaSuprimento);
        }

        public static void ImprimirCupomConferenciaRegistradora(OperadorVO operador, Decimal valor, String obs)
        {
            ImprimirCupomSuprimentoOuSangriaOuCreditoOuBoleto(TipoComprovante.ConferenciaEncerramento, operador, valor, obs, 1);
        }

        public static void ImprimirCupomBoleto(IEntityManager em, OperadorVO operador, Decimal valor)
        {
            ImprimirCupomSuprimentoOuSangriaOuCreditoOuBoleto(em, TipoComprovante.Boleto, operador, valor, String.Empty, 1);
        }

        public static void ImprimirCupomCredito(IEntityManager em, OperadorVO operador, Decimal valor)
        {
            ImprimirCupomSuprimentoOuSangriaOuCreditoOuBoleto(em, TipoComprovante.Credito, operador, valor, String.Empty, 1);
        }

        public static void ImprimirCupomPix(IEntityManager em, VendaPagamentoVO vendaPagamento)
        {
            // A non-empty Pix id means an online Pix; otherwise it is printed as a key-based Pix.
            // The payer description goes into the Obs field.
            ImprimirCupomPix(em, vendaPagamento.Venda.Operador, vendaPagamento.DescricaoPagador, vendaPagamento.Valor, !String.IsNullOrEmpty(vendaPagamento.IdePix));
        }

        public static void ImprimirCupomPix(IEntityManager em, OperadorVO operador, String descricaoPagador, Decimal valor, Boolean isPixOnline)
        {
            TipoComprovante tipoComprovante;
            if (isPixOnline)
            {
                tipoComprovante = TipoComprovante.PixOnline;
            }
            else
            {
                tipoComprovante = TipoComprovante.PixChave;
            }
            ImprimirCupomSuprimentoOuSangriaOuCreditoOuBoleto(em, tipoComprovante, operador, valor, descricaoPagador, 1);
        }

        public static void ImprimirCupomDeposito(IEntityManager em, OperadorVO operador, String descricaoPagador, Decimal valor)
        {
            ImprimirCupomSuprimentoOuSangriaOuCreditoOuBoleto(em, TipoComprovante.Deposito, operador, valor, descricaoPagador, 1);
        }

        private static Report LoadReportCupomBaixaTitulo(DataSet dataSet)
        {
            return LoadReport(
                reportName: "CupomBaixaTitulo.frx",
                dataSet: dataSet
            );
        }

        public static void ImprimirCupomRecebimentoTitulo(OperadorVO operador,IList<PagamentoNaoFiscalBusinessArgs> recebimentoList, IList<String> vias = null)
        {
            if (System.Drawing.Printing.PrinterSettings.InstalledPrinters.Count == 0) return;
            IList<PagamentoNaoFiscalBusinessArgs> recebimentosParaImpressao;

            // When refatura entries are not included in register movements, payments whose
            // e-commerce code is "PixBancoInter" are left off the slip.
            if (AppConfig.Recebimento.IsIncluirDplRefaturaMovimentacaoRegistradora)
            {
                recebimentosParaImpressao = recebimentoList;
            }
            else
            {
                recebimentosParaImpressao = recebimentoList.Where(x => x.MeioPagamento.CodigoMeioPagamentoEcommerce != "PixBancoInter").ToArray();
            }


            // The check runs after the filter, so a list made only of excluded Pix payments prints
            // nothing.
            if (recebimentosParaImpressao.Count == 0) return;
            if (operador.Registradora == null)
                throw new InvalidOperationException(string.Format("Registradora do operador '{0}' inválida.", operador.Id));

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                FinanceiroRegistradoraVO registradora = FinanceiroRegistradoraBusiness.GetRegistradoraById(em, operador.Registradora.Id);
                DataSet dsetBaixaTitulo = new DataSet("BaixaTitulo");

                DataTable dtEmpresa = GetEmpresaDataTable(em);
                dsetBaixaTitulo.Tables.Add(dtEmpresa);

                DataTable dtDetalhe = new DataTable("Detalhe");
                dtDetalhe.Columns.AddRange(new DataColumn[] {
                    new DataColumn("Valor", typeof(Decimal)),
                    new DataColumn("RegistradoraId", typeof(Int32)),
                    new DataColumn("RegistradoraDescricao", typeof(String)),
                    new DataColumn("OperadorNome", typeof(String))
                });
                // The header shows the sum of only the payments being printed, so it matches the
                // lines in the Pagamento table.
                Decimal valorTotal = recebimentosParaImpressao.Sum(x => x.ValorPagamento);
                DataRow drDetalhe = dtDetalhe.NewRow();
                // Columns are set by position; the order must match the AddRange list above
                // (Valor, RegistradoraId, RegistradoraDescricao, OperadorNome).
                drDetalhe[0] = valorTotal;
                drDetalhe[1] = registradora.Id;
                drDetalhe[2] = registradora.Descricao;
                drDetalhe[3] = operador.Nome;
                dtDetalhe.Rows.Add(drDetalhe);
                dsetBaixaTitulo.Tables.Add(dtDetalhe);

                DataTable dtPagamento = new DataTable("Pagamento");
                dtPagamento.Columns.AddRange(new DataColumn[] {
                    new DataColumn("Descricao", typeof(String)),
                    new DataColumn("Valor", typeof(Decimal)),
                });
                foreach (PagamentoNaoFiscalBusinessArgs pagamentoNaoFiscalArgs in recebimentosParaImpressao)
                {
                    drDetalhe = dtPagamento.NewRow();
                    drDetalhe[0] = pagamentoNaoFiscalArgs.MeioPagamento.Descricao;
                    drDetalhe[1] = pagamentoNaoFiscalArgs.ValorPagamento;
                    dtPagamento.Rows.Add(drDetalhe);
                }
                dsetBaixaTitulo.Tables.Add(dtPagamento);

                // If no copy labels are given, one copy with an empty ViaDestino is printed. Each
                // label prints one copy.
                if (vias == null || vias.Count == 0)
                {
                    vias = new String[] { String.Empty };
                }

                using (Report report = LoadReportCupomBaixaTitulo(dsetBaixaTitulo))
                {
                    report.SetParameterValue("TipoComprovante", EnumUtils.Description(TipoComprovante.RecebimentoTitulo).ToUpper());
                    report.SetParameterValue("LinhasEntreCupons", GetLinhasEntreCupons());
                    foreach (String via in vias)
                    {
                        report.SetParameterValue("ViaDestino", via);
                        PrintUtils.Print(report, GetPrinterName(), UnlimitedHeight);
                    }
                }
            }
        }

        private static void ImprimirCupomRecebimentoRefaturaDuplicata(PelnoDex.PDV.Domain.Entities.Cadastro.Cliente.ClienteVO cliente, PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.ContasReceber.FinanceiroContasReceberBaixaVO tituloRefaturado, Action<String> onStatus = null)
        {
            if (System.Drawing.Printing.PrinterSettings.InstalledPrinters.Count == 0) return;
            
            //Se não houver a necessidade de refaturar, não faz nada:
            if (!AppConfig.Recebimento.IsImprimirDplRefatura) return;

            Init(1000);
            // The page width limits every full-width line, and long address and amount-in-words
            // text is split to fit it.
            Int32 maxCaracteres = printEngine.PageWidth;
            String cpfNormalized = FormaterUtils.FormatString(cliente.CpfCnpj).Trim();
            // After FormatString, a 14-character value is treated as a CNPJ and any other length
            // as a CPF. The check happens before masking, because masking adds characters.
            String cpfOuCnpj = cpfNormalized.Length == 14 ? "CNPJ" : "CPF";
            cpfNormalized = FormaterUtils.FormatCpfCnpj(cpfNormalized);
            String endereco = "Endereco: " + FormaterUtils.FormatString(cliente.Endereco);
            // An empty number prints as ", S/N" so the address line still ends cleanly.
            endereco += StringUtils.IsEmpty(FormaterUtils.FormatString(cliente.Numero)) ? ", S/N" : ", No.:" + FormaterUtils.FormatString(cliente.Numero).Trim();
            String[] enderecos = Split(endereco, maxCaracteres);
            String bairro = StringUtils.IsEmpty(FormaterUtils.FormatString(cliente.Bairro)) ? String.Empty : "Bairro: " + FormaterUtils.FormatString(cliente.Bairro).Trim();
            String cep = StringUtils.IsEmpty(FormaterUtils.FormatString(cliente.Cep)) ? String.Empty : "CEP: " + FormaterUtils.FormatCep(cliente.Cep.Trim());
            String municipio = StringUtils.IsEmpty(FormaterUtils.FormatString(cliente.Municipio)) ? String.Empty : FormaterUtils.FormatString(cliente.Municipio).Trim();
            municipio += StringUtils.IsEmpty(FormaterUtils.FormatString(cliente.Uf)) ? String.Empty : " - " + FormaterUtils.FormatString(cliente.Uf).Trim();
            // Postal code and city are joined on one line. Trimming removes the extra space when
            // either one is empty, and the line is skipped when both are.
            cep += " " + municipio;
            cep = cep.Trim();
            PrintSimpleLine();
            WriteToLogicalPage("DUPLICATA", 1, maxCaracteres, TextAlignment.Center);
            PrintSimpleLine();
            WriteToLogicalPage(String.Format("Cliente: {0} - {1}", cliente.Id, cliente.NomeRazao.Trim()), 1, maxCaracteres);
            WriteToLogicalPage(cpfOuCnpj + ": " + cpfNormalized, 1, maxCaracteres);
            WriteToLogicalPage(enderecos, 1, maxCaracteres);
            if (!StringUtils.IsEmpty(bairro))
            {
                WriteToLogicalPage(bairro, 1, maxCaracteres);
            }
            if (!StringUtils.IsEmpty(cep))
            {
                WriteToLogicalPage(cep, 1, maxCaracteres);
            }
            PrintSimpleLine();
            Int32 currentLine = printEngine.NextLine;
            // The column starts and widths (1/7, 9/12, 22/12, 35/13) line up the header with the
            // value row below. Change both rows together.
            WriteToLogicalPage(PARCELA_PARAMETER_NAME, 1, currentLine, 7);
            WriteToLogicalPage("Emissao", 9, currentLine, 12);
            WriteToLogicalPage("Vencimento", 22, currentLine, 12);
            WriteToLogicalPage("Valor", 35, currentLine, 13);
            PrintSimpleLine();
            currentLine = printEngine.NextLine;
            // A re-invoiced title always prints as a single instalment, numbered "001".
            String parcela = "1".PadLeft(3, '0');
            String emissao = FormaterUtils.FormatDate(tituloRefaturado.Emissao);
            String vencimento = FormaterUtils.FormatDate(tituloRefaturado.Vencimento);
            String valor = FormaterUtils.FormatNumber(tituloRefaturado.Valor, 2, 0);
            WriteToLogicalPage(parcela, 1, currentLine, 7);
            WriteToLogicalPage(emissao, 9, currentLine, 12);
            WriteToLogicalPage(vencimento, 22, currentLine, 12);
            WriteToLogicalPage(valor, 35, currentLine, 13);
            PrintSimpleLine();
            WriteToLogicalPage("Valor: " + FormaterUtils.FormatNumber(tituloRefaturado.Valor, 2, 0), 1, maxCaracteres);
            WriteToLogicalPage(Split(NumericUtils.ToExtenso(tituloRefaturado.Valor), maxCaracteres), 1, maxCaracteres);
            PrintSimpleLine();
            WriteToLogicalPage("Reconheco(emos) a exatidao desta duplicata de", 1, maxCaracteres);
            WriteToLogicalPage("venda na importancia acima que pagarei(emos) a", 1, maxCaracteres);
            WriteToLogicalPage(AppConfig.Empresa.Razao, 1, maxCaracteres);
            WriteToLogicalPage("na praca e vencimento acima citados.", 1, maxCaracteres);
            // The blank lines leave room for the signature above the rule.
            ReplicateLine(" ", printEngine.NextLine, 7, maxCaracteres);
            PrintSimpleLine();
            WriteToLogicalPage("Assinatura", 1, maxCaracteres, TextAlignment.Center);
            onStatus?.Invoke($"{"Imprimindo cupom de Duplicata"}");
            ImprimirRelatorioGerencial(printEngine.ToList());
        }

        public static void ImprimirCupomRecebimentoTitulosBaixados(PelnoDex.PDV.Domain.Entities.Cadastro.Cliente.ClienteVO cliente, Double? operacaoId)
        {
            Boolean receberFinanceiroContasReceber = AppConfig.Recebimento.IsImprimirTitulosAbertosAposBaixa
            && ContasReceberHelper.ReceiveFinanceiroContasReceber(cliente);

            ImprimirCupomRecebimentoTitulosBaixados(cliente, operacaoId, false, receberFinanceiroContasReceber);
        }

        public static void ImprimirCupomRecebimentoTitulosBaixados(PelnoDex.PDV.Domain.Entities.Cadastro.Cliente.ClienteVO cliente, Double? operacaoId, Boolean isImprimirRefatura, Boolean isImprimirTitulosAbertos)
        {
            // A missing customer id or operation id returns without printing anything.
            if (cliente?.Id == null || operacaoId == null) return;
            if (System.Drawing.Printing.PrinterSettings.InstalledPrinters.Count == 0) return;

#if false // another version: EntityManagerContext, FinanceiroContasReceberBaixaBusiness and a customer on the settled title exist nowhere; every caller passes isImprimirRefatura false
            if (isImprimirRefatura)
            {
                using (EntityManagerContext context = new EntityManagerContext(typeof(PdvEntity)))
                {
                    using (IEntityManager em = context.CreateEntityManager())
                    {
                        PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.ContasReceber.FinanceiroContasReceberBaixaVO titulo = FinanceiroContasReceberBaixaBusiness.GetFinanceiroContasReceberBaixaById(em, operacaoId.Value);
                        // The customer with id 1 gets no refatura duplicate, and returning here
                        // also skips the receipt below. This check reads titulo.Cliente.Id before
                        // the null check on the next line.
                        if (titulo.Cliente.Id == 1) return;
                        if (titulo.Cliente == null) throw new InvalidOperationException("Não foi possível obter os dados do cliente.");
                        // The title's customer is replaced with the caller's customer, so the slip
                        // uses the customer data that was passed in.
                        titulo.Cliente = cliente;

                        ImprimirCupomRecebimentoRefaturaDuplicata(titulo.Cliente, titulo);
                    }
                }   
            }
#endif
            // Open titles are refreshed from the management system here only on the refatura path.
            // The short overload does this itself before calling in.
            if (isImprimirTitulosAbertos && isImprimirRefatura)
            {
                if(!ContasReceberHelper.ReceiveFinanceiroContasReceber(cliente))
                    throw new InvalidOperationException("Não foi possível obter os títulos em aberto no Sistema Gestor.");
            }

            Dictionary<String, Object> parameters = new Dictionary<String, Object>
            {
                { "cEmpresa", AppConfig.Empresa.Id },
                { "cOperacao", operacaoId.Value },
                { "IsImprimirTitulosAbertos", isImprimirTitulosAbertos}
            };
            // Convert.ToInt16 throws OverflowException if the configured copy count is outside the
            // Int16 range.
            Int16 qtdeViasReciboBaixa = Convert.ToInt16(AppConfig.Financeiro.QtdeViasReciboBaixaDpl);
            Boolean isPermitirVisualizacaoRecibo = AppConfig.Financeiro.IsPermitirVisualizacaoRecibo;
            LoadAndPrinReport("ReciboDPL.frx", parameters, qtdeViasReciboBaixa, isPermitirVisualizacaoRecibo);
        }
    }
}
