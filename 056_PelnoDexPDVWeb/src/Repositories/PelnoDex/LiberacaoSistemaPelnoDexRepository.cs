/*
 * Returns the integrator business layer's release status for the current company unchanged. Unlike
 * the base ValidarLiberacao, it passes no module name, only a true flag, and does not pass the
 * result to LiberacaoPdvHelper.
 */
using PelnoDex.PDV.Model.Models.Operacoes.Liberacao;
using PelnoDex.PDV.Web.IntegratorBusiness;
using PelnoDex.PDV.Web.Repositories.Contracts;

namespace PelnoDex.PDV.Web.Repositories.PelnoDex
{
    public class LiberacaoSistemaPelnoDexRepository : PelnoDexRepository, ILiberacaoSistemaRepository
    {
        public LiberacaoSistemaDtoResponse ChecarLiberacao()
        {
            var liberacao = PelnoDexIntegratorBusiness.ChecarLiberacao(EmpresaId, true);
            return liberacao;
        }
    }
}
