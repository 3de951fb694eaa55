/*
 * Resolves the company's configured general-consumer customer from the "ClienteConsumidorGeral"
 * preference. The first overload opens and disposes its own entity manager, then delegates to the
 * second, which reads the preference id and loads the ClienteVW by that key. The Dictionary
 * variant loads nothing and only builds a key-only instance.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Util;

namespace PelnoDex.Business.Preferencias.Empresa.Cadastro
{
    public static class PreferenciaEmpresaClienteBusiness
    {
		public static ClienteVW GetClienteConsumidorGeral(EmpresaVO empresa)
		{
			// The manager is disposed before the caller gets the entity, so members not loaded
			// here may be unavailable.
			using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
				return GetClienteConsumidorGeral(em, empresa);
		}
		public static ClienteVW GetClienteConsumidorGeral(IEntityManager em, EmpresaVO empresa, IEnumerable<Expression<Func<object>>> expressions = null, bool usarPreferenciaBancoDados = false)
		{
			const string chavePreferenciaSistema = "ClienteConsumidorGeral";
			string idPreferenciaEmpresarial = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, chavePreferenciaSistema, usarPreferenciaBancoDados);

			// With no expressions the view is fetched by key alone; otherwise a criteria keyed on
			// the same id is passed with them.
			if (expressions == null)
				return EntityUtils.GetEntityByKeys<ClienteVW>(em, idPreferenciaEmpresarial);
			ClienteVW filtro = new ClienteVW();
			DetachedCriteria criteria = DetachedCriteria.NewFromKeys(filtro, idPreferenciaEmpresarial);
			return EntityUtils.GetEntityByCriteria(em, filtro, expressions, criteria);
		}
		public static ClienteVW GetClienteConsumidorGeralDictionary(EmpresaVO empresa)
		{
			const string chavePreferenciaSistema = "ClienteConsumidorGeral";
			string idPreferenciaEmpresarial = PreferenciaEmpresaBusiness.GetParametroConfig(empresa, chavePreferenciaSistema);

			ClienteVW consumidorGeral = new ClienteVW();
			// Only the primary key is set; every other field keeps its default.
			ManagedEntityUtils.SetPrimaryKey(consumidorGeral, idPreferenciaEmpresarial);
			return consumidorGeral;
		}
    }
}
