/*
 * Creates and updates the records of an atendimento: it opens a new atendimento with its operacao,
 * generates a DAV that closes it, builds log snapshots of service items and atendimento items, and
 * recalculates expenses, profit and taxes for every item. Most operations come in pairs. One
 * public overload creates its own entity manager, runs inside a transaction, and commits, or rolls
 * back and rethrows. The other takes an existing IEntityManager, so a caller can combine several
 * steps in one transaction. The log builders only return new objects, and the caller must save
 * them.
 */
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Veltatec.Serialization;
using PelnoDex.Business.Cadastros.EFD;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.CRM;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Operacao.OrdemServico;
using PelnoDex.Domain.Entities.Operacao.Servico;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Domain.Enums.Sistema;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelnoDex.Business.Operacoes.Atendimento
{
    /// <summary>
    /// Funções de criação e manipulação do objeto de negócio Atendimento
    /// </summary>
    public static partial class AtendimentoBusiness
    {
        #region Atendimento

        /// <summary>
        /// Grava um novo atendimento para uma empresa
        /// </summary>
        public static AtendimentoVO GravarNovoAtendimento(EmpresaVO empresa, UsuarioVO usuario, ClienteVO cliente, VendedorVO vendedor,
            AtendimentoTipoEnum atendimentoTipo = AtendimentoTipoEnum.Atendimento)
        {
            // Declared outside the using block so the saved atendimento can still be returned
            // after the entity manager is disposed.
            AtendimentoVO atendimento;
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PelnoDexEntity), null))
            {
                try
                {
                    // The transaction covers both saves in the inner overload (the operacao, when
                    // one is created, and the atendimento), so a failure in either undoes both.
                    em.BeginTransaction();
                    atendimento = GravarNovoAtendimento(em, empresa, usuario, cliente, vendedor, atendimentoTipo);
                    em.CommitTransaction();
                }
                catch
                {
                    // Rolls back and then rethrows with a bare throw, which keeps the original
                    // exception and stack trace for the caller.
                    em.RollbackTransaction();
                    throw;
                }
            }

            return atendimento;
        }

        /// <summary>
        /// Grava um novo atendimento para uma empresa
        /// </summary>
        public static AtendimentoVO GravarNovoAtendimento(IEntityManager em, EmpresaVO empresa, UsuarioVO usuario, ClienteVO cliente, 
                                                          VendedorVO vendedor, AtendimentoTipoEnum atendimentoTipo = AtendimentoTipoEnum.Atendimento,
                                                          OperacaoVO operacao = null)
        {
            // If the caller passes an operacao, it is reused and not saved again. Otherwise a new
            // one is generated, given the description "Atendimento" and saved before the
            // atendimento that references it.
            if (operacao == null)
            {
                operacao = OperacaoBusiness.GerarOperacao(empresa, usuario, true);
                operacao.Descricao = "Atendimento";
                em.Save(operacao);
            }

            // A new atendimento starts with both its own state and its service-order state set to
            // Aberto, and with the requested tipo.
            AtendimentoVO atendimento = new AtendimentoVO();
            atendimento.Empresa = empresa;
            atendimento.Cliente = cliente;
            atendimento.Vendedor = vendedor;
            atendimento.Estado = AtendimentoEstadoEnum.Aberto;
            atendimento.OrdemServicoEstado = OrdemServicoEstadoEnum.Aberto;
            atendimento.Tipo = atendimentoTipo;
            atendimento.Operacao = operacao;
            // DateTime.Now is read separately for each of these three fields, so the values can
            // differ by a tiny amount. Hora keeps only the time-of-day part.
            atendimento.DataHora = DateTime.Now;
            atendimento.Hora = DateTime.Now.TimeOfDay;
            atendimento.DataHoraAbertura = DateTime.Now;

            // Applies the company's default sales channel if one is configured. If the lookup
            // returns null, CanalVenda keeps whatever value the new AtendimentoVO already had.
            CanalVendaVO canalVenda = PreferenciaEmpresaAtendimentoBusiness.GetCanalVendaPadrao(em, empresa);
            if (canalVenda != null)
            {
                atendimento.CanalVenda = canalVenda;
            }

            // Saved through the given entity manager only. Whether it is committed depends on the
            // caller's transaction.
            em.Save(atendimento);
            return atendimento;
        }

        /// <summary>
        /// Gerar o DAV de um atendimento
        /// </summary>
        public static DavVO GerarDAV(UsuarioVO usuario, AtendimentoVO atendimento)
        {
            // Declared outside the using block so the DAV can be returned once the entity manager
            // is disposed.
            DavVO dav;
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PelnoDexEntity), null))
            {
                try
                {
                    // The DAV insert and the atendimento state change run in the same transaction,
                    // so neither persists without the other.
                    em.BeginTransaction();
                    dav = GerarDAV(em, usuario, atendimento);
                    em.CommitTransaction();
                }
                catch
                {
                    // Rolls back both writes and rethrows the original exception unchanged.
                    em.RollbackTransaction();
                    throw;
                }
            }

            return dav;
        }

        /// <summary>
        /// Gerar o DAV de um atendimento
        /// </summary>
        public static DavVO GerarDAV(IEntityManager em, UsuarioVO usuario, AtendimentoVO atendimento)
        {
            // The new DAV starts as Pendente and takes its empresa and operacao from the
            // atendimento, so all three records share the same operacao.
            DavVO dav = new DavVO();
            dav.Atendimento = atendimento;
            dav.Empresa = atendimento.Empresa;
            dav.Estado = DAVEstadoEnum.Pendente;
            dav.Operacao = atendimento.Operacao;

            // The DAV is saved first, and only then is the atendimento marked as closed by a DAV.
            em.Save(dav);

            // Atualizo o atendimento para indicar que ele está concluído em um DAV.
            atendimento.Estado = AtendimentoEstadoEnum.EncerradoDAV;
            // The expression passed names only Estado. The in-memory atendimento has already been
            // changed before this call, so the caller's object shows EncerradoDAV even if the
            // surrounding transaction is later rolled back.
            em.Save(atendimento, () => atendimento.Estado);
            return dav;
        }

        #endregion

        #region ServicoItemLog

        /// <summary>
        /// Gerar log de item de serviço
        /// </summary>
        public static ServicoItemLogVO GerarLogItemServico(IEntityManager em, EmpresaVW empresa, UsuarioVO usuario, 
                                                           ServicoItemVO servicoItem, AtendimentoItemLogTipoEnum tipo)
        {
            // Builds an unsaved snapshot of the service item's current values, with no database
            // reads, and the caller decides when to save it. The atendimento and servico
            // references are copied as they are.
            ServicoItemLogVO log = new ServicoItemLogVO();
            log.Atendimento = servicoItem.Atendimento;
            log.Servico = servicoItem.Servico;
            log.Quantidade = servicoItem.Quantidade;
            log.Descricao = servicoItem.Descricao;
            log.Comissao = servicoItem.Comissao;
            log.ValorUnitarioLiquido = servicoItem.ValorUnitarioLiquido;
            log.ValorUnitarioBruto = servicoItem.ValorUnitarioBruto;
            log.ValorTotalBruto = servicoItem.ValorTotalBruto;
            log.ValorTotalLiquido = servicoItem.ValorTotalLiquido;

            // Discounts, surcharges and other expenses are copied at both item level and product
            // level, as value and as percentage, without any recalculation. The log therefore
            // mirrors whatever the item held at call time.
            log.DescontoValor = servicoItem.DescontoValor;
            log.DescontoPercentual = servicoItem.DescontoPercentual;
            log.DescontoProdutoValor = servicoItem.DescontoProdutoValor;
            log.DescontoProdutoPercentual = servicoItem.DescontoProdutoPercentual;

            log.AcrescimoValor = servicoItem.AcrescimoValor;
            log.AcrescimoPercentual = servicoItem.AcrescimoPercentual;
            log.AcrescimoProdutoValor = servicoItem.AcrescimoProdutoValor;
            log.AcrescimoProdutoPercentual = servicoItem.AcrescimoProdutoPercentual;

            log.OutrasDespesasValor = servicoItem.OutrasDespesasValor;
            log.OutrasDespesasPercentual = servicoItem.OutrasDespesasPercentual;
            log.OutrasDespesasProdutoValor = servicoItem.OutrasDespesasProdutoValor;
            log.OutrasDespesasProdutoPercentual = servicoItem.OutrasDespesasProdutoPercentual;

            log.Usuario = usuario;
            // The timestamp is always the current time. Unlike GerarLogItem, this method has no
            // way to supply another date.
            log.DataAlteracao = DateTime.Now;
            log.Tipo = tipo;

            return log;
        }

        #endregion

        #region AtendimentoItemLog

        /// <summary>
        /// Gerar log de item do atendimento, necessario que o AtendimentoItem esteja preenchido
        /// </summary>
        public static AtendimentoItemLogVO GerarLogItem(EmpresaVO empresa, UsuarioVO usuario, AtendimentoItemVO atendimentoItem, 
                                                        AtendimentoItemLogTipoEnum tipo, bool isCarregarAtendimentoItem = false, DateTime? dataAlteracao = null)
        {
            // No transaction is opened here, because the inner overload only reads from the
            // database and builds an object. The connection is closed before returning, and the
            // using block then disposes the manager.
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PelnoDexEntity), null))
            {
                AtendimentoItemLogVO log = GerarLogItem(em, empresa, usuario, atendimentoItem, tipo, isCarregarAtendimentoItem, dataAlteracao);
                em.CloseConnection();
                return log;
            }
        }

        /// <summary>
        /// Gerar log de item do atendimento, necessario que o AtendimentoItem esteja preenchido
        /// </summary>
        public static AtendimentoItemLogVO GerarLogItem(IEntityManager em, EmpresaVO empresa, UsuarioVO usuario, AtendimentoItemVO atendimentoItem, 
                                                        AtendimentoItemLogTipoEnum tipo, bool isCarregarAtendimentoItem = false, DateTime? dataAlteracao = null)
        {
            // When the flag is true, atendimentoItem is replaced by the entity FillEntity returns,
            // with the listed fields loaded through em. itemEntity serves only as the target of
            // the field expressions, and the log then refers to the loaded instance.
            if (isCarregarAtendimentoItem)
            {
                AtendimentoItemVO itemEntity = new AtendimentoItemVO();
                // The list includes ProdutoEmbalagem.Id, which the query below needs. Without
                // loading, the caller must supply an item whose ProdutoEmbalagem has an Id and
                // whose value fields are already set.
                atendimentoItem = EntityUtils.FillEntity(atendimentoItem, em, ExpressionList.New(
                    () => itemEntity.Atendimento.Id,
                    () => itemEntity.Atendimento.Empresa.Id,
                    () => itemEntity.Ean,
                    () => itemEntity.Descricao,
                    () => itemEntity.Quantidade,
                    () => itemEntity.PrecoCompra,
                    () => itemEntity.PrecoCusto,
                    () => itemEntity.PrecoVenda,
                    () => itemEntity.ProdutoEmbalagem.Id,
                    () => itemEntity.DescontoProdutoValor,
                    () => itemEntity.DescontoProdutoPercentual,
                    () => itemEntity.DescontoValor,
                    () => itemEntity.DescontoPercentual,
                    () => itemEntity.AcrescimoProdutoValor,
                    () => itemEntity.AcrescimoProdutoPercentual,
                    () => itemEntity.AcrescimoValor,
                    () => itemEntity.AcrescimoPercentual,
                    () => itemEntity.OutrasDespesasProdutoValor,
                    () => itemEntity.OutrasDespesasProdutoPercentual,
                    () => itemEntity.OutrasDespesasValor,
                    () => itemEntity.OutrasDespesasPercentual,
                    () => itemEntity.ValorUnitarioBruto,
                    () => itemEntity.ValorTotalBruto,
                    () => itemEntity.ValorUnitarioLiquido,
                    () => itemEntity.ValorTotalLiquido
                ));
            }

            AtendimentoItemLogVO log = new AtendimentoItemLogVO();

            ProdutoEmbalagemVO produtoEmbalagem = new ProdutoEmbalagemVO();
            // Fetches only the unit sigla and the tax-rule fields needed for the log, filtered by
            // the item's embalagem id. An id with no matching row gives null here, and reading
            // RegraTributaria below then throws.
            produtoEmbalagem = em.GetAllList(produtoEmbalagem, 
                    ExpressionList.New(() => produtoEmbalagem.ProdutoUnidade.Sigla,
                                        () => produtoEmbalagem.RegraTributaria.Id,
                                        () => produtoEmbalagem.RegraTributaria.AliquotaIcmsSaida,
                                        () => produtoEmbalagem.RegraTributaria.CstIcmsSaida.Id),
                    DetachedCriteria.New(() => produtoEmbalagem.Id == atendimentoItem.ProdutoEmbalagem.Id)).FirstOrDefault();

            log.Atendimento = atendimentoItem.Atendimento;

            // An embalagem without a tax rule stops the log with an exception. For example,
            // embalagem id 42 produces "Produto sem regra tributária. Embalagem 42.", with the id
            // formatted without decimals.
            RegraTributariaVO regraTributariaVO = produtoEmbalagem.RegraTributaria;
            if (regraTributariaVO == null)
            {
                throw new Exception(String.Format("Produto sem regra tributária. Embalagem {0:0}.", atendimentoItem.ProdutoEmbalagem.Id));
            }

            log.AtendimentoItem = atendimentoItem;
            log.ProdutoEmbalagem = atendimentoItem.ProdutoEmbalagem;
            log.Ean = atendimentoItem.Ean;
            log.Descricao = atendimentoItem.Descricao;
            log.Quantidade = atendimentoItem.Quantidade;
            // The unit comes from the loaded embalagem, not from the item, so the log records the
            // product's current unit sigla.
            log.Unidade = produtoEmbalagem.ProdutoUnidade.Sigla;
            log.IcmsPercentual = regraTributariaVO.AliquotaIcmsSaida;
            log.CstIcms = regraTributariaVO.CstIcmsSaida.Id;
            // The ECF tax situation is derived from the outgoing ICMS CST id together with the
            // ICMS rate just copied. This requires the rule's CstIcmsSaida to be present.
            log.SituacaoTributaria = EfdBusiness.GetSituacaoTributariaECF(regraTributariaVO.CstIcmsSaida.Id, log.IcmsPercentual);
            log.PrecoCompra = atendimentoItem.PrecoCompra;
            log.PrecoCusto = atendimentoItem.PrecoCusto;
            log.PrecoVenda = atendimentoItem.PrecoVenda;

            log.DescontoProdutoValor = atendimentoItem.DescontoProdutoValor;
            log.DescontoProdutoPercentual = atendimentoItem.DescontoProdutoPercentual;
            log.DescontoValor = atendimentoItem.DescontoValor;
            log.DescontoPercentual = atendimentoItem.DescontoPercentual;

            log.AcrescimoProdutoValor = atendimentoItem.AcrescimoProdutoValor;
            log.AcrescimoProdutoPercentual = atendimentoItem.AcrescimoProdutoPercentual;
            log.AcrescimoValor = atendimentoItem.AcrescimoValor;
            log.AcrescimoPercentual = atendimentoItem.AcrescimoPercentual;

            log.OutrasDespesasProdutoValor = atendimentoItem.OutrasDespesasProdutoValor;
            log.OutrasDespesasProdutoPercentual = atendimentoItem.OutrasDespesasProdutoPercentual;
            log.OutrasDespesasValor = atendimentoItem.OutrasDespesasValor;
            log.OutrasDespesasPercentual = atendimentoItem.OutrasDespesasPercentual;

            log.ValorUnitarioBruto = atendimentoItem.ValorUnitarioBruto;
            log.ValorTotalBruto = atendimentoItem.ValorTotalBruto;
            log.ValorUnitarioLiquido = atendimentoItem.ValorUnitarioLiquido;
            log.ValorTotalLiquido = atendimentoItem.ValorTotalLiquido;
            log.Usuario = usuario;
            // Uses the supplied dataAlteracao when there is one. For example, passing null records
            // DateTime.Now, while passing a date records that date.
            log.DataAlteracao = dataAlteracao != null ? dataAlteracao.GetValueOrDefault() : DateTime.Now;
            log.Tipo = tipo;

            return log;
        }

        #endregion

        #region Cálculo de Despesas, Lucro e Impostos

        /// <summary>
        /// Cálcula o lucro do atendimento/OS
        /// </summary>
        public static void CalcularDespesasLucroImpostos(AtendimentoVO atendimento)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PelnoDexEntity), null))
            {
                try
                {
                    // All per-item recalculations run in this one transaction. An exception on any
                    // item rolls back the changes made for earlier items.
                    em.BeginTransaction();
                    CalcularDespesasLucroImpostos(em, atendimento);
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }            
        }

        /// <summary>
        /// Cálcula o lucro do atendimento/OS
        /// </summary>
        public static void CalcularDespesasLucroImpostos(IEntityManager em, AtendimentoVO atendimento)
        {
            AtendimentoItemVO item = new AtendimentoItemVO();
            // Loads every item of the atendimento using the shared expression set that includes
            // tax-rule data. The filter matches on both the atendimento id and its empresa id, so
            // atendimento.Empresa must be loaded.
            var rs = em.GetAllList(item,
                                       GetAtendimentoItemWithRegraTributariaExpression(),
                                       DetachedCriteria.New(() => item.Atendimento.Id == atendimento.Id,
                                                            () => item.Atendimento.Empresa.Id == atendimento.Empresa.Id));

            // Items are processed one by one in the order returned. An atendimento with no items
            // makes no calls, and any exception from an item propagates to the caller without
            // being caught.
            foreach (var iten in rs)
            {
                CalcularDespesasLucroImpostosAtendimentoItem(em, atendimento, iten, null);
            }
        }

        #endregion
    }
}
