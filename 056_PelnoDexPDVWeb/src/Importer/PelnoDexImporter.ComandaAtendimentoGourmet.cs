/*
 * Overrides of the importer's comanda and gourmet atendimento operations, each writing one change
 * into the management database inside its own transaction. Every method opens an entity manager,
 * begins a transaction, loads only the fields it needs through the Get helpers, validates, saves
 * just the changed properties, fills the WsResult with an id and Count 1, and commits. Any
 * exception inside rolls the transaction back and is rethrown, so the outer catch can turn it into
 * an error result through ResultComErro. Methods that take a byte payload first let the base
 * implementation turn it into a request object, and fail when that call reports an error. The item
 * transfer is the one multi-step operation: it may create the destination atendimento, moves or
 * splits items, then recomputes both atendimentos' totals before committing.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.PDV.Model.Models.Operacoes.Atendimento;
using PelnoDex.PDV.Web.IntegratorBusiness;
using PelnoDex.PDV.Web.Results;
using Safe.Domain.Contracts;
using System;
using System.Data.SqlClient;
using System.Linq.Expressions;

namespace PelnoDex.PDV.Web.Importer
{
	public partial class PelnoDexImporter : Importer
	{
		/// <summary>
		/// Marks a comanda as blocked and returns the comanda id. The comanda object comes from
		/// NewComandaLoaded using the ids, and only IsBloqueado is written back.
		/// </summary>
		public override WsResult BloquearComanda(int empresaId, double comandaId)
		{
			WsResult result = new WsResult();

			try
			{
				// The using block disposes the manager whether the transaction commits or rolls
				// back.
				using (var manager = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
				{
					try
					{
						manager.BeginTransaction();

						PelnoDex.Domain.Entities.Cadastro.Atendimento.ComandaVO comandaElretec = PelnoDexIntegratorBusiness.NewComandaLoaded(comandaId, null, empresaId);
						comandaElretec.IsBloqueado = true;

						// The property expression names IsBloqueado as the only property to save,
						// so the comanda's other stored fields are left as they are.
						manager.Save(comandaElretec, () => comandaElretec.IsBloqueado);

						result.Result = comandaId;
						result.Count = 1;

						manager.CommitTransaction();
					}
					catch
					{
						// Rollback comes before the rethrow so nothing from a half-done operation
						// is committed; the outer catch then converts the exception.
						manager.RollbackTransaction();
						throw;
					}
				}
			}
			catch (Exception ex)
			{
				// ResultComErro builds an error WsResult tagged with the operation name, so the
				// caller receives a result instead of an exception.
				return ResultComErro("BloquearComanda", ex);
			}

			return result;
		}

		/// <summary>
		/// Assigns a comanda to an open atendimento and returns the atendimento id. The comanda
		/// must not already belong to an atendimento, and the atendimento must exist and be open.
		/// Each failed check throws and rolls back.
		/// </summary>
		public override WsResult AlterarComanda(int empresaId, double atendimentoId, double comandaId)
		{
			WsResult result = new WsResult();

			try
			{
				using (var manager = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
				{
					try
					{
						manager.BeginTransaction();

						// This instance only serves as the target of the expressions that name
						// which fields GetComandaVW reads; the variable is then replaced by the
						// loaded view.
						ComandaVW comandaElretec = new ComandaVW();
						comandaElretec = GetComandaVW(manager,
							empresaId,
							comandaId,
							ExpressionList.New(
								() => comandaElretec.Id,
								() => comandaElretec.Descricao,
								() => comandaElretec.Atendimento.Id, () => comandaElretec.Atendimento.Empresa.Id));

						// A comanda that is already bound to an atendimento, including this same
						// one, is refused, so this path does not bind a comanda that is in use.
						if (comandaElretec.Atendimento != null)
							throw new InvalidOperationException(string.Format("Comanda '{0}' ({1}) está vinculada ao atendimento '{2}' no Sistema Gestor.", comandaElretec.Id, comandaElretec.DefaultText, comandaElretec.Atendimento.Id));

						AtendimentoVO atendimentoElretec = new AtendimentoVO();
						atendimentoElretec = GetAtendimento(manager,
							empresaId,
							atendimentoId,
							ExpressionList.New(() => atendimentoElretec.Comanda.Id, () => atendimentoElretec.Estado));

						// Checked before the state test because GetAtendimento can return null for
						// an unknown id.
						if (atendimentoElretec == null) throw new InvalidOperationException(string.Format("Atendimento '{0}' inválido no Sistema Gestor.", atendimentoId));
						// Only atendimentos in the Aberto state may change comanda; the message
						// shows the current state's description.
						if (atendimentoElretec.Estado != PelnoDex.Domain.Enums.Atendimento.AtendimentoEstadoEnum.Aberto) throw new InvalidOperationException(string.Format("O atendimento '{0}' encontra-se {1} no Sistema Gestor.{2}Não é possível alterar a comanda.", atendimentoId, atendimentoElretec.Estado.Description(), PelnoDexImporter.NewLine(1)));

						// The loaded view itself is assigned, and only the Comanda reference is
						// persisted.
						atendimentoElretec.Comanda = comandaElretec;

						manager.Save(atendimentoElretec, () => atendimentoElretec.Comanda);

						result.Result = atendimentoId;
						result.Count = 1;

						manager.CommitTransaction();
					}
					catch
					{
						manager.RollbackTransaction();
						throw;
					}
				}
			}
			catch (Exception ex)
			{
				return ResultComErro("AlterarComanda", ex);
			}

			return result;
		}

		/// <summary>
		/// Moves the given items of an open atendimento to the one open on the destination comanda,
		/// opening one there when the comanda is free. An item moved in part is split: the rest
		/// stays on the source. Both atendimentos' totals are recalculated and the result is the
		/// destination comanda's id, which the PDV refreshes.
		/// </summary>
		public override WsResult EfetuarTransferenciaAtendimentoGourmet(int empresaId, byte[] zippedAtendimentoTransferencia)
		{
			// The base implementation turns the byte payload into the transfer request carried in
			// Result, or reports an error in Erro, which is rethrown just below.
			WsResult result = base.EfetuarTransferenciaAtendimentoGourmet(empresaId, zippedAtendimentoTransferencia);

			try
			{
				if (!String.IsNullOrEmpty(result.Erro)) throw new InvalidOperationException(result.Erro);

				AtendimentoMesaTransferencia transferencia = result.Result as AtendimentoMesaTransferencia;
				// The request needs the source atendimento id, the destination comanda id and a
				// non-null item list. An empty list still passes: then only the destination
				// creation, if needed, and the totals recalculation run.
				if (transferencia?.AtendimentoMesa?.AtendimentoId == null || !transferencia.ComandaDestinoId.HasValue || transferencia.AtendimentoMesaItens == null) throw new InvalidOperationException(INFORMACAO_INVALIDA_EXPORTACAO);

				double atendimentoId = transferencia.AtendimentoMesa.AtendimentoId.Value;
				double comandaId = transferencia.ComandaDestinoId.Value;

				using (var manager = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
				{
					try
					{
						manager.BeginTransaction();

						AtendimentoVO atendimentoElretec = new AtendimentoVO();
						atendimentoElretec = GetAtendimento(manager,
							empresaId,
							atendimentoId,
							ExpressionList.New(() => atendimentoElretec.Id, () => atendimentoElretec.Empresa.Id, () => atendimentoElretec.Comanda.Id, () => atendimentoElretec.Estado));

						if (atendimentoElretec == null) throw new InvalidOperationException(string.Format("Atendimento '{0}' inválido no Sistema Gestor.", atendimentoId));
						// Items may only leave an atendimento in the Aberto state.
						if (atendimentoElretec.Estado != PelnoDex.Domain.Enums.Atendimento.AtendimentoEstadoEnum.Aberto) throw new InvalidOperationException(string.Format("O atendimento '{0}' encontra-se {1} no Sistema Gestor.{2}Não é possível transferir itens.", atendimentoId, atendimentoElretec.Estado.Description(), PelnoDexImporter.NewLine(1)));

						ComandaVW comandaElretec = new ComandaVW();
						// Atendimento.Id is read through the comanda so the destination
						// atendimento, if any, comes with it; Empresa.Id is needed when a new
						// atendimento has to be created.
						comandaElretec = GetComandaVW(manager,
							empresaId,
							comandaId,
							ExpressionList.New(
								() => comandaElretec.Id,
								() => comandaElretec.Descricao,
								() => comandaElretec.Empresa.Id,
								() => comandaElretec.Atendimento.Id, () => comandaElretec.Atendimento.Empresa.Id));

						// The open atendimento of the destination comanda receives the items; a free
						// comanda gets a new one for the consumer customer, as an order would.
						AtendimentoVO atendimentoDestinoElretec = comandaElretec.Atendimento;
						// Moving items to the comanda that already holds the source atendimento
						// would move them onto themselves, so it is refused. For a free comanda
						// the left side is null, the comparison is false, and execution reaches
						// the creation branch.
						if (atendimentoDestinoElretec?.Id == atendimentoElretec.Id) throw new InvalidOperationException(string.Format("Comanda '{0}' ({1}) é a comanda do atendimento '{2}' no Sistema Gestor.", comandaElretec.Id, comandaElretec.DefaultText, atendimentoId));
						if (atendimentoDestinoElretec == null)
						{
							// The new atendimento belongs to the comanda's company, with the
							// seller and operator from the request and the customer from
							// GetClienteConsumidor.
							var empresaElretec = comandaElretec.Empresa;
							var vendedorElretec = PelnoDexIntegratorBusiness.NewVendedorLoaded(transferencia.AtendimentoMesa.VendedorId);
							var usuarioElretec = PelnoDexIntegratorBusiness.NewUsuarioLoaded(transferencia.AtendimentoMesa.OperadorId);
							atendimentoDestinoElretec = GravarNovoAtendimento(manager, empresaElretec, usuarioElretec, GetClienteConsumidor(manager, empresaElretec), vendedorElretec);
							// The comanda is attached after GravarNovoAtendimento returns, and
							// this save writes only the Comanda link and the IsPdv flag.
							atendimentoDestinoElretec.Comanda = PelnoDexIntegratorBusiness.NewComandaLoaded(comandaElretec.Id, comandaElretec.Descricao, empresaElretec);
							atendimentoDestinoElretec.IsPdv = true;
							manager.Save(atendimentoDestinoElretec, () => atendimentoDestinoElretec.Comanda, () => atendimentoDestinoElretec.IsPdv);
						}

						// Items are validated and moved one at a time. A failure on any item also
						// rolls back the items already moved.
						foreach (AtendimentoMesaItem atendimentoMesaItem in transferencia.AtendimentoMesaItens)
						{
							AtendimentoItemVO itemElretec = new AtendimentoItemVO();
							// The item is looked up through the source atendimento, and every
							// field a split copy needs is read here.
							itemElretec = PelnoDexIntegratorBusiness.GetAtendimentoItem(manager, atendimentoElretec, atendimentoMesaItem.ItemId,
								ExpressionList.New(() => itemElretec.Id, () => itemElretec.ProdutoEmbalagem.Id, () => itemElretec.Ean, () => itemElretec.Descricao, () => itemElretec.DataInclusao, () => itemElretec.Quantidade, () => itemElretec.PrecoCompra, () => itemElretec.PrecoCusto, () => itemElretec.PrecoAtacado, () => itemElretec.QtdeMinimaPrecoAtacado, () => itemElretec.IdTabelaPreco, () => itemElretec.PrecoVenda, () => itemElretec.ValorUnitarioBruto, () => itemElretec.ValorUnitarioLiquido, () => itemElretec.ValorTotalBruto, () => itemElretec.ValorTotalLiquido, () => itemElretec.Vendedor.Id, () => itemElretec.PontoVenda.Id, () => itemElretec.AtendimentoMesaPedido.Id, () => itemElretec.AtendimentoKit.Id, () => itemElretec.Estado, () => itemElretec.Observacao, () => itemElretec.AcrescimoAdicionalValor, () => itemElretec.DescontoAdicionalValor, () => itemElretec.HasAdicional));

							if (itemElretec == null) throw new InvalidOperationException(string.Format("Item '{0}' (Atendimento: {1}) inválido no Sistema Gestor.", atendimentoMesaItem.ItemId, atendimentoId));
							// The requested quantity must lie in (0, stored quantity]. For
							// example, with 3 stored, 0 and 4 are refused while 1 to 3 pass. This
							// also keeps fracao below between 0 and 1.
							if (atendimentoMesaItem.Quantidade <= 0 || atendimentoMesaItem.Quantidade > itemElretec.Quantidade) throw new InvalidOperationException(string.Format("Quantidade {0} do item '{1}' inválida para transferência (Quantidade no Sistema Gestor: {2}).", atendimentoMesaItem.Quantidade, atendimentoMesaItem.ItemId, itemElretec.Quantidade));

							// Moving the whole quantity just repoints the existing item row to the
							// destination, and its values stay untouched.
							if (atendimentoMesaItem.Quantidade == itemElretec.Quantidade)
							{
								itemElretec.Atendimento = atendimentoDestinoElretec;
								manager.Save(itemElretec, () => itemElretec.Atendimento);
								continue;
							}

							// Part of the quantity: a copy of the item takes that share of the totals to
							// the destination, and the item on the source keeps the rest.
							decimal fracao = atendimentoMesaItem.Quantidade / itemElretec.Quantidade;
							// Worked example: stored quantity 3 and ValorTotalLiquido 30, moving
							// 1, gives fracao 1/3, so the copy gets quantity 1 and a total of
							// about 10. Unit values are copied as they are, since splitting does
							// not change the unit price.
							AtendimentoItemVO itemTransferidoElretec = new AtendimentoItemVO
							{
								Atendimento = atendimentoDestinoElretec,
								ProdutoEmbalagem = itemElretec.ProdutoEmbalagem,
								Ean = itemElretec.Ean,
								Descricao = itemElretec.Descricao,
								DataInclusao = itemElretec.DataInclusao,
								Quantidade = atendimentoMesaItem.Quantidade,
								PrecoCompra = itemElretec.PrecoCompra,
								PrecoCusto = itemElretec.PrecoCusto,
								PrecoAtacado = itemElretec.PrecoAtacado,
								QtdeMinimaPrecoAtacado = itemElretec.QtdeMinimaPrecoAtacado,
								IdTabelaPreco = itemElretec.IdTabelaPreco,
								PrecoVenda = itemElretec.PrecoVenda,
								ValorUnitarioBruto = itemElretec.ValorUnitarioBruto,
								ValorUnitarioLiquido = itemElretec.ValorUnitarioLiquido,
								ValorTotalBruto = itemElretec.ValorTotalBruto * fracao,
								ValorTotalLiquido = itemElretec.ValorTotalLiquido * fracao,
								Vendedor = itemElretec.Vendedor,
								PontoVenda = itemElretec.PontoVenda,
								AtendimentoMesaPedido = itemElretec.AtendimentoMesaPedido,
								AtendimentoKit = itemElretec.AtendimentoKit,
								Estado = itemElretec.Estado,
								Observacao = itemElretec.Observacao,
								AcrescimoAdicionalValor = itemElretec.AcrescimoAdicionalValor * fracao,
								DescontoAdicionalValor = itemElretec.DescontoAdicionalValor * fracao,
								HasAdicional = itemElretec.HasAdicional
							};
							// Every property is listed, including the link to the destination, so
							// the new row is stored complete before the add-on rows below point at
							// it.
							manager.Save(itemTransferidoElretec, ExpressionList.New(() => itemTransferidoElretec.Atendimento, () => itemTransferidoElretec.ProdutoEmbalagem, () => itemTransferidoElretec.Ean, () => itemTransferidoElretec.Descricao, () => itemTransferidoElretec.DataInclusao, () => itemTransferidoElretec.Quantidade, () => itemTransferidoElretec.PrecoCompra, () => itemTransferidoElretec.PrecoCusto, () => itemTransferidoElretec.PrecoAtacado, () => itemTransferidoElretec.QtdeMinimaPrecoAtacado, () => itemTransferidoElretec.IdTabelaPreco, () => itemTransferidoElretec.PrecoVenda, () => itemTransferidoElretec.ValorUnitarioBruto, () => itemTransferidoElretec.ValorUnitarioLiquido, () => itemTransferidoElretec.ValorTotalBruto, () => itemTransferidoElretec.ValorTotalLiquido, () => itemTransferidoElretec.Vendedor, () => itemTransferidoElretec.PontoVenda, () => itemTransferidoElretec.AtendimentoMesaPedido, () => itemTransferidoElretec.AtendimentoKit, () => itemTransferidoElretec.Estado, () => itemTransferidoElretec.Observacao, () => itemTransferidoElretec.AcrescimoAdicionalValor, () => itemTransferidoElretec.DescontoAdicionalValor, () => itemTransferidoElretec.HasAdicional));
							// The copy's unit price includes the item's add-ons (per unit): it carries their rows too.
							foreach (AtendimentoItemAdicionalVO adicional in PelnoDexIntegratorBusiness.GetAtendimentoItemAdicionalCollection(manager, empresaId, atendimentoId, itemElretec.Id.Value))
							{
								// Each add-on row of the source item is copied field by field onto
								// the new item, with the same quantity and values. The source
								// item's own rows stay in place.
								manager.Save(new AtendimentoItemAdicionalVO { AtendimentoItem = itemTransferidoElretec, ProdutoAdicionalCategoriaItem = adicional.ProdutoAdicionalCategoriaItem, ProdutoEmbalagemBase = adicional.ProdutoEmbalagemBase, QtdeEmbalagem = adicional.QtdeEmbalagem,
									ProdutoAdicionalCategoriaItemModificador = adicional.ProdutoAdicionalCategoriaItemModificador, ProdutoEmbalagemModificador = adicional.ProdutoEmbalagemModificador, QtdeEmbalagemModificador = adicional.QtdeEmbalagemModificador,
									ProdutoAdicionalTipo = adicional.ProdutoAdicionalTipo, Quantidade = adicional.Quantidade, Valor = adicional.Valor, ValorTotal = adicional.ValorTotal });
							}

							// The source keeps the remainder by subtraction rather than by
							// multiplying by 1 - fracao, so source and copy add up exactly to the
							// original values. In the example, the source ends with quantity 2 and
							// a total of 30 minus the copy's total, about 20.
							itemElretec.Quantidade -= itemTransferidoElretec.Quantidade;
							itemElretec.ValorTotalBruto -= itemTransferidoElretec.ValorTotalBruto;
							itemElretec.ValorTotalLiquido -= itemTransferidoElretec.ValorTotalLiquido;
							itemElretec.AcrescimoAdicionalValor -= itemTransferidoElretec.AcrescimoAdicionalValor;
							itemElretec.DescontoAdicionalValor -= itemTransferidoElretec.DescontoAdicionalValor;
							// Only the five adjusted properties are written back to the source
							// item.
							manager.Save(itemElretec, () => itemElretec.Quantidade, () => itemElretec.ValorTotalBruto, () => itemElretec.ValorTotalLiquido, () => itemElretec.AcrescimoAdicionalValor, () => itemElretec.DescontoAdicionalValor);
						}

						// The totals of both atendimentos are recalculated from their stored items.
						foreach (AtendimentoVO atendimento in new[] { atendimentoElretec, atendimentoDestinoElretec })
						{
							// AtendimentoBusiness computes the totals from the stored items
							// through the same manager, so they include this transaction's moves
							// and splits. That is why the recalculation runs after the item loop.
							atendimento.ValorTotalBruto = AtendimentoBusiness.GetValorTotalBruto(manager, atendimento);
							atendimento.ValorTotalLiquido = AtendimentoBusiness.GetValorTotalLiquido(manager, atendimento);
							manager.Save(atendimento, () => atendimento.ValorTotalBruto, () => atendimento.ValorTotalLiquido);
						}

						// The destination comanda id is returned, unlike the Informar methods,
						// which return the atendimento id.
						result.Result = comandaId;
						result.Count = 1;

						manager.CommitTransaction();
					}
					catch
					{
						manager.RollbackTransaction();
						throw;
					}
				}
			}
			catch (Exception ex)
			{
				return ResultComErro("EfetuarTransferenciaAtendimentoGourmet", ex);
			}

			return result;
		}

		/// <summary>
		/// Sets the comanda location of an open atendimento and returns the atendimento id.
		/// </summary>
		public override WsResult InformarLocalizacaoComanda(int empresaId, double atendimentoId, double localizacaoId)
		{
			WsResult result = new WsResult();

			try
			{
				using (var manager = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
				{
					try
					{
						manager.BeginTransaction();

						LocalizacaoComandaVO localizacaoElretec = new LocalizacaoComandaVO();
						// The location is read with only the fields listed by
						// DefaultTextExpressions, which is enough to assign it as a reference.
						localizacaoElretec = GetLocalizacaoComanda(manager,
							empresaId,
							localizacaoId,
							localizacaoElretec.DefaultTextExpressions);

						AtendimentoVO atendimentoElretec = new AtendimentoVO();
						atendimentoElretec = GetAtendimento(manager,
							empresaId,
							atendimentoId,
							ExpressionList.New(() => atendimentoElretec.LocalizacaoComanda.Id, () => atendimentoElretec.Estado));

						if (atendimentoElretec == null) throw new InvalidOperationException(string.Format("Atendimento '{0}' inválido no Sistema Gestor.", atendimentoId));
						// The same open-state rule as for a comanda change, with the same message.
						if (atendimentoElretec.Estado != PelnoDex.Domain.Enums.Atendimento.AtendimentoEstadoEnum.Aberto) throw new InvalidOperationException(string.Format("O atendimento '{0}' encontra-se {1} no Sistema Gestor.{2}Não é possível alterar a comanda.", atendimentoId, atendimentoElretec.Estado.Description(), PelnoDexImporter.NewLine(1)));

						atendimentoElretec.LocalizacaoComanda = localizacaoElretec;

						// Only the LocalizacaoComanda link is saved.
						manager.Save(atendimentoElretec, () => atendimentoElretec.LocalizacaoComanda);

						result.Result = atendimentoId;
						result.Count = 1;

						manager.CommitTransaction();
					}
					catch
					{
						manager.RollbackTransaction();
						throw;
					}
				}
			}
			catch (Exception ex)
			{
				return ResultComErro("InformarLocalizacaoComanda", ex);
			}

			return result;
		}

		/// <summary>
		/// Stores the number of people for an atendimento and returns its id. A null count is saved
		/// as null, and, unlike the comanda changes, the atendimento's state is not checked.
		/// </summary>
		public override WsResult InformarNumeroIntegrantesAtendimentoGourmet(int empresaId, double atendimentoId, int? numeroIntegrantes)
		{
			WsResult result = new WsResult();

			try
			{
				using (var manager = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
				{
					try
					{
						manager.BeginTransaction();

						PelnoDex.Domain.Entities.Operacao.Atendimento.AtendimentoVO atendimentoElretec = new PelnoDex.Domain.Entities.Operacao.Atendimento.AtendimentoVO();
						// Only Id is requested, because the loaded object is used only as the
						// entity to update.
						atendimentoElretec = GetAtendimento(manager,
							empresaId,
							atendimentoId,
							ExpressionList.New(() => atendimentoElretec.Id));

						if (atendimentoElretec == null) throw new InvalidOperationException(string.Format("Atendimento '{0}' inválido no Sistema Gestor.", atendimentoId));

						atendimentoElretec.NumeroIntegrantes = numeroIntegrantes;

						manager.Save(atendimentoElretec, () => atendimentoElretec.NumeroIntegrantes);

						result.Result = atendimentoId;
						result.Count = 1;

						manager.CommitTransaction();
					}
					catch
					{
						manager.RollbackTransaction();
						throw;
					}
				}
			}
			catch (Exception ex)
			{
				return ResultComErro("InformarNumeroIntegrantesAtendimentoGourmet", ex);
			}

			return result;
		}

		/// <summary>
		/// Stores the buyer or description text of an atendimento and returns its id. As with the
		/// people count, no state check is made.
		/// </summary>
		public override WsResult InformarCompradorOuDescricaoAtendimentoGourmet(int empresaId, double atendimentoId, string comprador)
		{
			WsResult result = new WsResult();

			try
			{
				using (var manager = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
				{
					try
					{
						manager.BeginTransaction();

						PelnoDex.Domain.Entities.Operacao.Atendimento.AtendimentoVO atendimentoElretec = new PelnoDex.Domain.Entities.Operacao.Atendimento.AtendimentoVO();
						atendimentoElretec = GetAtendimento(manager,
							empresaId,
							atendimentoId,
							ExpressionList.New(
								() => atendimentoElretec.Id));

						if (atendimentoElretec == null) throw new InvalidOperationException(string.Format("Atendimento '{0}' inválido no Sistema Gestor.", atendimentoId));

						// StrMax(60) caps the text at 60 characters before it is stored.
						atendimentoElretec.Comprador = comprador.StrMax(60);

						manager.Save(atendimentoElretec, () => atendimentoElretec.Comprador);

						result.Result = atendimentoId;
						result.Count = 1;

						manager.CommitTransaction();
					}
					catch
					{
						manager.RollbackTransaction();
						throw;
					}
				}
			}
			catch (Exception ex)
			{
				return ResultComErro("InformarCompradorOuDescricaoAtendimentoGourmet", ex);
			}

			return result;
		}

		/// <summary>
		/// Stores the observation text of an atendimento as given, without the length cap used for
		/// the buyer text, and returns its id.
		/// </summary>
		public override WsResult InformarObservacaoAtendimentoGourmet(int empresaId, double atendimentoId, string observacao)
		{
			WsResult result = new WsResult();

			try
			{
				using (var manager = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
				{
					try
					{
						manager.BeginTransaction();

						PelnoDex.Domain.Entities.Operacao.Atendimento.AtendimentoVO atendimentoElretec = new PelnoDex.Domain.Entities.Operacao.Atendimento.AtendimentoVO();
						atendimentoElretec = GetAtendimento(manager,
							empresaId,
							atendimentoId,
							ExpressionList.New(
								() => atendimentoElretec.Id));

						if (atendimentoElretec == null) throw new InvalidOperationException(string.Format("Atendimento '{0}' inválido no Sistema Gestor.", atendimentoId));

						atendimentoElretec.Observacoes = observacao;

						manager.Save(atendimentoElretec, () => atendimentoElretec.Observacoes);

						result.Result = atendimentoId;
						result.Count = 1;

						manager.CommitTransaction();
					}
					catch
					{
						manager.RollbackTransaction();
						throw;
					}
				}
			}
			catch (Exception ex)
			{
				return ResultComErro("InformarObservacaoAtendimentoGourmet", ex);
			}

			return result;
		}

		/// <summary>
		/// Identifies the consumer of a gourmet atendimento through the shared business method, and
		/// returns the id of the atendimento that method yields.
		/// </summary>
		public override WsResult IdentificarConsumidorAtendimentoGourmet(int empresaId, byte[] zippedAtendimentoIdentificaConsumidor)
		{
			WsResult result = base.IdentificarConsumidorAtendimentoGourmet(empresaId, zippedAtendimentoIdentificaConsumidor);

			try
			{
				if (!String.IsNullOrEmpty(result.Erro)) throw new InvalidOperationException(result.Erro);

				AtendimentoIdentificaConsumidorGourmet atendimentoIdentificaConsumidor = result.Result as AtendimentoIdentificaConsumidorGourmet;
				if (atendimentoIdentificaConsumidor == null) throw new InvalidOperationException(INFORMACAO_INVALIDA_EXPORTACAO);

				using (var manager = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
				{
					try
					{
						manager.BeginTransaction();

						double vendedorId = atendimentoIdentificaConsumidor.VendedorId;
						double operadorId = atendimentoIdentificaConsumidor.OperadorId;
						// The request's ComandaId, kept in atendimentoId, is the id looked up by
						// GetComanda. Value throws when it is null, which rolls back and ends as
						// an error result.
						double atendimentoId = atendimentoIdentificaConsumidor.ComandaId.Value;

						ComandaVO comanda = GetComanda(
							manager,
							empresaId,
							atendimentoId,
							null);

						// IdentificarConsumidorAtendimento receives the comanda and the whole
						// request, and returns the atendimento whose Id becomes the result.
						AtendimentoVO atendimentoElretec = PelnoDexIntegratorBusiness.IdentificarConsumidorAtendimento(
							manager,
							vendedorId,
							operadorId,
							comanda,
							atendimentoIdentificaConsumidor);

						result.Result = (double)atendimentoElretec.Id.Value;
						result.Count = 1;

						manager.CommitTransaction();
					}
					catch
					{
						manager.RollbackTransaction();
						throw;
					}
				}
			}
			catch (Exception ex)
			{
				return ResultComErro("IdentificarConsumidorAtendimentoGourmet", ex);
			}

			return result;
		}

		/// <summary>
		/// Delivery variant of the consumer identification. The comanda id may be null and is
		/// passed on as such to GetComandaDelivery, and a document number is filled in when the
		/// request has none.
		/// </summary>
		public override WsResult IdentificarConsumidorAtendimentoGourmetDelivery(int empresaId, byte[] zippedAtendimentoIdentificaConsumidor)
		{
			WsResult result = base.IdentificarConsumidorAtendimentoGourmetDelivery(empresaId, zippedAtendimentoIdentificaConsumidor);

			try
			{
				if (!String.IsNullOrEmpty(result.Erro)) throw new InvalidOperationException(result.Erro);

				AtendimentoIdentificaConsumidorDelivery atendimentoDeliveryIdentificaConsumidor = result.Result as AtendimentoIdentificaConsumidorDelivery;
				if (atendimentoDeliveryIdentificaConsumidor == null) throw new InvalidOperationException(INFORMACAO_INVALIDA_EXPORTACAO);

				// An empty CpfCnpj is replaced with a number from DocumentoUtils.GerarCpf before
				// the transaction starts, so the identification step always receives a document.
				if (String.IsNullOrEmpty(atendimentoDeliveryIdentificaConsumidor.CpfCnpj))
					atendimentoDeliveryIdentificaConsumidor.CpfCnpj = DocumentoUtils.GerarCpf(null);

				using (var manager = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
				{
					try
					{
						manager.BeginTransaction();

						double vendedorId = atendimentoDeliveryIdentificaConsumidor.VendedorId;
						double operadorId = atendimentoDeliveryIdentificaConsumidor.OperadorId;
						double? atendimentoId = atendimentoDeliveryIdentificaConsumidor.ComandaId;

						ComandaVO comanda = GetComandaDelivery(
							manager,
							empresaId,
							atendimentoId,
							null);

						AtendimentoVO atendimentoElretec = PelnoDexIntegratorBusiness.IdentificarConsumidorAtendimento(
							manager,
							vendedorId,
							operadorId,
							comanda,
							atendimentoDeliveryIdentificaConsumidor);

						result.Result = (double)atendimentoElretec.Id.Value;
						result.Count = 1;

						manager.CommitTransaction();
					}
					catch
					{
						manager.RollbackTransaction();
						throw;
					}
				}
			}
			catch (Exception ex)
			{
				return ResultComErro("IdentificarConsumidorAtendimentoGourmetDelivery", ex);
			}

			return result;
		}

		/// <summary>
		/// Sets or clears the delivery person of an atendimento and returns the atendimento id.
		/// </summary>
		public override WsResult IdentificarEntregadorAtendimentoDelivery(int empresaId, double atendimentoId, double? entregadorId)
		{
			WsResult result = new WsResult();

			try
			{
				using (var manager = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
				{
					try
					{
						manager.BeginTransaction();

						PelnoDex.Domain.Entities.Operacao.Atendimento.AtendimentoVO atendimentoElretec = new PelnoDex.Domain.Entities.Operacao.Atendimento.AtendimentoVO();
						atendimentoElretec = GetAtendimento(manager,
							empresaId,
							atendimentoId,
							ExpressionList.New(() => atendimentoElretec.Id));

						if (atendimentoElretec == null) throw new InvalidOperationException(string.Format("Atendimento '{0}' inválido no Sistema Gestor.", atendimentoId));

						EntregadorVO entregadorElretec = null;
						// NewEntregadorLoaded is called only for a given id, so a null id leaves
						// the reference null and the save clears the delivery person.
						if (entregadorId != null)
							entregadorElretec = PelnoDexIntegratorBusiness.NewEntregadorLoaded(entregadorId);

						atendimentoElretec.Entregador = entregadorElretec;

						manager.Save(atendimentoElretec, () => atendimentoElretec.Entregador);

						result.Result = atendimentoId;
						result.Count = 1;

						manager.CommitTransaction();
					}
					catch
					{
						manager.RollbackTransaction();
						throw;
					}
				}
			}
			catch (Exception ex)
			{
				return ResultComErro("IdentificarEntregadorAtendimentoDelivery", ex);
			}

			return result;
		}

		/// <summary>
		/// Records a gourmet order. The base call turns the payload into the inclusion request, and
		/// the overload that takes that request does the work; its return value becomes the result.
		/// </summary>
		public override WsResult EfetuarAtendimentoGourmetPedido(int empresaId, byte[] zippedAtendimentoItemInclusao)
		{
			WsResult result = base.EfetuarAtendimentoGourmetPedido(empresaId, zippedAtendimentoItemInclusao);

			try
			{
				if (!String.IsNullOrEmpty(result.Erro)) throw new Exception(result.Erro);

				AtendimentoMesaItemInclusao atendimento = result.Result as AtendimentoMesaItemInclusao;
				if (atendimento == null) throw new Exception(INFORMACAO_INVALIDA_EXPORTACAO);

				// No manager is opened here for the overload; any exception it throws is still
				// caught below and returned as an error result.
				result.Result = EfetuarAtendimentoGourmetPedido(empresaId, atendimento);
				result.Count = 1;
			}
			catch (Exception ex)
			{
				return ResultComErro("EfetuarAtendimentoGourmetPedido", ex);
			}

			return result;
		}
	}
}
