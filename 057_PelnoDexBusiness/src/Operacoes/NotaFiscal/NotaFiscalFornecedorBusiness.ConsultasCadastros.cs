/*
 * Supplier invoice helpers: they spread invoice-level freight, taxes and other charges over an
 * item by its share of the invoice total, look up invoice models and CFOP codes, parse TNFe date
 * and time text, and auto-register unit, NCM and CEST records. GetModelo and GetCfopSPED each have
 * a string-only overload that opens its own entity manager and delegates to the overload taking
 * one. The Cadastrar methods save through the caller's manager and return the new object.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Core;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Domain.Entities.Sistema.Relatorio;
using System;
using static Veltatec.Data.Utils.EntityUtils;
using Veltatec.Data.Utils;

namespace PelnoDex.Business.Operacoes.NotaFiscal
{
  public static partial class NotaFiscalFornecedorBusiness
  {
    /// <summary>
    /// Gives the item's net total as a percentage of the invoice total from GetTotalNota, so an
    /// item of 250 on a 1000 invoice gives 25. A zero invoice total throws, because decimal
    /// division by zero throws.
    /// </summary>
    public static decimal GetProporcaoNotaItem(NotaFiscalFornecedorItemVO notaFiscalItem)
    {
      decimal valorTotalNota = GetTotalNota(notaFiscalItem.NotaFiscalFornecedor);
      decimal retorno = (notaFiscalItem.ValorTotalLiquido * 100) / valorTotalNota;

      return retorno;
    }

    public static decimal GetFreteFaturamentoProporcional(NotaFiscalFornecedorItemVO notaFiscalItem)
    {
      var proporcao = GetProporcaoNotaItem(notaFiscalItem);
      // Per-unit share of the invoice freight. With freight 40, a proportion of 25 and a quantity
      // of 5, the result is 40 × 0.25 / 5 = 2.00, rounded to two places. A zero quantity throws.
      var valor = MathUtils.Round(notaFiscalItem.NotaFiscalFornecedor.FreteFaturamentoValor * (proporcao / 100) / notaFiscalItem.Quantidade, 2);
      return valor;
    }

    public static decimal GetImpostosFaturamentoProporcional(NotaFiscalFornecedorItemVO notaFiscalItem)
    {
      var proporcao = GetProporcaoNotaItem(notaFiscalItem);
      // Same apportioning as the freight version, applied to the invoice-level taxes.
      var valor = MathUtils.Round(notaFiscalItem.NotaFiscalFornecedor.ImpostosFaturamentoValor * (proporcao / 100) / notaFiscalItem.Quantidade, 2);
      return valor;
    }

    public static decimal GetOutrosFaturamentoProporcional(NotaFiscalFornecedorItemVO notaFiscalItem)
    {
      var proporcao = GetProporcaoNotaItem(notaFiscalItem);
      // Same apportioning again, applied to the other invoice-level charges.
      var valor = MathUtils.Round(notaFiscalItem.NotaFiscalFornecedor.OutrosFaturamentoValor * (proporcao / 100) / notaFiscalItem.Quantidade, 2);
      return valor;
    }

    public static RelatorioVO GetRelatorioDANFEEspelho()
    {
      return Repository.RelatoriosById[142];
    }

    public static NotaFiscalModeloVO GetModelo(string modelo)
    {

      // The manager is disposed as soon as the delegated lookup returns.
      using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), (DbConnectionInfo)null))
      {
        return GetModelo(em, modelo);
      }
    }

    public static NotaFiscalModeloVO GetModelo(IEntityManager em, string modelo)
    {
      NotaFiscalModeloVO modeloReturn = new NotaFiscalModeloVO();

      // Loads only the Id column of the model whose Id equals the given text. The new instance
      // serves as the query template.
      modeloReturn = EntityUtils.GetEntityByCriteria<NotaFiscalModeloVO>(em, modeloReturn, ExpressionList.New(() => modeloReturn.Id), DetachedCriteria.New(() => modeloReturn.Id == modelo));

      return modeloReturn;
    }

    public static EfdCfopVO GetCfopSPED(string cfop)
    {
      using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), (DbConnectionInfo)null))
      {
        return GetCfopSPED(em, cfop);
      }
    }

    public static EfdCfopVO GetCfopSPED(IEntityManager em, string cfop)
    {

      #region Verificando CFOP

      // Reads the first digit, so an empty string throws. Substring(1, 3) also needs at least four
      // characters.
      char tipo = cfop[0];
      if (tipo is '5')
      {
        // Maps an outgoing code to its matching incoming code, so 5102 becomes 1102.
        cfop = "1" + cfop.Substring(1, 3);
      }
      else if (tipo is '6')
      {
        cfop = "2" + cfop.Substring(1, 3);
      }

      EfdCfopVO cfopVO = new EfdCfopVO();
      // Id is numeric, so the text code is converted before it is compared.
      double cfopDouble = cfop.ToDouble();
      cfopVO = EntityUtils.GetEntityByCriteria<EfdCfopVO>(em, cfopVO, ExpressionList.New(() => cfopVO.Id, () => cfopVO.Descricao), DetachedCriteria.New(() => cfopVO.Id == cfopDouble));

      // When the mapped code has no row, the fallback depends on the original first digit. For
      // example, 5405 is first tried as 1405 and then as 1102. Other prefixes query the unchanged
      // code again.
      if (cfopVO is null)
      {
        cfopVO = new EfdCfopVO();
        if (tipo is '5')
        {
          cfopVO = EntityUtils.GetEntityByCriteria<EfdCfopVO>(em, cfopVO, ExpressionList.New(() => cfopVO.Id, () => cfopVO.Descricao), DetachedCriteria.New(() => cfopVO.Id == 1102));
        }
        else if (tipo is '6')
        {
          cfopVO = EntityUtils.GetEntityByCriteria<EfdCfopVO>(em, cfopVO, ExpressionList.New(() => cfopVO.Id, () => cfopVO.Descricao), DetachedCriteria.New(() => cfopVO.Id == 2102));
        }
        else
        {
          double cfopValue = cfop.ToDouble();
          cfopVO = EntityUtils.GetEntityByCriteria<EfdCfopVO>(em, cfopVO, ExpressionList.New(() => cfopVO.Id, () => cfopVO.Descricao), DetachedCriteria.New(() => cfopVO.Id == cfopValue));
        }
      }
      #endregion

      return cfopVO;
    }

    public static EfdCfopVO GetCfop(string cfop)
    {
      EfdCfopVO cfopVO = new EfdCfopVO();
      double cfopDouble = cfop.ToDouble();
      // Uses the lookup overload that takes no entity manager.
      cfopVO = EntityUtils.GetEntityByCriteria<EfdCfopVO>(cfopVO, ExpressionList.New(() => cfopVO.Id, () => cfopVO.Descricao), DetachedCriteria.New(() => cfopVO.Id == cfopDouble));
      return cfopVO;
    }

    public static EfdCfopVO BuildCfop(string cfop)
    {
      EfdCfopVO cfopVO = new EfdCfopVO();
      double cfopDouble = cfop.ToDouble();
      // Builds an unsaved entity carrying only the Id, without touching the database.
      cfopVO.Id = cfopDouble;
      return cfopVO;
    }

    public static EfdCfopVO BuildCfop(int cfop)
    {
      EfdCfopVO cfopVO = new EfdCfopVO();
      cfopVO.Id = cfop;
      return cfopVO;
    }

    public static DateTime ParseDateFromTNFe(string dateValue)
    {
      try
      {
        var dateOffset = DateTimeOffset.Parse(dateValue);
        // DateTimeOffset parsing accepts text with a UTC offset. .DateTime drops that offset and
        // keeps the clock time as written.
        return dateOffset.DateTime;
      }
      catch
      {
        try
        {
          return DateTime.Parse(dateValue);
        }
        catch
        {
          // Input that cannot be parsed, including null, yields the current local time instead of
          // an exception.
          return DateTime.Now;
        }
      }
    }

    public static TimeSpan ParseTimeFromTNFe(string dateValue)
    {
      try
      {
        return TimeSpan.Parse(dateValue);
      }
      catch
      {
        // If the text is not a valid time span, the current local time of day is returned instead.
        return DateTime.Now.TimeOfDay;
      }      
    }

    public static ProdutoUnidadeVO CadastrarProdutoUnidade(IEntityManager em, string unidade)
    {
      ProdutoUnidadeVO produtoUnidadeVO = new ProdutoUnidadeVO();
      produtoUnidadeVO.Sigla = unidade;
      // The description marks the unit as created automatically, and the unit code serves as its
      // abbreviation.
      produtoUnidadeVO.Descricao = unidade + " CADASTRADO AUTOMÁTICAMENTE";
      em.Save(produtoUnidadeVO);

      return produtoUnidadeVO;
    }

    public static EfdNcmVO CadastrarNCM(IEntityManager em, string ncm)
    {
      EfdNcmVO efdNcmVO = new EfdNcmVO();
      // The raw NCM code becomes the key, and the description flags the record for review.
      efdNcmVO.Id = ncm;
      efdNcmVO.Descricao = "NCM Cadastrado ao importar a NF Fornecedor - Verificar";
      em.Save(efdNcmVO);

      return efdNcmVO;
    }

    public static EfdCestVO CadastrarCest(IEntityManager em, string cest)
    {
      EfdCestVO efdCestVO = new EfdCestVO();
      efdCestVO.Id = cest;
      efdCestVO.Descricao = "CEST Cadastrado ao importar a NF Fornecedor - Verificar";
      em.Save(efdCestVO);

      return efdCestVO;
    }
  }
}
