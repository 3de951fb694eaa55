/*
 * Holds two ServicoItemVO references, an origin service item and a new one, filled together by the
 * two-argument constructor or set later through the public fields.
 */
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Operacao.OrdemServico;

namespace PelnoDex.Business.Operacoes.Atendimento
{
    public class AtendimentoServicoBond
    {
        public ServicoItemVO ServicoItemOrigem;
        public ServicoItemVO NovoServicoItem;

        public AtendimentoServicoBond(ServicoItemVO servicoItemOrigem, ServicoItemVO novoServicoItem)
        {
            this.ServicoItemOrigem = servicoItemOrigem;
            this.NovoServicoItem = novoServicoItem;
        }

        /// <summary>
        /// Leaves both fields null until they are assigned.
        /// </summary>
        public AtendimentoServicoBond()
        {
        }
    }
}
