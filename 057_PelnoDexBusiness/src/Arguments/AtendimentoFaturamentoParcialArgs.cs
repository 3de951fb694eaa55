/*
 * Pairs an AtendimentoFaturamentoVO with a concrete List of its installments; both are settable
 * and null until assigned.
 */
using System.Collections.Generic;
using PelnoDex.Domain.Entities.Operacao.Atendimento;

namespace PelnoDex.Business.Arguments
{
    public class AtendimentoFaturamentoParcialArgs
    {
        public AtendimentoFaturamentoVO AtendimentoFaturamento { get; set; }

        public List<AtendimentoFaturamentoParcelaVO> AtendimentoFaturamentoParcelaList { get; set; }
    }
}
