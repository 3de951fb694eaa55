/*
 * Reports the current company's system release status by asking
 * SafeIntegratorBusiness.ChecarLiberacao with EmpresaId and a fixed true flag.
 */
using PelnoDex.PDV.Model.Models.Operacoes.Liberacao;
using PelnoDex.PDV.Web.Config;
using PelnoDex.PDV.Web.IntegratorBusiness;
using PelnoDex.PDV.Web.Repositories.Contracts;

namespace PelnoDex.PDV.Web.Repositories.Safe
{
    public class LiberacaoSistemaSafeRepository : SafeRepository, ILiberacaoSistemaRepository
    {
        public LiberacaoSistemaDtoResponse ChecarLiberacao()
        {
            return SafeIntegratorBusiness.ChecarLiberacao(EmpresaId, true);
        }
    }
}
