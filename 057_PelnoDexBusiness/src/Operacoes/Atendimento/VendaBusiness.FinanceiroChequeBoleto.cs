/*
 * Turns a sale's payment entry into receivable financial records for four payment kinds: cheque,
 * boleto, credit and vale. Each method first rejects a null cost center. It then creates an
 * OperacaoRecebimentoVO through OperacaoRecebimentoBusiness, stores it in
 * args.OperacaoRecebimento, and saves a cash-register movement document, all through the given
 * IEntityManager. Cheque and boleto then save a contract document and, for each row of
 * AtendimentoFaturamentoParcelaList, an installment plus a cheque or boleto detail row. Credit and
 * vale instead insert a credit movement linked to the receipt operation and the register document.
 * Records are saved in order because each one is referenced by the ones saved after it.
 */
using System;
using System.Linq;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.Business.Arguments;
using PelnoDex.Business.Operacoes.Financeiro;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Boleto;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Cheque;
using PelnoDex.Business.Operacoes.Financeiro.Credito;
using PelnoDex.Business.Operacoes.Financeiro.Registradora;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Business.Preferencias.Empresa.Financeiro;
using PelnoDex.Domain.Entities.Cadastro;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Boleto;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Cheque;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Credito;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Vale;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber;




namespace PelnoDex.Business.Operacoes.Atendimento
{
   public static partial class VendaBusiness
    {



