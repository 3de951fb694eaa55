using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Business.Arguments.EFD;

using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Manager;

namespace PelnoDex.Business.Cadastros.EFD
{
    public static class RegraTributariaBusiness
    {
        #region Members

        /// <summary>
        /// Returns false for every input; neither em nor regraTributaria is read.
        /// </summary>
        public static bool ExistsRegraTributaria(IEntityManager em, RegraTributariaVO regraTributaria)
        {
            return false;
        }

        #endregion
    }

    /// <summary>
    /// Groups the company, state, customer and product that are passed together when a tax rule is
    /// evaluated.
    /// </summary>
    public class RegraTributariaArgs
    {
        #region Properties

        public EmpresaVO Empresa { get; set; }

        public UnidadeFederativaVO UF { get; set; }

        public ClienteVO Cliente { get; set; }

        public ProdutoVO Produto { get; set; }

        #endregion
    }
}
