namespace PelnoDex.PDV.Domain.Enums
{
    /// <summary>
    /// State of a sale in the local database: open, finished, cancelled or abandoned, and the states of its fiscal document; a finished sale is in the back office once it has an IdGestor.
    /// </summary>
    public enum VendaEstadoEnum
    {
        Aberta = 0,
        Fechada = 1,
        Cancelada = 2,
        AGUARDANDO_FINALIZACAO_COM_CONFIRMACAO = 4,
        AguardandoAutorizacao = 5,
        Recebida = 6,
        Pendente = 7,
        PendenteConclusao = 8,
        NFCeAutorizada = 9,
        NFeAutorizada = 10,
        NFCeErroAuditoria = 11,
        NFeErroAuditoria = 12,
        ErroEnvioSistemaGestor = 13,
        EnviarNFe = 14,
        ReEnviar = 15,
        Orcamento = 16,
        SemEstoque = 17,
        AutorizadoSaidaMercadoria = 18,
        TEF_APROVADO = 19,
        PAGA = 20,
        Concluida = 21,
        EmAndamento = Aberta,
        EmAberto = Aberta,
        CANCELADA = Cancelada,
        Cancelado = Cancelada,
        FINALIZADA = Fechada,
        Finalizada = Fechada,
        Enviada = Fechada,
        Abandonada = AGUARDANDO_FINALIZACAO_COM_CONFIRMACAO,
    }
}
