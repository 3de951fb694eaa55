/*
 * Manages the stored electronic invoice record linked to a sale. It picks the next NFC-e number,
 * creates or reuses the record for a sale's model, series and number, and writes transmission
 * results, key, cancellation protocol and emission type back to it. Methods that take no entity
 * manager open their own, run a single transaction, and roll back and rethrow on any exception;
 * overloads that take one run inside the caller's unit of work. FinalizarNFe, GravarChave and
 * GravarProtocoloCancelamento save only their listed fields on the record they receive, such as
 * the one IniciarNFe returns.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Veltatec.NFe.Util.Utils;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.PDV.Business.Cadastros.Sistema;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Operacao.NFe;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;

namespace PelnoDex.PDV.Business.Operacoes.Venda
{
  public static class NfeBusiness
  {
    /// <summary>
    /// Returns the larger of two counters: the number from NfeParametroBusiness.GetUltimoNumero and
    /// the NfceUltimoNumero parameter, which is stored as text. For example, 120 and 125 give 125,
    /// and callers add one to get the next note.
    /// </summary>
    public static double GetNfceUltimoNumero(IEntityManager em)
    {
      var nfceParamVO = NfeParametroBusiness.GetNfceParametros(em);
      var ultimoNumeroNfce = NfeParametroBusiness.GetUltimoNumero(em, nfceParamVO);
      var nfceUltimoNumero = nfceParamVO.NfceUltimoNumero.ToDouble();

      // When both counters are zero there is no numbering history, so the parameter series must
      // parse to a nonzero integer. A series of "0" or non-numeric text raises an error instead of
      // returning zero.
      if (ultimoNumeroNfce == 0 && nfceUltimoNumero == 0 && (!int.TryParse(nfceParamVO.NfceSerie, out var serieNumero) || serieNumero == 0))
        throw new InvalidOperationException(string.Format("Série '{0}' inválida.", nfceParamVO.NfceSerie));

      if (ultimoNumeroNfce < nfceUltimoNumero)
        return nfceUltimoNumero;
      return ultimoNumeroNfce;
    }

    public static double GetNfceUltimoNumero()
    {
      using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
      {
        return GetNfceUltimoNumero(em);
      }
    }

    /// <summary>
    /// Overwrites only the NfceUltimoNumero text column, using the default double-to-string
    /// conversion, in a transaction of its own.
    /// </summary>
    public static void AtualizarNfceUltimoNumero(double ultimoNumero)
    {
      using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
      {
        try
        {
          em.BeginTransaction();
          var nfceParamVO = NfeParametroBusiness.GetNfceParametros(em);
          nfceParamVO.NfceUltimoNumero = ultimoNumero.ToString();
          em.Save(nfceParamVO, () => nfceParamVO.NfceUltimoNumero);
          em.CommitTransaction();
        }
        catch
        {
          em.RollbackTransaction();
          throw;
        }
      }
    }

    public static NfeVO IniciarNFe(VendaVO venda)
    {
      // A model 55 sale must already carry its series and number, because only model 65 gets these
      // values filled in below.
      if ((venda.Modelo == "55" && (string.IsNullOrEmpty(venda.Serie) || !venda.NumeroNf.HasValue)))
        throw new InvalidOperationException("NF-e não foi iniciada no Sistema Gestor.");

      using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
      {
        try
        {
          em.BeginTransaction();

          // For model 65, the series is stripped to digits and falls back to the parameter series
          // when empty. A missing number becomes the highest known number plus one, so a last
          // number of 41 gives 42. AlterarModeloVenda stores both on the sale in the same
          // transaction.
          if (NFeUtils.IsModelo65(venda.Modelo))
          {
            var serie = StringUtils.OnlyNumber(venda.Serie ?? string.Empty);
            var numeroNf = venda.NumeroNf;
            var nfceParamVO = NfeParametroBusiness.GetNfceParametros(em);
            if (string.IsNullOrEmpty(serie))
              serie = nfceParamVO.NfceSerie;

            numeroNf = numeroNf ?? GetNfceUltimoNumero(em) + 1;

            VendaBusiness.AlterarModeloVenda(em, venda, venda.Modelo, serie, numeroNf);
          }

          // These checks run after the model 65 step, so they test the values left on the sale by
          // AlterarModeloVenda.
          if (string.IsNullOrEmpty(venda.Modelo))
            throw new InvalidOperationException("Modelo da NF-e inválido.");

          if (string.IsNullOrEmpty(venda.Serie))
            throw new InvalidOperationException("Série da NF-e inválida.");

          if (!venda.NumeroNf.HasValue)
            throw new InvalidOperationException("Número da NF-e inválido.");

          var nfe = new NfeVO();
          // Looks for an existing record with the same model, series and number, loading only its
          // sale id. When none is found, a fresh unloaded NfeVO is used.
          nfe = EntityUtils.GetEntityByCriteria<NfeVO>(em,
                nfe,
                ExpressionList.New(() => nfe, () => nfe.Venda.Id),
                DetachedCriteria.New(() => nfe.Modelo == venda.Modelo, () => nfe.Serie == venda.Serie, () => nfe.NumeroNf == Convert.ToString(venda.NumeroNf)))
              ?? new NfeVO();

          if (nfe.IsLoaded)
          {
            // A number already bound to a different sale is refused rather than reused.
            if (nfe.Venda.Id != venda.Id)
              throw new InvalidOperationException(string.Format("A NF-e modelo {0} série {1} número {2} pertence a outra venda (ID: {3}).", nfe.Modelo, nfe.Serie, nfe.NumeroNf, nfe.Venda.Id));
          }

          // The record is written when it is new, or when it has no protocol and its emission type
          // is not "1". A record with type "1" or with a protocol is returned unchanged. The code
          // value and emission type "1" are always written as fixed values.
          if (!nfe.IsLoaded || (string.IsNullOrEmpty(nfe.NumeroProtocolo) && nfe.TipoEmissao != "1"))
          {
            nfe.Venda = venda;
            nfe.NumeroNf = Convert.ToString(venda.NumeroNf);
            nfe.CodigoNf = "01522850";
            nfe.Modelo = venda.Modelo;
            nfe.Serie = venda.Serie;
            nfe.TipoEmissao = "1";
            em.Save(nfe, () => nfe.Venda, () => nfe.NumeroNf, () => nfe.CodigoNf, () => nfe.Modelo, () => nfe.Serie, () => nfe.TipoEmissao);
          }

          em.CommitTransaction();
          return nfe;
        }
        catch
        {
          em.RollbackTransaction();
          throw;
        }
      }
    }

    /// <summary>
    /// When no key is passed, the key is taken from the XML. Every result field is overwritten even
    /// when null, and Motivo goes through EntityUtils.FormatValues before the save.
    /// </summary>
    public static void FinalizarNFe(NfeVO nfe, string nfeXml, string chNFe, int? cStatus, string xMotivo, string nRec, string nProt, string procNfexml)
    {
      if (string.IsNullOrEmpty(chNFe) && !string.IsNullOrEmpty(nfeXml))
        chNFe = NFeUtils.GetChaveFromXml(nfeXml);

      using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
      {
        try
        {
          em.BeginTransaction();

          nfe.Chave = chNFe;
          nfe.XmlNFe = nfeXml;
          nfe.XmlProcessoNFe = procNfexml;
          nfe.NumeroRecibo = nRec;
          nfe.NumeroProtocolo = nProt;
          nfe.Status = cStatus;
          nfe.Motivo = xMotivo;
          EntityUtils.FormatValues(nfe, e => e.Motivo);

          em.Save(nfe, () => nfe.Chave, () => nfe.XmlNFe, () => nfe.XmlProcessoNFe, () => nfe.NumeroRecibo, () => nfe.NumeroProtocolo, () => nfe.Status, () => nfe.Motivo);
          em.CommitTransaction();
        }
        catch
        {
          em.RollbackTransaction();
          throw;
        }
      }
    }

    public static void GravarChave(NfeVO nfe, string chNFe)
    {
      using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
      {
        try
        {
          em.BeginTransaction();
          nfe.Chave = chNFe;
          em.Save(nfe, () => nfe.Chave);
          em.CommitTransaction();
        }
        catch
        {
          em.RollbackTransaction();
          throw;
        }
      }
    }

    public static void GravarProtocoloCancelamento(NfeVO nfe, int? cStatus, string xMotivo, string numeroProtocoloCancelamento, string xmlProcessoCancelamentoNFe)
    {
      // The new reason is appended to the existing one with no separator, and this is computed
      // before the transaction opens.
      var motivo = nfe.Motivo + xMotivo;

      using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
      {
        try
        {
          em.BeginTransaction();
          nfe.Status = cStatus;
          nfe.Motivo = motivo;
          nfe.NumeroProtocoloCancelamento = numeroProtocoloCancelamento;
          nfe.XmlProcessoCancelamentoNFe = xmlProcessoCancelamentoNFe;
          EntityUtils.FormatValues(nfe, e => e.Motivo);

          em.Save(nfe, () => nfe.Status, () => nfe.Motivo, () => nfe.NumeroProtocoloCancelamento, () => nfe.XmlProcessoCancelamentoNFe);
          em.CommitTransaction();
        }
        catch
        {
          em.RollbackTransaction();
          throw;
        }
      }
    }

    public static NfeVO GetNFe(VendaVO venda, IEnumerable<Expression<Func<object>>> expressionsUsed = null)
    {
      return GetNFe(venda?.Id, expressionsUsed);
    }

    /// <summary>
    /// A null id returns null without opening an entity manager.
    /// </summary>
    public static NfeVO GetNFe(double? vendaId, IEnumerable<Expression<Func<object>>> expressionsUsed = null)
    {
      if (!vendaId.HasValue)
        return null;
      using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
      {
        return GetNFe(em, vendaId, expressionsUsed);
      }
    }

    public static NfeVO GetNFe(IEntityManager em, VendaVO venda, IEnumerable<Expression<Func<object>>> expressionsUsed = null)
    {
      return GetNFe(em, venda?.Id, expressionsUsed);
    }

    public static NfeVO GetNFe(IEntityManager em, double? vendaId, IEnumerable<Expression<Func<object>>> expressionsUsed = null)
    {
      if (!vendaId.HasValue)
        return null;
      var nfe = new NfeVO();
      // Default field list used when the caller passes none. Callers that need TipoEmissao or
      // NumeroProtocolo must list those fields themselves, as GetNFeValida does.
      expressionsUsed = expressionsUsed ?? ExpressionList.New(() => nfe.Venda.Id, () => nfe.Modelo, () => nfe.Serie, () => nfe.NumeroNf, () => nfe.Status, () => nfe.Chave, () => nfe.XmlNFe, () => nfe.XmlProcessoNFe);
      nfe = EntityUtils.GetEntityByCriteria<NfeVO>(em, nfe, expressionsUsed, DetachedCriteria.New(() => nfe.Venda.Id == vendaId));
      return nfe;
    }

    public static NfeVO GetNFeValida(VendaVO venda)
    {
      using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
      {
        return GetNFeValida(em, venda);
      }
    }

    public static NfeVO GetNFeValida(IEntityManager em, VendaVO venda)
    {
      if (venda?.Id == null)
        return null;
      var nfe = new NfeVO();
      // Loads exactly the fields that IsNFeValida reads, plus the sale id.
      nfe = GetNFe(em, venda, ExpressionList.New(() => nfe.Venda.Id, () => nfe.Modelo, () => nfe.Serie, () => nfe.NumeroNf, () => nfe.TipoEmissao, () => nfe.NumeroProtocolo, () => nfe.Status, () => nfe.XmlNFe));
      return IsNFeValida(nfe) ? nfe : null;
    }

    /// <summary>
    /// A record is valid when it has XML and either a protocol number, or model 65 with an offline
    /// emission type and a status that allows offline use.
    /// </summary>
    internal static bool IsNFeValida(NfeVO pNfe)
    {
      if (pNfe?.XmlNFe == null)
        return false;
      if (!string.IsNullOrEmpty(pNfe.NumeroProtocolo))
        return true;
      if (NFeUtils.IsModelo65(pNfe.Modelo)
        && NFeUtils.IsTipoEmissaoOffLine(pNfe.TipoEmissao)
        && IsStatusQuePermiteOffline(pNfe.Status))
        return true;
      return false;
    }

    public static bool ContemNFeValida(VendaVO venda)
    {
      if (venda?.Id == null)
        return false;
      using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
      {
        return ContemNFeValida(em, venda);
      }
    }

    public static bool ContemNFeValida(IEntityManager em, VendaVO venda)
    {
      if (venda?.Id == null)
        return false;
      var nfe = GetNFeValida(em, venda);
      return nfe != null;
    }

    public static bool ContemNFe(VendaVO venda)
    {
      if (venda?.Id == null)
        return false;
      using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
      {
        var nfe = new NfeVO();
        // Loads only the key, so any record for the sale counts, whether valid or not.
        nfe = GetNFe(em, venda, ExpressionList.New(() => nfe.Chave));
        return nfe != null;
      }
    }

    public static void ChecarSeNFePercenteAVenda(VendaVO venda, NfeVO nfe)
    {
      // NumeroNf is stored as text but compared as a number, so "042" matches 42.
      if (nfe.Modelo != venda.Modelo
          || nfe.Serie != venda.Serie
          || Convert.ToDouble(nfe.NumeroNf) != venda.NumeroNf)
      {
        throw new InvalidOperationException(string.Format("A venda '{0}' contém informação (modelo: {1} - série: {2} - número: {3}) pertencente à outra NF-e.", venda.Id, venda.Modelo, venda.Serie, venda.NumeroNf));
      }
    }

    public static void AtribuirTipoEmissaoNFe(NfeVO nfe, string tipoEmissao)
    {
      nfe.TipoEmissao = tipoEmissao;
      // Writes only TipoEmissao through EntityUtils.SaveSingleOperation, with no entity manager
      // supplied by the caller.
      EntityUtils.SaveSingleOperation(nfe, () => nfe.TipoEmissao);
    }

    public static void AtribuirTipoEmissaoNFe(NfeVO nfe, int tipoEmissao)
    {
      AtribuirTipoEmissaoNFe(nfe, Convert.ToString(tipoEmissao));
    }

    /// <summary>
    /// Deletes every record linked to the sale inside the caller's transaction, and does nothing
    /// when the sale or its id is null.
    /// </summary>
    public static void ExluirNFe(IEntityManager em, VendaVO venda)
    {
      if (venda?.Id == null)
        return;
      var nfe = new NfeVO();
      em.Delete(nfe, DetachedCriteria.New(() => nfe.Venda.Id == venda.Id));
    }

    public static bool IsStatusQuePermiteOffline(int? cStatus)
    {
      if (!cStatus.HasValue) return false;

      // A null status returns false. Otherwise, only 0, 997, 225 and 999 let an offline model 65
      // note count as valid.
      return CollectionUtils.In<int?>(cStatus, 0, 997, 225, 999);
    }
  }
}
