/*
 * Extends ConfirmarBaixaArgs, so it inherits all the settlement amounts and percentages, and adds
 * the boleto installment with its occurrence data. Both dates are nullable, so either may be
 * absent.
 */
using System;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Boleto;
using PelnoDex.Domain.Enums.Financeiro;

namespace PelnoDex.Business.Arguments
{
    public class BoletoRetornoRecebimentoArgs : ConfirmarBaixaArgs
    {
        public BoletoParcelaReceberVO Boleto { get; set; }

        public DateTime? DataExtrato { get; set; }

        public DateTime? DataOcorrencia { get; set; }

        public string CodigoOcorrencia { get; set; }

        public string DescricaoOcorrencia { get; set; }

        public string NossoNumero { get; set; }

        public TipoOcorrenciaRetornoEnum TipoOcorrencia { get; set; }
    }
}
