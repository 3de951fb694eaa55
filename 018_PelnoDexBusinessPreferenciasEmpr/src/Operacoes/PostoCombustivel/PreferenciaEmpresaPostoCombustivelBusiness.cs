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

namespace PelnoDex.Business.Preferencias.Empresa.Operacoes.PostoCombustivel
{
  /// <summary>
  /// Fuel-station daily log options for a company.
  /// </summary>
  public static class PreferenciaEmpresaPostoCombustivelBusiness
  {
    /// <summary>
    /// Bloquear Intercalar Dias Lmc preferência da empresa 
    /// </summary>
    /// <returns> Bloquear Intercalar Dias Lmc </returns>
    public static bool IsBloquearIntercalarDiasLmc(EmpresaVO empresa)
    {
      using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
      {
        return PreferenciaEmpresaPostoCombustivelBusiness.IsBloquearIntercalarDiasLmc(em, empresa);
      }
    }

    /// <summary>
    /// Bloquear Intercalar Dias Lmc preferência da empresa 
    /// </summary>
    /// <returns> Bloquear Intercalar Dias Lmc </returns>
    public static bool IsBloquearIntercalarDiasLmc(IEntityManager em, EmpresaVO empresa)
    {
      // Read with the entity manager, so the database is used only when the cache is not loaded.
      var key = "BloquearIntercalarDiasLmc";
      var value = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, key);
      return ConvertibleUtils.ToBoolean(value);
    }
  }
}
