/*
 * Fiscal document models whose Description holds the code used for an enum field. Some of these
 * codes are alphanumeric, such as "1B" or "2D", so they suit a character field. Members carry no
 * explicit values, so each integer is its declaration position and unrelated to the code.
 * Inserting or reordering members shifts the integer of every later member.
 */
using System.ComponentModel;
using Veltatec.Base.Utils;

namespace PelnoDex.Fiscal.Enums {
    public enum DoctoFiscaICMS {
        /// <summary>
        /// NotaFiscal is 0 but carries "01", so the code and the integer already differ at the
        /// first member.
        /// </summary>
        [Description("01")] NotaFiscal,
        [Description("1B")] NotaFiscalAvulsa,
        [Description("02")] NotaFiscalVendaConsumidor,
        [Description("2D")] CupomFiscal,
        [Description("2E")] CupomFiscalBilhetePassagem,
        [Description("04")] NotaFiscalProdutor,
        [Description("06")] NotaFiscalEnergiaEletrica,
        [Description("07")] NotaFiscalServicoTransporte,
        [Description("08")] ConhecimentoTransporteRodoviarioCargas,
        [Description("8B")] ConhecimentoTransporteCargasAvulso,
        [Description("09")] ConhecimentoTransporteAquaviarioCargas,
        [Description("10")] ConhecimentoAereo,
        [Description("11")] ConhecimentoTransporteFerroviarioCargas,
        [Description("13")] BilhetePassagemRodoviario,
        [Description("14")] BilhetePassagemAquaviario,
        [Description("15")] BilhetePassagemNotaBagagem,
        [Description("17")] DespachoTransporte,
        [Description("16")] BilhetePassagemFerroviario,
        [Description("18")] ResumoMovimentoDiario,
        [Description("20")] OrdemColetaCargas,
        [Description("21")] NotaFiscalServicoComunicacao,
        [Description("22")] NotaFiscalServicoTelecomunicacao,
        [Description("23")] GNRE,
        [Description("24")] AutorizacaoCarregamentoTransporte,
        [Description("25")] ManifestoCarga,
        [Description("26")] ConhecimentoTransporteMultimodalCargas,
        [Description("27")] NotaFiscalTransporteFerroviarioCarga,
        [Description("28")] NotaFiscalFornecimentoGasCanalizado,
        [Description("29")] NotaFiscalFornecimentoAguaCanalizada,
        /// <summary>
        /// This member's integer is its declaration position, 29, while its code is "55"; only the
        /// Description carries the model code.
        /// </summary>
        [Description("55")] NotaFiscalEletronica,
        [Description("65")] NotaFiscalConsumidorEletronica,
        [Description("57")] ConhecimentoTransporteEletronico,
        [Description("59")] CupomFiscalEletronico,
    }
}