      /// <summary>
      /// Needs a non-empty AtendimentoFaturamentoParcelaList, because the contract reads its last
      /// row. The parcel rows supply the due dates, values and cheque numbers, and the payment
      /// entry supplies the bank details shared by every cheque.
      /// </summary>
      public static void GerarFinanceiroCheque(IEntityManager em, AtendimentoFaturamentoArgs args)
      {
         // Used as the contract's Observacao and, with " Parcela n" appended, as each
         // installment's Observacoes.
         string msg = string.Format("Venda no Cheque No.: {0}", args.Venda.Id);

         //FINANCEIRO CENTRO CUSTO
         FinanceiroCentroCustoVO financeiroCentroCusto = args.CentroCusto;
         // Checked before anything is saved, so a missing cost center fails with no partial
         // records written.
         if (args.CentroCusto == null)
         {
            throw new Exception("Centro de custo inválido para esta forma de pagamento.");
         }

         // The parcel count starts from the entry's QtdParcelas. When the payment form has
         // UsaMaxParcelas, the count is replaced by the real number of rows and the form's
         // DiasEntreParcelas is copied. For example, QtdParcelas 3 with 4 rows gives 4.
         OperacaoRecebimentoVO opRecebVO = OperacaoRecebimentoBusiness.GerarOperacaoRecebimento(args.Venda.Operacao, args.AtendimentoFaturamento.FormaPagamento, args.AtendimentoFaturamento.ValorPago, args.TipoOrigem, TipoOperacaoFinanceiraEnum.InclusaoChequeReceber, 0, 0);
         opRecebVO.QuantidadeParcelas = args.AtendimentoFaturamento.QtdParcelas;
         opRecebVO.Persisted = true;
         if (args.AtendimentoFaturamento.FormaPagamento.UsaMaxParcelas)
         {
            opRecebVO.QuantidadeParcelas = args.AtendimentoFaturamentoParcelaList.Count;
            opRecebVO.DiasEntreParcelas = args.AtendimentoFaturamento.FormaPagamento.DiasEntreParcelas;
         }
         em.Save(opRecebVO);

         // Stored in args before the register document is generated, since that call receives the
         // same args object.
         args.OperacaoRecebimento = opRecebVO;
         // The document code is "VE" plus the sale id, so id 125 gives "VE125". The description
         // reads like "Venda [125] Cheque R$150.00", with the decimal separator taken from the
         // current culture.
         RegistradoraMovimentacaoDocumentoVO registradoraMovimentacaoDocumento = RegistradoraBusiness.GerarRegistradoraMovimentacaoDocumento(args, String.Format("VE{0:0}", args.Venda.Id), String.Format("Venda [{0}] Cheque R${1:0.00}", args.Venda.Id, args.AtendimentoFaturamento.ValorPago), FaturamentoTipoEnum.Cheque);
         em.Save(registradoraMovimentacaoDocumento);

         ChequeReceberOperacaoInclusaoVO inclusaoChequeElretec = new ChequeReceberOperacaoInclusaoVO();
         // Looks for an existing cheque inclusion record for this operation and company. A new one
         // is created and saved only when none is found, so repeated calls for the same operation
         // reuse one record.
         inclusaoChequeElretec = em.GetEntityByCriteria(inclusaoChequeElretec,
            EntityUtils.GetCriteria(() => inclusaoChequeElretec.Operacao.Id == args.Venda.Operacao.Id,
                                         () => inclusaoChequeElretec.Operacao.Empresa.Id == args.Venda.Operacao.Empresa.Id));

         if (inclusaoChequeElretec == null)
         {
            inclusaoChequeElretec = new ChequeReceberOperacaoInclusaoVO();
            inclusaoChequeElretec.Operacao = args.Venda.Operacao;
            inclusaoChequeElretec.Persisted = true;
            em.Save(inclusaoChequeElretec);
         }

         // A situation with id 1 is built by id instead of queried and marked loaded. This single
         // instance is shared by the contract and every installment below.
         DocumentoSituacaoVO situacaoPendente = new DocumentoSituacaoVO();
         situacaoPendente.SetEntityId(1);
         situacaoPendente.MakeLoaded();

         DocumentoContratoReceberVO doctoContrato = new DocumentoContratoReceberVO();
         doctoContrato.OperacaoRecebimento = opRecebVO;
         doctoContrato.Cliente = args.Cliente;
         doctoContrato.DataEmissao = DateTime.Now;
         doctoContrato.HoraEmissao = DateTime.Now.TimeOfDay;
         // The contract's due date and time come from the last row, so the list is expected to be
         // in due order. An empty list throws here, because Last() fails on an empty sequence.
         doctoContrato.DataVencimento = args.AtendimentoFaturamentoParcelaList.Last().Vencimento;
         doctoContrato.HoraVencimento = args.AtendimentoFaturamentoParcelaList.Last().Vencimento.TimeOfDay;
         doctoContrato.Empresa = args.Empresa;
         doctoContrato.QuantidadeParcelas = args.AtendimentoFaturamentoParcelaList.Count;
         doctoContrato.ValorTotal = args.AtendimentoFaturamento.ValorPago;
         // An even split that ignores each row's own Valor: 300.00 paid over 3 rows gives 100.00
         // per parcel.
         doctoContrato.ValorPorParcela = doctoContrato.ValorTotal / doctoContrato.QuantidadeParcelas;
         doctoContrato.Observacao = msg;
         doctoContrato.Situacao = situacaoPendente;
         doctoContrato.Persisted = true;
         em.Save(doctoContrato);

         ChequeContratoReceberVO chequeContratoReceber = new ChequeContratoReceberVO();
         chequeContratoReceber.DocumentoContratoReceber = doctoContrato;
         chequeContratoReceber.Persisted = true;
         em.Save(chequeContratoReceber);

         foreach (AtendimentoFaturamentoParcelaVO af in args.AtendimentoFaturamentoParcelaList)
         {
            DateTime emissao = af.Emissao;
            DateTime vencimento = af.Vencimento;
            // The row's span from Emissao to Vencimento is kept, but it is re-based on today in
            // DataVencimento below.
            double qtdDias = DateTimeUtils.GetDaysBetween(emissao, vencimento);

            DocumentoParcelaReceberVO parcelaReceber = new DocumentoParcelaReceberVO();

            parcelaReceber.Situacao = situacaoPendente;
            parcelaReceber.DataEmissao = DateTime.Now.Date;

            parcelaReceber.HoraEmissao = DateTime.Now.TimeOfDay;
            // For example, a row issued 1 Mar and due 31 Mar spans 30 days; generated on 5 Mar,
            // the installment falls due 4 Apr. The due time is simply the current time.
            parcelaReceber.DataVencimento = parcelaReceber.DataEmissao.AddDays(qtdDias);
            parcelaReceber.HoraVencimento = DateTime.Now.TimeOfDay;
            parcelaReceber.Parcela = af.Parcela;
            // Each installment starts fully open: nothing liquidated, and the remaining amount
            // equals the row's value converted to decimal.
            parcelaReceber.ValorLiquidado = 0M;
            parcelaReceber.ValorCapitalTotal = af.Valor.ToDecimal();
            parcelaReceber.ValorRestante = af.Valor.ToDecimal();
            parcelaReceber.OperacaoRecebimento = opRecebVO;
            parcelaReceber.OperacaoGeradora = opRecebVO.Operacao;
            parcelaReceber.CentroCusto = financeiroCentroCusto;
            parcelaReceber.DocumentoContratoReceber = doctoContrato;
            parcelaReceber.Tipo = DocumentoTipoEnum.Cheque;
            // The company's daily interest rate from its financial preferences is read again for
            // each row.
            parcelaReceber.PercentualJurosDiario = PreferenciaEmpresaFinanceiroBusiness.GetTaxaJurosDiaria(em, args.Empresa, false);
            parcelaReceber.Persisted = true;

            parcelaReceber.Observacoes = msg + " Parcela " + parcelaReceber.Parcela;

            // Called on the installment after all the fields above are filled in.
            parcelaReceber.NumeroDocumento = ContaReceberDocumentoParcelaBusiness.GerarNumeroDocumento(parcelaReceber);
            parcelaReceber.RegistradoraMovimentacaoDocumento = registradoraMovimentacaoDocumento;

            // Runs before Save, so whatever it assigns to the installment is persisted with it.
            FinanceiroBusiness.AtribuirRegistroFinanceiro(em, args.Empresa, parcelaReceber);
            em.Save(parcelaReceber);

            // A detail row that ties the installment to the cheque contract. Agency, bank,
            // account, issuer and phone come from the one payment entry, so only NumeroCheque
            // differs between cheques.
            ChequeParcelaReceberVO parcelaCheque = new ChequeParcelaReceberVO();
            parcelaCheque.DocumentoParcelaReceber = parcelaReceber;
            parcelaCheque.ChequeContratoReceber = chequeContratoReceber;
            parcelaCheque.Persisted = true;

            parcelaCheque.Agencia = args.AtendimentoFaturamento.Agencia;
            // The bank is referenced by id only when the entry has one; otherwise
            // parcelaCheque.Banco is left unset.
            if (args.AtendimentoFaturamento.Banco != null)
            {
               parcelaCheque.Banco = new FinanceiroBancoVO();
               parcelaCheque.Banco.SetEntityId(args.AtendimentoFaturamento.Banco.Id);
               parcelaCheque.Banco.MakeLoaded();
            }

            parcelaCheque.ChequeContratoReceber = chequeContratoReceber;
            parcelaCheque.CpfCnpjEmitente = args.AtendimentoFaturamento.CpfCnpjEmitente;
            parcelaCheque.Emitente = args.AtendimentoFaturamento.Emitente;
            parcelaCheque.Fone = args.AtendimentoFaturamento.Fone;
            parcelaCheque.NumeroConta = args.AtendimentoFaturamento.NumeroConta;
            parcelaCheque.NumeroCheque = af.NumeroCheque;
            parcelaCheque.Persisted = true;


            em.Save(parcelaCheque);
         }
      }



