/*
 * Exposes five yes/no company preferences for service orders and attendances. They cover enabling
 * service orders, limiting each attendance to one service, using surcharge or other expenses on
 * attendance services, and auto-filling the technician. Each setting is a pair of overloads: the
 * one without an IEntityManager opens a PelnoDexEntity manager, calls the other and disposes the
 * manager afterwards. PreferenciaEmpresaBusiness.GetParametroConfig returns the stored string, and
 * ConvertibleUtils.ToBoolean turns it into the flag.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Sistema.Empresa;
using PelnoDex.Domain.Entities.Sistema.Parametros;

namespace PelnoDex.Business.Preferencias.Empresa.OrdemServico
{
  public static class PreferenciaEmpresaOrdemServicoBusiness
  {
    public static bool GetAtivarOrdemServico(EmpresaVO empresa)
    {
      // Opening a manager lets this call work before the Repository parameter cache is loaded.
      // Once the cache is loaded it answers the lookup, and this manager goes unused.
      using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
      {
        return PreferenciaEmpresaOrdemServicoBusiness.GetAtivarOrdemServico(em, empresa);
      }
    }
    public static bool GetAtivarOrdemServico(IEntityManager em, EmpresaVO empresa)
    {
      var key = "AtivarOrdemServico";
      var value = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, key);
      // The company's own value decides the flag, or the parameter default when the company has
      // none. How empty or unparseable text converts is left to ConvertibleUtils.
      return ConvertibleUtils.ToBoolean(value);
    }

    public static bool IsInserirApenasUmServicoPorAtendimento(EmpresaVO empresa)
    {
      using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
      {
        return PreferenciaEmpresaOrdemServicoBusiness.IsInserirApenasUmServicoPorAtendimento(em, empresa);
      }
    }
    public static bool IsInserirApenasUmServicoPorAtendimento(IEntityManager em, EmpresaVO empresa)
    {
      // The key has to equal the stored EmpresaParametro.Key exactly, because it is matched
      // literally in the database criteria and in the cached index.
      var key = "InserirApenasUmServicoPorAtendimento";
      var value = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, key);
      return ConvertibleUtils.ToBoolean(value);
    }

    public static bool IsUsaAcrescimoServicoAtendimento(EmpresaVO empresa)
    {
      using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
      {
        return PreferenciaEmpresaOrdemServicoBusiness.IsUsaAcrescimoServicoAtendimento(em, empresa);
      }
    }
    public static bool IsUsaAcrescimoServicoAtendimento(IEntityManager em, EmpresaVO empresa)
    {
      var key = "UsaAcrescimoServicoAtendimento";
      var value = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, key);
      return ConvertibleUtils.ToBoolean(value);
    }

    public static bool IsUsaOutrasDespesasServicoAtendimento(EmpresaVO empresa)
    {
      using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
      {
        return PreferenciaEmpresaOrdemServicoBusiness.IsUsaOutrasDespesasServicoAtendimento(em, empresa);
      }
    }
    public static bool IsUsaOutrasDespesasServicoAtendimento(IEntityManager em, EmpresaVO empresa)
    {
      var key = "UsaOutrasDespesasServicoAtendimento";
      var value = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, key);
      return ConvertibleUtils.ToBoolean(value);
    }

    public static bool AutoPreencherTecnicoServico(EmpresaVO empresa)
    {
      using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
      {
        return PreferenciaEmpresaOrdemServicoBusiness.AutoPreencherTecnicoServico(em, empresa);
      }
    }
    public static bool AutoPreencherTecnicoServico(IEntityManager em, EmpresaVO empresa)
    {
      // This method reads and converts the value exactly like its neighbours. Only its name lacks
      // the Is or Get prefix.
      var key = "AutoPreencherTecnicoServico";
      var value = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, key);
      return ConvertibleUtils.ToBoolean(value);
    }
  }
}
