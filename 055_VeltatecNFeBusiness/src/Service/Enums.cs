using System.ComponentModel;

namespace Veltatec.NFe.Business.Service
{
    /// <summary>
    /// Values are implicit from zero in declared order, so inserting a member shifts the numbers of
    /// later ones.
    /// </summary>
    public enum TipoServico
    {
        RecepcaoEvento,

        Inutilizacao,

        Consulta,

        Autorizacao,

        RetAutorizacao,

        StatusServico,

        NFeDistribuicaoDFe,
    }

    /// <summary>
    /// Indica qual tipo de retorno da URL é necessário.
    /// </summary>
    enum TipoUrlDanfeNfce
    {
        [Description("Endereço para consulta da NFCe através do site")]
        UrlConsulta,

        [Description("Endereço para consulta da NFCe através do QR-Code")]
        UrlQrCode,
    }
}
