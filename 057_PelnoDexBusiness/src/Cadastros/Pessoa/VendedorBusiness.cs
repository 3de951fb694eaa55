/*
 * Checks a salesperson's password and loads a salesperson record by id.
 */
using System;
using System.Collections.Generic;

using PelnoDex.Domain.Entities.Cadastro.Atendimento;

using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Manager;
using Veltatec.Base.Utils;
using System.Linq.Expressions;

namespace PelnoDex.Business.Cadastros.Pessoa
{
    public static class VendedorBusiness
    {
        #region Methods

        public static bool IsVendedorAutenticado(VendedorVO vendedor, string senha)
        {
            // The stored Senha is compared with EncryptUtils.Encrypt of the typed password, so
            // stored passwords must be in that same encrypted form. A null vendedor fails.
            return vendedor != null && vendedor.Senha == EncryptUtils.Encrypt(senha);
        }

        /// <summary>
        /// The optional expressions are passed unchanged to GetEntityByCriteria, together with an
        /// Id-equality criteria built on the template instance.
        /// </summary>
        public static VendedorVO GetVendedor(double id, IEntityManager em, ICollection<Expression<Func<object>>> expressions = null)
        {
            VendedorVO vendedor = new VendedorVO();

            return EntityUtils.GetEntityByCriteria<VendedorVO>(
                 em,
                 vendedor,
                 expressions,
                 DetachedCriteria.New(
                     () => vendedor.Id == id));
        }

        #endregion
    }
}
