/*
 * Imports sales and cash withdrawals sent by the PDV terminal into the management system's
 * database. ImportarVenda hands its payload to ImportarNFe. ImportarNFe takes the entity list
 * produced by the base importer, sorts it by type, finds the service record (atendimento), updates
 * its customer if needed and generates the invoice in one transaction. After the commit it runs
 * the stock calculation and returns the compressed pair of ids. ImportarSangrias does the same
 * unpacking for non-fiscal register entries and, in a single transaction, either skips each entry
 * already recorded or writes register, treasury or document movements for it. Both methods catch
 * every exception and return it as an error result built by ResultComErro, so callers never
 * receive a thrown exception.
 */
using Dapper;
using Veltatec.Api.Client;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.Business.Operacoes.Financeiro.Registradora;
using PelnoDex.Business.Operacoes.Financeiro.Tesouraria;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Tesouraria;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Domain.Entities.Operacao.ECF;
using PelnoDex.PDV.Domain.Entities.Operacao.NFe;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Model.Models.Operacoes.PreVenda;
using PelnoDex.PDV.Web.IntegratorBusiness;
using PelnoDex.PDV.Web.Results;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Permissions;
using PelnoDexPdvSistemaDomain = PelnoDex.PDV.Domain.Contracts.PdvEntity;
using PelnoDexSistemaDomain = PelnoDex.Domain.Contracts.PelnoDexEntity;
using VendaVO = PelnoDex.PDV.Domain.Entities.Operacao.Venda.VendaVO;
using VendaItemVW = PelnoDex.PDV.Domain.Entities.Operacao.Venda.VendaItemVW;

namespace PelnoDex.PDV.Web.Importer
{
  public partial class PelnoDexImporter : Importer
  {
    #region ImportarVenda

    /// <summary>
    /// A finished sale sent by the terminal (ExportarVenda) is imported as ImportarNFe imports it:
    /// the invoice on the service record in the management system, then the stock.
    /// </summary>
    public override WsResult ImportarVenda(int empresaId, byte[] zippedEntitySerializableObjectCollection)
    {
      // ImportarNFe is called virtually, so any further override of it also changes how sales are
      // imported, and its error results carry the ImportarNFe name.
      return ImportarNFe(empresaId, zippedEntitySerializableObjectCollection);
    }

    #endregion

    #region ImportarNFe

