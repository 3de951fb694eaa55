/*
 * Answers per-company CRM preference questions: whether CRM is among the company's modules,
 * optionally narrowed by a caller-supplied user check, and which default desistance reason record
 * is configured, with one overload opening its own entity manager and one reusing the caller's.
 */
using System;
using System.Linq;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Contracts;
using PelnoDex.Core;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Cadastro.CRM;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data;
using PelnoDex.Business.Preferencias.Sistema;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;

namespace PelnoDex.Business.Preferencias.Empresa.CRM
{
    public static class PreferenciaEmpresaCRMBusiness
    {
        /// <summary>
        /// Returns false when the company lacks CRM, never calling action; the user check runs only
        /// when both usuario and action are supplied, so supplying just one of them yields true.
        /// </summary>
        public static bool HasModulo(EmpresaVO empresa, UsuarioVO usuario = null, Func<UsuarioVO, bool> action = null)
        {
            if (Repository.ModulosPorEmpresa[empresa.PrimaryKey].Contains("CRM"))
            {
                if (action != null && usuario != null)
                {
                    return action(usuario);
                }
                return true;
            }

            return false;
        }

        public static AtendimentoDesistenciaMotivoVO GetAtendimentoDesistenciaMotivoPadrao(EmpresaVO empresa, bool usarPreferenciaBancoDados = false)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                return GetAtendimentoDesistenciaMotivoPadrao(em, empresa, usarPreferenciaBancoDados);

            }
        }
        
        public static AtendimentoDesistenciaMotivoVO GetAtendimentoDesistenciaMotivoPadrao(IEntityManager em, EmpresaVO empresa, bool usarPreferenciaBancoDados = false)
        {
            string key = "AtendimentoDesistenciaMotivoPadrao";
            string chaveRegistro = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, key, usarPreferenciaBancoDados);
            AtendimentoDesistenciaMotivoVO vo = new AtendimentoDesistenciaMotivoVO();
            // The blank instance serves as the template that GetEntityByKeys fills from
            // chaveRegistro, using the same em as the preference read above; its result replaces
            // vo.
            vo = EntityUtils.GetEntityByKeys<AtendimentoDesistenciaMotivoVO>(em, vo, chaveRegistro);
            return vo;
        }
    }
}
