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
  using PelnoDex.Domain.Enums.Atendimento;
  using PelnoDex.Domain.Entities.Cadastro.Produto;

  /// <summary>
  /// Typed readers for the company's stock and pricing preferences. Most have two overloads: one
  /// that opens and disposes its own entity manager, and one that uses the caller's.
  /// </summary>
  public static class PreferenciaEmpresaEstoqueBusiness {

    /// <summary> 
    /// Retorna a preferência TabelaPrecoPadrao.
    /// </summary>
    /// <returns></returns>
    public static TabelaPrecoVO GetTabelaPrecoPadrao(EmpresaVO empresa) {
      // The entity manager is created for PelnoDexEntity and disposed on return. Nothing loaded
      // here stays attached to a manager the caller owns.
      using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity))) {
        // usarPreferenciaBancoDados is not passed, so this overload always uses the default of
        // false.
        return GetTabelaPrecoPadrao(em, empresa);
      }
    }

    /// <summary> 
    /// Retorna a preferência TabelaPrecoPadrao.
    /// </summary>
    /// <returns></returns>
    public static TabelaPrecoVO GetTabelaPrecoPadrao(IEntityManager em, EmpresaVO empresa, bool usarPreferenciaBancoDados = false) {
      string parametro = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "TabelaPrecoPadrao", usarPreferenciaBancoDados);

      TabelaPrecoVO filter = new TabelaPrecoVO();
      // The stored value is the key of the price list. The lookup runs on the same entity manager
      // that read the preference.
      return EntityUtils.GetEntityByKeys(em, filter, parametro);
    }

    /// <summary>
    /// Retorna a preferência CadastrarProdutoImportacaoXml.
    /// </summary>
    /// <returns></returns>
    public static bool IsCadastrarProdutoImportacaoXml(EmpresaVO empresa) {
      using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity))) {
        return IsCadastrarProdutoImportacaoXml(em, empresa);
      }
    }

    /// <summary>
    /// Retorna a preferência CadastrarProdutoImportacaoXml.
    /// </summary>
    /// <returns></returns>
    public static bool IsCadastrarProdutoImportacaoXml(IEntityManager em, EmpresaVO empresa) {
      string parametro = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "CadastrarProdutoImportacaoXml");

      return parametro.ToBoolean();
    }

    /// <summary>
    /// Retorna a preferência FormacaoPrecoTipo.
    /// </summary>
    /// <returns></returns>
    public static FormacaoPrecoTipoEnum GetFormacaoPrecoTipo(EmpresaVO empresa) {
      using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity))) {
        return GetFormacaoPrecoTipo(em, empresa);
      }
    }

    /// <summary>
    /// Retorna a preferência FormacaoPrecoTipo.
    /// </summary>
    /// <returns></returns>
    public static FormacaoPrecoTipoEnum GetFormacaoPrecoTipo(IEntityManager em, EmpresaVO empresa) {
      string parametro = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "FormacaoPrecoTipo");

      // The value is stored as the integer of a FormacaoPrecoTipoEnum member. If the numbers
      // behind that enum change, stored preferences will be read as different members.
      return parametro.ToInteger().GetEnumByValue<FormacaoPrecoTipoEnum>();
    }

    /// <summary>
    /// Retorna a preferência BalancaPrefixoEan.
    /// </summary>
    /// <returns></returns>
    public static int GetBalancaPrefixoEan(EmpresaVO empresa) {
      using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity))) {
        // This overload always reads with usarPreferenciaBancoDados left at false. The same holds
        // for the other parameterless scale wrappers below.
        return GetBalancaPrefixoEan(em, empresa);
      }
    }

    /// <summary>
    /// Retorna a preferência BalancaPrefixoEan.
    /// </summary>
    /// <returns></returns>
    public static int GetBalancaPrefixoEan(IEntityManager em, EmpresaVO empresa, bool usarPreferenciaBancoDados = false) {
      string propName = "BalancaPrefixoEan";
      string parametro = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, propName, usarPreferenciaBancoDados);

      // The EAN prefix is returned as an int, so any leading zeros in the stored text are dropped.
      // A prefix of "02" comes back as 2.
      return parametro.ToInteger();
    }

    /// <summary>
    /// Retorna a preferência BalancaTamanhoCodigo.
    /// </summary>
    /// <returns></returns>
    public static int GetBalancaTamanhoCodigo(EmpresaVO empresa) {
      using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity))) {
        return GetBalancaTamanhoCodigo(em, empresa);
      }
    }

    /// <summary>
    /// Retorna a preferência BalancaTamanhoCodigo.
    /// </summary>
    /// <returns></returns>
    public static int GetBalancaTamanhoCodigo(IEntityManager em, EmpresaVO empresa, bool usarPreferenciaBancoDados = false) {
      string propName = "BalancaTamanhoCodigo";
      string parametro = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, propName, usarPreferenciaBancoDados);

      // BalancaTamanhoCodigo, BalancaPosicaoInicialPeso and BalancaTamanhoPeso together describe
      // one scale barcode layout. Each is read on its own, so callers must check that the three
      // are consistent with each other.
      return parametro.ToInteger();
    }

    /// <summary>
    /// Retorna a preferência BalancaPosicaoInicialPeso.
    /// </summary>
    /// <returns></returns>
    public static int GetBalancaPosicaoInicialPeso(EmpresaVO empresa) {
      using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity))) {
        return GetBalancaPosicaoInicialPeso(em, empresa);
      }
    }

    /// <summary>
    /// Retorna a preferência BalancaPosicaoInicialPeso.
    /// </summary>
    /// <returns></returns>
    public static int GetBalancaPosicaoInicialPeso(IEntityManager em, EmpresaVO empresa, bool usarPreferenciaBancoDados = false) {
      string propName = "BalancaPosicaoInicialPeso";
      string parametro = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, propName, usarPreferenciaBancoDados);

      // The start position is returned as stored. Whether it counts from 0 or 1 is settled by the
      // code that slices the barcode.
      return parametro.ToInteger();
    }

    /// <summary>
    /// Retorna a preferência BalancaTamanhoPeso.
    /// </summary>
    /// <returns></returns>
    public static int GetBalancaTamanhoPeso(EmpresaVO empresa) {
      using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity))) {
        return GetBalancaTamanhoPeso(em, empresa);
      }
    }

    /// <summary>
    /// Retorna a preferência BalancaTamanhoPeso.
    /// </summary>
    /// <returns></returns>
    public static int GetBalancaTamanhoPeso(IEntityManager em, EmpresaVO empresa, bool usarPreferenciaBancoDados = false) {
      string propName = "BalancaTamanhoPeso";
      string parametro = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, propName, usarPreferenciaBancoDados);

      // The weight length is the number of barcode digits that hold the weight.
      return parametro.ToInteger();
    }

    /// <summary>
    /// Retorna a preferência BalancaImpressaoPorPeso.
    /// </summary>
    /// <returns></returns>
    public static bool IsBalancaImpressaoPorPeso(EmpresaVO empresa) {
      using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity))) {
        return IsBalancaImpressaoPorPeso(em, empresa);
      }
    }

    /// <summary>
    /// Retorna a preferência BalancaImpressaoPorPeso.
    /// </summary>
    /// <returns></returns>
    public static bool IsBalancaImpressaoPorPeso(IEntityManager em, EmpresaVO empresa, bool usarPreferenciaBancoDados = false) {
      string propName = "BalancaImpressaoPorPeso";
      string parametro = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, propName, usarPreferenciaBancoDados);

      return parametro.ToBoolean();
    }

    /// <summary>
    /// Retorna a preferência UtilizaPrecoAtacado.
    /// </summary>
    /// <returns></returns>
    public static bool IsUtilizaPrecoAtacado(EmpresaVO empresa) {
      using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity))) {
        return IsUtilizaPrecoAtacado(em, empresa);
      }
    }

    /// <summary>
    /// Retorna a preferência UtilizaPrecoAtacado.
    /// </summary>
    /// <returns></returns>
    public static bool IsUtilizaPrecoAtacado(IEntityManager em, EmpresaVO empresa) {
      string propName = "UtilizaPrecoAtacado";
      // There is no usarPreferenciaBancoDados parameter here or in the remaining readers, so they
      // always use GetParametroConfig's default source.
      string parametro = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, propName);

      return parametro.ToBoolean();
    }

    /// <summary>
    /// Retorna a preferência UtilizaReferenciaBusca.
    /// </summary>
    /// <returns></returns>
    public static bool IsUtilizaReferenciaBusca(EmpresaVO empresa) {
      using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity))) {
        return IsUtilizaReferenciaBusca(em, empresa);
      }
    }

    /// <summary>
    /// Retorna a preferência UtilizaReferenciaBusca.
    /// </summary>
    /// <returns></returns>
    public static bool IsUtilizaReferenciaBusca(IEntityManager em, EmpresaVO empresa) {
      string propName = "UtilizaReferenciaBusca";
      string parametro = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, propName);

      return parametro.ToBoolean();
    }

    /// <summary>
    /// Retorna a preferência UtilizarTabelaPrecoPadraoEtiqueta.
    /// </summary>
    /// <returns></returns>
    public static bool IsUtilizarTabelaPrecoPadraoEtiqueta(EmpresaVO empresa) {
      using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity))) {
        return IsUtilizarTabelaPrecoPadraoEtiqueta(em, empresa);
      }
    }

    /// <summary>
    /// Retorna a preferência UtilizarTabelaPrecoPadraoEtiqueta.
    /// </summary>
    /// <returns></returns>
    public static bool IsUtilizarTabelaPrecoPadraoEtiqueta(IEntityManager em, EmpresaVO empresa) {
      string propName = "UtilizarTabelaPrecoPadraoEtiqueta";
      string parametro = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, propName);

      return parametro.ToBoolean();
    }

    /// <summary>
    /// Retorna a preferência CadastrarProdutoComDescontoNaVendaHabilitado.
    /// </summary>
    /// <returns></returns>
    public static bool IsCadastrarProdutoComDescontoNaVendaHabilitado(EmpresaVO empresa) {
      using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity))) {
        return IsCadastrarProdutoComDescontoNaVendaHabilitado(em, empresa);
      }
    }

    /// <summary>
    /// Retorna a preferência CadastrarProdutoComDescontoNaVendaHabilitado.
    /// </summary>
    /// <returns></returns>
    public static bool IsCadastrarProdutoComDescontoNaVendaHabilitado(IEntityManager em, EmpresaVO empresa) {
      string propName = "CadastrarProdutoComDescontoNaVendaHabilitado";
      string parametro = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, propName);

      return parametro.ToBoolean();
    }

    /// <summary>
    /// Retorna a preferência BalancaCaminhoArquivoPadrao.
    /// </summary>
    /// <returns></returns>
    public static string GetBalancaCaminhoArquivoPadrao(EmpresaVO empresa) {
      using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity))) {
        return GetBalancaCaminhoArquivoPadrao(em, empresa);
      }
    }

    /// <summary>
    /// Retorna a preferência BalancaCaminhoArquivoPadrao.
    /// </summary>
    /// <returns></returns>
    public static string GetBalancaCaminhoArquivoPadrao(IEntityManager em, EmpresaVO empresa) {
      string propName = "BalancaCaminhoArquivoPadrao";
      string parametro = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, propName);

      // The path text is returned unchanged and may be null or empty. It applies only when
      // BalancaUsarCaminhoArquivoPadrao is set.
      return parametro;
    }

    /// <summary>
    /// Retorna a preferência BalancaUsarCaminhoArquivoPadrao.
    /// </summary>
    /// <returns></returns>
    public static bool IsBalancaUsarCaminhoArquivoPadrao(EmpresaVO empresa) {
      using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity))) {
        return IsBalancaUsarCaminhoArquivoPadrao(em, empresa);
      }
    }

    /// <summary>
    /// Retorna a preferência BalancaUsarCaminhoArquivoPadrao.
    /// </summary>
    /// <returns></returns>
    public static bool IsBalancaUsarCaminhoArquivoPadrao(IEntityManager em, EmpresaVO empresa) {
      string propName = "BalancaUsarCaminhoArquivoPadrao";
      string parametro = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, propName);

      return parametro.ToBoolean();
    }

    /// <summary>
    /// Retorna a preferência ExibirOpcoesBalancaAoEnviarCargaPDV.
    /// </summary>
    /// <returns></returns>
    public static bool IsExibirOpcoesBalancaAoEnviarCargaPDV(EmpresaVO empresa) {
      using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity))) {
        return IsExibirOpcoesBalancaAoEnviarCargaPDV(em, empresa);
      }
    }

    /// <summary>
    /// Retorna a preferência ExibirOpcoesBalancaAoEnviarCargaPDV.
    /// </summary>
    /// <returns></returns>
    public static bool IsExibirOpcoesBalancaAoEnviarCargaPDV(IEntityManager em, EmpresaVO empresa) {
      string propName = "ExibirOpcoesBalancaAoEnviarCargaPDV";
      string parametro = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, propName);

      return parametro.ToBoolean();
    }
  }
}