    public override WsResult ImportarNFe(int empresaId, byte[] zippedEntitySerializableObjectCollection)
    {
      // The base result must carry an IList of PDV entities in Result when Erro is empty.
      // Otherwise the cast below throws InvalidCastException, which the outer catch turns into an
      // error result.
      WsResult result = base.ImportarNFe(empresaId, zippedEntitySerializableObjectCollection);

      try
      {
        // An error from the base step is rethrown so that it passes through the same catch and
        // ResultComErro formatting as every later failure.
        if (!string.IsNullOrEmpty(result.Erro))
          throw new InvalidOperationException(result.Erro);

        IList<PelnoDexPdvSistemaDomain> entities = (IList<PelnoDexPdvSistemaDomain>)result.Result;

        // An empty payload is rejected before any database work starts.
        if (entities.Count == 0)
          throw new InvalidOperationException(INFORMACAO_INVALIDA_EXPORTACAO);

        // The defaults are blank instances rather than null, so a payload without a sale, consumer
        // identification or NFe still reaches the lookups with empty objects.
        VendaVO vendaPdv = new VendaVO();
        List<VendaItemVW> vendaItemsPdv = new List<VendaItemVW>();
        VendaIdentificaConsumidorVO vendaIdentificaConsumidorPdv = new VendaIdentificaConsumidorVO();
        NfeVO nfePdv = new NfeVO();

        foreach (PelnoDexPdvSistemaDomain entity in entities)
        {
          // Entities of any other type are ignored. If the payload holds several sales, consumer
          // identifications or NFes, the last one of each wins, while items accumulate in payload
          // order.
          switch (entity)
          {
            case VendaVO vendaPdvNew:
              vendaPdv = vendaPdvNew;
              break;
            case VendaItemVW vendaItemsPdvVW:
              vendaItemsPdv.Add(vendaItemsPdvVW);
              break;
            case VendaIdentificaConsumidorVO vendaIdentificaConsumidorPdvVO:
              vendaIdentificaConsumidorPdv = vendaIdentificaConsumidorPdvVO;
              break;
            case NfeVO nfePdvVO:
              nfePdv = nfePdvVO;
              break;
          }
        }

        AtendimentoVO atendimentoElretec = null;

        PelnoDex.Domain.Entities.Operacao.Atendimento.VendaVO vendaElretec = null;

        // The lookup, the customer change and the invoice generation share one transaction, so a
        // failure in any of them undoes all three.
        using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexSistemaDomain)))
        {
          try
          {
            entityManager.BeginTransaction();

            atendimentoElretec = new AtendimentoVO();

            // The lambdas only name member paths on the captured variable. They are passed to
            // GetAtendimento as the properties to fetch for the service record matched to this PDV
            // sale.
            atendimentoElretec = GetAtendimento(
              entityManager, 
              empresaId,
              vendaPdv, 
              ExpressionList.New(() => atendimentoElretec.Id, () => atendimentoElretec.Empresa.Id, () => atendimentoElretec.Operacao,
                                 () => atendimentoElretec.Operacao.Empresa.Id, () => atendimentoElretec.Operacao.Usuario.Id, () => atendimentoElretec.Cliente.Id, 
                                 () => atendimentoElretec.Cliente.Pessoa.Id, () => atendimentoElretec.Estado));

            if (atendimentoElretec == null)
            {
              // The message shows the management id when the sale carries one, and otherwise the
              // PDV-origin id built by FormatAtendimentoIdOrigemPdv.
              string atendimentoId = vendaPdv.IdGestor != null ? Convert.ToString(vendaPdv.IdGestor) : FormatAtendimentoIdOrigemPdv(vendaPdv);

              throw new InvalidOperationException($"Atendimento '{atendimentoId}' inválido no Sistema Gestor.");
            }

            PelnoDex.Domain.Entities.Cadastro.Cliente.Views.ClienteVW clienteIdentificacao = PelnoDexIntegratorBusiness.GetClienteIdentificacao(entityManager, atendimentoElretec, vendaIdentificaConsumidorPdv);

            // Cliente may be null, and the null-conditional then compares null with the identified
            // customer's id, which forces the update. The save writes only the Cliente property.
            if (clienteIdentificacao.Id != atendimentoElretec.Cliente?.Id)
            {
              atendimentoElretec.Cliente = clienteIdentificacao;

              entityManager.Save(atendimentoElretec, () => atendimentoElretec.Cliente);
            }

            // The management sale is looked up from the service record and passed to invoice
            // generation together with the PDV sale, NFe and items.
            vendaElretec = PelnoDexIntegratorBusiness.GetVendaByAtendimento(entityManager, atendimentoElretec);

            GerarNotaFiscalPropriaByAtendimento(entityManager, atendimentoElretec, vendaPdv, nfePdv, vendaItemsPdv, vendaElretec);

            entityManager.CommitTransaction();
          }
          catch
          {
            // The rollback runs before the exception is rethrown, and the outer catch then
            // converts it into an error result.
            entityManager.RollbackTransaction();

            throw;
          }
        }

        // Stock calculation runs after the commit and outside the transaction. If it fails, the
        // invoice stays committed but the caller still receives an error result.
        PelnoDexIntegratorBusiness.ExecuteProcedureCalcularEstoque(vendaElretec);       

        // The base Result is replaced by the compressed PDV sale id and the management
        // service-record id, and Count is set to 1 for the single sale.
        result.Result = PelnoDex.PDV.Web.Importer.Importer.Compress(new VendaEnviadaResult { VendaPdvId = vendaPdv.Id, VendaGestorId = atendimentoElretec?.Id });

