/*
 * Resolves and stores user preference values as strings, keyed by parameter key, user and company.
 * Reads prefer the in-memory Repository caches: UsuarioParametros by key and
 * UsuarioParametroConfigs by config primary key. When the user has no config, reads fall back to
 * the parameter's DefaultValue. They query the database instead only when the parameter cache is
 * empty and an entity manager is given. Writes look the config row up in the database, patch any
 * cached copy in place and save only the Value column. By default they then call
 * PreferenciaBusiness.InitUsuarioParametroConfig.
 */
using System;
using System.Linq.Expressions;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.Core;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Sistema.Parametros;
using PelnoDex.Domain.Entities.Sistema.Usuario;

namespace PelnoDex.Business.Preferencias.Usuario
{
	public static class PreferenciaUsuarioBusiness
	{
		public const string EMPRESA_KEY = "Empresa";

		public static string GetParametroConfig(EmpresaVO empresa, UsuarioVO usuario, string key)
		{
			return GetParametroConfig(empresa, usuario, key, null);
		}

		public static string GetParametroConfig(EmpresaVO empresa, UsuarioVO usuario, string key, IEntityManager em)
		{
			// With neither a manager nor a loaded cache there is nowhere to read from, so this
			// fails before any lookup.
			if (em == null && Repository.UsuarioParametros == null)
				throw new Exception("Os parâmetros da usuário não foram carregados.");
			
			UsuarioParametroConfigVO usuarioParametroConfig = new UsuarioParametroConfigVO();

			// The database path runs only while the cache is empty. Once the cache is loaded it
			// wins, even when em is given.
			if (em != null && Repository.UsuarioParametros == null)
			{
				usuarioParametroConfig = EntityUtils.GetEntityByCriteria(em, usuarioParametroConfig, ExpressionList.New(() => usuarioParametroConfig.Value),
									        EntityUtils.GetCriteria(
										        () => usuarioParametroConfig.UsuarioParametro.Key == key,
										        () => usuarioParametroConfig.Usuario.Id == usuario.Id,
										        () => usuarioParametroConfig.Empresa.Id == empresa.Id));

				// No config row exists for this user and company, so the parameter definition's
				// DefaultValue is returned. For example, a user who never changed a flag gets its
				// default.
				if (usuarioParametroConfig == null)
				{
					UsuarioParametroVO usuarioParametro = new UsuarioParametroVO();
					usuarioParametro = EntityUtils.GetEntityByCriteria(em, usuarioParametro, ExpressionList.New(() => usuarioParametro.DefaultValue),
										EntityUtils.GetCriteria(
											() => usuarioParametro.Key == key));

					return usuarioParametro.DefaultValue;
				}
			}
			else
			{
				// Only the parameter's Id and the user and company references are filled, so that
				// PrimaryKey can serve as the cache key below.
				usuarioParametroConfig.UsuarioParametro = new UsuarioParametroVO();
				usuarioParametroConfig.UsuarioParametro.Id = Repository.UsuarioParametros[key].Id;
				usuarioParametroConfig.Usuario = usuario;
				usuarioParametroConfig.Empresa = empresa;

				if (!Repository.UsuarioParametroConfigs.ContainsKey(usuarioParametroConfig.PrimaryKey))
				{
					var usuarioParametro = Repository.UsuarioParametros[key];
					return usuarioParametro.DefaultValue;
				}
				else
				{
					usuarioParametroConfig = Repository.UsuarioParametroConfigs[usuarioParametroConfig.PrimaryKey];
				}
			}

			return usuarioParametroConfig.Value;
		}

		public static void SetParametroConfig(IEntityManager em, EmpresaVO empresa, UsuarioVO usuario, string key, PelnoDexEntity entity, bool reloadParameters = true)
		{
			UsuarioParametroConfigVO usuarioParametroConfig = new UsuarioParametroConfigVO();

			usuarioParametroConfig = EntityUtils.GetEntityByCriteria(em, usuarioParametroConfig
									, EntityUtils.GetCriteria(
										() => usuarioParametroConfig.UsuarioParametro.Key == key,
										() => usuarioParametroConfig.Usuario.Id == usuario.Id,
										() => usuarioParametroConfig.Empresa.Id == empresa.Id));

			// When reloadParameters is false, these references are set even on a row that was
			// found. A missing row becomes a new config built from the cached parameter
			// definition.
			if (!reloadParameters || usuarioParametroConfig == null)
			{
				UsuarioParametroVO usuarioParametro = Repository.UsuarioParametros[key];
				
				usuarioParametroConfig = usuarioParametroConfig ?? new UsuarioParametroConfigVO();
				usuarioParametroConfig.UsuarioParametro = usuarioParametro;
				usuarioParametroConfig.Usuario = usuario;
				usuarioParametroConfig.Empresa = empresa;
			}

			// Patches the cached config in place, so cache reads see the new value even when
			// reloadParameters is false.
			var cachedParam = Repository.UsuarioParametroConfigs.Get(usuarioParametroConfig.PrimaryKey);
			if (cachedParam != null)
			{
				cachedParam.Value = entity != null ? entity.PrimaryKey : null;
			}
			
			usuarioParametroConfig.Value = entity != null ? entity.PrimaryKey : null;

			em.Save(usuarioParametroConfig, () => usuarioParametroConfig.Value);

			if (reloadParameters)
			{
				PreferenciaBusiness.InitUsuarioParametroConfig();
			}
		}

		public static void SetParametroConfig(IEntityManager em, EmpresaVO empresa, UsuarioVO usuario, string key, object value, bool reloadParameters = true)
		{
			UsuarioParametroConfigVO usuarioParametroConfig = new UsuarioParametroConfigVO();

			usuarioParametroConfig = EntityUtils.GetEntityByCriteria(em, usuarioParametroConfig
									, EntityUtils.GetCriteria(
										() => usuarioParametroConfig.UsuarioParametro.Key == key,
										() => usuarioParametroConfig.Usuario.Id == usuario.Id,
										() => usuarioParametroConfig.Empresa.Id == empresa.Id));

			if (!reloadParameters || usuarioParametroConfig == null)
			{
				UsuarioParametroVO usuarioParametro = Repository.UsuarioParametros[key];
				
				usuarioParametroConfig = usuarioParametroConfig ?? new UsuarioParametroConfigVO();
				usuarioParametroConfig.UsuarioParametro = usuarioParametro;
				usuarioParametroConfig.Usuario = usuario;
				usuarioParametroConfig.Empresa = empresa;
			}

			var cachedParam = Repository.UsuarioParametroConfigs.Get(usuarioParametroConfig.PrimaryKey);
			if (cachedParam != null)
			{
				cachedParam.Value = value.FormatObject();
			}
			
			// Non-entity values are stored through FormatObject, and the boolean preferences
			// convert that string back with ToBoolean.
			usuarioParametroConfig.Value = value.FormatObject();

			em.Save(usuarioParametroConfig, () => usuarioParametroConfig.Value);

			if (reloadParameters)
			{
				PreferenciaBusiness.InitUsuarioParametroConfig();
			}
		}
	}
}
