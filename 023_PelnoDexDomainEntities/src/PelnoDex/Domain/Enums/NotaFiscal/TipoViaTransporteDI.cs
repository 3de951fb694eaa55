using System.ComponentModel;

namespace PelnoDex.Domain.Enums.NotaFiscal
{
    /// <summary>
    /// Values follow the numbered list below, 1 to 13 with no gaps and no zero. Members without a
    /// Description carry no display text of their own.
    /// </summary>
    public enum TipoViaTransporteDI
    {
        //1=Maritima;
        //2=Fluvial;
        //3=Lacustre;
        //4=Aerea;
        //5=Postal;
        //6=Ferroviária;
        //7=Rodoviária;
        //8=Conduto / Rede Transmissão;
        //9=Meios Próprios;
        //10=Entrada / Saída ficta;
        //11=Courier;
        //12=Handcarry;
        //13=Por Reboque
        [Description("Marítima")]
        Maritima = 1,
        Fluvial = 2,
        Lacustre = 3,
        [Description("Aérea")]
        Aerea = 4,
        Postal = 5,
        [Description("Ferroviária")]
        Ferroviaria = 6,
        [Description("Rodoviária")]
        Rodoviaria = 7,
        Conduto = 8,
        [Description("Meios Próprios")]
        MeiosProprios = 9,
        [Description("Entrada/Saída Ficta")]
        EntradaSaidaFicta = 10,
        Courier = 11,
        /// <summary>
        /// Value 12 is the list's Handcarry entry.
        /// </summary>
        [Description("Em Mãos")]
        EmMaos = 12,
        [Description("Por Reboque")]
        PorReboque = 13,
    }
}
