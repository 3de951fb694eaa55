/*
 * Gives every log entry kind an explicit number, so reordering the members leaves the numbers
 * unchanged.
 */
namespace PelnoDex.PDV.Domain.Enums
{
    /// <summary>
    /// Kind of a system log entry; stored as its number in TbSys_Log.
    /// </summary>
    public enum SistemaLogTipoEnum
    {
        Erro = 0,
        Exception = 1,
        Debug = 2,
        Aplicacao = 3,
        Atencao = 4,
        Send = 5,
        Receive = 6,
        RecebimentoDados = 7,
        EnvioDados = 8,
        EnvioDadosMotivoFalha = 9,
        FalhaEnvioDados = 10,
        ExceptionLog = 11,
        ManTaskAtendWeb = 12,
        ZeDelivery = 13,
        SistemaInformacao = 14,
        POSContaCorrente = 15,
        Informacoes = 16,
        FalhaDesconhecida = 17,
        ErroPropagar = 18,
        ErroTratado = 19,
        ErroReportar = 20,
        ErroAplicativo = 21,
        WebServiceSefaz = 22,
        Produto = 23,
        Pedido = 24,
        Diagnostico = 25,
        CupomFiscal = 26,
        Critico = 27,
        /// <summary>
        /// These last five members are aliases that share another member's number. Error == Erro is
        /// true, parsing either name gives 0, and a switch cannot list both as cases. Turning the
        /// number 0 back into a name may give either one.
        /// </summary>
        ERRO = Erro,
        Error = Erro,
        Excecao = Exception,
        Info = Informacoes,
        WARNING = Atencao,
    }
}
