/*
 * Builds, numbers, renders and e-mails bank slips (boletos) for receivable installments, and
 * computes the overdue, upcoming, due-today, total, received, interest and fine sums shown for
 * them. Generation runs in a fixed order. GerarBoletosCompleto creates the operation, receipt,
 * contract and installment rows. GerarBoleto then gives each installment its document number, and
 * GerarBoletoNet turns the installment, the cedente's bank account, the company and the customer
 * into a BoletoNet slip whose barcode, digitable line and nosso número are copied back onto the
 * installment. Document numbers draw on a per-cedente counter stored in the database, so numbering
 * writes as well as reads. Return-file processing turns liquidated slips into reconciled
 * bank-account credits and return items.
 */
using BoletoNet;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Extensions;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Data.Utils;
using Veltatec.Serialization;
using FastReport;
using NReco.PdfGenerator;
using PelnoDex.Business.Arguments;
using PelnoDex.Business.Cadastros.Financeiro;
using PelnoDex.Business.Cadastros.Pessoa;
using PelnoDex.Business.Enums;
using PelnoDex.Business.Extensions;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Business.Operacoes.Financeiro;
using PelnoDex.Business.Operacoes.Financeiro.ContaBancaria;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Boleto;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Business.Preferencias.Empresa.Financeiro;
using PelnoDex.Business.Utils;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa.Views;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContaBancaria;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Boleto;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Recebimento;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Sistema.Parametros;
using PelnoDex.Domain.Entities.Sistema.Relatorio;
using PelnoDex.Domain.Enums;
using PelnoDex.Domain.Enums.Financeiro;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Mail;
using System.Web;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Operacao;
using Veltatec.Data;

namespace PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Boleto
{
    /// <summary>
    /// Holds no state except the two cached expression lists. Overloads that take an IEntityManager
    /// run inside the caller's session and transaction. Their twins without one open a session of
    /// their own, plus a transaction when they write, and dispose it.
    /// </summary>
    public static class ContaReceberBoletoBusiness
    {
        /// <summary>
        /// Caches for the two public expression-list properties further down. Each stays null until
        /// its property is first read, and the built list is then returned on every later read for
        /// the life of the process.
        /// </summary>
        private static ICollection<Expression<Func<object>>> cedenteExpressionList;
        private static ICollection<Expression<Func<object>>> boletoExpressionList;

        /// <summary>
        /// Builds the printed document number for one installment from four parts: the document
        /// type, a sequential drawn from the cedente, the installment number and the installment
        /// count. The layout depends on the three-digit bank code of the cedente's account. Codes
        /// without a case fall through to the pattern after the switch, and so do codes 275 and 356
        /// when their length test fails. Every path calls GerarSequencialCedente exactly once, so
        /// one call of this method advances the cedente's counter by at most one.
        /// </summary>
        public static string GerarNumeroDocumento(IEntityManager em, BoletoParcelaReceberVO boleto)
        {
            // Pads the bank id to three digits so it matches the string cases: id 1 gives "001",
            // id 33 gives "033", and id 748 stays "748".
            string cedenteBancariaBancoId = String.Format("{0:000}", boleto.Cedente.ContaBancaria.Banco.Id);

            // This is the value the installment carries right now, before any slip is built for
            // it. Only the 275 and 356 cases read it; GerarBoletoBancario replaces it later, once
            // the document number exists.
            string boletoNossoNumero = boleto.NossoNumero;

            // Esses bancos, por definição próprio, ao gerar o boleto, foi gerado por último o nosso numero e por ultimo
            // o número do documento(Aonde há a impressão do boleto)
            switch (cedenteBancariaBancoId)
            {
                // Banco do Brasil
                case "001":

                    // More than nine installments selects a layout that omits the document type
                    // and pads parcel and count to two digits. The sequential is passed as a
                    // string, so the numeric pattern on item 1 leaves it as returned, and only the
                    // numeric arguments are padded. With sequential "1234" and parcel 3 of 12 this
                    // gives "1234-03/12". For parcel 3 of 5, with a type that casts to 1, the
                    // layout below gives "11234-3/5".
                    if(boleto.DocumentoParcelaReceber.DocumentoContratoReceber.QuantidadeParcelas > 9)
                        return String.Format("{1:000000}-{2:00}/{3:00}", (Int32)boleto.DocumentoParcelaReceber.Tipo, GerarSequencialCedente(boleto.DocumentoParcelaReceber.DocumentoContratoReceber.Id), boleto.DocumentoParcelaReceber.Parcela, boleto.DocumentoParcelaReceber.DocumentoContratoReceber.QuantidadeParcelas);

                    return String.Format("{0:0}{1:0000000}-{2:0}/{3:0}", (Int32)boleto.DocumentoParcelaReceber.Tipo, GerarSequencialCedente(boleto.DocumentoParcelaReceber.DocumentoContratoReceber.Id), boleto.DocumentoParcelaReceber.Parcela, boleto.DocumentoParcelaReceber.DocumentoContratoReceber.QuantidadeParcelas);

                // Banco Santander
                case "033":
                    return String.Format("{0:0}{1:000000000}-{2:0}/{3:0}", (Int32)boleto.DocumentoParcelaReceber.Tipo, GerarSequencialCedente(boleto.DocumentoParcelaReceber.DocumentoContratoReceber.Id), boleto.DocumentoParcelaReceber.Parcela, boleto.DocumentoParcelaReceber.DocumentoContratoReceber.QuantidadeParcelas);

                // Banco Caixa Econômica Federal
                case "104":
                    // Carteira "CR" selects the first pattern; any other value, null included,
                    // selects the second.
                    if (boleto.Cedente.Carteira == "CR")
                        return String.Format("{0:0}{1:000000000000}-{2:0}/{3:0}", (Int32)boleto.DocumentoParcelaReceber.Tipo, GerarSequencialCedente(boleto.DocumentoParcelaReceber.DocumentoContratoReceber.Id), boleto.DocumentoParcelaReceber.Parcela, boleto.DocumentoParcelaReceber.DocumentoContratoReceber.QuantidadeParcelas);
                    else
                        return String.Format("{0:0}{1:0000000}-{2:0}/{3:0}", (Int32)boleto.DocumentoParcelaReceber.Tipo, GerarSequencialCedente(boleto.DocumentoParcelaReceber.DocumentoContratoReceber.Id), boleto.DocumentoParcelaReceber.Parcela, boleto.DocumentoParcelaReceber.DocumentoContratoReceber.QuantidadeParcelas);

                case "275":
                    // A current NossoNumero shorter than 7 characters returns here. Otherwise
                    // break hands control to the fallback return after the switch, which uses the
                    // same type-sequential-parcel/count shape.
                    if (StringUtils.Len(boletoNossoNumero) < 7 && StringUtils.Len(boletoNossoNumero) < 13)
                        return String.Format("{0:0}{1:00000000}-{2:0}/{3:0}", (Int32)boleto.DocumentoParcelaReceber.Tipo, GerarSequencialCedente(boleto.DocumentoParcelaReceber.DocumentoContratoReceber.Id), boleto.DocumentoParcelaReceber.Parcela, boleto.DocumentoParcelaReceber.DocumentoContratoReceber.QuantidadeParcelas);
                    break;

                // Banco ITAU
                case "341":
                    // Here the sequential comes from the installment's own Id, not the contract's,
                    // so without a stored counter each installment gets a different number. The
                    // text is parsed and padded to seven digits, so "458" becomes "0000458".
                    // Convert.ToInt32 throws FormatException if the sequential text is not a plain
                    // integer.
                    return String.Format("{0:0000000}", Convert.ToInt32(GerarSequencialCedente(boleto.DocumentoParcelaReceber.Id)));

                case "356":
                    if (StringUtils.Len(boletoNossoNumero) < 7 && StringUtils.Len(boletoNossoNumero) < 13)
                        return String.Format("{0:0}{1:00000000}-{2:0}/{3:0}", (Int32)boleto.DocumentoParcelaReceber.Tipo, GerarSequencialCedente(boleto.DocumentoParcelaReceber.DocumentoContratoReceber.Id), boleto.DocumentoParcelaReceber.Parcela, boleto.DocumentoParcelaReceber.DocumentoContratoReceber.QuantidadeParcelas);
                    break;

                // Banco Bradesco
                case "237":
                    // Type digit, sequential, then parcel and count padded to two digits:
                    // sequential "1234", parcel 2 of 6 and a type casting to 1 give "11234-02/06".
                    return String.Format("{0:0}{1:000000}-{2:00}/{3:00}", (Int32)boleto.DocumentoParcelaReceber.Tipo, GerarSequencialCedente(boleto.DocumentoParcelaReceber.DocumentoContratoReceber.Id), boleto.DocumentoParcelaReceber.Parcela, boleto.DocumentoParcelaReceber.DocumentoContratoReceber.QuantidadeParcelas);

                // Banco SICREDI
                case "748":
                    // Uses the installment-based sequential. The code keeps only its digits, takes
                    // the last five, parses them and pads back to five. "1234567" gives "34567"
                    // and "89" gives "00089". A sequential longer than five digits loses its
                    // leading digits.
                    return String.Format("{0:00000}", Convert.ToInt32(StringUtils.Right(StringUtils.OnlyNumericChars(GerarSequencialCedente(boleto.DocumentoParcelaReceber.Id)), 5)));

                case "756":
                    // Same seven-digit, installment-based number as the 341 case: "31" becomes
                    // "0000031".
                    return String.Format("{0:0000000}", Convert.ToInt32(GerarSequencialCedente(boleto.DocumentoParcelaReceber.Id)));
            }

            // Fallback layout for bank codes without a case. In this and the other contract-based
            // layouts, a cedente with no stored counter makes the sequential equal to the contract
            // Id. All installments of one contract then share it and differ only in the
            // "-parcel/count" suffix, for example "15001-1/3", "15001-2/3", "15001-3/3".
            return String.Format("{0:0}{1:00000000}-{2:0}/{3:0}", (Int32)boleto.DocumentoParcelaReceber.Tipo, GerarSequencialCedente(boleto.DocumentoParcelaReceber.DocumentoContratoReceber.Id), boleto.DocumentoParcelaReceber.Parcela, boleto.DocumentoParcelaReceber.DocumentoContratoReceber.QuantidadeParcelas);

            // Gerando o valor do boleto sequencial de acordo com o Cedente
            string GerarSequencialCedente(double? id)
            {
                // Rejects a missing installment or contract id before any database access.
                if (id == null)
                    throw new Exception("Parcela de Boleto inválida.");

                if (boleto.Cedente == null)
                    throw new Exception("Cedente inválido.");

                FinanceiroCedenteVO filter = new FinanceiroCedenteVO();

                // Reloads only CodigoUltimoNossoNumero by the cedente's primary key instead of
                // reading boleto.Cedente. Each call therefore starts from the value last stored
                // through em, including increments made by earlier installments of the same batch.
                FinanceiroCedenteVO cedente = EntityUtils.GetEntityByCriteria(em, filter, ExpressionList.New(() => filter.CodigoUltimoNossoNumero), DetachedCriteria.NewFromKeys(filter, boleto.Cedente.PrimaryKey));

                // A null counter means the cedente does not number sequentially. Nothing is
                // written and the caller's id is used as the sequential.
                if (cedente.CodigoUltimoNossoNumero == null)
                    return id.FormatInteger();

                // Inicio BCS, Boleto Sequencial por cedente, aonde o número do nosso numero aumenta sequencialmente,
                // por padrão para bancos que precisam de numeros de BCS.
                cedente.CodigoUltimoNossoNumero = cedente.CodigoUltimoNossoNumero + 1;
                // Saves only the counter column, leaving the cedente's other stored fields
                // untouched.
                em.Save(cedente, () => cedente.CodigoUltimoNossoNumero);

                return cedente.CodigoUltimoNossoNumero.FormatInteger();
            }
        }

        /// <summary>
        /// Generates the document number and writes just that column of the installment document.
        /// When the cedente keeps a counter, calling this again consumes another counter value and
        /// replaces the number already printed.
        /// </summary>
        public static void AtualizarNumeroDocumento(IEntityManager em, BoletoParcelaReceberVO boletoParcelaReceber)
        {
            boletoParcelaReceber.DocumentoParcelaReceber.NumeroDocumento = GerarNumeroDocumento(em, boletoParcelaReceber);
            em.Save((IManagedEntity)boletoParcelaReceber.DocumentoParcelaReceber, () => boletoParcelaReceber.DocumentoParcelaReceber.NumeroDocumento);
        }

