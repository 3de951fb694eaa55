/*
 * Reads the mobile company preferences: database name, server name, update deadline date and how
 * many days old orders are kept. Each value comes from
 * PreferenciaEmpresaBusiness.GetParametroConfig as a string, and the typed getters convert it.
 * Every setting has two overloads: one looks the value up with a given IEntityManager, and the
 * other opens a PelnoDexEntity manager, delegates to the first and disposes the manager on return.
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

namespace PelnoDex.Business.Preferencias.Empresa.Mobile.Cadastro
{
  public static class PreferenciaEmpresaMobileBusiness
  {

    public static string GetBancodeDadosMobile(EmpresaVO empresa)
    {
      // The manager lives for this single lookup only. Callers that read several settings can pass
      // one manager to the other overload instead.
      using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
      {
        // The database-read flag is not passed here. So when the Repository parameter cache is
        // loaded it supplies the value, and the manager is not queried.
        return GetBancodeDadosMobile(em, empresa);
      }
    }

    public static string GetBancodeDadosMobile(IEntityManager em, EmpresaVO empresa)
    {
      // The key is matched literally against EmpresaParametro.Key, both in the database criteria
      // and in the cached parameter index.
      var key = "BancodeDados"; // nome da preferência da empresa
      return PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, key);
    }

    public static string GetNomeServidorMobile(EmpresaVO empresa)
    {
      using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
      {
        return GetNomeServidorMobile(em, empresa);
      }
    }

    public static string GetNomeServidorMobile(IEntityManager em, EmpresaVO empresa)
    {
      var key = "NomeServidor"; // nome da preferência da empresa
      return PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, key);
    }

    public static DateTime GetDataLimiteAtualizacaoMobile(EmpresaVO empresa)
    {
      using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
      {
        return GetDataLimiteAtualizacaoMobile(em, empresa);
      }
    }

    public static DateTime GetDataLimiteAtualizacaoMobile(IEntityManager em, EmpresaVO empresa)
    {
      var key = "DataLimiteAtualizacao";
      var value = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, key);
      // When the company has no value and the parameter has no row, the database path yields "".
      // ConvertibleUtils decides how that string becomes a date.
      return ConvertibleUtils.ToDateTime(value);
    }
    public static int GetQtdDiasParaManterPedidosAntigosMobile(EmpresaVO empresa)
    {
      using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
      {
        return GetQtdDiasParaManterPedidosAntigosMobile(em, empresa);
      }
    }

    public static int GetQtdDiasParaManterPedidosAntigosMobile(IEntityManager em, EmpresaVO empresa)
    {
      var key = "QtdDiasParaManterPedidosAntigosMobile";
      var value = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, key);
      // The stored text, or the parameter default, is parsed by ConvertibleUtils, which decides
      // the result for empty or non-numeric input.
      return ConvertibleUtils.ToInteger(value);
    }
  }
}
