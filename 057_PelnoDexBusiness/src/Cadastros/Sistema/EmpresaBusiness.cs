using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Sistema.Usuario;

using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;

namespace PelnoDex.Business.Cadastros.Sistema
{
    public static class EmpresaBusiness
    {
        #region Methods

        /// <summary>
        /// Finds the company, with its address and phone, by Id. The expressions select which
        /// members are loaded; without an entity manager one is opened for the read.
        /// </summary>
        public static EmpresaVW GetEmpresa(double id, IEntityManager em, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            EmpresaVW empresa = new EmpresaVW();
            DetachedCriteria criteria = DetachedCriteria.New(() => empresa.Id == id);

            if (em == null)
                return EntityUtils.GetEntityByCriteria(empresa, expressions, criteria);

            return EntityUtils.GetEntityByCriteria(em, empresa, expressions, criteria);
        }

        public static EmpresaVW GetEmpresa(double id, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            return GetEmpresa(id, null, expressions);
        }

        /// <summary>
        /// Finds the company row itself (without the view's address and phone) by Id.
        /// </summary>
        public static EmpresaVO GetEmpresaVO(double id, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            EmpresaVO empresa = new EmpresaVO();

            return EntityUtils.GetEntityByCriteria(empresa, expressions, DetachedCriteria.New(() => empresa.Id == id));
        }

        /// <summary>
        /// The company's CNPJ, or null when the company is not found.
        /// </summary>
        public static string GetCnpj(double id)
        {
            EmpresaVO empresa = new EmpresaVO();
            empresa = GetEmpresaVO(id, ExpressionList.New(() => empresa.PessoaJuridica.Pessoa.CpfCnpj));

            return empresa?.PessoaJuridica?.Pessoa?.CpfCnpj;
        }

        /// <summary>
        /// A user reaches a company when an access row links them.
        /// </summary>
        public static bool HasUsuarioAcessoEmpresa(UsuarioVO usuario, double? empresaId)
        {
            UsuarioAcessoEmpresaVO acesso = new UsuarioAcessoEmpresaVO();

            return EntityUtils.GetAll(acesso, ExpressionList.New(() => acesso.Empresa.Id),
                                      DetachedCriteria.New(() => acesso.Usuario.Id == usuario.Id,
                                                           () => acesso.Empresa.Id == empresaId)).Any();
        }

        /// <summary>
        /// True when the user has an access row for every registered company.
        /// </summary>
        public static bool HasUsuarioAcessoTodasEmpresas(UsuarioVO usuario)
        {
            UsuarioAcessoEmpresaVO acesso = new UsuarioAcessoEmpresaVO();
            EmpresaVO empresa = new EmpresaVO();

            HashSet<double?> acessos = new HashSet<double?>(EntityUtils.GetAll(acesso, ExpressionList.New(() => acesso.Empresa.Id),
                                                                               DetachedCriteria.New(() => acesso.Usuario.Id == usuario.Id))
                                                                       .Select(x => x.Empresa.Id));

            return EntityUtils.GetAll(empresa, ExpressionList.New(() => empresa.Id))
                              .All(x => acessos.Contains(x.Id));
        }

        #endregion
    }
}
