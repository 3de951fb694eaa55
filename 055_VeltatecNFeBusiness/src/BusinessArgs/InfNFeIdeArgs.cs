/*
 * Identification section of an invoice: model, series, number, dates, operation and emission
 * indicators, and the list of referenced documents. Most indicator fields are strings, and the
 * constructor seeds several of them with default codes, so a new instance can be used without
 * setting them.
 */
using System;

namespace Veltatec.NFe.Business.BusinessArgs
{
    public class InfNFeIdeArgs
    {
        public int Uf { get; set; }
        public string Cnpj { get; set; }
        public string NaturezaOperacao { get; set; }
        /// <summary>
        /// Internal setter: code outside this assembly sees the constructor's default and cannot
        /// change it.
        /// </summary>
        public string IndicadorFormaPagamento { get; internal set; }
        public string Modelo { get; set; }
        public string Serie { get; set; }
        public string NumeroNF { get; set; }
        public DateTime? DataEmissao { get; set; }
        public DateTime? DataSaidaEntrega { get; set; }
        public DateTime? HoraSaidaEntrega { get; set; }
        public string TipoOperacao { get; set; }
        public string Municipio { get; set; }
        public string TipoImpressaoDanfe { get; set; }
        public string TipoEmissao { get; set; }
        public string DigitoVerificadorChave { get; set; }
        public string FinalidadeEmissao { get; set; }
        public string ProcessoEmissao { get; set; }
        public string ChaveNFe { get; set; }

        /// <summary>
        /// Created in the constructor and get-only, so references are added through the
        /// collection's helpers rather than by replacing the list.
        /// </summary>
        public InfNFeIdeNFrefCollectionArgs NFReferencia { get; }

        public DateTime? DataHoraEmissao { get; set; }
        public DateTime? DataHoraSaidaEntrega { get; set; }
        public DateTime? DataHoraContingencia { get; set; }

        public string IndicaOperacaoConsumidorFinal { get; set; }

        public string IndicaPresencaComprador { get; set; }

        public string IndicadorLocalDestinatario { get; set; }

        public string IndicaIntermediador { get; set; }

        public InfNFeIdeArgs()
        {
            this.NFReferencia = new InfNFeIdeNFrefCollectionArgs();
            // These defaults apply to every invoice whose caller leaves the fields untouched, so
            // changing them here changes all such invoices.
            this.IndicaOperacaoConsumidorFinal = "0";
            this.IndicaPresencaComprador = "1";
            this.IndicadorLocalDestinatario = "1";
            this.FinalidadeEmissao = "1";
            this.ProcessoEmissao = "0";
            this.TipoOperacao = "1";
            this.IndicadorFormaPagamento = "0";
        }
    }
}
