/*
 * Holds the options of the EFD-Contribuições generation; GerarSpedContribuicoes reads the date
 * kind, layout version, bookkeeping type, previous receipt, C170 switch and ledger account.
 */
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Fiscal.Enums;
using System;

namespace PelnoDex.Business.Operacoes.EFD
{
    public class SpedContribuicoesArgs
    {
        public bool IsIgnorarItemsSemCredito { get; set; }
        public SpedTipoDataEnum TipoData { get; set; }
        public DateTime? DataAutorizacaoInicial { get; set; }
        public DateTime? DataAutorizacaoFinal { get; set; }
        public TipoEscrituracao TipoEscrituracao { get; set; }
        /// <summary>
        /// An empty or null value leaves NUM_REC_ANTERIOR null.
        /// </summary>
        public string ReciboAnterior { get; set; }
        /// <summary>
        /// Also makes the item query load the PIS/COFINS bases and rates.
        /// </summary>
        public bool IsPreencherC170ParaTodasNFs { get; set; }
        public ContaContabilVO ContaContabilApuracao { get; set; }
        public VersaoLeiauteContribuicoes VersaoLayout { get; set; }
        public bool IsIgnorarIcmsSt { get; set; }
        public bool IsIgnorarIpi { get; set; }
        public bool IsAdicionarIpiValorMercadoria { get; set; }
        public bool IsAdicionarIcmsStValorMercadoria { get; set; }
        public bool IsAdicionarFcpValorMercadoria { get; set; }
        public bool IsAdicionarFcpStValorMercadoria { get; set; }
        public bool IsAdicionarIcmsValorDesconto { get; set; }
    }
}
