/*
 * Reads per-company comanda preferences. Each method passes a fixed preference name to
 * PreferenciaEmpresaBusiness.GetParametroConfig and turns the returned string into a bool, a
 * string or a VendedorVO. Overloads without an IEntityManager open one for PelnoDexEntity, call
 * the overload that takes it, and dispose it when that call returns. Where a method accepts
 * usarPreferenciaBancoDados, it forwards the flag unchanged to GetParametroConfig.
 */
namespace PelnoDex.Business.Preferencias.Empresa.Cadastro {
  using Veltatec.Base.Utils;
  using PelnoDex.Domain.Entities.Cadastro.Atendimento;
  using PelnoDex.Domain.Entities.Cadastro.Pessoa;
  using PelnoDex.Domain.Entities.Cadastro.Tabelas;
  using Veltatec.Data.Framework.Manager;
  using Veltatec.Data;
  using PelnoDex.Domain.Contracts;
  using Veltatec.Data.Utils;
  using System.Linq.Expressions;

  /// <summary>
  /// Holds no fields, so every call reads the preference again and nothing is cached between calls.
  /// </summary>
  public static class PreferenciaEmpresaComandaBusiness {

    /// <summary> 
    /// Retorna a preferência BloquearVendaClienteConsumidor.
    /// </summary>
    /// <returns></returns>
    public static bool IsBloqueadoVendaClienteConsumidor(IEntityManager em, EmpresaVO empresa, bool usarPreferenciaBancoDados = false) {
      string parametro = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "BloquearVendaClienteConsumidor", usarPreferenciaBancoDados);

      // ToBoolean runs directly on the read value, without the null-or-empty guard used by
      // IsLancarItensIndividualmenteGourmet.
      return parametro.ToBoolean();
    }

    /// <summary>
    /// Retorna a preferência MensagemAgradecimentoSaidaCliente.
    /// </summary>
    /// <returns></returns>
    public static string GetMensagemAgradecimentoSaidaCliente(IEntityManager em, EmpresaVO empresa, bool usarPreferenciaBancoDados = false) {
      string parametro = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "MensagemAgradecimentoSaidaCliente", usarPreferenciaBancoDados);

      // The preference text is returned as read, with no conversion or default of its own.
      return parametro;
    }

    /// <summary>
    /// Retorna a preferência PedirLocalizacaoAoAbrirComanda.
    /// </summary>
    /// <returns></returns>
    public static bool IsPedirLocalizacaoAoAbrirComanda(IEntityManager em, EmpresaVO empresa, bool usarPreferenciaBancoDados = false) {
      string parametro = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "PedirLocalizacaoAoAbrirComanda", usarPreferenciaBancoDados);

      return parametro.ToBoolean();
    }

    /// <summary>
    /// Retorna a preferência PedirLocalizacaoAoAbrirComanda.
    /// </summary>
    /// <returns></returns>
    public static bool IsPedirLocalizacaoAoAbrirComanda(EmpresaVO empresa, bool usarPreferenciaBancoDados = false) {
      // The manager exists only for this call, so callers that already hold one should use the
      // other overload to avoid opening a second.
      using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity))) {
        return IsPedirLocalizacaoAoAbrirComanda(em, empresa, usarPreferenciaBancoDados);
      }
    }

    /// <summary>
    /// Retorna a preferência VendedorPadraoTerminal.
    /// </summary>
    /// <returns></returns>
    public static VendedorVO GetVendedorPadraoTerminal(IEntityManager em, EmpresaVO empresa) {
      // This method takes no usarPreferenciaBancoDados, so GetParametroConfig runs with its own
      // default for that argument.
      string parametro = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "VendedorPadraoTerminal");

      // The empty VendedorVO only tells GetEntityByKeys which entity type to load. The preference
      // string supplies the key values.
      VendedorVO filter = new VendedorVO();
      return EntityUtils.GetEntityByKeys(filter, parametro);
    }

    /// <summary>
    /// Retorna a preferência LancarItensIndividualmenteGourmet.
    /// </summary>
    /// <returns></returns>
    public static bool IsLancarItensIndividualmenteGourmet(IEntityManager em, EmpresaVO empresa, bool usarPreferenciaBancoDados = false) {
      string parametro = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "LancarItensIndividualmenteGourmet", usarPreferenciaBancoDados);

      // A null or empty preference returns false before ToBoolean is reached. For example, an
      // unset value gives false, and a value that ToBoolean reads as true gives true.
      return !string.IsNullOrEmpty(parametro) && parametro.ToBoolean();
    }

    /// <summary>
    /// Retorna a preferência ImprimirCancelamentoComandaGourmet.
    /// </summary>
    /// <returns></returns>
    public static bool IsImprimirCancelamentoComandaGourmet(EmpresaVO empresa, bool usarPreferenciaBancoDados = false) {
      // The manager is disposed when the inner call returns, so nothing it loaded stays attached
      // to a manager the caller owns.
      using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity))) {
        return IsImprimirCancelamentoComandaGourmet(em, empresa, usarPreferenciaBancoDados);
      }
    }

    /// <summary>
    /// Retorna a preferência ImprimirCancelamentoComandaGourmet.
    /// </summary>
    /// <returns></returns>
    public static bool IsImprimirCancelamentoComandaGourmet(IEntityManager em, EmpresaVO empresa, bool usarPreferenciaBancoDados = false) {
      string parametro = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "ImprimirCancelamentoComandaGourmet", usarPreferenciaBancoDados);

      return parametro.ToBoolean();
    }

    /// <summary>
    /// Retorna a preferência EnviarRalbetoCancelamentoComanda.
    /// </summary>
    /// <returns></returns>
    public static bool IsEnviarRalbetoCancelamentoComanda(IEntityManager em, EmpresaVO empresa, bool usarPreferenciaBancoDados = false) {
      string parametro = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "EnviarRalbetoCancelamentoComanda", usarPreferenciaBancoDados);

      // This uses the same guard as IsLancarItensIndividualmenteGourmet: null or empty text yields
      // false without calling ToBoolean.
      return !string.IsNullOrEmpty(parametro) && parametro.ToBoolean();
    }

  }
}
