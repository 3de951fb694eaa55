/*
 * Groups one atendimento, the faturamento and liberacao controls, three callbacks and two page
 * controls into a single argument object, so they can be handed on together. The constructor
 * copies each parameter into the property of the same meaning without checking it, so a null
 * argument stays null. Every property also has a public setter, so a holder can replace a value
 * after construction.
 */
namespace PelnoDex.Web.Operacoes.Atendimento.Faturamento
{
    using System;
    using PelnoDex.Domain.Entities.Operacao.Atendimento;
    using PelnoDex.Web.Gui.Controls.Operacao.Supervisao;
    using PelnoDex.Web.UI.Entity.Controls;

    public class UcAtendimentoDescontoAcrescimoOutrasDespesasArgs
    {
        public AtendimentoVO Atendimento { get; set; }

        public UcAtendimentoFaturamento UcAtendimentoFaturamento { get; set; }

        public UcOperacaoLiberacao OperacaoLiberacaoControl { get; set; }

        /// <summary>
        /// These callbacks are only stored here and nothing in this class runs them; the code that
        /// receives the object decides when and whether each one is invoked.
        /// </summary>
        public Action SaveAtendimento { get; set; }

        public Action ReloadGridAtemdimentoItens { get; set; }

        public Action ReloadGridAtemdimentoServicos { get; set; }

        public PPanel ParentPanel { get; set; }

        public PHidden HiddenTipoFinalizacao { get; set; }

        public UcAtendimentoDescontoAcrescimoOutrasDespesasArgs(AtendimentoVO atendimento, UcAtendimentoFaturamento ucAtendimentoFaturamento, UcOperacaoLiberacao operacaoLiberacaoControl, Action saveAtendimento, Action reloadGridAtemdimentoItens, Action reloadGridAtemdimentoServicos, PPanel parentPanel, PHidden hiddenTipoFinalizacao)
        {
            Atendimento = atendimento;
            UcAtendimentoFaturamento = ucAtendimentoFaturamento;
            OperacaoLiberacaoControl = operacaoLiberacaoControl;
            SaveAtendimento = saveAtendimento;
            ReloadGridAtemdimentoItens = reloadGridAtemdimentoItens;
            ReloadGridAtemdimentoServicos = reloadGridAtemdimentoServicos;
            ParentPanel = parentPanel;
            HiddenTipoFinalizacao = hiddenTipoFinalizacao;
        }
    }
}
