/*
 * Resolves a named company parameter for one company, either from the database through an
 * IEntityManager or from the Repository dictionaries. GetParametroConfig returns the company's
 * value or else the parameter DefaultValue. GetParametroEmpresaConfig returns the config entity
 * itself, or null, with no default. The database is used only when a manager is given and either
 * the caller forces it or Repository.EmpresaParametros is null; otherwise the cache wins.
 */
using System;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.Core;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Sistema.Empresa;
using PelnoDex.Domain.Entities.Sistema.Parametros;

namespace PelnoDex.Business.Preferencias.Empresa
{

  public static class PreferenciaEmpresaBusiness
  {
    /*
      Regras: Empresa, Parametros (config)
    */

    #region Configurações
    public static string GetParametroConfig(EmpresaVO empresa, string key)
    {
      return GetParametroConfig(null, empresa, key, false);
    }

    public static string GetParametroConfig(EmpresaVO empresa, string key, bool usarPreferenciaBancoDados)
    {
      // Passing true here changes nothing, because with a null manager the database branch is
      // never taken.
      return GetParametroConfig(null, empresa, key, usarPreferenciaBancoDados);
    }

    public static string GetParametroConfig(IEntityManager em, EmpresaVO empresa, string key, bool usarPreferenciaBancoDados = false)
    {
      // This throws when neither source exists: there is no manager to query and no loaded cache.
      if (em == null && Repository.EmpresaParametros == null)
      {
        throw new Exception("Os parâmetros da empresa não foram carregados.");
      }
      #region Último parâmetro salvo

      var empresaParametroConfig = new EmpresaParametroConfigVO();
      // Example: with a manager, flag false and the cache loaded, the lookup uses the cache below.
      // With a manager, flag false and the cache null, it queries the database.
      if (em != null && (usarPreferenciaBancoDados || Repository.EmpresaParametros == null))
      {
        empresaParametroConfig = EntityUtils.GetEntityByCriteria(em, empresaParametroConfig,
          ExpressionList.New(() => empresaParametroConfig.Value),
          EntityUtils.GetCriteria(
            () => empresaParametroConfig.EmpresaParametro.Key == key,
            () => empresaParametroConfig.Empresa.Id == empresa.Id));

        if (empresaParametroConfig == null)
        {
          var empresaParametro = new EmpresaParametroVO();
          empresaParametro = EntityUtils.GetEntityByCriteria(em, empresaParametro,
            ExpressionList.New(() => empresaParametro.DefaultValue),
            EntityUtils.GetCriteria(
              () => empresaParametro.Key == key));

          // A key with neither a company value nor a parameter row yields "", not null.
          return empresaParametro?.DefaultValue ?? "";
        }
        return empresaParametroConfig.Value;
      }
      empresaParametroConfig.EmpresaParametro = new EmpresaParametroVO();
      // The code only reaches this point when Repository.EmpresaParametros is non-null. The
      // partial config only supplies the PrimaryKey used to index EmpresaParametroConfigs.
      empresaParametroConfig.EmpresaParametro.Id = Repository.EmpresaParametros[key].Id;
      empresaParametroConfig.Empresa = empresa;
      if (!Repository.EmpresaParametroConfigs.ContainsKey(empresaParametroConfig.PrimaryKey))
      {
        var k = Repository.EmpresaParametros[key];
        // The default is returned exactly as cached, with no "" fallback like the one on the
        // database path.
        return k.DefaultValue;
      }
      empresaParametroConfig = Repository.EmpresaParametroConfigs[empresaParametroConfig.PrimaryKey];
      return empresaParametroConfig.Value;

      #endregion Último parâmetro salvo
    }

    public static EmpresaParametroConfigVO GetParametroEmpresaConfig(IEntityManager em, EmpresaVO empresa, string key, bool usarPreferenciaBancoDados = false)
    {
      if (em == null && Repository.EmpresaParametros == null)
      {
        throw new Exception("Os parâmetros da empresa não foram carregados.");
      }
      #region Último parâmetro salvo

      var empresaParametroConfig = new EmpresaParametroConfigVO();
      if (em != null && (usarPreferenciaBancoDados || Repository.EmpresaParametros == null))
      {
        empresaParametroConfig = EntityUtils.GetEntityByCriteria(em, empresaParametroConfig,
          ExpressionList.New(() => empresaParametroConfig.Value),
          EntityUtils.GetCriteria(
            () => empresaParametroConfig.EmpresaParametro.Key == key,
            () => empresaParametroConfig.Empresa.Id == empresa.Id));

        // This is null when the company has no saved value. The projection lists only Value.
        return empresaParametroConfig;
      }
      empresaParametroConfig.EmpresaParametro = new EmpresaParametroVO();
      empresaParametroConfig.EmpresaParametro.Id = Repository.EmpresaParametros[key].Id;
      empresaParametroConfig.Empresa = empresa;
      if (!Repository.EmpresaParametroConfigs.ContainsKey(empresaParametroConfig.PrimaryKey))
      {
        // No default is substituted here, so callers must handle null.
        return null;
      }

      return Repository.EmpresaParametroConfigs[empresaParametroConfig.PrimaryKey];

      #endregion Último parâmetro salvo
    }
    #endregion
  }
}
