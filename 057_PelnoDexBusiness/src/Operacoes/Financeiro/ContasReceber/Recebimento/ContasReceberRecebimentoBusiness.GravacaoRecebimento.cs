/*
 * Records the settlement of a receipt's parcels. GravarRecebimento loads the parcels tied to
 * args.Recebimento and walks them in order, spending args.ValorRecebido on each. For each parcel
 * it saves the amounts paid, the liquidation state and the card fee. Only the last parcel may be
 * paid in part; ProcessarRecebimentoParcial moves its unpaid remainder into a new open parcel, of
 * type Duplicata or Boleto, on the same contract. Money left after all parcels is booked as extra
 * interest on the last one. The two ProcessarRecebimentoParcial overloads differ only in who owns
 * the transaction: one joins the caller's entity manager, the other creates and commits its own.
 */
namespace PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Recebimento
{
    using System;
    using System.Linq;
    using Veltatec.Base.Utils;
    using Veltatec.Data.Framework.Criteria;
    using Veltatec.Data.Framework.Manager;
    using Veltatec.Data.Utils;
    using PelnoDex.Business.Arguments;
    using PelnoDex.Business.Enums;
    using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Boleto;
    using PelnoDex.Business.Preferencias.Empresa.Financeiro;
    using PelnoDex.Domain.Contracts;
    using PelnoDex.Domain.Entities.Cadastro.Financeiro;
    using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
    using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Cartao;
    using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Duplicata;
    using PelnoDex.Domain.Entities.Operacao.Financeiro.Recebimento;
    using PelnoDex.Domain.Enums.Financeiro;
    using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Boleto;
    using PelnoDex.Business;

