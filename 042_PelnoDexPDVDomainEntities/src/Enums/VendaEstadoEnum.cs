namespace PelnoDex.PDV.Domain.Enums
{
    /// <summary>
    /// State of a sale in the local database.
    /// </summary>
    public enum VendaEstadoEnum
    {
        Aberta = 0,
        Fechada = 1,
        Cancelada = 2,
        AguardandoAutorizacao = 3,
        AGUARDANDO_FINALIZACAO_COM_CONFIRMACAO = 4,
        Recebida = 5,
        Pendente = 6,
        PendenteConclusao = 7,
        Abandonada = 8,
        NFCeAutorizada = 9,
        NFeAutorizada = 10,
        NFCeErroAuditoria = 11,
        NFeErroAuditoria = 12,
        ErroEnvioSistemaGestor = 13,
        Enviada = 14,
        EnviarNFe = 15,
        ReEnviar = 16,
        Orcamento = 17,
        SemEstoque = 18,
        AutorizadoSaidaMercadoria = 19,
        TEF_APROVADO = 20,
        PAGA = 21,
        Concluida = 22,
        EmAndamento = Aberta,
        EmAberto = Aberta,
        CANCELADA = Cancelada,
        Cancelado = Cancelada,
        FINALIZADA = Fechada,
        Finalizada = Fechada,
    }
}