      /// <summary>
      /// Follows the cheque flow with boleto types. It also requires a cedente and generates a
      /// boleto for each installment. AtendimentoFaturamentoParcelaList must not be empty, for the
      /// same Last() reason as in the cheque method.
      /// </summary>
      public static void GerarFinanceiroBoleto(IEntityManager em, AtendimentoFaturamentoArgs args)
      {
         string msg = string.Format("Venda no Boleto No.: {0}", args.Venda.Id);

         //FINANCEIRO CENTRO CUSTO
         FinanceiroCentroCustoVO financeiroCentroCusto = args.CentroCusto;
         // Both checks run before anything is saved.
         if (args.CentroCusto == null)
         {
            throw new Exception("Centro de custo inválido para esta forma de pagamento.");
         }

         //FINANCEIRO CEDENTE
         if (args.Cedente == null)
         {
            throw new Exception("Cedente inválido.");
         }
         // Replaces args.Cedente with the record loaded by its primary key. That loaded record is
         // the one attached to every parcel below, and args keeps it after the call.
         args.Cedente = ContaReceberBoletoBusiness.CarregarCedente(args.Cedente.PrimaryKey);

         // The same count rule as for cheques: UsaMaxParcelas swaps QtdParcelas for the real row
         // count and copies DiasEntreParcelas.
         OperacaoRecebimentoVO opRecebVO = OperacaoRecebimentoBusiness.GerarOperacaoRecebimento(args.Venda.Operacao, args.AtendimentoFaturamento.FormaPagamento, args.AtendimentoFaturamento.ValorPago, args.TipoOrigem, TipoOperacaoFinanceiraEnum.InclusaoBoletoReceber, 0, 0);
         opRecebVO.QuantidadeParcelas = args.AtendimentoFaturamento.QtdParcelas;
         opRecebVO.Persisted = true;
         if (args.AtendimentoFaturamento.FormaPagamento.UsaMaxParcelas)
         {
            opRecebVO.QuantidadeParcelas = args.AtendimentoFaturamentoParcelaList.Count;
            opRecebVO.DiasEntreParcelas = args.AtendimentoFaturamento.FormaPagamento.DiasEntreParcelas;
         }
         em.Save(opRecebVO);

         args.OperacaoRecebimento = opRecebVO;

         // Same code and description pattern as for cheques, for example "VE125" and "Venda [125]
         // Boleto R$150.00".
         RegistradoraMovimentacaoDocumentoVO registradoraMovimentacaoDocumento = RegistradoraBusiness.GerarRegistradoraMovimentacaoDocumento(
             args, String.Format("VE{0:0}", args.Venda.Id), String.Format("Venda [{0}] Boleto R${1:0.00}", args.Venda.Id, args.AtendimentoFaturamento.ValorPago), FaturamentoTipoEnum.Boleto);
         em.Save(registradoraMovimentacaoDocumento);

         BoletoReceberOperacaoInclusaoVO inclusaoBoletoElretec = new BoletoReceberOperacaoInclusaoVO();
         // Reuses an existing boleto inclusion record for this operation and company, and creates
         // one only when none is found.
         inclusaoBoletoElretec = em.GetEntityByCriteria(inclusaoBoletoElretec,
            EntityUtils.GetCriteria(() => inclusaoBoletoElretec.Operacao.Id == args.Venda.Operacao.Id,
                                         () => inclusaoBoletoElretec.Operacao.Empresa.Id == args.Venda.Operacao.Empresa.Id));

         if (inclusaoBoletoElretec == null)
         {
            inclusaoBoletoElretec = new BoletoReceberOperacaoInclusaoVO();
            inclusaoBoletoElretec.Operacao = args.Venda.Operacao;
            inclusaoBoletoElretec.Persisted = true;
            em.Save(inclusaoBoletoElretec);
         }

         // A situation with id 1, built by id and shared by the contract and all installments.
         DocumentoSituacaoVO situacaoPendente = new DocumentoSituacaoVO();
         situacaoPendente.SetEntityId(1);
         situacaoPendente.MakeLoaded();

         DocumentoContratoReceberVO doctoContrato = new DocumentoContratoReceberVO();
         doctoContrato.OperacaoRecebimento = opRecebVO;
         doctoContrato.Cliente = args.Cliente;
         doctoContrato.DataEmissao = DateTime.Now;
         doctoContrato.HoraEmissao = DateTime.Now.TimeOfDay;
         doctoContrato.DataVencimento = args.AtendimentoFaturamentoParcelaList.Last().Vencimento;
         doctoContrato.HoraVencimento = args.AtendimentoFaturamentoParcelaList.Last().Vencimento.TimeOfDay;
         doctoContrato.Empresa = args.Empresa;
         doctoContrato.QuantidadeParcelas = args.AtendimentoFaturamentoParcelaList.Count;
         doctoContrato.ValorTotal = args.AtendimentoFaturamento.ValorPago;
         // An even split of ValorPago over the row count, independent of each row's Valor.
         doctoContrato.ValorPorParcela = doctoContrato.ValorTotal / doctoContrato.QuantidadeParcelas;
         doctoContrato.Observacao = msg;
         doctoContrato.Situacao = situacaoPendente;
         doctoContrato.Persisted = true;
         em.Save(doctoContrato);

         BoletoContratoReceberVO boletoContratoReceber = new BoletoContratoReceberVO();
         boletoContratoReceber.DocumentoContratoReceber = doctoContrato;
         boletoContratoReceber.Persisted = true;
         em.Save(boletoContratoReceber);

         foreach (AtendimentoFaturamentoParcelaVO af in args.AtendimentoFaturamentoParcelaList)
         {
            DateTime emissao = af.Emissao;
            DateTime vencimento = af.Vencimento;
            double qtdDias = DateTimeUtils.GetDaysBetween(emissao, vencimento);

            DocumentoParcelaReceberVO parcelaReceber = new DocumentoParcelaReceberVO();

            parcelaReceber.Situacao = situacaoPendente;
            parcelaReceber.DataEmissao = DateTime.Now.Date;

            parcelaReceber.HoraEmissao = DateTime.Now.TimeOfDay;
            // The row's day span is added to today's date, so due dates move with the generation
            // day.
            parcelaReceber.DataVencimento = parcelaReceber.DataEmissao.AddDays(qtdDias);
            parcelaReceber.HoraVencimento = DateTime.Now.TimeOfDay;
            parcelaReceber.Parcela = af.Parcela;
            parcelaReceber.ValorLiquidado = 0M;
            parcelaReceber.ValorCapitalTotal = af.Valor.ToDecimal();
            parcelaReceber.ValorRestante = af.Valor.ToDecimal();
            parcelaReceber.OperacaoRecebimento = opRecebVO;
            parcelaReceber.OperacaoGeradora = opRecebVO.Operacao;
            parcelaReceber.CentroCusto = financeiroCentroCusto;
            parcelaReceber.DocumentoContratoReceber = doctoContrato;
            parcelaReceber.Tipo = DocumentoTipoEnum.Boleto;
            parcelaReceber.PercentualJurosDiario = PreferenciaEmpresaFinanceiroBusiness.GetTaxaJurosDiaria(em, args.Empresa, false);
            parcelaReceber.Persisted = true;

            parcelaReceber.Observacoes = msg + " Parcela " + parcelaReceber.Parcela;
            parcelaReceber.RegistradoraMovimentacaoDocumento = registradoraMovimentacaoDocumento;

            // Generated from the filled installment, which here already carries the register
            // document.
            parcelaReceber.NumeroDocumento = ContaReceberDocumentoParcelaBusiness.GerarNumeroDocumento(parcelaReceber);

            // Assigned before Save, so the result is stored with the installment.
            FinanceiroBusiness.AtribuirRegistroFinanceiro(em, args.Empresa, parcelaReceber);
            em.Save(parcelaReceber);


            // Salva a parcela do Boleto
            BoletoParcelaReceberVO parcelaBoleto = new BoletoParcelaReceberVO();
            parcelaBoleto.DocumentoParcelaReceber = parcelaReceber;
            parcelaBoleto.BoletoContratoReceber = boletoContratoReceber;
            parcelaBoleto.Cedente = args.Cedente;
            parcelaBoleto.Persisted = true;
            // Each boleto is marked as issued by the company itself and carries the reloaded
            // cedente.
            parcelaBoleto.TipoEmissao = TipoEmissaoBoleto.Propria;

            // Gera o boleto da parcela.
            ContaReceberBoletoBusiness.GerarBoleto(em, parcelaBoleto);

            // Saved only after ContaReceberBoletoBusiness.GerarBoleto has run on it, so whatever
            // that call sets on the parcel is stored.
            em.Save(parcelaBoleto);
         }
      }