    /// <summary>
    /// Business para a operação de Recebimento de Contas a Receber
    /// </summary>
    public static partial class ContasReceberRecebimentoBusiness
    {
        /// <summary>
        /// Processar o recebimento com o argumento recebido
        /// </summary>
        /// <param name="em">em.</param>
        /// <param name="args">Argumentos para a confirmação dos recebimentos.</param>
        /// <param name="onGravarParcela">Evento para tratar finalização da gravação da parcela.</param>
        public static void GravarRecebimento(
            IEntityManager em,
            ConfirmarRecebimentoArgs args,
            Action<IEntityManager, DocumentoRecebimentoParcelaVO> onGravarParcela = null)
        {
            // Both situations are read once before the loop and reused for every parcel: a fully
            // paid parcel gets the first, the parcel paid in part gets the second.
            var situacaoLiquidado = DocumentoSituacaoBusiness.GetDocumentoSituacao(DocumentoSituacaoEnum.Liquidado);
            var situacaoLiquidadoParcialmente = DocumentoSituacaoBusiness.GetDocumentoSituacao(DocumentoSituacaoEnum.LiquidadoParcialmente);

            var recebimentoParcelaVO = new DocumentoRecebimentoParcelaVO();
            // Fetches the parcels of args.Recebimento, naming the properties that the loop below
            // and ProcessarRecebimentoParcial read from each one, such as amounts, dates, the
            // contract and the operation's company.
            var recebimentoParcelas = ContasReceberRecebimentoBusiness.GetRecebimentoParcelas(
                em,
                args.Recebimento,
                ExpressionList.NewArray(
                    () => recebimentoParcelaVO.ValorTotalReceber,
                    () => recebimentoParcelaVO.ValorCapitalReceber,
                    () => recebimentoParcelaVO.ValorDescontoReceber,
                    () => recebimentoParcelaVO.ValorMultaReceber,
                    () => recebimentoParcelaVO.ValorJurosReceber,
                    () => recebimentoParcelaVO.CartaoTaxaValor,
                    () => recebimentoParcelaVO.DocumentoParcelaReceber.ValorCapitalTotal,
                    () => recebimentoParcelaVO.DocumentoParcelaReceber.DataEmissao,
                    () => recebimentoParcelaVO.DocumentoParcelaReceber.HoraEmissao,
                    () => recebimentoParcelaVO.DocumentoParcelaReceber.DataVencimento,
                    () => recebimentoParcelaVO.DocumentoParcelaReceber.Refaturada,
                    () => recebimentoParcelaVO.DocumentoParcelaReceber.Tipo,
                    () => recebimentoParcelaVO.DocumentoParcelaReceber.Parcela,
                    () => recebimentoParcelaVO.DocumentoParcelaReceber.CentroCusto.Id,
                    () => recebimentoParcelaVO.DocumentoParcelaReceber.DocumentoContratoReceber.Id,
                    () => recebimentoParcelaVO.DocumentoParcelaReceber.DocumentoContratoReceber.Empresa.Id,
                    () => recebimentoParcelaVO.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Id,
                    () => recebimentoParcelaVO.DocumentoParcelaReceber.DocumentoContratoReceber.OperacaoRecebimento.Id,
                    () => recebimentoParcelaVO.DocumentoParcelaReceber.DocumentoContratoReceber.QuantidadeParcelas,
                    () => recebimentoParcelaVO.DocumentoParcelaReceber.OperacaoGeradora.Id,
                    () => recebimentoParcelaVO.DocumentoParcelaReceber.OperacaoGeradora.Empresa.Id,
                    () => recebimentoParcelaVO.DocumentoRecebimento.Operacao.Id,
                    () => recebimentoParcelaVO.DocumentoRecebimento.Operacao.Empresa.Id));

            var refaturar = false;
            // Running balance of money still to spend. Each fully paid parcel lowers it and a
            // partly paid one sets it to zero; whatever remains after the loop becomes extra
            // interest on the last parcel.
            var valorRecebido = args.ValorRecebido;
            var valorRefaturado = 0m;
            var totalReceber = 0m;
            // Ends as the last parcel visited. The code after the loop reads through this
            // reference, so an empty parcel list leaves it null there.
            var ultimaParcelaRecebimento = recebimentoParcelas.FirstOrDefault();
            
            var index = 0;
            // Position of the last parcel, the only one that may be paid in part.
            var maxIndex = recebimentoParcelas.Count - 1;
            foreach (var recebimentoParcela in recebimentoParcelas)
            {
                // Money ran out before this parcel, so the received value does not reach every
                // selected parcel. For example, two parcels of 50 with 50 received fail here on
                // the second one.
                if (valorRecebido <= 0)
                {
                    throw new Exception("O valor recebido deve atingir todas as parcelas.");
                }

                ultimaParcelaRecebimento = recebimentoParcela;

                var valorCapitalReceber = 0m;
                var valorDescontoReceber = 0m;
                var valorJurosReceber = 0m;
                var valorMultaReceber = 0m;
                var valorReceber = 0m;

                // Partial payment: the money left is below this parcel's total. It is split in a
                // fixed order: capital net of discount first, then fine, then interest.
                if (valorRecebido < recebimentoParcela.ValorTotalReceber)
                {
                    // A partial payment before the last parcel would leave later parcels unpaid,
                    // so it is refused.
                    if (index < maxIndex)
                    {
                        throw new Exception("Não possível realizar o recebimento parcial de mais de uma parcela.");
                    }

                    // Marks this parcel for rebilling; further down, a new parcel is opened for
                    // the unpaid part and the loop stops.
                    refaturar = true;

                    // Not even capital minus discount is covered, so all of it counts as capital
                    // and discount, fine and interest stay zero. With capital 100, discount 10,
                    // fine 20, interest 20 and 50 received, capital 50 is recorded and 80 of the
                    // 130 total is rebilled.
                    if (valorRecebido < (recebimentoParcela.ValorCapitalReceber - recebimentoParcela.ValorDescontoReceber))
                    {
                        valorCapitalReceber = valorRecebido;
                    }
                    else
                    {
                        // Capital and discount are taken in full, and the amount beyond net
                        // capital goes to the fine first and then to interest, each capped at its
                        // full value.
                        valorCapitalReceber = recebimentoParcela.ValorCapitalReceber;
                        valorDescontoReceber = recebimentoParcela.ValorDescontoReceber;
                        // With capital 100, discount 10, fine 20, interest 20 and 100 received, 10
                        // remains here: the fine takes 10, interest takes 0, and 30 is later
                        // rebilled.
                        var valorRestanteAposCapital = valorRecebido - (valorCapitalReceber - valorDescontoReceber);
                        if (valorRestanteAposCapital > 0)
                        {
                            if (valorRestanteAposCapital > recebimentoParcela.ValorMultaReceber)
                            {
                                valorMultaReceber = recebimentoParcela.ValorMultaReceber;
                            }
                            else
                            {
                                valorMultaReceber = valorRestanteAposCapital;
                            }

                            valorRestanteAposCapital -= valorMultaReceber;
                        }
                        else
                        {
                            valorMultaReceber = 0;
                        }

                        if (valorRestanteAposCapital > 0)
                        {
                            if (valorRestanteAposCapital > recebimentoParcela.ValorJurosReceber)
                            {
                                valorJurosReceber = recebimentoParcela.ValorJurosReceber;
                            }
                            else
                            {
                                valorJurosReceber = valorRestanteAposCapital;
                            }

                            valorRestanteAposCapital -= valorJurosReceber;
                        }
                        else
                        {
                            valorJurosReceber = 0;
                        }
                    }
                }
                else
                {
                    // Full payment: every component is taken as it stands on the parcel.
                    valorCapitalReceber = recebimentoParcela.ValorCapitalReceber;
                    valorDescontoReceber = recebimentoParcela.ValorDescontoReceber;
                    valorJurosReceber = recebimentoParcela.ValorJurosReceber;
                    valorMultaReceber = recebimentoParcela.ValorMultaReceber;
                }

                // Amount applied to this parcel. In the partial branches it equals the money left,
                // because that money is below the parcel total and so never reaches the fine and
                // interest caps.
                valorReceber = (valorCapitalReceber - valorDescontoReceber + valorJurosReceber + valorMultaReceber);

                recebimentoParcela.DataRecebimento = args.Recebimento.DataRecebimento;
                // The time comes from the clock, while the date comes from the receipt.
                recebimentoParcela.HoraRecebimento = DateTime.Now.TimeOfDay;
                recebimentoParcela.ValorCapitalRecebido = valorCapitalReceber;
                recebimentoParcela.ValorDescontoRecebido = valorDescontoReceber;
                recebimentoParcela.PercentualDescontoRecebido = args.PercentualDescontoCapital;
                recebimentoParcela.ValorJurosRecebido = valorJurosReceber;
                recebimentoParcela.PercentualJurosRecebido = args.PercentualJuros;
                recebimentoParcela.ValorMultaRecebido = valorMultaReceber;
                recebimentoParcela.PercentualMultaRecebido = args.PercentualMulta;
                recebimentoParcela.ValorTotalRecebido = valorReceber;
                recebimentoParcela.DocumentoParcelaReceber.DocumentoRecebimento = args.Recebimento;
                recebimentoParcela.DocumentoParcelaReceber.DataRecebimento = args.Recebimento.DataRecebimento;
                recebimentoParcela.DocumentoParcelaReceber.HoraRecebimento = DateTime.Now.TimeOfDay;
                recebimentoParcela.DocumentoParcelaReceber.ValorLiquidado = valorReceber;
                // Set to zero even for a partial payment, since the unpaid part moves to the new
                // parcel created by ProcessarRecebimentoParcial.
                recebimentoParcela.DocumentoParcelaReceber.ValorRestante = 0;
                recebimentoParcela.DocumentoParcelaReceber.ValorTotalDesconto = valorDescontoReceber;
                recebimentoParcela.DocumentoParcelaReceber.PercentualTotalDesconto = args.PercentualDescontoCapital;
                recebimentoParcela.DocumentoParcelaReceber.ValorTotalJuros = valorJurosReceber;
                recebimentoParcela.DocumentoParcelaReceber.PercentualTotalJuros = args.PercentualJuros;
                recebimentoParcela.DocumentoParcelaReceber.ValorTotalMulta = valorMultaReceber;
                recebimentoParcela.DocumentoParcelaReceber.PercentualTotalMulta = args.PercentualMulta;
                // In a renegotiation the parcel and the receipt are flagged and the liquidated
                // value is zeroed. The received breakdown above is still recorded.
                if (args.IsRenegociacao)
                {
                    recebimentoParcela.DocumentoParcelaReceber.IsRenegociacao = args.IsRenegociacao;
                    // After the assignment above this is args.Recebimento itself, so the flag
                    // lands on the receipt passed in.
                    recebimentoParcela.DocumentoParcelaReceber.DocumentoRecebimento.IsRenegociacao = args.IsRenegociacao;

                    recebimentoParcela.DocumentoParcelaReceber.ValorLiquidado = 0;
                }

                // A fully paid parcel consumes its amount from the balance.
                if (!refaturar)
                {
                    recebimentoParcela.DocumentoParcelaReceber.Situacao = situacaoLiquidado;
                    valorRecebido -= valorReceber;
                }
                else
                {
                    // Unpaid part of the parcel, e.g. 130 minus 100 gives 30, which becomes the
                    // value of the new open parcel. The balance is zeroed so nothing is added as
                    // extra interest after the loop.
                    valorRefaturado = recebimentoParcela.ValorTotalReceber - valorReceber;
                    ContasReceberRecebimentoBusiness.ProcessarRecebimentoParcial(em, recebimentoParcela, valorRefaturado);
                    recebimentoParcela.DocumentoParcelaReceber.Situacao = situacaoLiquidadoParcialmente;
                    valorRecebido = 0;
                }

                // When the parcel has a card record, that record takes the fee value loaded with
                // the parcel; parcels with no card record skip this.
                var cartaoParcela = new CartaoParcelaReceberVO();
                cartaoParcela = EntityUtils.GetEntityByCriteria(
                    em,
                    cartaoParcela,
                    ExpressionList.New(() => cartaoParcela.TaxaCartao),
                    DetachedCriteria.New(() => cartaoParcela.DocumentoParcelaReceber.Id == recebimentoParcela.DocumentoParcelaReceber.Id));
                if (cartaoParcela != null)
                {
                    cartaoParcela.TaxaCartaoValor = recebimentoParcela.CartaoTaxaValor;
                    em.Save(cartaoParcela, () => cartaoParcela.TaxaCartaoValor);
                }

                // Writes the received breakdown onto the receipt-parcel link, naming each property
                // to store.
                em.Save(
                    recebimentoParcela,
                    () => recebimentoParcela.DataRecebimento,
                    () => recebimentoParcela.HoraRecebimento,
                    () => recebimentoParcela.ValorCapitalRecebido,
                    () => recebimentoParcela.ValorDescontoRecebido,
                    () => recebimentoParcela.PercentualDescontoRecebido,
                    () => recebimentoParcela.ValorJurosRecebido,
                    () => recebimentoParcela.PercentualJurosRecebido,
                    () => recebimentoParcela.ValorMultaRecebido,
                    () => recebimentoParcela.PercentualMultaRecebido,
                    () => recebimentoParcela.ValorTotalRecebido);

                // Paying a parcel clears its SPC flag and records the clearing date and user taken
                // from args.
                recebimentoParcela.DocumentoParcelaReceber.IsSPC = false;
                recebimentoParcela.DocumentoParcelaReceber.DataBaixaSPC = args.DataRecebimento;
                recebimentoParcela.DocumentoParcelaReceber.UsuarioBaixaSPC = args.Usuario;

                em.Save(
                    recebimentoParcela.DocumentoParcelaReceber,
                    () => recebimentoParcela.DocumentoParcelaReceber.DocumentoRecebimento,
                    () => recebimentoParcela.DocumentoParcelaReceber.DataRecebimento,
                    () => recebimentoParcela.DocumentoParcelaReceber.HoraRecebimento,
                    () => recebimentoParcela.DocumentoParcelaReceber.ValorLiquidado,
                    () => recebimentoParcela.DocumentoParcelaReceber.ValorRestante,
                    () => recebimentoParcela.DocumentoParcelaReceber.ValorTotalDesconto,
                    () => recebimentoParcela.DocumentoParcelaReceber.PercentualTotalDesconto,
                    () => recebimentoParcela.DocumentoParcelaReceber.ValorTotalJuros,
                    () => recebimentoParcela.DocumentoParcelaReceber.PercentualTotalJuros,
                    () => recebimentoParcela.DocumentoParcelaReceber.ValorTotalMulta,
                    () => recebimentoParcela.DocumentoParcelaReceber.PercentualTotalMulta,
                    () => recebimentoParcela.DocumentoParcelaReceber.Situacao,
                    () => recebimentoParcela.DocumentoParcelaReceber.IsSPC,
                    () => recebimentoParcela.DocumentoParcelaReceber.DataBaixaSPC,
                    () => recebimentoParcela.DocumentoParcelaReceber.UsuarioBaixaSPC,
                    () => recebimentoParcela.DocumentoParcelaReceber.IsRenegociacao);

                // Stores the renegotiation flag set above on the receipt itself.
                if (recebimentoParcela.DocumentoParcelaReceber.DocumentoRecebimento != null)
                {
                    em.Save(recebimentoParcela.DocumentoParcelaReceber.DocumentoRecebimento, 
                    () => recebimentoParcela.DocumentoParcelaReceber.DocumentoRecebimento.IsRenegociacao);
                }

                // Optional hook, called after each parcel is saved and given the same entity
                // manager, so the caller's extra per-parcel work runs in the same unit of work.
                if (onGravarParcela != null)
                {
                    onGravarParcela(em, recebimentoParcela);
                }

                // Sums the amounts applied to parcels; the leftover balance is added after the
                // loop.
                totalReceber += valorReceber;

                index++;

                // After a partial payment nothing is left to spend. Since a partial payment can
                // only happen on the last parcel, this stops the loop where it would end anyway.
                if (refaturar)
                {
                    break;
                }
            }

            // Money left after every parcel was paid in full is booked as extra interest on the
            // last parcel, both on the receipt link and on the parcel. Two parcels of 50 with 110
            // received leave 10, so the last parcel shows 60 received and 10 more interest. After
            // a partial payment the balance is zero and these lines change nothing.
            ultimaParcelaRecebimento.ValorTotalRecebido += valorRecebido;
            ultimaParcelaRecebimento.ValorJurosRecebido += valorRecebido;
            ultimaParcelaRecebimento.DocumentoParcelaReceber.ValorLiquidado += valorRecebido;
            ultimaParcelaRecebimento.DocumentoParcelaReceber.ValorTotalJuros += valorRecebido;
            // A renegotiation keeps the liquidated value at zero even after the leftover is added.
            if (args.IsRenegociacao)
            {
                ultimaParcelaRecebimento.DocumentoParcelaReceber.ValorLiquidado = 0;
            }

            em.Save(
                ultimaParcelaRecebimento,
                () => ultimaParcelaRecebimento.ValorTotalRecebido,
                () => ultimaParcelaRecebimento.ValorJurosRecebido,
                () => ultimaParcelaRecebimento.ValorMultaRecebido);

            em.Save(
                ultimaParcelaRecebimento.DocumentoParcelaReceber,
                () => ultimaParcelaRecebimento.DocumentoParcelaReceber.ValorLiquidado,
                () => ultimaParcelaRecebimento.DocumentoParcelaReceber.ValorTotalJuros,
                () => ultimaParcelaRecebimento.DocumentoParcelaReceber.ValorTotalMulta);

            // When each parcel's total equals capital minus discount plus fine and interest, this
            // makes the total paid equal args.ValorRecebido on every path that does not throw.
            totalReceber += valorRecebido;

            // The receipt header takes its figures from args. They are only set on the object
            // here; apart from the renegotiation flag, this method does not save the receipt.
            args.Recebimento.ValorCapital = args.ValorCapital;
            args.Recebimento.ValorDesconto = args.ValorDescontoCapital;
            args.Recebimento.PercentualDesconto = args.PercentualDescontoCapital;
            args.Recebimento.ValorJuros = args.ValorJuros;
            args.Recebimento.PercentualJuros = args.PercentualJuros;
            args.Recebimento.ValorMulta = args.ValorMulta;
            args.Recebimento.PercentualMulta = args.PercentualMulta;
            args.Recebimento.ValorTotal = args.ValorTotal;
            args.Recebimento.ValorTotalPago = totalReceber;
        }

