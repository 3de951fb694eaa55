/*
 * Holds two AtendimentoItemVO references, an origin item and a new item, filled together by the
 * two-argument constructor or set later through the public fields.
 */
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using Veltatec.Data.Utils;

namespace PelnoDex.Business.Operacoes.Atendimento
{
    public class AtendimentoItemBond
    {
        public AtendimentoItemVO AtendimentoItemOrigem;
        public AtendimentoItemVO NovoAtendimentoItem;

        public AtendimentoItemBond(AtendimentoItemVO atendimentoItemOrigem, AtendimentoItemVO novoAtendimentoItem)
        {
            this.AtendimentoItemOrigem = atendimentoItemOrigem;
            this.NovoAtendimentoItem = novoAtendimentoItem;
        }

        /// <summary>
        /// Leaves both fields null until they are assigned.
        /// </summary>
        public AtendimentoItemBond()
        {
        }

    }
}