        result.Count = 1;
      }
      catch (Exception ex)
      {
        // Every failure, including one reached through ImportarVenda, is reported under the
        // ImportarNFe name.
        return PelnoDex.PDV.Web.Importer.Importer.ResultComErro(nameof(ImportarNFe), ex);
      }

      return result;
    }    

    #endregion

    #region ImportarSangrias

    public override WsResult ImportarSangrias(int empresaId, byte[] zippedEntitySerializableObjectCollection)
    {
      WsResult result = base.ImportarSangrias(empresaId, zippedEntitySerializableObjectCollection);

      try
      {
        // Base errors are rethrown so they share the catch and formatting below.
        if (!string.IsNullOrEmpty(result.Erro))
          throw new Exception(result.Erro);

        // Cast throws InvalidCastException if any element is not an EcfLancamentoNaoFiscalVO, and
        // then the whole batch fails.
        EcfLancamentoNaoFiscalVO[] entities = ((IList<PelnoDexPdvSistemaDomain>)result.Result).Cast<EcfLancamentoNaoFiscalVO>().ToArray();

        if (entities.Length == 0)
          throw new Exception(INFORMACAO_INVALIDA_EXPORTACAO);

        // Every entry in the batch is written in one transaction, so a single invalid entry rolls
        // back all the others.
        using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexSistemaDomain)))
        {
          try
          {
            entityManager.BeginTransaction();

            PelnoDex.Domain.Entities.Cadastro.Tabelas.EmpresaVO empresaElretec = PelnoDexIntegratorBusiness.NewEmpresaLoaded(empresaId);

            // The transfer cost center is loaded once and used by every movement in the batch.
            // Without it nothing is imported.
            var centroCustoTransferenciaRegistradoraTesouraria = PelnoDex.Business.Preferencias.Empresa.Financeiro.PreferenciaEmpresaFinanceiroBusiness.GetCentroCustoTransferenciaRegistradoraTesouraria(entityManager, empresaElretec);

            if (centroCustoTransferenciaRegistradoraTesouraria == null)
              throw new InvalidOperationException("Centro de Custo de Transferência de Registradora inválido no Sistema Gestor.");

            // Collects the ids the terminal may treat as accepted. This includes entries skipped
            // as already imported, so the list matches the batch when it succeeds.
            List<double> registradoraMovimentacaoIds = new List<double>(entities.Length);

            foreach (EcfLancamentoNaoFiscalVO entity in entities)
            {
              // Register-closing entries may carry a zero or negative debit. Any other withdrawal
              // needs a positive one, so a debit of 0 aborts the batch.
              if (!entity.IsEncerramentoRegistradora && entity.ValorDebito <= 0)
                throw new InvalidOperationException("Valor (" + FormaterUtils.FormatCurrency(entity.ValorDebito) + ") da sangria inválido.");

              FinanceiroRegistradoraVO registradoraElretec = PelnoDexIntegratorBusiness.NewRegistradoraLoaded(entity.Registradora);

              // Holds the opening's management-system id, or null when the entry has no opening.
              // It is passed with the register and the entry's date to find the opening.
              var empresaId2 = entity.Abertura?.RegistradoraAberturaGestorId;
              RegistradoraAberturaVO registradoraAbertura = GetRegistradoraAbertura(entityManager, registradoraElretec, entity.DataHora.Date, empresaId2);

              RegistradoraEncerramentoVO registradoraEncerramentoElretec = null;

              // The PDV-origin id is used both for the duplicate check and as IdOrigemPdv on every
              // record written below. This lets a batch sent again skip entries that were already
              // stored.
              string registradoraMovimentacaoIdOrigemPdv = FormatRegistradoraMovimentacaoIdOrigemPdv(entity);

              bool exists;

              // Cash withdrawals are looked up among species movements and every other type among
              // document movements, matching where each kind is saved below.
              if (entity.TipoLancamento == TipoLancamentoEnum.SANGRIA_DINHEIRO)
                exists = ChecarSeRegistradoraMovimentacaEspecieExiste(entityManager, registradoraAbertura.Id.Value, registradoraMovimentacaoIdOrigemPdv);
              else
                exists = ChecarSeRegistradoraMovimentacaoDocumentoExiste(entityManager, registradoraAbertura.Id.Value, registradoraMovimentacaoIdOrigemPdv);

              // An entry that already exists writes nothing, but its id is still reported back as
              // accepted.
              if (exists)
              {
                registradoraMovimentacaoIds.Add(entity.Id.Value);

                continue;
              }

              // Closing conference values are loaded only when the opening is already closed and
              // this entry is the closing one. Otherwise the reference stays null and each `?? 0m`
              // below leaves the amount unadjusted.
              if (registradoraAbertura.IsEncerrada && entity.IsEncerramentoRegistradora)
              {
                registradoraEncerramentoElretec = PelnoDexIntegratorBusiness.GetRegistradoraEncerramentoByRegistradoraAberturaId(entityManager, registradoraAbertura.Id.ToDouble());
              }

              PelnoDex.Domain.Entities.Cadastro.Seguranca.UsuarioVO operadorElretec = PelnoDexIntegratorBusiness.NewUsuarioLoaded(entity.Operador);

              // Only the cash branch adjusts valorSangria. The other branches adjust the
              // document's Debito instead.
              decimal valorSangria = entity.ValorDebito;
              string observacao = entity.Observacoes;
              // The operation's description keeps this generic text. The per-type text built later
              // replaces observacaoGerencial only for the movements.
              string observacaoGerencial = $"Sangria Registradora ({registradoraElretec.Id:0}) - {FormaterUtils.FormatCurrency(valorSangria)}";

              var operacaoElretec = PelnoDex.Business.Operacoes.Generic.OperacaoBusiness.GerarOperacao(empresaElretec, operadorElretec, true);
              operacaoElretec.Descricao = observacaoGerencial;

              // The operation is saved first because every movement created below references it.
              entityManager.Save(operacaoElretec);            

              // The document is filled in for every type, but it is saved only for non-cash
              // withdrawals. In the cash branch it supplies only its number.
              RegistradoraMovimentacaoDocumentoVO registradoraMovimentacaoDocumento = new RegistradoraMovimentacaoDocumentoVO();
              registradoraMovimentacaoDocumento.Operacao = operacaoElretec;                        
              registradoraMovimentacaoDocumento.Usuario = operadorElretec;
              registradoraMovimentacaoDocumento.DataHora = entity.DataHora;
              registradoraMovimentacaoDocumento.Data = entity.DataHora.Date;
              registradoraMovimentacaoDocumento.Hora = entity.DataHora.TimeOfDay;
              registradoraMovimentacaoDocumento.QtdParcelas = 1;
              registradoraMovimentacaoDocumento.Credito = entity.ValorCredito;
              registradoraMovimentacaoDocumento.Debito = entity.ValorDebito;
              registradoraMovimentacaoDocumento.RegistradoraAbertura = registradoraAbertura;
              registradoraMovimentacaoDocumento.CentroCusto = centroCustoTransferenciaRegistradoraTesouraria;
              // NumCOO is formatted without decimals, so 123 becomes "COO123". This number is
              // shared by the register and treasury movements.
              registradoraMovimentacaoDocumento.NumeroDocumento = $"COO{entity.NumCOO:0}";

              registradoraMovimentacaoDocumento.IdOrigemPdv = registradoraMovimentacaoIdOrigemPdv;

              string encerramento = string.Empty;

              if (entity.IsEncerramentoRegistradora)
                encerramento = "de Encerramento ";

              switch (entity.TipoLancamento)
              {
                case TipoLancamentoEnum.SANGRIA_DINHEIRO:
                  // A cash withdrawal must name the treasury that receives the money.
                  if (entity.Tesouraria == null)
                    throw new InvalidOperationException($"Registro: {observacao}{NewLine(1)}É necessário informar uma tesouraria para sangria em dinheiro.");

                  FinanceiroTesourariaVO tesouraria = PelnoDexIntegratorBusiness.NewTesourariaLoaded(entity.Tesouraria.Id);

                  observacaoGerencial = $"Sangria {encerramento}Dinheiro Registradora ({registradoraElretec.Id:0}) para Tesouraria ({tesouraria.Id:0}) - {FormaterUtils.FormatCurrency(valorSangria)} - {observacao}";

                  // The cash already counted at closing is deducted. For example, a debit of 500
                  // with a cash conference of 120 moves 380.
                  valorSangria = valorSangria - (registradoraEncerramentoElretec?.ValorConferenciaDinheiro ?? 0m);

                  // The register movement is the negated amount, an outflow of -380 in the
                  // example, and the treasury movement below is the positive amount. Both carry
                  // the same operation and document number.
                  RegistradoraMovimentacaoEspecieVO registradoraConferenciaMovimentacaoEspecie = PelnoDex.Business.Operacoes.Financeiro.Registradora.RegistradoraBusiness.InserirMovimentacaoEspecie(entityManager, empresaElretec, operadorElretec, operacaoElretec, null, registradoraAbertura, (valorSangria * -1), 0, centroCustoTransferenciaRegistradoraTesouraria, observacaoGerencial, registradoraMovimentacaoDocumento.NumeroDocumento, true, entity.DataHora);
                  registradoraConferenciaMovimentacaoEspecie.Tesouraria = tesouraria;
                  registradoraConferenciaMovimentacaoEspecie.IsEncerramentoRegistradora = entity.IsEncerramentoRegistradora;

                  registradoraConferenciaMovimentacaoEspecie.IdOrigemPdv = registradoraMovimentacaoIdOrigemPdv;
                  // Tesouraria, IsEncerramentoRegistradora and IdOrigemPdv are set after the
                  // insert, so only these three properties are saved again.
                  entityManager.Save(registradoraConferenciaMovimentacaoEspecie, () => registradoraConferenciaMovimentacaoEspecie.Tesouraria, () => registradoraConferenciaMovimentacaoEspecie.IsEncerramentoRegistradora,
                    () => registradoraConferenciaMovimentacaoEspecie.IdOrigemPdv);

                  TesourariaMovimentacaoEspecieVO tesourariaMovimentacaoEspecie = TesourariaBusiness.InserirMovimentacaoEspecie(entityManager,
                                                                                                                                empresaElretec,
                                                                                                                                operadorElretec,
                                                                                                                                operacaoElretec,
                                                                                                                                null,
                                                                                                                                tesouraria,
                                                                                                                                valorSangria,
                                                                                                                                centroCustoTransferenciaRegistradoraTesouraria,
                                                                                                                                observacaoGerencial,
                                                                                                                                registradoraMovimentacaoDocumento.NumeroDocumento,
                                                                                                                                true,
                                                                                                                                dataParam: entity.DataHora);

                  tesourariaMovimentacaoEspecie.RegistradoraAbertura = registradoraAbertura;

                  // Links the treasury movement back to the register opening so that both sides of
                  // the transfer trace to the same shift.
                  entityManager.Save(tesourariaMovimentacaoEspecie, () => tesourariaMovimentacaoEspecie.RegistradoraAbertura);
                  break;
                case TipoLancamentoEnum.SANGRIA_DUPLICATA:
                  observacaoGerencial = $"Sangria {encerramento}Duplicata Registradora ({registradoraElretec.Id:0}) - {FormaterUtils.FormatCurrency(valorSangria)} - {observacao}";

                  registradoraMovimentacaoDocumento.Tipo = FaturamentoTipoEnum.Duplicata;
                  // For Duplicata, Cartão, Cheque and Boleto the conference value is subtracted,
                  // so a debit of 200 with a conference of 50 becomes 150.
                  registradoraMovimentacaoDocumento.Debito = registradoraMovimentacaoDocumento.Debito - (registradoraEncerramentoElretec?.ValorConferenciaDuplicata ?? 0m);
                  break;
                case TipoLancamentoEnum.SANGRIA_CARTAO:
                  observacaoGerencial = $"Sangria {encerramento}Cartão Registradora ({registradoraElretec.Id:0}) - {FormaterUtils.FormatCurrency(valorSangria)} - {observacao}";

                  registradoraMovimentacaoDocumento.Tipo = FaturamentoTipoEnum.Cartao;
                  registradoraMovimentacaoDocumento.Debito = registradoraMovimentacaoDocumento.Debito - (registradoraEncerramentoElretec?.ValorConferenciaCartao ?? 0m);
                  break;
                case TipoLancamentoEnum.SANGRIA_CHEQUE:
                  observacaoGerencial = $"Sangria {encerramento}Cheque Registradora ({registradoraElretec.Id:0}) - {FormaterUtils.FormatCurrency(valorSangria)} - {observacao}";

                  registradoraMovimentacaoDocumento.Tipo = FaturamentoTipoEnum.Cheque;
                  registradoraMovimentacaoDocumento.Debito = registradoraMovimentacaoDocumento.Debito - (registradoraEncerramentoElretec?.ValorConferenciaCheque ?? 0m);
                  break;
                case TipoLancamentoEnum.SANGRIA_VALE:
                  observacaoGerencial = $"Sangria {encerramento}Vale Registradora ({registradoraElretec.Id:0}) - {FormaterUtils.FormatCurrency(valorSangria)} - {observacao}";

                  registradoraMovimentacaoDocumento.Tipo = FaturamentoTipoEnum.Vale;
                  // For Vale, Crédito and Pix the conference value is added, so a debit of 200
                  // with a conference of 50 becomes 250.
                  registradoraMovimentacaoDocumento.Debito = registradoraMovimentacaoDocumento.Debito + (registradoraEncerramentoElretec?.ValorConferenciaVale ?? 0m);
                  break;
                case TipoLancamentoEnum.SANGRIA_BOLETO:
                  observacaoGerencial = $"Sangria {encerramento}Boleto Registradora ({registradoraElretec.Id:0}) - {FormaterUtils.FormatCurrency(valorSangria)} - {observacao}";

                  registradoraMovimentacaoDocumento.Tipo = FaturamentoTipoEnum.Boleto;
                  registradoraMovimentacaoDocumento.Debito = registradoraMovimentacaoDocumento.Debito - (registradoraEncerramentoElretec?.ValorConferenciaBoleto ?? 0m);
                  break;
                case TipoLancamentoEnum.SANGRIA_CREDITO:
                  observacaoGerencial = $"Sangria {encerramento}Crédito Registradora ({registradoraElretec.Id:0}) - {FormaterUtils.FormatCurrency(valorSangria)} - {observacao}";

                  registradoraMovimentacaoDocumento.Tipo = FaturamentoTipoEnum.Credito;
                  registradoraMovimentacaoDocumento.Debito = registradoraMovimentacaoDocumento.Debito + (registradoraEncerramentoElretec?.ValorConferenciaCredito ?? 0m);                    
                  break;
                case TipoLancamentoEnum.SANGRIA_PIX:
                  observacaoGerencial = $"Sangria {encerramento}Pix Registradora ({registradoraElretec.Id:0}) - {FormaterUtils.FormatCurrency(valorSangria)} - {observacao}";

                  registradoraMovimentacaoDocumento.Tipo = FaturamentoTipoEnum.Pix;
                  registradoraMovimentacaoDocumento.Debito = registradoraMovimentacaoDocumento.Debito + (registradoraEncerramentoElretec?.ValorConferenciaPix ?? 0m);
                  break;
                default:
                  // An unknown withdrawal type aborts the whole batch through the rollback below.
                  throw new InvalidOperationException(INFORMACAO_INVALIDA_EXPORTACAO);
              }

              // Cash was already recorded as species movements, so only the other types persist
              // the document, together with the per-type text and the closing flag.
              if (entity.TipoLancamento != TipoLancamentoEnum.SANGRIA_DINHEIRO)
              {
                registradoraMovimentacaoDocumento.Observacao = observacaoGerencial;
                registradoraMovimentacaoDocumento.Persisted = true;
                registradoraMovimentacaoDocumento.IsEncerramentoRegistradora = entity.IsEncerramentoRegistradora;

                registradoraMovimentacaoDocumento.FormatValues(e => e.Observacao);

                entityManager.Save(registradoraMovimentacaoDocumento);
              }

              // Reached only after the entry's records have been written, so the id is reported
              // only for entries that were stored or already existed.
              registradoraMovimentacaoIds.Add(entity.Id.Value);
            }

            entityManager.CommitTransaction();

            // The ids are compressed into Result only after the commit succeeds. Count is the full
            // batch length, including skipped duplicates.
            result.Result = PelnoDex.PDV.Web.Importer.Importer.Compress(registradoraMovimentacaoIds);

            result.Count = entities.Length;
          }
          catch
          {
            entityManager.RollbackTransaction();

            throw;
          }
        }
      }
      catch (Exception ex)
      {
        // Any failure, including a rollback, discards the id list and returns an error result
        // under the ImportarSangrias name.
        return PelnoDex.PDV.Web.Importer.Importer.ResultComErro(nameof(ImportarSangrias), ex);
      }

      return result;
    }

    #endregion
  }
}