        /// <summary>
        /// Processamento do recebimento de parcelas com recebimento parcial.
        /// </summary>
        /// <param name="recebimentoParcela">RecebimentoParcela que sera refaturada.</param>
        /// <param name="valorRefaturado">Valor que deve ser refaturado.</param>
        public static void ProcessarRecebimentoParcial(
            DocumentoRecebimentoParcelaVO recebimentoParcela,
            decimal valorRefaturado)
        {
            // Runs the rebilling in its own entity manager and transaction. It commits on success
            // and rolls back and rethrows on any exception, so a failure such as an unsupported
            // document type leaves no new parcel behind.
            using (var em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                try
                {
                    em.BeginTransaction();
                    ProcessarRecebimentoParcial(
                        em: em,
                        recebimentoParcela: recebimentoParcela,
                        valorRefaturado: valorRefaturado);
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
        /// Processamento do recebimento de parcelas com recebimento parcial.
        /// </summary>
        /// <param name="em">em</param>
        /// <param name="recebimentoParcela">RecebimentoParcela que sera refaturada.</param>
        /// <param name="valorRefaturado">Valor que deve ser refaturado.</param>
        public static void ProcessarRecebimentoParcial(
            IEntityManager em,
            DocumentoRecebimentoParcelaVO recebimentoParcela,
            decimal valorRefaturado)
        {
            // Builds the open parcel that carries the unpaid remainder. Its type is copied first
            // because the date rule below and the switch at the end depend on it.
            var parcelaReceber = new DocumentoParcelaReceberVO();
            parcelaReceber.Tipo = recebimentoParcela.DocumentoParcelaReceber.Tipo;

            // The company preference keeps the original emission and due dates. Boletos never take
            // that branch and always follow the rule below.
            if (PreferenciaEmpresaFinanceiroBusiness.IsContasReceberRefaturarMesmaDataEmissaoVencimento(em, recebimentoParcela.DocumentoRecebimento.Operacao.Empresa) &&
                parcelaReceber.Tipo != DocumentoTipoEnum.Boleto)
            {
                parcelaReceber.DataVencimento = recebimentoParcela.DocumentoParcelaReceber.DataVencimento;
                parcelaReceber.DataEmissao = recebimentoParcela.DocumentoParcelaReceber.DataEmissao;
            }
            else
            {
                // A due date already past moves to now, and emission is today. For example, a
                // parcel due last week is rebilled as due today once the time is dropped below.
                parcelaReceber.DataVencimento = recebimentoParcela.DocumentoParcelaReceber.DataVencimento < DateTime.Now ? DateTime.Now : recebimentoParcela.DocumentoParcelaReceber.DataVencimento;
                parcelaReceber.DataEmissao = DateTime.Now.Date;
            }

            parcelaReceber.DocumentoContratoReceber = recebimentoParcela.DocumentoParcelaReceber.DocumentoContratoReceber;
            parcelaReceber.HoraEmissao = DateTime.Now.TimeOfDay;
            // Drops the time part that a due date taken from DateTime.Now above would carry.
            parcelaReceber.DataVencimento = parcelaReceber.DataVencimento.Date;
            parcelaReceber.HoraVencimento = DateTime.Now.TimeOfDay;
            parcelaReceber.Parcela = recebimentoParcela.DocumentoParcelaReceber.Parcela;
            parcelaReceber.DocumentoContratoReceber.QuantidadeParcelas = recebimentoParcela.DocumentoParcelaReceber.DocumentoContratoReceber.QuantidadeParcelas;
            parcelaReceber.Situacao = DocumentoSituacaoBusiness.GetDocumentoSituacao(DocumentoSituacaoEnum.Aberto);
            parcelaReceber.CentroCusto = recebimentoParcela.DocumentoParcelaReceber.CentroCusto;
            // Counts rebillings: the first rebilling of a parcel gets 1, and rebilling that one
            // again gives 2.
            parcelaReceber.Refaturada = recebimentoParcela.DocumentoParcelaReceber.Refaturada + 1;
            // Both capital and open balance equal the unpaid amount, e.g. 30 when 100 of 130 was
            // received.
            parcelaReceber.ValorCapitalTotal = valorRefaturado;
            parcelaReceber.ValorRestante = valorRefaturado;
            // Links the new parcel back to the receipt whose partial payment produced it.
            parcelaReceber.DocumentoRecebimentoRefaturacao = recebimentoParcela.DocumentoRecebimento;
            parcelaReceber.OperacaoRecebimento = recebimentoParcela.DocumentoParcelaReceber.DocumentoContratoReceber.OperacaoRecebimento;
            parcelaReceber.OperacaoGeradora = recebimentoParcela.DocumentoParcelaReceber.OperacaoGeradora;
            // Placeholder number, replaced two lines below by the number generated for this
            // parcel.
            parcelaReceber.NumeroDocumento = "REFATURANDO";
            parcelaReceber.Persisted = true;
            parcelaReceber.NumeroDocumento = ContaReceberDocumentoParcelaBusiness.GerarNumeroDocumento(parcelaReceber);
            FinanceiroBusiness.AtribuirRegistroFinanceiro(em, recebimentoParcela.DocumentoRecebimento.Operacao.Empresa, parcelaReceber);
            // The parcel is saved before the type-specific record that points to it. An
            // unsupported type throws after this save, so the transaction owner must roll it back.
            em.Save(parcelaReceber);

            PelnoDexEntity contaReceber;

            switch (parcelaReceber.Tipo)
            {
                // For a duplicate, a duplicate parcel record is made for the new parcel, tied to a
                // duplicate contract wrapper around the same contract.
                case DocumentoTipoEnum.Duplicata:
                    var duplicataParcelaReceber = new DuplicataParcelaReceberVO();
                    duplicataParcelaReceber.DocumentoParcelaReceber = parcelaReceber;
                    duplicataParcelaReceber.DuplicataContratoReceber = new DuplicataContratoReceberVO
                    {
                        DocumentoContratoReceber = recebimentoParcela.DocumentoParcelaReceber.DocumentoContratoReceber
                    };
                    duplicataParcelaReceber.DuplicataContratoReceber.MakeLoaded();
                    duplicataParcelaReceber.Persisted = true;
                    contaReceber = duplicataParcelaReceber;
                    em.Save(contaReceber);
                    break;
                // A boleto also gets the company's default cedent, own-issue emission and a
                // generated boleto before it is saved.
                case DocumentoTipoEnum.Boleto:
                    var boletoParcelaReceber = new BoletoParcelaReceberVO();
                    boletoParcelaReceber.DocumentoParcelaReceber = parcelaReceber;
                    boletoParcelaReceber.BoletoContratoReceber = new BoletoContratoReceberVO
                    {
                        DocumentoContratoReceber = recebimentoParcela.DocumentoParcelaReceber.DocumentoContratoReceber
                    };

                    boletoParcelaReceber.BoletoContratoReceber.MakeLoaded();

                    boletoParcelaReceber.Cedente = PreferenciaEmpresaFinanceiroBusiness.GetCedentePadrao(em, parcelaReceber.Empresa);

                    boletoParcelaReceber.Persisted = true;
                    boletoParcelaReceber.TipoEmissao = TipoEmissaoBoleto.Propria;

                    ContaReceberBoletoBusiness.GerarBoleto(
                        em,
                        boletoParcelaReceber);

                    contaReceber = boletoParcelaReceber;
                    em.Save(contaReceber);
                    break;
                // Only duplicates and boletos can be paid in part. Any other type aborts with this
                // message, which names the type's description.
                default:
                    throw new Exception(string.Format("Não é possível realizar baixa parcial para este tipo de documento. ({0})", parcelaReceber.Tipo.Description()));
            }
        }
    }
}
