using System.ComponentModel;

namespace PelnoDex.Domain.Enums.Dev
{
    /// <summary>
    /// Estado do chamado de mudança
    /// </summary>
    public enum PreSolicitacaoMudancaEstadoEnum {

        /// <summary> Estado pendente do chamado de mudança </summary>
        [Description("Pendente")] Pendente = 0,

        /// <summary> Estado autorizada do chamado de mudança </summary>
        [Description("Autorizada")] Autorizada = 1,

        /// <summary> Estado rejeitado do chamado de mudança </summary>
        [Description("Rejeitada")] Rejeitado = 2,

        /// <summary> Estado concluido do chamado de mudança </summary>
        [Description("Concluída")] Concluido = 3,

        /// <summary> Estado concluido do chamado de mudança com observações de legado</summary>
        [Description("Concluída Obs.")] ConcluidaObservacao = 4,

        /// <summary> Estado em falha do chamado de mudança </summary>
        [Description("Falha")] Falha = 5,

        /// <summary> Estado cancelado do chamado de mudança </summary>
        [Description("Cancelada")] Cancelado = 100,
    }

    /// <summary>
    /// Tipos de presoliciação de mudança
    /// </summary>
    public enum PreSolicitacaoMudancaTipoEnum {
        /// <summary> Tipo de chamado de correção de erro </summary>
        [Description("Bug")] Bug = 0,

        /// <summary> Tipo de chamado de melhoria de funcionamento </summary>
        [Description("Recurso")] Recurso = 1
    }

    /// <summary>
    /// Estado do chamado de mudança
    /// </summary>
    public enum SolicitacaoMudancaEstadoEnum {

        /// <summary> Estado pendente do chamado de mudança </summary>
        [Description("Pendente")] Pendente = 0,

        /// <summary> Estado em analise do chamado de mudança </summary>
        [Description("Em Análise")] EmAnalise = 1,

        /// <summary> Estado em desenvolvimento de um chamado de mudança </summary>
        [Description("Em Desenvolvimento")] EmDesenvolvimento = 2,

        /// <summary> Estado rejeitado do chamado de mudança </summary>
        [Description("Rejeitada")] Rejeitado = 3,

        /// <summary> Estado concluido do chamado de mudança </summary>
        [Description("Concluída")] Concluido = 4,

        /// <summary> Estado em revisão do chamado de mudança </summary>
        [Description("Em Revisão")] EmRevisao = 5,

        /// <summary> Estado em falha do chamado de mudança </summary>
        [Description("Falha")] Falha = 6,

        /// <summary> Estado em desenvolvida do chamado de mudança </summary>
        [Description("Desenvolvida")] Desenvolvida = 7,

        /// <summary> Estado em revisada do chamado de mudança </summary>
        [Description("Revisada")] Revisada = 8,

        /// <summary> Estado enviada para revisão do chamado de mudança </summary>
        [Description("Enviada Rev.")] EnviadaRevisao = 9,

        /// <summary> Estado concluido do chamado de mudança com observações de legado</summary>
        [Description("Concluída Obs.")] ConcluidaObservacao = 10,

        /// <summary> Estado autorizada do chamado de mudança </summary>
        [Description("Autorizada")] Autorizada = 11,

        /// <summary> Estado cancelado do chamado de mudança </summary>
        [Description("Cancelada")] Cancelado = 100,
    }

    /// <summary>
    /// Prioridades de um chamado de mudança
    /// </summary>
    public enum SolicitacaoMudancaPrioridadeEnum {
        /// <summary>
        /// Ordered from lowest to highest, so a greater number means a higher priority and sorting
        /// by value orders urgency. Baixa is 0 and therefore the default.
        /// </summary>
        [Description("Baixa")] Baixa = 0,
        /// <summary>
        /// Keep the ascending order if members are added. Comparisons rely on it.
        /// </summary>
        [Description("Média")] Media = 1,
        /// <summary>
        /// The numbers run contiguously from 0 to 3.
        /// </summary>
        [Description("Alta")] Alta = 2,
        /// <summary>
        /// The highest priority. A new, higher level must take a number above 3.
        /// </summary>
        [Description("Urgente")] Urgente = 3
    }

    /// <summary>
    /// Tipos de chamado
    /// </summary>
    public enum SolicitacaoMudancaTipoEnum {
        /// <summary> Tipo de chamado de correção de erro </summary>
        [Description("Bug")] Bug = 0,

        /// <summary> Tipo de chamado de melhoria de funcionamento </summary>
        [Description("Recurso")] Recurso = 1
    }

    /// <summary>
    /// Estados de uma tarefa
    /// </summary>
    public enum TarefaEstadoEnum {
        /// <summary> Estado não atribuido da tarefa </summary>
        [Description("Não Atribuída")] NaoAtribuida = 0,

        /// <summary> Estado atribuido da tarefa </summary>
        [Description("Atribuida")] Atribuida = 1,

        /// <summary> Estado em atividade da tarefa </summary>
        [Description("Em Atividade")] EmAtividade = 2,

        /// <summary> Estado em teste da tarefa </summary>
        [Description("Em Teste")] EmTeste = 3,

        /// <summary> Estado concluido da tarefa </summary>
        [Description("Concluída")] Concluida = 4,

        /// <summary> Estado em espera da tarefa </summary>
        [Description("Em Espera")] EmEspera = 5,

        /// <summary> Estado cancelada da tarefa </summary>
        [Description("Cancelada")] Cancelada = 100,
    }

    /// <summary>
    /// Origem (menu) das notificações de solicitação de mudança: o valor é o cMenu de
    /// TbSys_MenuPrincipal que a notificação abre, o mesmo que as outras páginas de solicitação
    /// passam (357).
    /// </summary>
    public enum EmailTarefaEnum {
        /// <summary> Notificação imediata de uma solicitação de mudança </summary>
        ImediatoSolicitacaoMudanca = 357
    }

    /// <summary>
    /// Origem (menu) das notificações de tarefa: o cMenu das tarefas (358), como em FrmTarefa.
    /// </summary>
    public enum OcorrenciaTarefaEnum {
        /// <summary> Tarefa incluída </summary>
        IncluirTarefa = 358
    }

    /// <summary>
    /// Origem (menu) das notificações de atividade de tarefa: o cMenu das tarefas (358), como em FrmTarefa.
    /// </summary>
    public enum TipoNotificacaoLogEnum {
        /// <summary> Atividade de uma tarefa alterada </summary>
        AtividadeTarefa = 358
    }
}
