/*
 * Imports a supplier NF-e, taken from a distribution download result, as a mirror note with its
 * items, all inside one database transaction. It first resolves the document model, the header
 * CFOP and the supplier. Any earlier mirror with the same company, supplier, model, series and
 * number is deleted together with its items. A new header is then built through
 * IniciarNotaFornecedorEspelho, and each det becomes an item matched to a product packaging by EAN
 * or by supplier code, with its tax values copied. Totals come from ICMSTot, the downloaded XML is
 * kept, and the header is saved and committed; any exception rolls everything back and is
 * rethrown.
 */
using System;
using Veltatec.Base.Utils;
using Veltatec.Base.Validators;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Veltatec.NFe.Client.Results;
using Veltatec.NFe.Model.InfNFe;
using Veltatec.NFe.Model.InfNFe.Detalhe;
using Veltatec.NFe.Model.InfNFe.Detalhe.Tributacao.Federal;
using Veltatec.NFe.Util;
using PelnoDex.Business.Cadastros.EFD;
using PelnoDex.Business.Cadastros.Pessoa;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Domain.Enums.NotaFiscal;

namespace PelnoDex.Business.Operacoes.NotaFiscal
{
  public static partial class NotaFiscalFornecedorBusiness
  {
    /// <summary>
    /// Needs a download result whose infNFe has ide, det, emit and total. The company and user are
    /// copied onto the new header, and the company Id also scopes the duplicate lookup and the
    /// packaging searches.
    /// </summary>
    public static void ImportarNotaFiscalEspelho(EmpresaVO empresa, UsuarioVO usuario, NFeDistDFeDownloadResult downloadNFeResult)
    {
      infNFe infNFe = downloadNFeResult?.infNFe;
      // A null download result leaves infNFe null, so it fails here with the same message as a
      // missing ide or det.
      if (infNFe?.ide == null || infNFe?.det == null)
      {
        throw new System.InvalidOperationException("nfeProc inválido.");
      }

      Veltatec.NFe.Model.InfNFe.Identificacao.ide iDe = infNFe.ide;
      // The model code is kept as an int and turned back into a string for the GetModelo lookup.
      int modelo = (int)infNFe.ide.mod;
      string serie = System.Convert.ToString(iDe.serie);
      // The number is stored as a double because the mirror's Numero is compared as a double in
      // the duplicate criteria.
      double numeroNF = ConvertibleUtils.ToDouble(iDe.nNF);
      // The CNPJ is preferred, and the CPF is used only when the CNPJ is empty.
      string cpfCnpjFornecedor = StringUtils.IsEmpty(infNFe.emit.CNPJ) ? infNFe.emit.CPF : infNFe.emit.CNPJ;
      // The NF-e Id attribute carries a non-numeric prefix before the access key, so only its
      // digits are kept.
      string chave = StringUtils.OnlyNumericChars(infNFe.Id);
      // The header CFOP comes from the first item. It falls back to 5102 when that item's prod or
      // CFOP is null.
      string cfopBase = System.Convert.ToString(infNFe.det[0]?.prod?.CFOP ?? 5102);

      using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
      {
        try
        {
          // Deleting the previous mirror and inserting the new one share this transaction, so a
          // failed reimport leaves the old mirror in place.
          em.BeginTransaction();

          var modeloVO = GetModelo(em, System.Convert.ToString(modelo));
          var cfopVO = GetCfopSPED(em, cfopBase);
          var fornecedor = PessoaBusiness.GetPessoaByCpfCnpj(em, cpfCnpjFornecedor);

          // Reprocessamento idempotente: remove anterior se existir
          var existente = new NotaFiscalFornecedorEspelhoVO();
          // Looks up a mirror by the five-field natural key. The result is null when none exists,
          // which skips the deletion.
          existente = EntityUtils.GetEntityByCriteria(
              em,
              existente,
              ExpressionList.New(
                  () => existente.Numero,
                  () => existente.Estado
              ),
              DetachedCriteria.New(
                  () => existente.Empresa.Id == empresa.Id,
                  () => existente.Pessoa.Id == fornecedor.Id,
                  () => existente.Modelo.Id == modeloVO.Id,
                  () => existente.Serie == serie,
                  () => existente.Numero == numeroNF
              )
          );

          if (existente != null)
          {
            var itemVO = new NotaFiscalFornecedorItemEspelhoVO();
            // Items are deleted before their header, so no item is left pointing at a removed
            // header.
            em.Delete(
                itemVO,
                DetachedCriteria.New(
                    () => itemVO.NotaFiscalFornecedorEspelho.Empresa.Id == existente.Empresa.Id,
                    () => itemVO.NotaFiscalFornecedorEspelho.Pessoa.Id == existente.Pessoa.Id,
                    () => itemVO.NotaFiscalFornecedorEspelho.Modelo.Id == existente.Modelo.Id,
                    () => itemVO.NotaFiscalFornecedorEspelho.Serie == existente.Serie,
                    () => itemVO.NotaFiscalFornecedorEspelho.Numero == existente.Numero
                )
            );

            // The header is deleted with the same key values that located it.
            em.Delete(
                existente,
                DetachedCriteria.New(
                    () => existente.Empresa.Id == empresa.Id,
                    () => existente.Pessoa.Id == fornecedor.Id,
                    () => existente.Modelo.Id == modeloVO.Id,
                    () => existente.Serie == serie,
                    () => existente.Numero == numeroNF
                )
            );
          }

          // Datas / horas (com fallback)
          System.DateTime dataEmissao = !StringUtils.IsEmpty(infNFe.ide.dhEmi)
              ? ParseDateFromTNFe(infNFe.ide.dhEmi)
              : ParseDateFromTNFe(infNFe.ide.dEmi);

          // The combined date-time field (dhEmi, dhSaiEnt) is preferred, and the separate date
          // field is used when it is empty.
          System.DateTime dataSaida = !StringUtils.IsEmpty(infNFe.ide.dhSaiEnt)
              ? ParseDateFromTNFe(infNFe.ide.dhSaiEnt)
              : ParseDateFromTNFe(infNFe.ide.dSaiEnt);

          // The exit time is read from dhSaiEnt when present, otherwise from the separate hSaiEnt
          // field.
          System.TimeSpan horaSaida = !StringUtils.IsEmpty(infNFe.ide.dhSaiEnt)
              ? ParseTimeFromTNFe(infNFe.ide.dhSaiEnt)
              : ParseTimeFromTNFe(infNFe.ide.hSaiEnt);

          // -------- CABEÇALHO --------
          var nota = IniciarNotaFornecedorEspelho(em, new NotaFiscalFornecedorArgs
          {
            Empresa = empresa,
            Usuario = usuario,
            Pessoa = fornecedor,
            Modelo = modeloVO,
            Serie = serie,
            Numero = numeroNF,
            Chave = chave,
            Cfop = cfopVO,
            DataEmissao = dataEmissao,
            DataLancamento = System.DateTime.Now,
            DataSaida = dataSaida,
            HoraSaida = horaSaida
          });

          // finNFe is mapped to FinalidadeNFeEnum by its integer value.
          nota.Finalidade = EnumUtils.GetEnumByValue<FinalidadeNFeEnum>((int)iDe.finNFe);

          // -------- ITENS --------
          foreach (var det in infNFe.det)
          {
            NotaFiscalFornecedorItemEspelhoVO item;
            string itemEan = det.prod?.cEAN;

            // With no EAN, the packaging is searched by the supplier's product code cProd. A match
            // supplies the EAN; without a match, the item has no packaging and no EAN.
            if (string.IsNullOrEmpty(itemEan))
            {
              var prodEmbalagem = ProdutoBusiness.GetProdutoEmbalagemByReferencia(em, empresa, fornecedor, det.prod.cProd);

              if (prodEmbalagem != null)
              {
                item = new NotaFiscalFornecedorItemEspelhoVO { ProdutoEmbalagem = prodEmbalagem };
                item.Ean = prodEmbalagem.Ean;
              }
              else
              {
                item = new NotaFiscalFornecedorItemEspelhoVO();
              }
            }
            else
            {
              // A valid EAN is tried first and then cProd. A non-empty EAN that fails ValidarEan
              // is handled like an empty one.
              if (ValidatorHelper.ValidarEan(itemEan))
              {
                var prodEmbalagem = ProdutoBusiness.GetProdutoEmbalagemByEan(em, empresa, itemEan);

                if (prodEmbalagem != null)
                {
                  item = new NotaFiscalFornecedorItemEspelhoVO { ProdutoEmbalagem = prodEmbalagem };
                }
                else
                {
                  prodEmbalagem = ProdutoBusiness.GetProdutoEmbalagemByReferencia(em, empresa, fornecedor, det.prod.cProd);

                  if (prodEmbalagem != null)
                  {
                    item = new NotaFiscalFornecedorItemEspelhoVO { ProdutoEmbalagem = prodEmbalagem };
                  }
                  else
                  {
                    item = new NotaFiscalFornecedorItemEspelhoVO();
                  }
                }

                // When the EAN is valid, the EAN from the XML is kept, even if the packaging was
                // found by supplier code or not found at all.
                item.Ean = itemEan;
              }
              else
              {
                var prodEmbalagem = ProdutoBusiness.GetProdutoEmbalagemByReferencia(em, empresa, fornecedor, det.prod.cProd);

                if (prodEmbalagem != null)
                {
                  item = new NotaFiscalFornecedorItemEspelhoVO { ProdutoEmbalagem = prodEmbalagem };
                  item.Ean = prodEmbalagem.Ean;
                }
                else
                {
                  item = new NotaFiscalFornecedorItemEspelhoVO();
                }
              }
            }

            item.nItem = det.nItem;
            item.NotaFiscalFornecedorEspelho = nota;
            // The CFOP is formatted as an integer string before BuildCfop resolves it.
            item.Cfop = BuildCfop(FormaterUtils.FormatInteger(det.prod.CFOP));
            item.Descricao = det.prod.xProd;
            item.CodigoProduto = det.prod.cProd;
            item.Unidade = det.prod?.uCom;
            item.Ncm = det.prod.NCM;

            var imposto = det.imposto;

            item.Quantidade = ConvertibleUtils.ToDecimal(det.prod.qCom);
            item.ValorUnitarioBruto = ConvertibleUtils.ToDecimal(det.prod.vUnCom);
            item.DescontoValor = ConvertibleUtils.ToDecimal(det.prod.vDesc);
            item.ValorTotalBruto = ConvertibleUtils.ToDecimal(det.prod.vProd);
            item.FreteValor = ConvertibleUtils.ToDecimal(det.prod.vFrete);
            item.SeguroValor = ConvertibleUtils.ToDecimal(det.prod.vSeg);
            item.OutrasDespesas = ConvertibleUtils.ToDecimal(det.prod.vOutro);

            // Freight and insurance are stored but left out of this sum. For example, vProd 100,
            // vOutro 5 and vDesc 10 give 95.
            item.ValorTotalLiquido =
                item.ValorTotalBruto +
                item.OutrasDespesas -
                item.DescontoValor;

            decimal valorUnitarioLiquido = 0m;

            // A zero or negative quantity leaves the net unit price at 0 and avoids a division by
            // zero. For example, 95 over a quantity of 3 gives 31.67.
            if (item.Quantidade > 0)
            {
              valorUnitarioLiquido = MathUtils.Round(item.ValorTotalLiquido / item.Quantidade, 2);
            }

            item.ValorUnitarioLiquido = valorUnitarioLiquido;

            // tipoICMS is null when the item has no ICMS group, and the null-conditional calls
            // below then fall back to 0.
            var tipoICMS = imposto.ICMS?.TipoICMS;

            // ICMS
            item.IcmsDesoneradoValor = ConvertibleUtils.ToDecimal(tipoICMS?.GetvICMSDeson() ?? 0m);
            item.CstIcms = GetCstIcms(em, tipoICMS);
            item.IcmsPercentual = tipoICMS.GetpICMS();
            item.ReducaoIcmsPercentual = tipoICMS.GetpRedBC();
            item.BaseCalculoIcms = tipoICMS.GetvBC();
            item.IcmsValor = tipoICMS.GetvICMS();

            // PIS
            var tipoPIS = imposto.PIS?.TipoPIS;
            // A missing PIS group gives CST "00" with zero base, rate and value. COFINS below uses
            // the same defaults.
            item.CstPis = EfdBusiness.GetCstPis(em, tipoPIS?.GetCST() ?? "00");
            item.BaseCalculoPis = tipoPIS?.GetvBC() ?? 0m;
            item.PisPercentual = tipoPIS?.GetpPIS() ?? 0m;
            item.PisValor = tipoPIS?.GetvPIS() ?? 0m;

            // COFINS
            var tipoCOFINS = imposto.COFINS?.TipoCOFINS;
            item.CstCofins = EfdBusiness.GetCstCofins(em, tipoCOFINS?.GetCST() ?? "00");
            item.BaseCalculoCofins = tipoCOFINS?.GetvBC() ?? 0m;
            item.CofinsPercentual = tipoCOFINS?.GetpCOFINS() ?? 0m;
            item.CofinsValor = tipoCOFINS?.GetvCOFINS() ?? 0m;

            // ICMS-ST crédito
            item.IcmsStCreditoPercentual = tipoICMS?.GetpICMS() ?? 0m;
            item.IcmsStCreditoValor = tipoICMS?.GetvICMS() ?? 0m;

            item.MvaPercentual = tipoICMS?.GetpMVAST() ?? 0m;
            item.IcmsStPercentual = tipoICMS?.GetpICMSST() ?? 0m;
            item.ReducaoIcmsStPercentual = tipoICMS?.GetpRedBCST() ?? 0m;
            item.BaseCalculoIcmsSt = tipoICMS?.GetvBCST() ?? 0m;
            item.IcmsStValor = tipoICMS?.GetvICMSST() ?? 0m;

            // FCP
            item.FcpPercentual = tipoICMS?.GetpFCP() ?? 0m;
            item.FcpValor = tipoICMS?.GetvFCP() ?? 0m;
            item.FcpStPercentual = tipoICMS?.GetpFCPST() ?? 0m;
            item.FcpStValor = tipoICMS?.GetvFCPST() ?? 0m;

            // IPI
            var tipoIPI = imposto.IPI;
            // A missing IPI group gives CST "03" and zero amounts.
            item.CstIpi = EfdBusiness.GetCstIpi(em, tipoIPI?.GetCST() ?? "03");
            item.BaseCalculoIpi = tipoIPI?.GetvBC() ?? 0m;
            item.IpiPercentual = tipoIPI?.GetpIPI() ?? 0m;
            item.IpiValor = tipoIPI?.GetvIPI() ?? 0m;

            item.Persisted = true;

            // Salva item
            em.Save(item);
          }

          // -------- TOTAIS DA NOTA --------
          nota.BaseCalculoIcmsValor = ConvertibleUtils.ToDecimal(infNFe.total.ICMSTot.vBC);
          // Header totals are copied from the XML's declared ICMSTot, not summed from the saved
          // items.
          nota.IcmsValor = ConvertibleUtils.ToDecimal(infNFe.total.ICMSTot.vICMS);
          nota.BaseCalculoIcmsStValor = ConvertibleUtils.ToDecimal(infNFe.total.ICMSTot.vBCST);
          nota.IcmsStValor = ConvertibleUtils.ToDecimal(infNFe.total.ICMSTot.vST);
          nota.IcmsDesoneradoValor = ConvertibleUtils.ToDecimal(infNFe.total.ICMSTot.vICMSDeson);
          nota.FcpValor = ConvertibleUtils.ToDecimal(infNFe.total.ICMSTot.vFCP);
          nota.FcpStValor = ConvertibleUtils.ToDecimal(infNFe.total.ICMSTot.vFCPST);
          nota.IpiValor = ConvertibleUtils.ToDecimal(infNFe.total.ICMSTot.vIPI);
          nota.PisValor = ConvertibleUtils.ToDecimal(infNFe.total.ICMSTot.vPIS);
          nota.CofinsValor = ConvertibleUtils.ToDecimal(infNFe.total.ICMSTot.vCOFINS);
          nota.TotalProdutosValor = ConvertibleUtils.ToDecimal(infNFe.total.ICMSTot.vProd);
          nota.FreteValor = ConvertibleUtils.ToDecimal(infNFe.total.ICMSTot.vFrete);
          nota.SeguroValor = ConvertibleUtils.ToDecimal(infNFe.total.ICMSTot.vSeg);
          nota.DescontoValor = ConvertibleUtils.ToDecimal(infNFe.total.ICMSTot.vDesc);
          nota.OutrasDespesasValor = ConvertibleUtils.ToDecimal(infNFe.total.ICMSTot.vOutro);
          nota.TotalNotaValor = ConvertibleUtils.ToDecimal(infNFe.total.ICMSTot.vNF);

          // XML captado diretamente do SEFAZ
          nota.Xml = downloadNFeResult.NFeXml;
          // Both the bare NFe XML and the process XML with the authorisation protocol are stored.
          nota.XmlProcesso = downloadNFeResult.NFeProcXml;
          nota.IsXmlImportado = true;
          // A new mirror starts as Gerada with stock not confirmed.
          nota.IsEstoqueConfirmado = false;
          nota.Estado = PelnoDex.Domain.Enums.NotaFiscal.NotaFiscalFornecedorEstado.Gerada;

          // The header is saved last, after every item and all totals and XML have been set on it.
          em.Save(nota);

          em.CommitTransaction();
        }
        catch
        {
          // Rolling back also restores a previous mirror deleted earlier in this transaction. The
          // bare throw keeps the original exception and stack trace.
          em.RollbackTransaction();
          throw;
        }
      }
    }
  }
}
