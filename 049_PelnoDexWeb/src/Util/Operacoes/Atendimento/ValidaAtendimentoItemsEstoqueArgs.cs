/*
 * Pairs an AtendimentoItemVO with a ProdutoConsultaVW so both travel as one argument object;
 * either may be null.
 */
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Operacao.Atendimento;

namespace PelnoDex.Web.Util.Operacoes.Atendimento
{
    public class ValidaAtendimentoItemsEstoqueArgs
    {
        public AtendimentoItemVO AtendimentoItem { get; set; }
        public ProdutoConsultaVW ProdutoConsultaVW { get; set; }
    }
}