      /// <summary>
      /// Records a sale paid by customer credit. No contract or installments are created; one
      /// credit movement holds the amount, and ValorPago may be negative.
      /// </summary>
      public static void GerarFinanceiroCredito(IEntityManager em, AtendimentoFaturamentoArgs args)
      {
         string msg = string.Format("Venda no Crédito No.: {0}", args.Venda.Id);

         //FINANCEIRO CENTRO CUSTO
         FinanceiroCentroCustoVO financeiroCentroCusto = args.CentroCusto;
         if (args.CentroCusto == null)
         {
            throw new Exception("Centro de custo inválido para esta forma de pagamento.");
         }

         // Unlike cheque and boleto, QtdParcelas is used as given, with no UsaMaxParcelas
         // adjustment.
         OperacaoRecebimentoVO opRecebVO = OperacaoRecebimentoBusiness.GerarOperacaoRecebimento(args.Venda.Operacao, args.AtendimentoFaturamento.FormaPagamento, args.AtendimentoFaturamento.ValorPago, args.TipoOrigem, TipoOperacaoFinanceiraEnum.Credito, 0, 0);
         opRecebVO.QuantidadeParcelas = args.AtendimentoFaturamento.QtdParcelas;
         opRecebVO.Persisted = true;
         em.Save(opRecebVO);

         args.OperacaoRecebimento = opRecebVO;

         // The placeholder instance is replaced in both branches below.
         RegistradoraMovimentacaoDocumentoVO registradoraMovimentacaoDocumento = new RegistradoraMovimentacaoDocumentoVO();
         // A negative amount uses the overload that takes 0.0M and the absolute value, so -50.00
         // becomes 0.0M and 50.00. The description still shows the signed amount, "R$-50.00".
         if (args.AtendimentoFaturamento.ValorPago < 0)
         {
            decimal valor = args.AtendimentoFaturamento.ValorPago * -1;
            registradoraMovimentacaoDocumento = RegistradoraBusiness.GerarRegistradoraMovimentacaoDocumento(
               args, 0.0M, valor, String.Format("VE{0:0}", args.Venda.Id), String.Format("Venda [{0}] Crédito R${1:0.00}", args.Venda.Id, args.AtendimentoFaturamento.ValorPago), FaturamentoTipoEnum.Credito);
         }
         else
         {
            registradoraMovimentacaoDocumento = RegistradoraBusiness.GerarRegistradoraMovimentacaoDocumento(
                       args, String.Format("VE{0:0}", args.Venda.Id), String.Format("Venda [{0}] Crédito R${1:0.00}", args.Venda.Id, args.AtendimentoFaturamento.ValorPago), FaturamentoTipoEnum.Credito);
         }

         
         em.Save(registradoraMovimentacaoDocumento);

         // Receives the signed ValorPago, the person of the sale's client and the sale id
         // formatted by FormatInteger. The credit movement therefore carries the sign that the
         // register document dropped.
         CreditoMovimentacaoVO movimentacao = CreditoBusiness.InserirMovimentacao(em,
            args.Empresa,
            args.Usuario,
            args.Venda.Operacao,
            args.Venda.Atendimento.Cliente.Pessoa,
            args.AtendimentoFaturamento.ValorPago,
            financeiroCentroCusto,
            msg,
            args.Venda.Id.FormatInteger(), true);

         // These links are set after InserirMovimentacao returns and are then written by the
         // targeted Save below.
         movimentacao.OperacaoRecebimento = opRecebVO;
         movimentacao.RegistradoraMovimentacaoDocumento = registradoraMovimentacaoDocumento;


         // The Save names the two references just assigned.
         em.Save(movimentacao, () => movimentacao.OperacaoRecebimento, () => movimentacao.RegistradoraMovimentacaoDocumento);
      }


