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

namespace PelnoDex.Business.Preferencias.Empresa.Operacoes.CentralCredito
{
  /// <summary>
  /// Credit-centre settings, read without an entity manager, so the company parameter cache must
  /// already be loaded or the lookup throws.
  /// </summary>
  public static class PreferenciaEmpresaCentralCreditoBusiness
  {
    /// <summary>
    /// Gets  o Centro de Custo da central de crédito
    /// </summary>
    /// <returns> Central Credito Centro Custo</returns>
    public static FinanceiroCentroCustoVO GetCentroCustoCentralCredito(EmpresaVO empresa)
    {
      // The stored value is the key of a cost centre, which is then loaded as an entity.
      var key = "CentralCreditoCentroCusto";
      var value = PreferenciaEmpresaBusiness.GetParametroConfig(empresa, key);
      var centroCusto = new FinanceiroCentroCustoVO();
      // An empty value, meaning no saved value and no default, is still passed on as the entity
      // key.
      centroCusto = EntityUtils.GetEntityByKeys(centroCusto, value);
      return centroCusto;
    }

    /// <summary>
    /// Gets quantos dias antes do dia do laçamento com vencimento para fechamento da fatura
    /// </summary>
    /// <returns> Dias Antes Vencimento Fechamento Fatura</returns>
    public static int GetDiasAntesVencimentoFechamentoFatura(EmpresaVO empresa)
    {
      // Stored as text and converted to a number of days, so a non-numeric saved value depends on
      // how ToInteger converts it.
      var key = "DiasAntesVencimentoFechamentoFatura";
      var value = PreferenciaEmpresaBusiness.GetParametroConfig(empresa, key);
      return ConvertibleUtils.ToInteger(value);
    }
  }
}