        /// <summary>
        /// Opens a session of its own for one slip and disposes it afterwards. LoadBoleto uses this
        /// when rendering a PDF for e-mail.
        /// </summary>
        public static BoletoBancario GerarBoletoBancario(BoletoParcelaReceberVO boletoParcelaReceber)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PelnoDexEntity)))
            {
                return GerarBoletoBancario(em, boletoParcelaReceber);
            }
        }

        /// <summary>
        /// Builds the BoletoNet slip and copies its generated values onto boletoParcelaReceber in
        /// memory only, marking the emission as Propria. Nothing is saved here;
        /// AtualizarBoletoParcelaReceber is the variant that persists. The document number must
        /// already be set, because GerarBoletoNet throws on an empty one.
        /// </summary>
        public static BoletoBancario GerarBoletoBancario(IEntityManager em, BoletoParcelaReceberVO boletoParcelaReceber)
        {
            BoletoNet.Boleto boleto = GerarBoletoNet(em, boletoParcelaReceber);
            // This early copy is overwritten a few lines down by the symbol-stripped value read
            // after Valida, so the installment ends up holding that later value.
            boletoParcelaReceber.NossoNumero = boleto.NossoNumero;

            BoletoBancario boletoBancario = new BoletoBancario();
            boletoBancario.CodigoBanco = Convert.ToInt16(boleto.Banco.Codigo);
            boletoBancario.Boleto = boleto;
            // The barcode, digitable line and nosso número are read back only after Valida has run
            // on the slip.
            boletoBancario.Boleto.Valida();
            boletoBancario.MostrarComprovanteEntrega = false;
            boletoParcelaReceber.TipoEmissao = TipoEmissaoBoleto.Propria;
            //Dados do codigoBarras
            boletoParcelaReceber.CodigoBarra = boletoBancario.Boleto.CodigoBarra.Codigo;
            // LinhaDigitavel keeps only the digits of the library's line, and
            // LinhaDigitavelFormatada keeps it with its separators. NossoNumero and
            // NossoNumeroFormatado below follow the same split, stripped versus as printed.
            boletoParcelaReceber.LinhaDigitavel = StringUtils.OnlyNumericChars(boletoBancario.Boleto.CodigoBarra.LinhaDigitavel);
            boletoParcelaReceber.LinhaDigitavelFormatada = boletoBancario.Boleto.CodigoBarra.LinhaDigitavel;

            boletoParcelaReceber.NossoNumero = StringUtils.RemoveSimbols(boletoBancario.Boleto.NossoNumero);
            boletoParcelaReceber.NossoNumeroFormatado = boletoBancario.Boleto.NossoNumero;

            return boletoBancario;
        }

        /// <summary>
        /// Regenerates the slip for an existing installment and saves only the six fields that
        /// generation changes: emission type, both nosso número forms, the barcode and both
        /// digitable lines. The document number is not regenerated, so the cedente counter is not
        /// touched.
        /// </summary>
        public static void AtualizarBoletoParcelaReceber(IEntityManager em, BoletoParcelaReceberVO boletoParcelaReceber)
        {
            GerarBoletoBancario(em, boletoParcelaReceber);

            em.Save(boletoParcelaReceber
                    , () => boletoParcelaReceber.TipoEmissao
                    , () => boletoParcelaReceber.NossoNumero
                    , () => boletoParcelaReceber.NossoNumeroFormatado
                    , () => boletoParcelaReceber.CodigoBarra
                    , () => boletoParcelaReceber.LinhaDigitavel
                    , () => boletoParcelaReceber.LinhaDigitavelFormatada);
        }

        /// <summary>
        /// Numbers the installment first and saves that number, because GerarBoletoNet refuses an
        /// empty document number. For an online cedente only the emission type is set, and no
        /// barcode or nosso número is produced here. Otherwise the slip is built locally, which
        /// fills those fields in memory. The boleto row itself is not saved here;
        /// GerarBoletosCompleto saves it right after this call.
        /// </summary>
        public static void GerarBoleto(IEntityManager em, Domain.Entities.Operacao.Financeiro.ContasReceber.Boleto.BoletoParcelaReceberVO boletoParcelaReceber)
        {
            AtualizarNumeroDocumento(em, boletoParcelaReceber);

            if (CedenteBusiness.IsBoletoOnline(boletoParcelaReceber.Cedente))
            {
                boletoParcelaReceber.TipoEmissao = TipoEmissaoBoleto.Online;
            }
            else
            {
                boletoParcelaReceber.TipoEmissao = TipoEmissaoBoleto.Propria;
                GerarBoletoBancario(em, boletoParcelaReceber);
            }
        }

        /// <summary>
        /// Assembles a BoletoNet slip from the installment. It uses the cedente (company plus the
        /// cedente's bank account), the payer (customer plus the customer's default address),
        /// amounts, fine and interest rates, bank-specific checks, instruction text and document
        /// kind. It throws a plain Exception with a Portuguese message at the first missing or
        /// invalid piece, and it writes nothing to the database.
        /// </summary>
        private static BoletoNet.Boleto GerarBoletoNet(IEntityManager em, Domain.Entities.Operacao.Financeiro.ContasReceber.Boleto.BoletoParcelaReceberVO boletoParcelaReceber)
        {
            FinanceiroCedenteVO cedente = boletoParcelaReceber.Cedente;
            if (cedente == null)
                throw new Exception("O cedente padrão não foi configurado.");

            // A cedente loaded without its account is refilled as a whole. A cedente that already
            // has ContaBancaria is used as is, even if fields read below, such as NumeroConvenio,
            // Instrucao or VersaoRemessa, were not loaded with it.
            if (cedente.ContaBancaria == null)
                cedente = EntityUtils.FillEntity(cedente);

            if (String.IsNullOrEmpty(boletoParcelaReceber.DocumentoParcelaReceber.NumeroDocumento))
                throw new Exception("O número do documento não pode estar vázio.");

            EmpresaVO empresa = boletoParcelaReceber.DocumentoParcelaReceber.DocumentoContratoReceber.Empresa;
            // The company is refilled only when its legal-person chain is missing, since the
            // cedente's CNPJ and name are read from there.
            if (empresa.PessoaJuridica == null || empresa.PessoaJuridica.Pessoa == null)
                empresa = EntityUtils.FillEntity(empresa);

            String cedenteCpfCnpj = empresa.PessoaJuridica.Pessoa.CpfCnpj;
            if (String.IsNullOrEmpty(cedenteCpfCnpj))
                throw new Exception("CNPJ do cedente não carregado.");

            // The name passes through RemoveSpecials and then RemoveSimbols before it goes on the
            // slip; the payer name below gets the same treatment.
            String cedenteRazaoSocial = StringUtils.RemoveSimbols(StringUtils.RemoveSpecials(empresa.PessoaJuridica.Pessoa.NomeRazao));
            if (String.IsNullOrEmpty(cedenteCpfCnpj))
                throw new Exception("Razão Social do cedente não carregada.");

            ClienteVW cliente = boletoParcelaReceber.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente;
            if (cliente == null)
                throw new Exception("Cliente não carregado.");

            // A customer loaded without its person is refilled so that CPF/CNPJ and name can be
            // read.
            if (cliente.Pessoa == null)
                cliente = EntityUtils.FillEntity(cliente);

            String sacadoCpfCnpj = cliente.Pessoa.CpfCnpj;
            if (String.IsNullOrEmpty(sacadoCpfCnpj))
                throw new Exception("CPF/CNPJ do sacado não carregado.");

            String sacadoNome = StringUtils.RemoveSimbols(StringUtils.RemoveSpecials(cliente.Pessoa.NomeRazao));
            if (String.IsNullOrEmpty(sacadoNome))
                throw new Exception("Nome/Razão Social do sacado não carregado.");

            FinanceiroContaBancariaVO contaBancaria = cedente.ContaBancaria;
            if (contaBancaria == null)
                throw new Exception("Conta Bancária não carregada.");

            // The account is always refilled here, even when already present, so agency, account
            // number, operation and bank come from the stored record.
            contaBancaria = EntityUtils.FillEntity(contaBancaria);
            string cedenteAgencia = contaBancaria.Agencia;
            string cedenteNumeroConta = contaBancaria.NumeroConta;
            string cedenteOperacaoConta = contaBancaria.OperacaoConta;
            string cedenteNumeroConvenio = cedente.NumeroConvenio;
            string cedenteBancariaBancoId = String.Format("{0:000}", contaBancaria.Banco.Id);
            string boletoDocumento = boletoParcelaReceber.DocumentoParcelaReceber.NumeroDocumento;
            string boletoCarteira = cedente.Carteira;
            DateTime dataEmissao = boletoParcelaReceber.DocumentoParcelaReceber.DataEmissao;
            DateTime dataVencimento = boletoParcelaReceber.DocumentoParcelaReceber.DataVencimento;
            decimal valorCapital = boletoParcelaReceber.DocumentoParcelaReceber.ValorCapitalTotal;
            decimal percentualMulta = PreferenciaEmpresaFinanceiroBusiness.GetTaxaMulta(em, empresa);
            decimal percentualJuros = PreferenciaEmpresaFinanceiroBusiness.GetTaxaJurosDiaria(em, empresa, false);
            // The cedente's Instrucao text is used as a composite format string. {0} receives the
            // fine percentage and {1} the daily interest percentage, both formatted by
            // FormatDecimal, and line breaks become <br /> for the HTML slip. "Multa de {0}% após
            // o vencimento\nJuros de {1}% ao dia" becomes two HTML lines with the company's rates
            // filled in. Literal braces in the stored text must be doubled, or string.Format
            // throws FormatException.
            string instrucao = string.Format(cedente.Instrucao.FormatString().Replace("\n", "<br />"), percentualMulta.FormatDecimal(), percentualJuros.FormatDecimal());

            string cedenteDigitoAgencia = string.Empty;
            string cedenteDigitoConta = string.Empty;

            // Agency and account may be stored with a check digit after a hyphen. The digit is the
            // last character and the number is everything before the first hyphen, so "1234-5"
            // gives agency "1234" and digit "5". "1234-56" gives "1234" and "6", because only one
            // character is taken. Without a hyphen the digit stays empty and the text is used
            // unchanged.
            if (cedenteAgencia.IndexOf("-") > -1)
            {
                cedenteDigitoAgencia = StringUtils.Right(cedenteAgencia, 1);
                cedenteAgencia = StringUtils.Left(cedenteAgencia, cedenteAgencia.IndexOf("-"));
            }

            if (cedenteNumeroConta.IndexOf("-") > -1)
            {
                cedenteDigitoConta = StringUtils.Right(cedenteNumeroConta, 1);
                cedenteNumeroConta = StringUtils.Left(cedenteNumeroConta, cedenteNumeroConta.IndexOf("-"));
            }

            // Cedente here is the BoletoNet type, built from the company's CNPJ and name plus the
            // split agency and account. NumeroConvenio becomes its Codigo and must not be null,
            // because Trim is called on it.
            Cedente beneficiario = new Cedente(cedenteCpfCnpj, cedenteRazaoSocial, cedenteAgencia, cedenteDigitoAgencia, cedenteNumeroConta, cedenteDigitoConta, cedenteOperacaoConta);
            beneficiario.Codigo = cedenteNumeroConvenio.Trim();
            beneficiario.Carteira = boletoCarteira;
            beneficiario.VersaoRemessa = cedente.VersaoRemessa;
            beneficiario.VersaoLoteRemessa = cedente.VersaoLoteRemessa;

            // The library's constructor receives the document number with every non-digit removed,
            // so "11234-3/5" becomes "1123435". The full text is assigned to NumeroDocumento
            // further down.
            string documento = StringUtils.OnlyNumericChars(boletoDocumento);

            // Nosso numero sem dígito
            BoletoNet.Boleto boletoNet = new BoletoNet.Boleto(dataEmissao, dataVencimento, valorCapital, boletoCarteira, documento, beneficiario);
            boletoNet.Banco = new Banco(cedenteBancariaBancoId.ToInteger());
            boletoNet.NumeroParcela = boletoParcelaReceber.DocumentoParcelaReceber.Parcela;
            // Bank and parcel number are assigned before GerarNossoNumero is called, and the
            // generated value is captured here for the bank checks below.
            boletoNet.GerarNossoNumero();

            string nossoNumero = boletoNet.NossoNumero;

            boletoNet.DataMulta = dataVencimento;
            boletoNet.PercMulta = percentualMulta;
            boletoNet.PercJurosMora = percentualJuros;
            // The fine value is the capital times the percentage over 100, rounded to two places.
            // 150.00 at 2% gives 3.00, and 333.33 at 2% gives 6.6666, which rounds to 6.67. The
            // fine date is the due date itself.
            boletoNet.ValorMulta = MathUtils.Round(valorCapital * (percentualMulta / 100), 2);

            // Bank-specific limits, checked against the split agency and account, the convênio and
            // the generated nosso número. Codes whose case holds only break, and codes not listed
            // at all, get no extra checks.
            switch (cedenteBancariaBancoId)
            {
                case "001":
                    // Code 001 requires agency up to 4 characters, account up to 8, convênio up to
                    // 8, and a nosso número of exactly 10 or 17 characters. A length of 10 or 17
                    // passes; 11 throws.
                    if (StringUtils.Len(cedenteAgencia) > 4)
                        throw new Exception("A Agência deve conter até 4 dígitos.");
                    if (StringUtils.Len(cedenteNumeroConta) > 8)
                        throw new Exception("A Conta deve conter até 8 dígitos.");
                    if (StringUtils.Len(cedenteNumeroConvenio) > 8)
                        throw new Exception("O Código do Cedente deve conter até 8 dígitos.");
                    if (StringUtils.Len(nossoNumero) != 10 && !(StringUtils.Len(nossoNumero) == 17))
                        throw new Exception("O Nosso Número deve ter 10 ou 17 dígitos dependendo da Carteira.");
                    break;

                case "033":
                    break;

                case "070":
                    break;

                case "104":
                    break;

                case "237":
                    break;

                case "275":
                    // An if/else-if chain, so only the first failing rule is reported. Carteira
                    // must be one of the seven listed codes, the agency is limited to 4 characters
                    // and the account to 6. The 356 case below applies the same rules.
                    if (StringUtils.Len(nossoNumero) < 7 && StringUtils.Len(nossoNumero) < 13)
                        throw new Exception("O Nosso Número deve ser entre 7 e 13 caracteres.");
                    else if (boletoCarteira != "00" && boletoCarteira != "20" && boletoCarteira != "31" && boletoCarteira != "42" && boletoCarteira != "47" && boletoCarteira != "85" && boletoCarteira != "57")
                        throw new Exception("A Carteira deve ser 00,20,31,42,47,57 ou 85.");
                    else if (StringUtils.Len(cedenteAgencia) > 4)
                        throw new Exception("A Agência deve conter até 4 dígitos.");
                    else if (StringUtils.Len(cedenteNumeroConta) > 6)
                        throw new Exception("A Conta Corrente deve conter até 6 dígitos.");
                    break;

                case "291":
                    break;

                case "341":
                    break;

                case "347":
                    break;

                case "356":
                    if (StringUtils.Len(nossoNumero) < 7 && StringUtils.Len(nossoNumero) < 13)
                        throw new Exception("O Nosso Número deve ser entre 7 e 13 caracteres.");
                    else if (boletoCarteira != "00" && boletoCarteira != "20" && boletoCarteira != "31" && boletoCarteira != "42" && boletoCarteira != "47" && boletoCarteira != "85" && boletoCarteira != "57")
                        throw new Exception("A Carteira deve ser 00,20,31,42,47,57 ou 85.");
                    else if (StringUtils.Len(cedenteAgencia) > 4)
                        throw new Exception("A Agência deve conter até 4 dígitos.");
                    else if (StringUtils.Len(cedenteNumeroConta) > 6)
                        throw new Exception("A Conta Corrente deve conter até 6 dígitos.");
                    break;

                case "409":
                    break;

                case "422":
                    break;

                case "748":
                    break;
            }

            // Document and processing dates both take the installment's emission date. The slip
            // shows the full document number here, not the digits-only form given to the
            // constructor.
            boletoNet.DataDocumento = boletoParcelaReceber.DocumentoParcelaReceber.DataEmissao;
            boletoNet.DataProcessamento = boletoParcelaReceber.DocumentoParcelaReceber.DataEmissao;
            boletoNet.NumeroDocumento = boletoParcelaReceber.DocumentoParcelaReceber.NumeroDocumento;

            PessoaEnderecoVO endereco = new PessoaEnderecoVO();
            // Fetches the address flagged Padrao for the customer's person, so each customer needs
            // one default address. If several are flagged, GetFirst returns one of them.
            endereco = EntityUtils.GetFirst(em, endereco, PessoaEnderecoBusiness.EnderecoExpressionList, DetachedCriteria.New(() => endereco.Pessoa.Id == cliente.Pessoa.Id, () => endereco.Padrao == true));

            if (endereco == null)
                throw new Exception("Cliente não possui endereço padrão.");
            // Bairro, Municipio and Cep are required because the payer block below reads
            // Bairro.Nome, Municipio.Nome, Municipio.Sigla and Cep directly.
            if (endereco.Bairro == null)
                throw new Exception("Cliente não possui bairro.");
            if (endereco.Municipio == null)
                throw new Exception("Cliente não possui município.");
            if (endereco.Cep == null)
                throw new Exception("Cliente não possui CEP.");

            boletoNet.Sacado = new Sacado(sacadoCpfCnpj, sacadoNome);
            // Street and number are joined with a comma only when a number exists: "Rua A" and
            // "120" give "Rua A, 120", and an empty number leaves "Rua A".
            boletoNet.Sacado.Endereco.End = endereco.Descricao + (StringUtils.IsEmpty(endereco.Numero) ? "" : ", " + endereco.Numero);
            boletoNet.Sacado.Endereco.Complemento = endereco.Complemento;
            boletoNet.Sacado.Endereco.Bairro = endereco.Bairro.Nome;
            boletoNet.Sacado.Endereco.Cidade = endereco.Municipio.Nome;
            boletoNet.Sacado.Endereco.UF = endereco.Municipio.Sigla;
            boletoNet.Sacado.Endereco.CEP = endereco.Cep;

            PessoaEnderecoVO enderecoEmpresa = new PessoaEnderecoVO();
            // The company's default address is required whatever the bank, and it is printed only
            // in the 104 instruction, through DefaultText.
            enderecoEmpresa = EntityUtils.GetFirst(em, enderecoEmpresa, PessoaEnderecoBusiness.EnderecoExpressionList, DetachedCriteria.New(() => enderecoEmpresa.Pessoa.Id == empresa.PessoaJuridica.Pessoa.Id, () => enderecoEmpresa.Padrao == true));
            if (enderecoEmpresa == null)
                throw new Exception("Empresa não possui endereço padrão.");

            VendaVO venda = new VendaVO();
            // Looks up the sale whose operation is the installment's generating operation,
            // matching both operation id and company id. When found, its id and its own invoice
            // number, if any, form a prefix for the 104 instruction. Sale 57 with invoice 1002
            // gives "Venda: 57 Nota Fiscal: 1002 <br>". Installments that did not come from a sale
            // leave the prefix empty.
            venda = EntityUtils.GetEntityByCriteria(em, venda
                , ExpressionList.New(() => venda.Id
                    , () => venda.NotaFiscalPropria.Numero)
                , DetachedCriteria.New(() => venda.Operacao.Id == boletoParcelaReceber.DocumentoParcelaReceber.OperacaoGeradora.Id, () => venda.Operacao.Empresa.Id == boletoParcelaReceber.DocumentoParcelaReceber.OperacaoGeradora.Empresa.Id));

            string informacaoAdicional = string.Empty;
            if (venda != null)
            {
                informacaoAdicional = string.Format("Venda: {0:0} ", venda.Id);
                if (venda.NotaFiscalPropria != null)
                {
                    informacaoAdicional += string.Format("Nota Fiscal: {0} ", venda.NotaFiscalPropria.Numero);
                }
                informacaoAdicional += "<br>";
            }

            // Adds one instruction carrying the formatted text. Most cases key it by the bank
            // code; code 356 builds it with 1 instead, and codes without a case use the
            // Instrucao_Santander class keyed by their own code.
            switch (cedenteBancariaBancoId)
            {
                // Banco do Brasil
                case "001":
                    Instrucao_BancoBrasil instrucaoBB001 = new Instrucao_BancoBrasil(Convert.ToInt32(cedenteBancariaBancoId));
                    instrucaoBB001.Descricao = instrucao;
                    boletoNet.Instrucoes.Add(instrucaoBB001);
                    break;

                // Banco Santander
                case "033":
                    Instrucao_Santander instrucaoSantander033 = new Instrucao_Santander(Convert.ToInt32(cedenteBancariaBancoId));
                    instrucaoSantander033.Descricao = instrucao;
                    boletoNet.Instrucoes.Add(instrucaoSantander033);
                    break;

                case "070":
                    Instrucao instrucao070 = new Instrucao(Convert.ToInt32(cedenteBancariaBancoId));
                    instrucao070.Descricao = instrucao;
                    boletoNet.Instrucoes.Add(instrucao070);
                    break;

                // Banco Caixa Econômica Federal
                case "104":
                    Instrucao_Caixa instrucao104 = new Instrucao_Caixa(Convert.ToInt32(cedenteBancariaBancoId));
                    // For this bank the instruction starts with the sale/invoice prefix, then the
                    // company CNPJ and default address in HTML, then the configured text. The
                    // result reads, for example, "Venda: 57 <br><b>CNPJ:</b> …<br><b>Endereço:</b>
                    // …<br><br>" followed by the rates sentence.
                    instrucao104.Descricao = string.Format("{2}<b>CNPJ:</b> {0}<br><b>Endereço:</b> {1}<br><br>", cedenteCpfCnpj, enderecoEmpresa.DefaultText, informacaoAdicional) + instrucao;
                    boletoNet.Instrucoes.Add(instrucao104);
                    break;

                // Banco Bradesco
                case "237":
                    Instrucao_Bradesco instrucao237 = new Instrucao_Bradesco(Convert.ToInt32(cedenteBancariaBancoId));
                    instrucao237.Descricao = instrucao;
                    boletoNet.Instrucoes.Add(instrucao237);
                    break;

                case "275":
                    Instrucao instrucao275 = new Instrucao(Convert.ToInt32(cedenteBancariaBancoId));
                    instrucao275.Descricao = instrucao;
                    boletoNet.Instrucoes.Add(instrucao275);
                    break;

                case "291":
                    Instrucao instrucao291 = new Instrucao(Convert.ToInt32(cedenteBancariaBancoId));
                    instrucao291.Descricao = instrucao;
                    boletoNet.Instrucoes.Add(instrucao291);
                    break;

                // Banco ITAU
                case "341":
                    Instrucao_Itau instrucao341 = new Instrucao_Itau(Convert.ToInt32(cedenteBancariaBancoId));
                    instrucao341.Descricao = instrucao;
                    boletoNet.Instrucoes.Add(instrucao341);
                    break;

                // Banco Sudameris
                case "347":
                    Instrucao instrucao347 = new Instrucao(Convert.ToInt32(cedenteBancariaBancoId));
                    instrucao347.Descricao = instrucao;
                    boletoNet.Instrucoes.Add(instrucao347);
                    break;

                case "356":
                    Instrucao instrucao356 = new Instrucao(1);
                    instrucao356.Descricao = instrucao;
                    boletoNet.Instrucoes.Add(instrucao356);

                    break;

                case "409":
                    Instrucao instrucao409 = new Instrucao(Convert.ToInt32(cedenteBancariaBancoId));
                    instrucao409.Descricao = instrucao;
                    boletoNet.Instrucoes.Add(instrucao409);
                    break;

                case "422":
                    Instrucao instrucao422 = new Instrucao(Convert.ToInt32(cedenteBancariaBancoId));
                    instrucao422.Descricao = instrucao;
                    boletoNet.Instrucoes.Add(instrucao422);
                    break;

                case "748":
                    Instrucao_Sicredi instrucao748 = new Instrucao_Sicredi(Convert.ToInt32(cedenteBancariaBancoId));
                    // With protest days configured, the instruction is rebuilt with the
                    // two-argument constructor that carries those days, replacing the one keyed by
                    // the bank code. The description is set afterwards, so the text is kept either
                    // way.
                    if (cedente.DiasProtesto > 0)
                    {
                        instrucao748 = new Instrucao_Sicredi(9, cedente.DiasProtesto);
                    }
                    instrucao748.Descricao = instrucao;
                    boletoNet.Instrucoes.Add(instrucao748);
                    break;

                default:
                    Instrucao_Santander instrucao0 = new Instrucao_Santander(Convert.ToInt32(cedenteBancariaBancoId));
                    instrucao0.Descricao = instrucao;
                    boletoNet.Instrucoes.Add(instrucao0);
                    break;
            }

            // Every branch of the switch above, default included, adds one instruction, so First()
            // has an element. That instruction receives the cedente's protest days; for 748 this
            // repeats the value already given to the constructor.
            boletoNet.Instrucoes.First().QuantidadeDias = cedente.DiasProtesto;

            // Sets the document kind with the library's bank-specific classes. Code 356 assigns
            // nothing and keeps whatever the slip already has, and codes without a case use
            // EspecieDocumento_Santander with "02".
            switch (cedenteBancariaBancoId)
            {
                // Banco do Brasil
                case "001":
                    boletoNet.EspecieDocumento = new EspecieDocumento_BancoBrasil("2");
                    break;

                // Banco Santander
                case "033":
                    boletoNet.EspecieDocumento = new EspecieDocumento_Santander("17");
                    break;

                case "070":
                    boletoNet.EspecieDocumento = new EspecieDocumento(17);
                    break;

                // Banco Caixa Econômica Federal
                case "104":
                    boletoNet.EspecieDocumento = new EspecieDocumento_Caixa("17");
                    break;

                // Banco Bradesco
                case "237":
                    boletoNet.EspecieDocumento = new EspecieDocumento_Bradesco("1");
                    break;

                case "275":
                    boletoNet.EspecieDocumento = new EspecieDocumento(17);
                    break;

                case "291":
                    boletoNet.EspecieDocumento = new EspecieDocumento(17);
                    break;

                // Banco Itau
                case "341":
                    boletoNet.EspecieDocumento = new EspecieDocumento_Itau("99");
                    break;

                // Banco Sudameris
                case "347":
                    boletoNet.EspecieDocumento = new EspecieDocumento_Sudameris("17");
                    break;

                case "356":
                    break;

                case "409":
                    boletoNet.EspecieDocumento = new EspecieDocumento(17);
                    break;

                case "422":
                    boletoNet.EspecieDocumento = new EspecieDocumento(17);
                    break;

                // Banco SICREDI
                case "748":
                    boletoNet.EspecieDocumento = new EspecieDocumento_Sicredi("A");
                    break;

                default:
                    boletoNet.EspecieDocumento = new EspecieDocumento_Santander("02");
                    break;
            }

            return boletoNet;
        }

        /// <summary>
        /// Opens a session for this one query and disposes it; the same applies to the other
        /// single-argument totals below.
        /// </summary>
        public static decimal GetTotalVencidas(DetachedCriteria criteria)
        {
            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PelnoDexEntity)))
            {
                return GetTotalVencidas(entityManager, criteria);
            }
        }

        /// <summary>
        /// Sums ValorCapitalTotal of persisted, open installments that have a boleto and a due date
        /// before now, and returns 0 instead of NULL when nothing matches. The contract join
        /// matches both contract id and company id, and the boleto view join keeps only
        /// installments with a slip. Region and route are left-joined, so customers without them
        /// are not dropped, yet criteria can still filter on them.
        /// </summary>
        public static decimal GetTotalVencidas(IEntityManager entityManager, DetachedCriteria criteria)
        {
            var documento = new DocumentoContratoReceberVO();
            var documentoParcela = new DocumentoParcelaReceberVO();
            var boleto = new BoletoParcelaReceberVW();
            var documentoSituacao = new DocumentoSituacaoVO();
            var cliente = new ClienteVO();
            var clienteRegiao = new ClienteRegiaoVO();
            var clienteRota = new ClienteRotaVO();

            DBSelectQuery sqlBuilder = DBQuery
                .Select()
                    .Field(
                        DBFunction.Function(
                            Function.IsNull, 
                            DBAggregate.Aggregate(
                                AggregateFunction.Sum,
                                DBField.Field(() => documentoParcela.ValorCapitalTotal)
                            ),
                            // Validação para a soma de nulo, caso não retorne valor na consulta
                            DBConst.Decimal(0)
                        )
                    )
                    .From(documentoParcela)
                        .InnerJoin(documento.TableAttribute.Name)
                            .On(DBField.Field(() => documentoParcela.DocumentoContratoReceber.Id, documento.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcela.DocumentoContratoReceber.Id, documentoParcela.TableAttribute.Name))
                            .And(DBField.Field(() => documentoParcela.DocumentoContratoReceber.Empresa.Id, documento.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcela.DocumentoContratoReceber.Empresa.Id, documentoParcela.TableAttribute.Name))
                        .InnerJoin(boleto.TableAttribute.Name, DBField.Field(() => documentoParcela.Id), Compare.Equal, DBField.Field(() => boleto.DocumentoParcelaReceber.Id, boleto.TableAttribute.Name))
                        .InnerJoin(documentoSituacao.TableAttribute.Name, DBField.Field(() => documentoSituacao.Id), Compare.Equal, DBField.Field(() => documentoParcela.Situacao.Id, documentoParcela.TableAttribute.Name))
                           .InnerJoin(cliente.TableAttribute.Name, DBField.Field(() => documento.Cliente.Id, documento.TableAttribute.Name), Compare.Equal, DBField.Field(() => documento.Cliente.Id, cliente.TableAttribute.Name))
                        .LeftJoin(clienteRegiao.TableAttribute.Name, DBField.Field(() => cliente.Regiao.Id, cliente.TableAttribute.Name), Compare.Equal, DBField.Field(() => cliente.Regiao.Id, clienteRegiao.TableAttribute.Name))
                        .LeftJoin(clienteRota.TableAttribute.Name, DBField.Field(() => cliente.Rota.Id, cliente.TableAttribute.Name), Compare.Equal, DBField.Field(() => cliente.Rota.Id, clienteRota.TableAttribute.Name))
                        .WhereField(() => documentoParcela.DataVencimento, Compare.Less, DBConst.Date(DateTime.Now))
                    .AndWhere(() => documentoSituacao.Id, Compare.Equal, DBConst.Int32(((Int32)DocumentoSituacaoEnum.Aberto)))
                    .AndWhere(() => documentoParcela.Persisted, Compare.Equal, DBConst.Int32(1));
            
            // DBInnerJoinResolver adds whatever joins the criteria need, with the boleto view as
            // root here. The criteria text is then appended after " AND ", so it must render a
            // non-empty condition whose column names fit this query's tables.
            sqlBuilder = DBInnerJoinResolver.Resolve(sqlBuilder, entityManager.Configuration, criteria, boleto);

            string sql = sqlBuilder.ToSQLString(entityManager.DatabaseSqlBuilder(), false)
                + String.Format(" AND {0}", criteria.ToSqlString());
            
            return DataUtils.ExecuteScalar<decimal>(entityManager, sql);
        }
        
        public static int GetMediaDiasVencidos(DetachedCriteria criteria)
        {
            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PelnoDexEntity)))
            {
                // This query works on the installment view alone, with no contract, boleto,
                // situation or customer joins of its own.
                var documentoParcela = new DocumentoParcelaReceberVW();

                DBSelectQuery sqlBuilder = DBQuery
                    .Select()
                    .Avg(DBFunction.DateDiff(DBConst.Day(), DBField.Field(() => documentoParcela.DataVencimento), DBFunction.GetDate()))
                        .From(documentoParcela)
                        .WhereField(() => documentoParcela.DataVencimento, Compare.Less, DBConst.Date(DateTime.Now));

                // The view itself is the root for resolving the joins the criteria need, and the
                // criteria are appended after " AND " exactly as in the sums.
                sqlBuilder = DBInnerJoinResolver.Resolve(sqlBuilder, entityManager.Configuration, criteria, documentoParcela);

                string sql =
                    sqlBuilder.ToSQLString(entityManager.DatabaseSqlBuilder(), false)
                    + String.Format(" AND {0}", criteria.ToSqlString());

                // The first cell of the single result row is cast to Int32, or zero when it is null.
                object media = DataUtils.ExecuteSelectStatement(entityManager, sql).Rows[0][0];
                // SQL Server's AVG over the integer DATEDIFF is itself an integer and truncates:
                // installments 10 and 25 days late give 17, not 17.5. The query has no situation
                // or persisted test of its own, so those come only from criteria.
                return media is DBNull ? 0 : (Int32)media;
            }
        }

        public static decimal GetTotalAVencer(DetachedCriteria criteria)
        {
            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PelnoDexEntity)))
            {
                return GetTotalAVencer(entityManager, criteria);
            }
        }

        /// <summary>
        /// Same query as the overdue total, but the date test is reversed to due date on or after
        /// now. For the same instant, an installment matching the other filters falls in exactly
        /// one of the two sums. Here DBInnerJoinResolver is given the installment entity rather
        /// than the boleto view as its root.
        /// </summary>
        public static decimal GetTotalAVencer(IEntityManager entityManager, DetachedCriteria criteria)
        {
            var documento = new DocumentoContratoReceberVO();
            var documentoParcela = new DocumentoParcelaReceberVO();
            var boleto = new BoletoParcelaReceberVW();
            var documentoSituacao = new DocumentoSituacaoVO();
            var cliente = new ClienteVO();
            var clienteRegiao = new ClienteRegiaoVO();
            var clienteRota = new ClienteRotaVO();

            DBSelectQuery sqlBuilder = DBQuery
                .Select()
                    .Field(
                        DBFunction.Function(
                            Function.IsNull,
                            DBAggregate.Aggregate(
                                AggregateFunction.Sum,
                                DBField.Field(() => documentoParcela.ValorCapitalTotal)
                            ),
                            DBConst.Decimal(0)
                        )
                    )
                    .From(documentoParcela)
                        .InnerJoin(documento.TableAttribute.Name)
                            .On(DBField.Field(() => documentoParcela.DocumentoContratoReceber.Id, documento.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcela.DocumentoContratoReceber.Id, documentoParcela.TableAttribute.Name))
                            .And(DBField.Field(() => documentoParcela.DocumentoContratoReceber.Empresa.Id, documento.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcela.DocumentoContratoReceber.Empresa.Id, documentoParcela.TableAttribute.Name))
                        .InnerJoin(boleto.TableAttribute.Name, DBField.Field(() => documentoParcela.Id), Compare.Equal, DBField.Field(() => boleto.DocumentoParcelaReceber.Id, boleto.TableAttribute.Name))
                        .InnerJoin(documentoSituacao.TableAttribute.Name, DBField.Field(() => documentoSituacao.Id), Compare.Equal, DBField.Field(() => documentoParcela.Situacao.Id, documentoParcela.TableAttribute.Name))
                        .InnerJoin(cliente.TableAttribute.Name, DBField.Field(() => documento.Cliente.Id, documento.TableAttribute.Name), Compare.Equal, DBField.Field(() => documento.Cliente.Id, cliente.TableAttribute.Name))
                        .LeftJoin(clienteRegiao.TableAttribute.Name, DBField.Field(() => cliente.Regiao.Id, cliente.TableAttribute.Name), Compare.Equal, DBField.Field(() => cliente.Regiao.Id, clienteRegiao.TableAttribute.Name))
                        .LeftJoin(clienteRota.TableAttribute.Name, DBField.Field(() => cliente.Rota.Id, cliente.TableAttribute.Name), Compare.Equal, DBField.Field(() => cliente.Rota.Id, clienteRota.TableAttribute.Name))
                        .WhereField(() => documentoParcela.DataVencimento, Compare.GreaterEqual, DBConst.Date(DateTime.Now))
                    .AndWhere(() => documentoSituacao.Id, Compare.Equal, DBConst.Int32(((Int32)DocumentoSituacaoEnum.Aberto)))
                    .AndWhere(() => documentoParcela.Persisted, Compare.Equal, DBConst.Int32(1));
            
            sqlBuilder = DBInnerJoinResolver.Resolve(sqlBuilder, entityManager.Configuration, criteria, documentoParcela);

            string sql = sqlBuilder.ToSQLString(entityManager.DatabaseSqlBuilder(), false)
                + String.Format(" AND {0}", criteria.ToSqlString());
            
            return DataUtils.ExecuteScalar<decimal>(entityManager, sql);
        }
               
        public static decimal GetTotalVenceHoje(DetachedCriteria criteria)
        {
            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PelnoDexEntity)))
            {
                return GetTotalVenceHoje(entityManager, criteria);
            }
        }

        /// <summary>
        /// Same query, with the due date compared for equality against DBConst.Date(DateTime.Now)
        /// instead of the &lt; and &gt;= tests of the overdue and upcoming totals.
        /// </summary>
        public static decimal GetTotalVenceHoje(IEntityManager entityManager, DetachedCriteria criteria)
        {
            var documento = new DocumentoContratoReceberVO();
            var documentoParcela = new DocumentoParcelaReceberVO();
            var boleto = new BoletoParcelaReceberVW();
            var documentoSituacao = new DocumentoSituacaoVO();
            var cliente = new ClienteVO();
            var clienteRegiao = new ClienteRegiaoVO();
            var clienteRota = new ClienteRotaVO();

            DBSelectQuery sqlBuilder = DBQuery
                .Select()
                    .Field(
                        DBFunction.Function(
                            Function.IsNull,
                            DBAggregate.Aggregate(
                                AggregateFunction.Sum,
                                DBField.Field(() => documentoParcela.ValorCapitalTotal)
                            ),
                            DBConst.Decimal(0)
                        )
                    )
                    .From(documentoParcela)
                        .InnerJoin(documento.TableAttribute.Name)
                            .On(DBField.Field(() => documentoParcela.DocumentoContratoReceber.Id, documento.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcela.DocumentoContratoReceber.Id, documentoParcela.TableAttribute.Name))
                            .And(DBField.Field(() => documentoParcela.DocumentoContratoReceber.Empresa.Id, documento.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcela.DocumentoContratoReceber.Empresa.Id, documentoParcela.TableAttribute.Name))
                        .InnerJoin(boleto.TableAttribute.Name, DBField.Field(() => documentoParcela.Id), Compare.Equal, DBField.Field(() => boleto.DocumentoParcelaReceber.Id, boleto.TableAttribute.Name))
                        .InnerJoin(documentoSituacao.TableAttribute.Name, DBField.Field(() => documentoSituacao.Id), Compare.Equal, DBField.Field(() => documentoParcela.Situacao.Id, documentoParcela.TableAttribute.Name))
                        .InnerJoin(cliente.TableAttribute.Name, DBField.Field(() => documento.Cliente.Id, documento.TableAttribute.Name), Compare.Equal, DBField.Field(() => documento.Cliente.Id, cliente.TableAttribute.Name))
                        .LeftJoin(clienteRegiao.TableAttribute.Name, DBField.Field(() => cliente.Regiao.Id, cliente.TableAttribute.Name), Compare.Equal, DBField.Field(() => cliente.Regiao.Id, clienteRegiao.TableAttribute.Name))
                        .LeftJoin(clienteRota.TableAttribute.Name, DBField.Field(() => cliente.Rota.Id, cliente.TableAttribute.Name), Compare.Equal, DBField.Field(() => cliente.Rota.Id, clienteRota.TableAttribute.Name))
                        .WhereField(() => documentoParcela.DataVencimento, Compare.Equal, DBConst.Date(DateTime.Now))
                    .AndWhere(() => documentoSituacao.Id, Compare.Equal, DBConst.Int32(((Int32)DocumentoSituacaoEnum.Aberto)))
                    .AndWhere(() => documentoParcela.Persisted, Compare.Equal, DBConst.Int32(1));
            
            sqlBuilder = DBInnerJoinResolver.Resolve(sqlBuilder, entityManager.Configuration, criteria, boleto);

            string sql = sqlBuilder.ToSQLString(entityManager.DatabaseSqlBuilder(), false)
                + String.Format(" AND {0}", criteria.ToSqlString());
            
            return DataUtils.ExecuteScalar<decimal>(entityManager, sql);
        }
       
        public static decimal GetTotal(DetachedCriteria criteria)
        {
            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PelnoDexEntity)))
            {
                return GetTotal(entityManager, criteria);
            }
        }

        /// <summary>
        /// Sums the capital of every persisted installment with a boleto, whatever its situation or
        /// due date. The constant test 0 = 0 opens the WHERE clause so that both the persisted test
        /// and the appended criteria can be added with AND.
        /// </summary>
        public static decimal GetTotal(IEntityManager entityManager, DetachedCriteria criteria)
        {
            var documento = new DocumentoContratoReceberVO();
            var documentoParcela = new DocumentoParcelaReceberVO();
            var boleto = new BoletoParcelaReceberVW();
            var cliente = new ClienteVO();
            var clienteRegiao = new ClienteRegiaoVO();
            var clienteRota = new ClienteRotaVO();

            DBSelectQuery sqlBuilder = DBQuery
                .Select()
                    .Field(
                        DBFunction.Function(
                            Function.IsNull,
                            DBAggregate.Aggregate(
                                AggregateFunction.Sum,
                                DBField.Field(() => documentoParcela.ValorCapitalTotal)
                            ),
                            DBConst.Decimal(0)
                        )
                    )
                    .From(documentoParcela)
                        .InnerJoin(documento.TableAttribute.Name)
                            .On(DBField.Field(() => documentoParcela.DocumentoContratoReceber.Id, documento.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcela.DocumentoContratoReceber.Id, documentoParcela.TableAttribute.Name))
                            .And(DBField.Field(() => documentoParcela.DocumentoContratoReceber.Empresa.Id, documento.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcela.DocumentoContratoReceber.Empresa.Id, documentoParcela.TableAttribute.Name))
                        .InnerJoin(boleto.TableAttribute.Name, DBField.Field(() => documentoParcela.Id), Compare.Equal, DBField.Field(() => boleto.DocumentoParcelaReceber.Id, boleto.TableAttribute.Name))
                        .InnerJoin(cliente.TableAttribute.Name, DBField.Field(() => documento.Cliente.Id, documento.TableAttribute.Name), Compare.Equal, DBField.Field(() => documento.Cliente.Id, cliente.TableAttribute.Name))
                        .LeftJoin(clienteRegiao.TableAttribute.Name, DBField.Field(() => cliente.Regiao.Id, cliente.TableAttribute.Name), Compare.Equal, DBField.Field(() => cliente.Regiao.Id, clienteRegiao.TableAttribute.Name))
                        .LeftJoin(clienteRota.TableAttribute.Name, DBField.Field(() => cliente.Rota.Id, cliente.TableAttribute.Name), Compare.Equal, DBField.Field(() => cliente.Rota.Id, clienteRota.TableAttribute.Name))
                    .Where(DBConst.Int32(0), Compare.Equal, DBConst.Int32(0))
                        .AndWhere(() => documentoParcela.Persisted, Compare.Equal, DBConst.Int32(1));

            sqlBuilder = DBInnerJoinResolver.Resolve(sqlBuilder, entityManager.Configuration, criteria, boleto);

            string sql = sqlBuilder.ToSQLString(entityManager.DatabaseSqlBuilder(), false)
                + String.Format(" AND {0}", criteria.ToSqlString());
            
            return DataUtils.ExecuteScalar<decimal>(entityManager, sql);
        }

        public static decimal GetTotalRecebido(DetachedCriteria criteria)
        {
            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PelnoDexEntity)))
            {
                return GetTotalRecebido(entityManager, criteria);
            }
        }

        /// <summary>
        /// Same joins and filters as GetTotal, but sums ValorLiquidado, so each matching
        /// installment contributes the amount liquidated on it.
        /// </summary>
        public static decimal GetTotalRecebido(IEntityManager entityManager, DetachedCriteria criteria)
        {
            var documento = new DocumentoContratoReceberVO();
            var documentoParcela = new DocumentoParcelaReceberVO();
            var boleto = new BoletoParcelaReceberVW();
            var cliente = new ClienteVO();
            var clienteRegiao = new ClienteRegiaoVO();
            var clienteRota = new ClienteRotaVO();

            DBSelectQuery sqlBuilder = DBQuery
                .Select()
                    .Field(
                        DBFunction.Function(
                            Function.IsNull,
                            DBAggregate.Aggregate(
                                AggregateFunction.Sum,
                                DBField.Field(() => documentoParcela.ValorLiquidado)
                            ),
                            DBConst.Decimal(0)
                        )
                    )
                    .From(documentoParcela)
                        .InnerJoin(documento.TableAttribute.Name)
                            .On(DBField.Field(() => documentoParcela.DocumentoContratoReceber.Id, documento.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcela.DocumentoContratoReceber.Id, documentoParcela.TableAttribute.Name))
                            .And(DBField.Field(() => documentoParcela.DocumentoContratoReceber.Empresa.Id, documento.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcela.DocumentoContratoReceber.Empresa.Id, documentoParcela.TableAttribute.Name))
                        .InnerJoin(boleto.TableAttribute.Name, DBField.Field(() => documentoParcela.Id), Compare.Equal, DBField.Field(() => boleto.DocumentoParcelaReceber.Id, boleto.TableAttribute.Name))
                        .InnerJoin(cliente.TableAttribute.Name, DBField.Field(() => documento.Cliente.Id, documento.TableAttribute.Name), Compare.Equal, DBField.Field(() => documento.Cliente.Id, cliente.TableAttribute.Name))
                        .LeftJoin(clienteRegiao.TableAttribute.Name, DBField.Field(() => cliente.Regiao.Id, cliente.TableAttribute.Name), Compare.Equal, DBField.Field(() => cliente.Regiao.Id, clienteRegiao.TableAttribute.Name))
                        .LeftJoin(clienteRota.TableAttribute.Name, DBField.Field(() => cliente.Rota.Id, cliente.TableAttribute.Name), Compare.Equal, DBField.Field(() => cliente.Rota.Id, clienteRota.TableAttribute.Name))
                    .Where(DBConst.Int32(0), Compare.Equal, DBConst.Int32(0))
                        .AndWhere(() => documentoParcela.Persisted, Compare.Equal, DBConst.Int32(1));

            sqlBuilder = DBInnerJoinResolver.Resolve(sqlBuilder, entityManager.Configuration, criteria, boleto);

            string sql = sqlBuilder.ToSQLString(entityManager.DatabaseSqlBuilder(), false)
                + String.Format(" AND {0}", criteria.ToSqlString());
            
            return DataUtils.ExecuteScalar<decimal>(entityManager, sql);
        }
        
        public static decimal GetTotalJuros(DetachedCriteria criteria)
        {
            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PelnoDexEntity)))
            {
                return GetTotalJuros(entityManager, criteria);
            }
        }

        /// <summary>
        /// For open, persisted installments with a boleto, sums the result of the database function
        /// dbo.CalcularJuros, evaluated against the database's current date. The company parameters
        /// view is inner-joined on the installment's company, so installments of a company without
        /// a parameters row are left out. The per-customer interest view is left-joined.
        /// </summary>
        public static decimal GetTotalJuros(IEntityManager entityManager, DetachedCriteria criteria)
        {
            var empresaParametroVW = new EmpresaParametroVW();
            var clienteJurosPersonalizado = new Domain.Entities.Operacao.Cliente.ClienteJurosPersonalizadoVW();
            var documento = new DocumentoContratoReceberVO();
            var documentoParcela = new DocumentoParcelaReceberVO();
            var boleto = new BoletoParcelaReceberVW();
            var documentoSituacao = new DocumentoSituacaoVO();
            var cliente = new ClienteVO();
            var clienteRegiao = new ClienteRegiaoVO();
            var clienteRota = new ClienteRotaVO();

            // Rate per row: when the customer's personalized interest is blocked, the company's
            // daily rate; otherwise the customer's percentage, or the company's rate if the
            // customer has none. A blocked customer with 0.05 and a company rate of 0.033 uses
            // 0.033. Grace days: the customer's DiasTolerancia when above zero, else the company's
            // CarenciaJurosMulta. These raw fragments name VwOpr_ClienteJurosPersonalizado,
            // VwSys_EmpresaParametro and TbCad_Cliente directly, so those must be the names the
            // joins render.
            DBSelectQuery sqlBuilder = DBQuery
                .Select()
                    .Sum(
                        DBFunction.Function(
                            "dbo.CalcularJuros",
                            DBField.Field(() => documentoParcela.ValorCapitalTotal),
                            DBField.Field("IIF(VwOpr_ClienteJurosPersonalizado.Bloqueado = 1, VwSys_EmpresaParametro.TaxaJurosDiaria, COALESCE(VwOpr_ClienteJurosPersonalizado.Percentual, VwSys_EmpresaParametro.TaxaJurosDiaria))", false), 
                            DBField.Field(() => documentoParcela.DataVencimento),
                            DBFunction.GetDate(),
                            DBField.Field("IIF(TbCad_Cliente.DiasTolerancia > 0, TbCad_Cliente.DiasTolerancia, VwSys_EmpresaParametro.CarenciaJurosMulta)", false),
                            DBConst.Int32(false)
                        )
                    )
                    .From(documentoParcela)
                        .InnerJoin(documento.TableAttribute.Name)
                            .On(
                                DBField.Field(() => documentoParcela.DocumentoContratoReceber.Id, documento.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcela.DocumentoContratoReceber.Id, documentoParcela.TableAttribute.Name))
                            .And(DBField.Field(() => documentoParcela.DocumentoContratoReceber.Empresa.Id, documento.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcela.DocumentoContratoReceber.Empresa.Id, documentoParcela.TableAttribute.Name))
                        .InnerJoin(boleto.TableAttribute.Name, DBField.Field(() => documentoParcela.Id), Compare.Equal, DBField.Field(() => boleto.DocumentoParcelaReceber.Id, boleto.TableAttribute.Name))
                        .InnerJoin(documentoSituacao.TableAttribute.Name, DBField.Field(() => documentoSituacao.Id), Compare.Equal, DBField.Field(() => documentoParcela.Situacao.Id, documentoParcela.TableAttribute.Name))
                        .InnerJoin(empresaParametroVW.TableAttribute.Name, DBField.Field(() => empresaParametroVW.Empresa), Compare.Equal, DBField.Field(() => documentoParcela.Empresa.Id, documentoParcela.TableAttribute.Name))
                        .InnerJoin(cliente.TableAttribute.Name, DBField.Field(() => documento.Cliente.Id, documento.TableAttribute.Name), Compare.Equal, DBField.Field(() => documento.Cliente.Id, cliente.TableAttribute.Name))
                        .LeftJoin(clienteJurosPersonalizado.TableAttribute.Name, DBField.Field(()=> clienteJurosPersonalizado.Cliente.Id, clienteJurosPersonalizado.TableAttribute.Name), Compare.Equal, DBField.Field(()=> cliente.Id, cliente.TableAttribute.Name))
                        .LeftJoin(clienteRegiao.TableAttribute.Name, DBField.Field(() => cliente.Regiao.Id, cliente.TableAttribute.Name), Compare.Equal, DBField.Field(() => cliente.Regiao.Id, clienteRegiao.TableAttribute.Name))
                        .LeftJoin(clienteRota.TableAttribute.Name, DBField.Field(() => cliente.Rota.Id, cliente.TableAttribute.Name), Compare.Equal, DBField.Field(() => cliente.Rota.Id, clienteRota.TableAttribute.Name))
                    .Where(DBField.Field(() => documentoSituacao.Id), Compare.Equal, DBConst.Int32((Int32)DocumentoSituacaoEnum.Aberto))
                        .AndWhere(() => documentoParcela.Persisted, Compare.Equal, DBConst.Int32(1));

            sqlBuilder = DBInnerJoinResolver.Resolve(sqlBuilder, entityManager.Configuration, criteria, boleto);

            string sql = sqlBuilder.ToSQLString(entityManager.DatabaseSqlBuilder(), false)
                + String.Format(" AND {0}", criteria.ToSqlString());
            
            return DataUtils.ExecuteScalar<decimal>(entityManager, sql);
        }

        public static decimal GetTotalMulta(DetachedCriteria criteria)
        {
            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PelnoDexEntity)))
            {
                return GetTotalMulta(entityManager, criteria);
            }
        }

        /// <summary>
        /// For each open, persisted installment with a boleto, sums dbo.CalcularMulta over its
        /// capital. The inputs are the company's TaxaMulta from the parameters view (no
        /// per-customer rate here), the due date and the database's current date. Grace days follow
        /// the same rule as the interest total: the customer's DiasTolerancia when above zero, else
        /// the company's CarenciaJurosMulta.
        /// </summary>
        public static decimal GetTotalMulta(IEntityManager entityManager, DetachedCriteria criteria)
        {
            var empresaParametroVW = new EmpresaParametroVW();
            var documento = new DocumentoContratoReceberVO();
            var documentoParcela = new DocumentoParcelaReceberVO();
            var boleto = new BoletoParcelaReceberVW();
            var documentoSituacao = new DocumentoSituacaoVO();
            var cliente = new ClienteVO();
            var clienteRegiao = new ClienteRegiaoVO();
            var clienteRota = new ClienteRotaVO();

            DBSelectQuery sqlBuilder = DBQuery
                .Select()
                    .Sum(
                        DBFunction.Function(
                            "dbo.CalcularMulta",
                            DBField.Field(() => documentoParcela.ValorCapitalTotal),
                            DBField.Field(() => empresaParametroVW.TaxaMulta),
                            DBField.Field(() => documentoParcela.DataVencimento),
                            DBFunction.GetDate(),
                            DBField.Field("IIF(TbCad_Cliente.DiasTolerancia > 0, TbCad_Cliente.DiasTolerancia, VwSys_EmpresaParametro.CarenciaJurosMulta)", false))
                    )
                    .From(documentoParcela)
                        .InnerJoin(documento.TableAttribute.Name)
                            .On(DBField.Field(() => documentoParcela.DocumentoContratoReceber.Id, documento.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcela.DocumentoContratoReceber.Id, documentoParcela.TableAttribute.Name))
                            .And(DBField.Field(() => documentoParcela.DocumentoContratoReceber.Empresa.Id, documento.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcela.DocumentoContratoReceber.Empresa.Id, documentoParcela.TableAttribute.Name))
                        .InnerJoin(boleto.TableAttribute.Name, DBField.Field(() => documentoParcela.Id), Compare.Equal, DBField.Field(() => boleto.DocumentoParcelaReceber.Id, boleto.TableAttribute.Name))
                        .InnerJoin(documentoSituacao.TableAttribute.Name, DBField.Field(() => documentoSituacao.Id), Compare.Equal, DBField.Field(() => documentoParcela.Situacao.Id, documentoParcela.TableAttribute.Name))
                        .InnerJoin(empresaParametroVW.TableAttribute.Name, DBField.Field(() => empresaParametroVW.Empresa), Compare.Equal, DBField.Field(() => documentoParcela.Empresa.Id, documentoParcela.TableAttribute.Name))
                        .InnerJoin(cliente.TableAttribute.Name, DBField.Field(() => documento.Cliente.Id, documento.TableAttribute.Name), Compare.Equal, DBField.Field(() => documento.Cliente.Id, cliente.TableAttribute.Name))
                        .LeftJoin(clienteRegiao.TableAttribute.Name, DBField.Field(() => cliente.Regiao.Id, cliente.TableAttribute.Name), Compare.Equal, DBField.Field(() => cliente.Regiao.Id, clienteRegiao.TableAttribute.Name))
                        .LeftJoin(clienteRota.TableAttribute.Name, DBField.Field(() => cliente.Rota.Id, cliente.TableAttribute.Name), Compare.Equal, DBField.Field(() => cliente.Rota.Id, clienteRota.TableAttribute.Name))
                    .Where(DBField.Field(() => documentoSituacao.Id), Compare.Equal, DBConst.Int32((Int32)DocumentoSituacaoEnum.Aberto))
                        .AndWhere(() => documentoParcela.Persisted, Compare.Equal, DBConst.Int32(1));

            sqlBuilder = DBInnerJoinResolver.Resolve(sqlBuilder, entityManager.Configuration, criteria, boleto);

            string sql = sqlBuilder.ToSQLString(entityManager.DatabaseSqlBuilder(), false)
                + String.Format(" AND {0}", criteria.ToSqlString());
            
            return DataUtils.ExecuteScalar<decimal>(entityManager, sql);
        }

        #region CEDENTE

        /// <summary>
        /// Returns null for a null or empty key without querying. Otherwise it loads the cedente,
        /// its account and bank with the columns of CedenteExpressionList, through EntityUtils and
        /// without a caller-supplied session.
        /// </summary>
        public static FinanceiroCedenteVO CarregarCedente(string cedentePrimaryKey)
        {
            if (String.IsNullOrEmpty(cedentePrimaryKey))
                return null;

            FinanceiroCedenteVO cedente = new FinanceiroCedenteVO();
            cedente = EntityUtils.GetEntityByCriteria(cedente, CedenteExpressionList, DetachedCriteria.NewFromKeys(cedente, cedentePrimaryKey));
            return cedente;
        }

        /// <summary>
        /// Columns loaded with a cedente, including account, bank, remittance versions and API
        /// identifiers. The list is built on the first read and cached. A new placeholder cedente
        /// is created on every read, but only the first one is captured by the cached lambdas, and
        /// edits to the list take effect only in a fresh process.
        /// </summary>
        public static ICollection<Expression<Func<object>>> CedenteExpressionList
        {
            get
            {
                var cedente = new FinanceiroCedenteVO();
                if (cedenteExpressionList == null)
                {
                    cedenteExpressionList = ExpressionList.New(
                    () => cedente.Id,
                    () => cedente.NumeroConvenio,
                    () => cedente.CodigoRemessa,
                    () => cedente.CobrancaRegistrada,
                    () => cedente.CodigoRetornoMovimentoAlteracao,
                    () => cedente.CodigoRetornoMovimentoBaixa,
                    () => cedente.CodigoRetornoMovimentoInclusao,
                    () => cedente.CodigoRetornoMovimentoInclusaoComProtesto,
                    () => cedente.CodigoRetornoMovimentoLiquidacao,
                    () => cedente.DiasProtesto,
                    () => cedente.Instrucao,
                    () => cedente.Layout,
                    () => cedente.LayoutRetorno,
                    () => cedente.ContaBancaria.Id,
                    () => cedente.ContaBancaria.Descricao,
                    () => cedente.ContaBancaria.OperacaoConta,
                    () => cedente.ContaBancaria.NumeroConta,
                    () => cedente.ContaBancaria.Agencia,
                    () => cedente.ContaBancaria.Banco.Id,
                    () => cedente.ContaBancaria.Banco.Descricao,
                    () => cedente.Carteira,
                    () => cedente.VersaoRemessa,
                    () => cedente.VersaoLoteRemessa,
                    () => cedente.IdeClientBoletoApi,
                    () => cedente.IdeCarteiraBoletoApi);
                }
                return cedenteExpressionList;
            }
        }

        #endregion

        #region BOLETO

        /// <summary>
        /// Columns for loading a boleto installment with its cedente, account, bank and report id,
        /// its installment document and operation, and its contract with the customer's address and
        /// person and the company's person. It is cached the same way as CedenteExpressionList.
        /// </summary>
        public static ICollection<Expression<Func<object>>> BoletoExpressionList
        {
            get
            {
                var boletoParcela = new BoletoParcelaReceberVO();
                if (boletoExpressionList == null)
                {
                    boletoExpressionList = ExpressionList.New(
                    () => boletoParcela.NossoNumero,
                    () => boletoParcela.NossoNumeroFormatado,
                    () => boletoParcela.CodigoBarra,
                    () => boletoParcela.LinhaDigitavel,
                    () => boletoParcela.LinhaDigitavelFormatada,
                    () => boletoParcela.Instrucao,
                    () => boletoParcela.Cedente.Id,
                    () => boletoParcela.Cedente.NumeroConvenio,
                    () => boletoParcela.Cedente.CodigoRemessa,
                    () => boletoParcela.Cedente.CobrancaRegistrada,
                    () => boletoParcela.Cedente.CodigoRetornoMovimentoAlteracao,
                    () => boletoParcela.Cedente.CodigoRetornoMovimentoBaixa,
                    () => boletoParcela.Cedente.CodigoRetornoMovimentoInclusao,
                    () => boletoParcela.Cedente.CodigoRetornoMovimentoInclusaoComProtesto,
                    () => boletoParcela.Cedente.CodigoRetornoMovimentoLiquidacao,
                    () => boletoParcela.Cedente.DiasProtesto,
                    () => boletoParcela.Cedente.Instrucao,
                    () => boletoParcela.Cedente.Layout,
                    () => boletoParcela.Cedente.LayoutRetorno,
                    () => boletoParcela.Cedente.ContaBancaria.Id,
                    () => boletoParcela.Cedente.ContaBancaria.Descricao,
                    () => boletoParcela.Cedente.ContaBancaria.OperacaoConta,
                    () => boletoParcela.Cedente.ContaBancaria.NumeroConta,
                    () => boletoParcela.Cedente.ContaBancaria.Agencia,
                    () => boletoParcela.Cedente.ContaBancaria.Banco.Id,
                    () => boletoParcela.Cedente.ContaBancaria.Banco.Descricao,
                    () => boletoParcela.Cedente.Carteira,
                    () => boletoParcela.Cedente.Relatorio.Id,
                    () => boletoParcela.DocumentoParcelaReceber.Id,
                    () => boletoParcela.DocumentoParcelaReceber.DataEmissao,
                    () => boletoParcela.DocumentoParcelaReceber.DataRecebimento,
                    () => boletoParcela.DocumentoParcelaReceber.DataVencimento,
                    () => boletoParcela.DocumentoParcelaReceber.DataCancelamento,
                    () => boletoParcela.DocumentoParcelaReceber.NumeroDocumento,
                    () => boletoParcela.DocumentoParcelaReceber.Observacoes,
                    () => boletoParcela.DocumentoParcelaReceber.PercentualJurosDiario,
                    () => boletoParcela.DocumentoParcelaReceber.Referencia,
                    () => boletoParcela.DocumentoParcelaReceber.ValorCapitalTotal,
                    () => boletoParcela.DocumentoParcelaReceber.ValorLiquidado,
                    () => boletoParcela.DocumentoParcelaReceber.ValorRestante,
                    () => boletoParcela.DocumentoParcelaReceber.ValorTotalDesconto,
                    () => boletoParcela.DocumentoParcelaReceber.ValorTotalJuros,
                    () => boletoParcela.DocumentoParcelaReceber.Parcela,
                    () => boletoParcela.DocumentoParcelaReceber.OperacaoGeradora.Id,
                    () => boletoParcela.DocumentoParcelaReceber.OperacaoGeradora.Empresa.Id,
                    () => boletoParcela.DocumentoParcelaReceber.Situacao.Id,
                    () => boletoParcela.DocumentoParcelaReceber.DocumentoContratoReceber.Id,
                    () => boletoParcela.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Id,
                    () => boletoParcela.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Endereco.Descricao,
                    () => boletoParcela.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Endereco.Cep,
                    () => boletoParcela.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Endereco.Complemento,
                    () => boletoParcela.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Endereco.Numero,
                    () => boletoParcela.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Endereco.Bairro.Nome,
                    () => boletoParcela.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Endereco.Municipio,
                    () => boletoParcela.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Pessoa.Id,
                    () => boletoParcela.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Pessoa.NomeRazao,
                    () => boletoParcela.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Pessoa.ApelidoFantasia,
                    () => boletoParcela.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Pessoa.CpfCnpj,
                    () => boletoParcela.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Pessoa.RgIe,
                    () => boletoParcela.DocumentoParcelaReceber.DocumentoContratoReceber.Empresa.Id,
                    () => boletoParcela.DocumentoParcelaReceber.DocumentoContratoReceber.Empresa.PessoaJuridica.Pessoa.Id,
                    () => boletoParcela.DocumentoParcelaReceber.DocumentoContratoReceber.Empresa.PessoaJuridica.Pessoa.NomeRazao,
                    () => boletoParcela.DocumentoParcelaReceber.DocumentoContratoReceber.Empresa.PessoaJuridica.Pessoa.ApelidoFantasia,
                    () => boletoParcela.DocumentoParcelaReceber.DocumentoContratoReceber.Empresa.PessoaJuridica.Pessoa.CpfCnpj,
                    () => boletoParcela.DocumentoParcelaReceber.DocumentoContratoReceber.Empresa.PessoaJuridica.Pessoa.RgIe);
                }

                return boletoExpressionList;
            }
        }

        #endregion

        #region CHEQUE CONTRATO

        /// <summary>
        /// Runs ExcluirBoletoContrato in a transaction of its own, rolling back and rethrowing on
        /// any failure so a contract is either fully removed or left as it was.
        /// </summary>
        public static void ExcluirChequeContrato(BoletoContratoReceberVO chequeContrato)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    ExcluirBoletoContrato(em, chequeContrato);
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// For each installment boleto of the contract, deletes the boleto row, then its
        /// installment document, then that document's registering movement. After the loop it
        /// deletes the contract boleto, its contract document and the document's receipt operation.
        /// The installments come from GetBoletoContratoParcelas, whose projection brings
        /// RegistradoraMovimentacaoDocumento so it can be deleted here. The caller owns the
        /// transaction.
        /// </summary>
        public static void ExcluirBoletoContrato(IEntityManager em, BoletoContratoReceberVO boletoContrato)
        {
            IList<BoletoParcelaReceberVO> boletoParcelas = ContaReceberBoletoBusiness.GetBoletoContratoParcelas(em, boletoContrato);
            foreach (BoletoParcelaReceberVO boletoParcela in boletoParcelas)
            {
                em.Delete(boletoParcela);
                em.Delete(boletoParcela.DocumentoParcelaReceber);
                em.Delete(boletoParcela.DocumentoParcelaReceber.RegistradoraMovimentacaoDocumento);
            }
            
            em.Delete(boletoContrato);

            em.Delete(boletoContrato.DocumentoContratoReceber);
            em.Delete(boletoContrato.DocumentoContratoReceber.OperacaoRecebimento);
        }

        /// <summary>
        /// Runs PersistBoletoContrato in a transaction of its own, rolling back and rethrowing on
        /// failure.
        /// </summary>
        public static void PersistBoletoContrato(BoletoContratoReceberVO boletoContrato)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    PersistBoletoContrato(em, boletoContrato);
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Persists the contract boleto, then its contract document, then the document's receipt
        /// operation, all in the caller's session.
        /// </summary>
        public static void PersistBoletoContrato(IEntityManager em, BoletoContratoReceberVO boletoContrato)
        {
            EntityUtils.Persist(em, boletoContrato);
            EntityUtils.Persist(em, boletoContrato.DocumentoContratoReceber);
            EntityUtils.Persist(em, boletoContrato.DocumentoContratoReceber.OperacaoRecebimento);
        }

        #endregion

        /// <summary>
        /// Persists the installment boleto and then its installment document with the caller's
        /// entity manager.
        /// </summary>
        public static void PersistBoletoParcela(IEntityManager em, BoletoParcelaReceberVO boletoParcela)
        {
            EntityUtils.Persist(em, boletoParcela);
            EntityUtils.Persist(em, boletoParcela.DocumentoParcelaReceber);
        }

        #region BOLETO PARCELAS

        /// <summary>
        /// Wraps each installment document, in order, in a new unsaved boleto installment. Cedente,
        /// contract boleto and slip data are left for the caller to fill, and an empty input gives
        /// an empty list.
        /// </summary>
        public static List<BoletoParcelaReceberVO> GerarBoletoParcelas(List<DocumentoParcelaReceberVO> documentoParcelas)
        {
            List<BoletoParcelaReceberVO> boletoParcelaReceberList = new List<BoletoParcelaReceberVO>();

            foreach (DocumentoParcelaReceberVO documentoParcela in documentoParcelas)
            {
                BoletoParcelaReceberVO boletoParcelaReceber = new BoletoParcelaReceberVO();
                boletoParcelaReceber.DocumentoParcelaReceber = documentoParcela;
                boletoParcelaReceberList.Add(boletoParcelaReceber);
            }

            return boletoParcelaReceberList;
        }

        /// <summary>
        /// Loads the boleto installments of a contract, matching the contract on both id and
        /// company id. The fixed projection includes the operation, situation, registering movement
        /// and financial register that ExcluirBoletoContrato relies on. The overload below takes
        /// the projection from the caller instead.
        /// </summary>
        public static IList<BoletoParcelaReceberVO> GetBoletoContratoParcelas(IEntityManager em, BoletoContratoReceberVO recebimento)
        {
            var boletoParcelaVO = new BoletoParcelaReceberVO();
            ICollection<Expression<Func<object>>> boletoParcelaVOList = ExpressionList.New(() => boletoParcelaVO
                    , () => boletoParcelaVO.DocumentoParcelaReceber.OperacaoGeradora
                    , () => boletoParcelaVO.DocumentoParcelaReceber.ValorCapitalTotal
                    , () => boletoParcelaVO.DocumentoParcelaReceber.DataEmissao
                    , () => boletoParcelaVO.DocumentoParcelaReceber.HoraEmissao
                    , () => boletoParcelaVO.DocumentoParcelaReceber.Situacao
                    , () => boletoParcelaVO.DocumentoParcelaReceber.RegistradoraMovimentacaoDocumento
                    , () => boletoParcelaVO.DocumentoParcelaReceber.RegistroFinanceiro.Id
                    , () => boletoParcelaVO.DocumentoParcelaReceber.RegistroFinanceiro.Empresa.Id);

            DetachedCriteria criteriaBoletoParcelas = DetachedCriteria.New(() => boletoParcelaVO.DocumentoParcelaReceber.DocumentoContratoReceber.Id == recebimento.DocumentoContratoReceber.Id,
                            () => boletoParcelaVO.DocumentoParcelaReceber.DocumentoContratoReceber.Empresa.Id == recebimento.DocumentoContratoReceber.Empresa.Id);

            IList<BoletoParcelaReceberVO> boletoParcelas = em.GetAllList(boletoParcelaVO, boletoParcelaVOList, criteriaBoletoParcelas);
            return boletoParcelas;
        }

        public static IList<BoletoParcelaReceberVO> GetBoletoContratoParcelas(IEntityManager em, BoletoContratoReceberVO boletoContrato, IEnumerable<Expression<Func<object>>> expressionsList)
        {
            var boletoParcelaVO = new BoletoParcelaReceberVO();

            DetachedCriteria criteriaBoletoParcelas = DetachedCriteria.New(() => boletoParcelaVO.DocumentoParcelaReceber.DocumentoContratoReceber.Id == boletoContrato.DocumentoContratoReceber.Id,
                            () => boletoParcelaVO.DocumentoParcelaReceber.DocumentoContratoReceber.Empresa.Id == boletoContrato.DocumentoContratoReceber.Empresa.Id);

            IList<BoletoParcelaReceberVO> boletoParcelas = em.GetAllList(boletoParcelaVO, expressionsList, criteriaBoletoParcelas);
            return boletoParcelas;
        }

        #endregion

        /// <summary>
        /// Gerando um boleto para uma lista de DocumentoParcelaReceber em um contrato
        /// </summary>
        /// <param name="em"></param>
        /// <param name="boletoParcelasEventArgs"></param>
        public static void GerarBoletosCompleto(IEntityManager em, BoletoParcelasEventArgs boletoParcelasEventArgs)
        {
            // Everything in this method uses the caller's entity manager and transaction. The
            // company is refilled first because the operation, documents, interest rate and
            // financial register all read it.
            FinanceiroFormaPagamentoVO formaPagamento = boletoParcelasEventArgs.FormaPagamento;
            ClienteVW cliente = boletoParcelasEventArgs.Cliente;
            EmpresaVO empresa = EntityUtils.FillEntity(boletoParcelasEventArgs.Empresa, em);
            UsuarioVO usuario = boletoParcelasEventArgs.Usuario;
            FinanceiroCentroCustoVO centroCusto = boletoParcelasEventArgs.CentroCusto;
            string descricao = boletoParcelasEventArgs.Descricao;
            int quantidadeParcelas = boletoParcelasEventArgs.QuantidadeParcelas;
            var valor = boletoParcelasEventArgs.Valor;
            string referencia = boletoParcelasEventArgs.Referencia;
            string observacao = boletoParcelasEventArgs.Observacao;
            var operacao = boletoParcelasEventArgs.Operacao;
            var cedente = boletoParcelasEventArgs.Cedente;
            var primeiroVencimento = boletoParcelasEventArgs.PrimeiroVencimento;
            var tipoOperacaoFinanceiraOrigem = boletoParcelasEventArgs.TipoOperacaoFinanceiraOrigem;
            var persisted = boletoParcelasEventArgs.Persisted;

            // An operation that is missing or not loaded is replaced by a new one for this company
            // and user, given the event's description and saved at once so the rows below can
            // refer to it.
            if (operacao == null || !operacao.IsLoaded)
            {
                operacao = OperacaoBusiness.GerarOperacao(empresa, usuario, true);
                operacao.Descricao = descricao;
                em.Save(operacao);
            }

            BoletoReceberOperacaoInclusaoVO operacaoInclusao = new BoletoReceberOperacaoInclusaoVO();

            // Keeps one inclusion record per operation. An existing record for this operation and
            // company is reused; otherwise a new one is created with the event's Persisted flag.
            operacaoInclusao = EntityUtils.GetEntityByCriteria(em, operacaoInclusao, DetachedCriteria.New(() => operacaoInclusao.Operacao.Id == operacao.Id, () => operacaoInclusao.Operacao.Empresa.Id == operacao.Empresa.Id));
            if (operacaoInclusao == null)
            {
                operacaoInclusao = new BoletoReceberOperacaoInclusaoVO();
                operacaoInclusao.Operacao = operacao;
                operacaoInclusao.Persisted = persisted;
                em.Save(operacaoInclusao);
            }

            // The receipt operation ties the operation, payment form, total value and origin type
            // together, tagged as a boleto inclusion. It also records the installment count and
            // the payment form's days between installments.
            OperacaoRecebimentoVO operacaoRecebimento = OperacaoRecebimentoBusiness.GerarOperacaoRecebimento(operacao, formaPagamento, valor, tipoOperacaoFinanceiraOrigem, TipoOperacaoFinanceiraEnum.InclusaoBoletoReceber);
            operacaoRecebimento.QuantidadeParcelas = quantidadeParcelas;
            operacaoRecebimento.DiasEntreParcelas = formaPagamento.DiasEntreParcelas;
            operacaoRecebimento.Persisted = persisted;
            em.Save(operacaoRecebimento);

            DocumentoSituacaoVO documentoSituacao = DocumentoSituacaoBusiness.GetDocumentoSituacao(DocumentoSituacaoEnum.Aberto);
            // Builds the installment documents from value, count, reference, observation and first
            // due date, then wraps each in an unsaved boleto installment.
            List<DocumentoParcelaReceberVO> documentoParcelas = ContaReceberDocumentoParcelaBusiness.GerarDocumentoParcelas(empresa, formaPagamento, valor, referencia, observacao, quantidadeParcelas, primeiroVencimento, null, null, null);
            List<BoletoParcelaReceberVO> boletoParcelaReceberList = GerarBoletoParcelas(documentoParcelas);

            DocumentoContratoReceberVO documentoContratoReceber = ContaReceberDocumentoParcelaBusiness.GerarDocumento(documentoParcelas, operacaoRecebimento, empresa, cliente);
            documentoContratoReceber.Referencia = referencia;
            documentoContratoReceber.Observacao = observacao;
            documentoContratoReceber.Situacao = documentoSituacao;
            documentoContratoReceber.Persisted = persisted;
            // The contract is saved before the loop because numbering inside GerarBoleto reads its
            // Id and QuantidadeParcelas, and every installment links to it.
            em.Save(documentoContratoReceber);

            BoletoContratoReceberVO boletoContratoReceber = new BoletoContratoReceberVO();
            boletoContratoReceber.DocumentoContratoReceber = documentoContratoReceber;
            boletoContratoReceber.Persisted = persisted;
            em.Save(boletoContratoReceber);

            foreach (BoletoParcelaReceberVO boletoParcelaReceber in boletoParcelaReceberList)
            {
                boletoParcelaReceber.Cedente = cedente;
                boletoParcelaReceber.DocumentoParcelaReceber.OperacaoRecebimento = operacaoRecebimento;
                boletoParcelaReceber.DocumentoParcelaReceber.OperacaoGeradora = operacaoRecebimento.Operacao;
                boletoParcelaReceber.DocumentoParcelaReceber.CentroCusto = centroCusto;
                boletoParcelaReceber.DocumentoParcelaReceber.DocumentoContratoReceber = documentoContratoReceber;
                boletoParcelaReceber.DocumentoParcelaReceber.Tipo = DocumentoTipoEnum.Boleto;
                // Stores the company's daily interest rate on each installment; the same value is
                // fetched again for every installment.
                boletoParcelaReceber.DocumentoParcelaReceber.PercentualJurosDiario = PreferenciaEmpresaFinanceiroBusiness.GetTaxaJurosDiaria(em, empresa, false);
                boletoParcelaReceber.DocumentoParcelaReceber.Persisted = persisted;
                FinanceiroBusiness.AtribuirRegistroFinanceiro(em, empresa, boletoParcelaReceber.DocumentoParcelaReceber);
                // Each installment document is saved before GerarBoleto, which writes its
                // NumeroDocumento column and builds the slip from it. The boleto row is saved
                // last, after GerarBoleto has set the emission type and, for local emission, the
                // barcode and nosso número.
                em.Save(boletoParcelaReceber.DocumentoParcelaReceber);
                
                boletoParcelaReceber.BoletoContratoReceber = boletoContratoReceber;
                boletoParcelaReceber.Persisted = persisted;
                GerarBoleto(em, boletoParcelaReceber);
                em.Save(boletoParcelaReceber);
            }
        }
                
        #region ENVIO POR EMAIL

        /// <summary>
        /// Adiciona os boletos referente na impressão na lista em um email a ser enviado
        /// </summary>
        /// <param name="serverPath"></param>
        /// <param name="boletoParcelaReceberList"></param>
        /// <param name="mailMessage"></param>
        public static void AnexarEmailsBoleto(string serverPath, List<BoletoParcelaReceberVW> boletoParcelaReceberList, MailMessage mailMessage)
        {
            // For each boleto, LoadBoleto both appends a paragraph to the message body and returns
            // the PDF. The PDF is attached as "boleto_" plus the installment id, so installment
            // 812 gives "boleto_812.pdf". The body grows by one paragraph per boleto, in list
            // order.
            foreach (BoletoParcelaReceberVW boletoParcelaReceber in boletoParcelaReceberList)
            {
                MemoryStream ms = LoadBoleto(serverPath, boletoParcelaReceber.PrimaryKey, mailMessage);
                EmailUtils.AddAttachment(mailMessage, "boleto_" + boletoParcelaReceber.DocumentoParcelaReceber.Id.ToString() + ".pdf", ms, "application/pdf");
            }
        }

        /// <summary>
        /// Gera os PDF do boletos
        /// </summary>
        /// <param name="serverPath"></param>
        /// <param name="boletoParcelaReceberPrimaryKey"></param>
        /// <param name="mailMessage"></param>
        /// <returns></returns>
        private static MemoryStream LoadBoleto(string serverPath, string boletoParcelaReceberPrimaryKey, MailMessage mailMessage)
        {
            // Loads the boleto with its installment, cedente, account, report id and both parties,
            // and adds its line to the e-mail body. If the cedente has a report whose definition
            // exists, the PDF comes from that report, parameterized by installment id and company
            // id. Otherwise, or when the definition is missing, the slip is regenerated with
            // BoletoNet and its HTML converted to PDF.
            BoletoParcelaReceberVO boleto = new BoletoParcelaReceberVO();
            boleto = EntityUtils.GetEntityByCriteria(boleto, ExpressionList.New(() => boleto
                                , () => boleto.DocumentoParcelaReceber
                                , () => boleto.DocumentoParcelaReceber.DocumentoContratoReceber.Empresa.PessoaJuridica.Pessoa
                                , () => boleto.Cedente
                                , () => boleto.Cedente.ContaBancaria
                                , () => boleto.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Pessoa
                                , () => boleto.Cedente.Relatorio.Id), DetachedCriteria.NewFromKeys(boleto, boletoParcelaReceberPrimaryKey));

            MontaCorpoEmail(boleto, mailMessage);            

            if (boleto.Cedente.Relatorio != null)
            {
                RelatorioVO reportDefinitionReport = new RelatorioVO();
                reportDefinitionReport = EntityUtils.GetEntityByCriteria(reportDefinitionReport, ExpressionList.New(() => reportDefinitionReport.Id, () => reportDefinitionReport.Descricao, () => reportDefinitionReport.Path), DetachedCriteria.New(() => reportDefinitionReport.Id == boleto.Cedente.Relatorio.Id));

                if (reportDefinitionReport != null)
                {
                    var boletoVW = new BoletoParcelaReceberVW();
                    boletoVW = EntityUtils.GetEntityByCriteria(boletoVW, ExpressionList.New(() => boletoVW.DocumentoParcelaReceber.Id, () => boletoVW.DocumentoParcelaReceber.DocumentoContratoReceber.Empresa.Id)
                                    , DetachedCriteria.NewFromKeys(boletoVW, boletoParcelaReceberPrimaryKey));
                    // The report file is resolved under serverPath + "/Rpt". The two parameter
                    // names set below must match those defined in the report.
                    Report report = ReportBusinessUtils.LoadReport(serverPath + "/Rpt", reportDefinitionReport, false, null, null);
                    report.SetParameterValue("cDocumentoParcelaReceber", boletoVW.DocumentoParcelaReceber.Id);
                    report.SetParameterValue("cEmpresa", boletoVW.DocumentoParcelaReceber.DocumentoContratoReceber.Empresa.Id);

                    return ReportBusinessUtils.ReportToPDFStream(report);
                }
            }

            // Regenerates the slip in memory through a session of its own. The refreshed barcode
            // and nosso número on this loaded copy are not saved.
            BoletoBancario boletoBancario = GerarBoletoBancario(boleto);
            return new MemoryStream(BoletoHtmlToPdfConverter(boletoBancario.MontaHtml()));
        }

        /// <summary>
        /// Monta o email de envio do(s) boleto(s) para o cliente
        /// </summary>
        /// <param name="boletoParcelaReceber"></param>
        /// <param name="email"></param>
        /// <returns></returns>
        public static MailMessage GetBoletoMailMessageUc(BoletoParcelaReceberVO boletoParcelaReceber, string email = null)
        {
            // Builds the message with the customer as addressee and the company's names for the
            // text. The recipient is the given address, else the customer's stored e-mail. With
            // neither, hasDestinatario is false and the list passed on holds a single null. The
            // subject is fixed, and the body greets the customer by name and cites the company's
            // trade name.
            var pessoaVW = new PessoaVW();
            PessoaVW pessoa =
                PessoaBusiness.GetPessoaVW(boletoParcelaReceber.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Pessoa, null);
            pessoa = EntityUtils.FillEntity(pessoa,
                ExpressionList.New(() => pessoaVW.Email, () => pessoaVW.NomeRazao));

            EmpresaVO empresaVO = new EmpresaVO();
            EmpresaVO empresa = boletoParcelaReceber.DocumentoParcelaReceber.DocumentoContratoReceber.Empresa;
            empresa = EntityUtils.FillEntity(empresa, ExpressionList.New(() => empresaVO.PessoaJuridica.Pessoa.NomeRazao, () => empresaVO.PessoaJuridica.Pessoa.ApelidoFantasia));

            bool hasDestinatario = true;
            if (email == null)
            {
                if (pessoa != null && pessoa.Email != null)
                    email = pessoa.Email.Email;
            }

            if (email == null)
            {
                hasDestinatario = false;
            }

            return EmailUtils.CreateEmailDestinatario(empresa, pessoa, String.Format("Boletos para pagamento"), String.Format("Prezado, {0}<br /> Em anexo boleto(s) para pagamento referente à empresa {1}<br />", pessoa.NomeRazao, empresa.PessoaJuridica.Pessoa.ApelidoFantasia), new List<String> { email }, hasDestinatario);
        }

        /// <summary>
        /// converte a renderização do boleto em PDF
        /// </summary>
        /// <param name="html"></param>
        /// <returns></returns>
        public static byte[] BoletoHtmlToPdfConverter(String html)
        {
            // Converts with NReco.PdfGenerator using UTF-8 input and the tool files in a folder
            // named NReco.PdfGenerator under the application's base directory.
            HtmlToPdfConverter converter = new HtmlToPdfConverter();
            converter.CustomWkHtmlArgs = "--encoding UTF-8";
            converter.PdfToolPath = AppDomain.CurrentDomain.BaseDirectory + "NReco.PdfGenerator";

            return converter.GeneratePdf(html);
        }

        /// <summary>
        /// Monta o corpo do email com as informações do boleto
        /// </summary>
        /// <param name="boleto"></param>
        /// <param name="mailMessage"></param>
        private static void MontaCorpoEmail(BoletoParcelaReceberVO boleto, MailMessage mailMessage)
        {
            // Appends rather than replaces, so one message can list several boletos. Each adds the
            // formatted digitable line, the value through the decimal's default ToString (current
            // culture), the due date through FormatDate, and a dashed separator.
            mailMessage.Body += String.Format("<p>{0}</p> <p>Valor: R$ {1} - Vencimento : {2}</p> <p>----------------------------------------------</p>", boleto.LinhaDigitavelFormatada,
                boleto.DocumentoParcelaReceber.ValorCapitalTotal, boleto.DocumentoParcelaReceber.DataVencimento.FormatDate());
        }
        #endregion

        #region REMESSA E RETORNO

        /// <summary>
        /// Gravar a movimentação bancária de um retorno de boleto
        /// </summary>
        /// <param name="recebimento"></param>
        /// <param name="retorno"></param>
        /// <param name="boletosParaLiquidacao"></param>
        /// <param name="persisted"></param>
        public static void GravarMovimentacaoBancariaViaRetorno(DocumentoRecebimentoVO recebimento, BoletoRetornoVO retorno, Dictionary<string, BoletoRetornoRecebimentoArgs> boletosParaLiquidacao, bool persisted = false)
        {
            // Runs the whole return processing in one transaction, so a failure on any boleto
            // rolls back the movements and items already written for the others.
            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PelnoDexEntity)))
            {
                try
                {
                    entityManager.BeginTransaction();
                    GravarMovimentacaoBancariaViaRetorno(entityManager, recebimento, retorno, boletosParaLiquidacao, persisted);
                    entityManager.CommitTransaction();
                }
                catch
                {
                    entityManager.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Gravada a movimentação bancaria de um retorno de boleto
        /// </summary>
        /// <param name="em"></param>
        /// <param name="recebimento"></param>
        /// <param name="retorno"></param>
        /// <param name="boletosParaLiquidacao"></param>
        public static void GravarMovimentacaoBancariaViaRetorno(IEntityManager em, DocumentoRecebimentoVO recebimento, BoletoRetornoVO retorno, Dictionary<string, BoletoRetornoRecebimentoArgs> boletosParaLiquidacao, bool persisted = false)
        {
            // Only the dictionary values are used; the keys play no part here. Each entry produces
            // one bank-account credit and one return item, in the dictionary's enumeration order.
            foreach (KeyValuePair<string, BoletoRetornoRecebimentoArgs> it in boletosParaLiquidacao)
            {
                BoletoRetornoRecebimentoArgs boletoIterator = it.Value;

                BoletoParcelaReceberVO boleto = new BoletoParcelaReceberVO();
                // Refills the boleto with just the fields the movement and item need: nosso
                // número, account, customer id and name, liquidated value, document number and
                // cost center.
                boleto = EntityUtils.FillEntity(boletoIterator.Boleto, em, () => boleto.NossoNumero
                                                                 , () => boleto.Cedente.ContaBancaria.Id
                                                                 , () => boleto.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Id
                                                                 , () => boleto.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Pessoa.Id
                                                                 , () => boleto.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Pessoa.NomeRazao
                                                                 , () => boleto.DocumentoParcelaReceber.ValorLiquidado
                                                                 , () => boleto.DocumentoParcelaReceber.NumeroDocumento
                                                                 , () => boleto.DocumentoParcelaReceber.CentroCusto.Id
                                                                 );

                ContaBancariaMovimentacaoEspecieVO contaBancariaMovimentacaoEspecieVO = new ContaBancariaMovimentacaoEspecieVO();
                contaBancariaMovimentacaoEspecieVO.CentroCusto = boleto.DocumentoParcelaReceber.CentroCusto;
                contaBancariaMovimentacaoEspecieVO.ContaBancaria = boleto.Cedente.ContaBancaria;

                ClienteVO cliente = boleto.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente;
                contaBancariaMovimentacaoEspecieVO.Pessoa = cliente.Pessoa;
                // The credit is the installment's stored ValorLiquidado, not the value carried by
                // the return entry; that value goes on the return item instead.
                contaBancariaMovimentacaoEspecieVO.Credito = boleto.DocumentoParcelaReceber.ValorLiquidado;
                contaBancariaMovimentacaoEspecieVO.Debito = 0M;
                // Date, time and reconciliation time are the moment of processing, and the
                // movement is marked reconciled. DataExtrato keeps the date given with the return
                // entry.
                contaBancariaMovimentacaoEspecieVO.Data = DateTime.Now.Date;
                contaBancariaMovimentacaoEspecieVO.Hora = DateTime.Now.TimeOfDay;
                contaBancariaMovimentacaoEspecieVO.IsConciliado = true;
                contaBancariaMovimentacaoEspecieVO.DataConciliado = DateTime.Now;
                contaBancariaMovimentacaoEspecieVO.DataExtrato = boletoIterator.DataExtrato;
                contaBancariaMovimentacaoEspecieVO.NumeroDocumento = boleto.DocumentoParcelaReceber.NumeroDocumento;
                // The observation puts the nosso número in the first brackets, then the customer
                // id, the customer name and the return id. Nosso número 123, customer 45 and
                // return 9 give "Recebimento de boletos[123] - [45]<name> - via retorno[9]", with
                // both ids passed through FormatInteger.
                contaBancariaMovimentacaoEspecieVO.Observacao = String.Format("Recebimento de boletos[{3}] - [{0}]{1} - via retorno[{2}]",
                            cliente.Id.FormatInteger(),
                            cliente.Pessoa.NomeRazao,
                            retorno.Id.FormatInteger(),
                            boleto.NossoNumero
                        );

                contaBancariaMovimentacaoEspecieVO.Operacao = recebimento.Operacao;
                contaBancariaMovimentacaoEspecieVO.Persisted = persisted;

                // Assigns the financial register of the receipt operation's company before the
                // movement is saved.
                FinanceiroBusiness.AtribuirRegistroFinanceiro(em, recebimento.Operacao.Empresa, contaBancariaMovimentacaoEspecieVO);
                em.Save(contaBancariaMovimentacaoEspecieVO);

                GravarBoletoRetornoItem(em, recebimento, retorno, boletoIterator, boleto);
            }
        }

        /// <summary>
        /// Grava um item do retorno de boleto
        /// </summary>
        /// <param name="em"></param>
        /// <param name="recebimento"></param>
        /// <param name="retorno"></param>
        /// <param name="boletoIterator"></param>
        /// <param name="boleto"></param>
        /// <param name="nossoNumero"></param>
        public static void GravarBoletoRetornoItem(IEntityManager em, DocumentoRecebimentoVO recebimento, BoletoRetornoVO retorno, BoletoRetornoRecebimentoArgs boletoIterator, BoletoParcelaReceberVO boleto, string nossoNumero = null)
        {
            // Records one return line linked to the boleto, the return and the receipt, with the
            // occurrence code, description, type and date and the capital value from the return
            // entry. An explicit nossoNumero wins; otherwise the boleto's is used. Since boleto
            // may be null here, with neither present the item keeps a null nosso número.
            BoletoRetornoItemVO boletoRetornoItem = new BoletoRetornoItemVO();
            boletoRetornoItem.BoletoParcelaReceber = boleto;
            boletoRetornoItem.CodigoOcorrencia = boletoIterator.CodigoOcorrencia;
            boletoRetornoItem.DescricaoOcorrencia = boletoIterator.DescricaoOcorrencia;
            boletoRetornoItem.NossoNumero = nossoNumero ?? boleto?.NossoNumero;
            boletoRetornoItem.Retorno = retorno;
            boletoRetornoItem.DocumentoRecebimento = recebimento;
            boletoRetornoItem.Valor = boletoIterator.ValorCapital;
            boletoRetornoItem.TipoOcorrencia = boletoIterator.TipoOcorrencia;
            boletoRetornoItem.DataOcorrencia = boletoIterator.DataOcorrencia;

            em.Save(boletoRetornoItem);
        }
        #endregion
    }
}