      /// <summary>
      /// Same as the credit flow, but the payment must name an existing vale by its control code,
      /// and the movement is linked to that vale.
      /// </summary>
      public static void GerarFinanceiroVale(IEntityManager em, AtendimentoFaturamentoArgs args)
      {
         string msg = string.Format("Venda no Vale No.: {0}", args.Venda.Id);

         //FINANCEIRO CENTRO CUSTO
         FinanceiroCentroCustoVO financeiroCentroCusto = args.CentroCusto;
         if (args.CentroCusto == null)
         {
            throw new Exception("Centro de custo inválido para esta forma de pagamento.");
         }


         // An empty control code is rejected before any lookup or save.
         if (StringUtils.IsEmpty(args.ValeControle))
         {
            throw new Exception("Controle de Vale inválido para esta forma de pagamento.");
         }


         ValeCreditoVO Vale = new ValeCreditoVO();


         // Finds the vale whose IdControle equals args.ValeControle, selecting only its Id, which
         // is all the movement needs to reference it.
         Vale = em.GetEntityByCriteria(Vale,
            ExpressionList.New(() => Vale.Id),
            DetachedCriteria.New(() => Vale.IdControle == args.ValeControle));

         // An unknown control code throws here, before the receipt operation or any other record
         // is saved.
         if (Vale == null)
         {
            throw new Exception("Vale inválido para esta forma de pagamento.");
         }

         OperacaoRecebimentoVO opRecebVO = OperacaoRecebimentoBusiness.GerarOperacaoRecebimento(args.Venda.Operacao, args.AtendimentoFaturamento.FormaPagamento, args.AtendimentoFaturamento.ValorPago, args.TipoOrigem, TipoOperacaoFinanceiraEnum.Vale, 0, 0);
         opRecebVO.QuantidadeParcelas = args.AtendimentoFaturamento.QtdParcelas;
         opRecebVO.Persisted = true;
         em.Save(opRecebVO);

         args.OperacaoRecebimento = opRecebVO;

         RegistradoraMovimentacaoDocumentoVO registradoraMovimentacaoDocumento = new RegistradoraMovimentacaoDocumentoVO();

         // For a negative amount, 0.0M and the absolute value go to the register document, as in
         // the credit flow; -20.00 gives 20.00.
         if (args.AtendimentoFaturamento.ValorPago < 0)
         {
            decimal valor = args.AtendimentoFaturamento.ValorPago * -1;
            registradoraMovimentacaoDocumento = RegistradoraBusiness.GerarRegistradoraMovimentacaoDocumento(
               args, 0.0M, valor, String.Format("VE{0:0}", args.Venda.Id), String.Format("Venda [{0}] Vale R${1:0.00}", args.Venda.Id, args.AtendimentoFaturamento.ValorPago), FaturamentoTipoEnum.Vale);
         }
         else
         {
            registradoraMovimentacaoDocumento = RegistradoraBusiness.GerarRegistradoraMovimentacaoDocumento(args, String.Format("VE{0:0}", args.Venda.Id), String.Format("Venda [{0}] Vale R${1:0.00}", args.Venda.Id, args.AtendimentoFaturamento.ValorPago), FaturamentoTipoEnum.Vale);
         }

         em.Save(registradoraMovimentacaoDocumento);

         // Identical to the credit call apart from the named vale argument, which attaches the
         // vale found above.
         CreditoMovimentacaoVO movimentacao = CreditoBusiness.InserirMovimentacao(em,
            args.Empresa,
            args.Usuario,
            args.Venda.Operacao,
            args.Venda.Atendimento.Cliente.Pessoa,
            args.AtendimentoFaturamento.ValorPago,
            financeiroCentroCusto,
            msg,
            args.Venda.Id.FormatInteger(), true, vale: Vale);

         movimentacao.OperacaoRecebimento = opRecebVO;
         movimentacao.RegistradoraMovimentacaoDocumento = registradoraMovimentacaoDocumento;

         // The two references set on the returned movement are saved through this targeted Save.
         em.Save(movimentacao, () => movimentacao.OperacaoRecebimento, () => movimentacao.RegistradoraMovimentacaoDocumento);
      }

   }
}
