/*
 * Adds, edits and cancels product items on an atendimento, and keeps the atendimento's stored
 * totals in step with its items. Each public operation has two overloads: one opens its own entity
 * manager and transaction, commits, or rolls back and rethrows, and the other does the work on a
 * caller's IEntityManager. Every item change saves the item, recomputes all totals through
 * AtendimentoBusiness getters, and saves only the total columns of the atendimento. Inclusion and
 * edit also write an AtendimentoItemLogVO, and so does cancellation, through GerarLogItem. Queries
 * keep only items in the Valido state, and a separate SQL query sums the quantities of one product
 * still held in open atendimentos.
 */
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Business.Extensions;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.OrdemServico;
using PelnoDex.Domain.Enums.Atendimento;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Veltatec.Base.Utils;

namespace PelnoDex.Business.Operacoes.Atendimento
{
    public static partial class AtendimentoBusiness
    {
        #region Methods

        /// <summary>
        /// Recomputes every stored total of the atendimento and then persists them through the
        /// given manager, so the write joins whatever transaction that manager holds. The value
        /// fields are filled first because the percentage block below reads DescontoServicoValor,
        /// AcrescimoProdutoValor and the others set here. Moving a percentage line above its value
        /// line would compute it from the old stored value.
        /// </summary>
        public static void AtualizarESalvarTotaisAtendimento(IEntityManager em, AtendimentoVO atendimento)
        {
            atendimento.ValorTotalBruto = GetValorTotalBruto(em, atendimento);
            atendimento.ValorTotalBrutoProduto = GetValorTotalBrutoProduto(em, atendimento);
            atendimento.ValorTotalBrutoServico = GetValorTotalBrutoServico(em, atendimento);

            atendimento.ValorTotalLiquido = GetValorTotalLiquido(em, atendimento);
            atendimento.ValorTotalLiquidoProduto = GetValorTotalLiquidoProduto(em, atendimento);
            atendimento.ValorTotalLiquidoServico = GetValorTotalLiquidoServico(em, atendimento);

            atendimento.DescontoServicoValor = AtendimentoBusiness.GetTotalDescontoServicoItem(em, atendimento);
            atendimento.DescontoServicoValorFinal = AtendimentoBusiness.GetTotalDescontoServicoFinal(em, atendimento);
            atendimento.DescontoProdutoValor = AtendimentoBusiness.GetTotalDescontoProdutoItem(em, atendimento);
            atendimento.DescontoProdutoValorFinal = AtendimentoBusiness.GetTotalDescontoProdutoFinal(em, atendimento);
            atendimento.DescontoValor = AtendimentoBusiness.GetTotalDescontoFinal(em, atendimento);

            atendimento.AcrescimoServicoValor = AtendimentoBusiness.GetTotalAcrescimoServicoItem(em, atendimento);
            atendimento.AcrescimoServicoValorFinal = AtendimentoBusiness.GetTotalAcrescimoServicoFinal(em, atendimento);
            atendimento.AcrescimoProdutoValor = AtendimentoBusiness.GetTotalAcrescimoProdutoItem(em, atendimento);
            atendimento.AcrescimoProdutoValorFinal = AtendimentoBusiness.GetTotalAcrescimoProdutoFinal(em, atendimento);
            atendimento.AcrescimoValor = AtendimentoBusiness.GetTotalAcrescimoFinal(em, atendimento);

            atendimento.OutrasDespesasServicoValor = AtendimentoBusiness.GetTotalOutrasDespesasServicoItem(em, atendimento);
            atendimento.OutrasDespesasServicoValorFinal = AtendimentoBusiness.GetTotalOutrasDespesasServicoFinal(em, atendimento);
            atendimento.OutrasDespesasProdutoValor = AtendimentoBusiness.GetTotalOutrasDespesasProdutoItem(em, atendimento);
            atendimento.OutrasDespesasProdutoValorFinal = AtendimentoBusiness.GetTotalOutrasDespesasProdutoFinal(em, atendimento);
            atendimento.OutrasDespesasValor = AtendimentoBusiness.GetTotalOutrasDespesasFinal(em, atendimento);
            
            atendimento.BaseCalculoIpiValor = AtendimentoBusiness.GetTotalBaseCalculoIpiProdutoItem(em, atendimento);
            atendimento.IpiValor = AtendimentoBusiness.GetTotalIpiProdutoItem(em, atendimento);

            // The percentages use the gross total as their base. A zero or negative gross total,
            // as on an atendimento whose items are all cancelled, skips GetPercentualValue and
            // sets all six percentages to 0.
            if (atendimento.ValorTotalBruto > 0)
            {
                atendimento.DescontoServicoPercentual = atendimento.ValorTotalBruto.GetPercentualValue(atendimento.DescontoServicoValor).Round(2);
                atendimento.DescontoProdutoPercentual = atendimento.ValorTotalBruto.GetPercentualValue(atendimento.DescontoProdutoValor).Round(2);
                atendimento.AcrescimoServicoPercentual = atendimento.ValorTotalBruto.GetPercentualValue(atendimento.AcrescimoServicoValor).Round(2);
                atendimento.AcrescimoProdutoPercentual = atendimento.ValorTotalBruto.GetPercentualValue(atendimento.AcrescimoProdutoValor).Round(2);
                atendimento.OutrasDespesasServicoPercentual = atendimento.ValorTotalBruto.GetPercentualValue(atendimento.OutrasDespesasServicoValor).Round(2);
                atendimento.OutrasDespesasProdutoPercentual = atendimento.ValorTotalBruto.GetPercentualValue(atendimento.OutrasDespesasProdutoValor).Round(2);
            }
            else
            {
                atendimento.DescontoServicoPercentual = 0;
                atendimento.DescontoProdutoPercentual = 0;
                atendimento.AcrescimoServicoPercentual = 0;
                atendimento.AcrescimoProdutoPercentual = 0;
                atendimento.OutrasDespesasServicoPercentual = 0;
                atendimento.OutrasDespesasProdutoPercentual = 0;
            }

            // The overload that takes em is called, so only the columns in
            // AtendimentoSalvarTotaisExpressionList are written and the other atendimento fields
            // are left as stored.
            SalvarTotais(em, atendimento);
        }

        /// <summary>
        /// Writes the same column list as the overload below, but through the entity's own
        /// SaveSingleOperation instead of a supplied manager.
        /// </summary>
        private static void SalvarTotais(AtendimentoVO atendimento)
        {
            atendimento.SaveSingleOperation(AtendimentoSalvarTotaisExpressionList);
        }

        private static void SalvarTotais(IEntityManager em, AtendimentoVO atendimento)
        {
            em.Save(atendimento, AtendimentoSalvarTotaisExpressionList);
        }

        /// <summary>
        /// Returns the atendimento's valid service items, loading the fields in
        /// AtendimentoServicoListExpressionList.
        /// </summary>
        public static IList<ServicoItemVO> GetAtendimentoServicoList(AtendimentoVO atendimento)
        {
            return GetServicoItemValidoList(atendimento, AtendimentoServicoListExpressionList);
        }

        /// <summary>
        /// Returns the atendimento's valid product items. Items cancelled by
        /// ExcluirAtendimentoItemCondicional are filtered out here.
        /// </summary>
        public static IList<AtendimentoItemVO> GetAtendimentoItemList(AtendimentoVO atendimento)
        {
            return GetAtendimentoItemValidoList(atendimento, AtendimentoProdutoItemListExpressionList);        
        }      

        /// <summary>
        /// Loads the service items that pass all three criteria together: same atendimento id, same
        /// empresa id and state Valido. Only the properties named in expressions are filled on each
        /// result.
        /// </summary>
        private static IList<ServicoItemVO> GetServicoItemValidoList(AtendimentoVO atendimento, ICollection<Expression<Func<object>>> expressions)
        {
            // This empty instance only serves as the template that the criteria lambdas refer to.
            // GetAll is called on it.
            ServicoItemVO servicoItem = new ServicoItemVO();
            IList<ServicoItemVO> result = new List<ServicoItemVO>();

            result = servicoItem.GetAll<ServicoItemVO>(expressions, DetachedCriteria.New(                
                () => servicoItem.Atendimento.Id == atendimento.Id, //AtendimentoServicoItems do atendimento passado por parametro
                () => servicoItem.Atendimento.Empresa.Id == atendimento.Empresa.Id, //Empresa do servicoItem igual a empresa do atendimento     
                () => servicoItem.Estado == ServicoItemEstadoEnum.Valido //estado do itemServico etiver valido
            ));

            return result;
        }

        /// <summary>
        /// Mirrors GetServicoItemValidoList for product items. It matches on atendimento id and
        /// empresa id, and only items whose Estado is Valido are returned.
        /// </summary>
        private static IList<AtendimentoItemVO> GetAtendimentoItemValidoList(AtendimentoVO atendimento, ICollection<Expression<Func<object>>> expressions)
        {
            AtendimentoItemVO atendimentoItem = new AtendimentoItemVO();
            IList<AtendimentoItemVO> result = new List<AtendimentoItemVO>();

            result = atendimentoItem.GetAll<AtendimentoItemVO>(expressions, DetachedCriteria.New(
                () => atendimentoItem.Atendimento.Id == atendimento.Id, //AtendimentoItems do atendimento passado por parametro
                () => atendimentoItem.Atendimento.Empresa.Id == atendimento.Empresa.Id, //Empresa do atendimentoItem igual a empresa do atendimento                
                () => atendimentoItem.Estado == AtendimentoItemEstadoEnum.Valido //estado do item etiver valido
            ));

            return result;
        }

        #region AtendimentoAdicionarProdutoCondicional

        /// <summary>
        /// Transactional entry point for adding a product. A failure anywhere in the inner
        /// overload, including the totals update and the log, rolls back the item as well.
        /// </summary>
        public static AtendimentoItemVO IncluirAtendimentoItemCondicional(AtendimentoVO atendimento, ProdutoEmbalagemVO produtoEmbalagem, decimal quantidade, UsuarioVO usuario, EmpresaVO empresa)
        {
            AtendimentoItemVO atendimentoItem;

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    atendimentoItem = IncluirAtendimentoItemCondicional(em, atendimento, produtoEmbalagem, quantidade, usuario, empresa);

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }

            return atendimentoItem;
        }

        /// <summary>
        /// Builds a new item from the product's price row in the company's default price table,
        /// saves it and recalculates the atendimento. The caller owns the transaction.
        /// </summary>
        public static AtendimentoItemVO IncluirAtendimentoItemCondicional(IEntityManager em, AtendimentoVO atendimento, ProdutoEmbalagemVO produtoEmbalagem, decimal quantidade, UsuarioVO usuario, EmpresaVO empresa)
        {            
            TabelaPrecoVO tabelaPreco = PreferenciaEmpresaEstoqueBusiness.GetTabelaPrecoPadrao(em, empresa, false);
                                            
            ProdutoConsultaVW produtoConsultaVW = new ProdutoConsultaVW();
            // Reads one row of ProdutoConsultaVW for this empresa, price table and packaging. Only
            // the listed fields are loaded, so any property the item needs from the view must be
            // added to this expression list.
            FormacaoPrecoBaseVO formacaoPrecoVW = EntityUtils.GetEntityByCriteria<ProdutoConsultaVW>(em, produtoConsultaVW, expressions: ExpressionList.New(
                () => produtoConsultaVW.PrecoCusto,
                () => produtoConsultaVW.PrecoVenda,
                () => produtoConsultaVW.PrecoAtacado,
                () => produtoConsultaVW.TabelaPreco.Id,
                () => produtoConsultaVW.QtdeMinimaPrecoAtacado,
                () => produtoConsultaVW.ProdutoEmbalagem.Id,
                () => produtoConsultaVW.ProdutoEmbalagem.Comissao,
                () => produtoConsultaVW.ProdutoEmbalagem.PrecoCompra,
                () => produtoConsultaVW.ProdutoEmbalagem.Produto.Descricao,
                () => produtoConsultaVW.ProdutoEmbalagem.Ean
            ),
            criteria: DetachedCriteria.New(
                () => produtoConsultaVW.Empresa.Id == empresa.Id, //Produto deve ser da mesma empresa
                () => produtoConsultaVW.TabelaPreco.Id == tabelaPreco.Id, //Tabela do valor de venda
                () => produtoConsultaVW.ProdutoEmbalagem.Id == produtoEmbalagem.Id //Produto que esta sendo incluido
            ));


            AtendimentoItemVO atendimentoItem = new AtendimentoItemVO();
            atendimentoItem.DataInclusao = DateTime.Now;
            atendimentoItem.Atendimento = atendimento;
            atendimentoItem.Quantidade = quantidade;
            // The packaging object comes from the query result rather than the parameter. That
            // result carries the Produto.Descricao and Ean loaded above, which the next two lines
            // read.
            atendimentoItem.ProdutoEmbalagem = formacaoPrecoVW.ProdutoEmbalagem;
            atendimentoItem.Descricao = atendimentoItem.ProdutoEmbalagem.Produto.Descricao;
            atendimentoItem.Ean = atendimentoItem.ProdutoEmbalagem.Ean;
            atendimentoItem.PrecoCompra = formacaoPrecoVW.ProdutoEmbalagem.PrecoCompra;
            atendimentoItem.PrecoCusto = formacaoPrecoVW.PrecoCusto;
            atendimentoItem.PrecoVenda = formacaoPrecoVW.PrecoVenda;
            atendimentoItem.PrecoAtacado = formacaoPrecoVW.PrecoAtacado;
            atendimentoItem.QtdeMinimaPrecoAtacado = formacaoPrecoVW.QtdeMinimaPrecoAtacado;
            // Records which price table supplied the prices, so the item keeps it even if the
            // default table changes later.
            atendimentoItem.IdTabelaPreco = formacaoPrecoVW.TabelaPreco.Id;
            // The gross unit price is the sale price of that table. PrecoAtacado and
            // QtdeMinimaPrecoAtacado are stored on the item but are not used in this calculation.
            atendimentoItem.ValorUnitarioBruto = atendimentoItem.PrecoVenda;      
            // Gross total is unit price times quantity. For example, a PrecoVenda of 12.50 and a
            // quantity of 3 give 37.50.
            atendimentoItem.ValorTotalBruto = atendimentoItem.ValorUnitarioBruto * atendimentoItem.Quantidade;

            //Desconto é um campo basico que deve ser setado como 0, pois a implementacao possui um sistema que sempre tem desconto de produto      
            atendimentoItem.DescontoProdutoValor = 0;
            // Computed against the value of 0 set just above.
            atendimentoItem.DescontoProdutoPercentual = atendimentoItem.ValorTotalBruto.GetPercentualValue(atendimentoItem.DescontoProdutoValor).Round(2);
            atendimentoItem.DescontoValor = 0;
            atendimentoItem.DescontoPercentual = 0;

            //Acrescimo é um campo basico que deve ser setado como 0, pois a implementacao possui um sistema que sempre tem acrescimo de produto            
            atendimentoItem.AcrescimoProdutoValor = 0;
            atendimentoItem.AcrescimoProdutoPercentual = atendimentoItem.ValorTotalBruto.GetPercentualValue(atendimentoItem.AcrescimoProdutoValor).Round(2);
            atendimentoItem.AcrescimoValor = 0;
            atendimentoItem.AcrescimoPercentual = 0;

            //OrmaDespesa é um campo basico que deve ser setado como 0, pois a implementacao possui um sistema que sempre tem OutraDespesa de produto            
            atendimentoItem.OutrasDespesasProdutoValor = 0;
            atendimentoItem.OutrasDespesasProdutoPercentual = atendimentoItem.ValorTotalBruto.GetPercentualValue(atendimentoItem.OutrasDespesasProdutoValor).Round(2);
            atendimentoItem.OutrasDespesasValor = 0;
            atendimentoItem.OutrasDespesasPercentual = 0;

            //Atribui o vendedor do atendimento ao item
            atendimentoItem.Vendedor = atendimento.Vendedor;

            //Atribuicao de Data Entrega
            atendimentoItem.DataEntrega = null;
            atendimentoItem.IsEntrega = false;

            // Net total is gross minus both discounts plus both surcharges and both other-expense
            // values. Since all of these are 0 at inclusion, 37.50 gross stays 37.50 net.
            decimal valorTotal = (atendimentoItem.ValorTotalBruto - atendimentoItem.DescontoProdutoValor - atendimentoItem.DescontoValor + atendimentoItem.AcrescimoProdutoValor + atendimentoItem.AcrescimoValor + atendimentoItem.OutrasDespesasProdutoValor + atendimentoItem.OutrasDespesasValor).Round(2);
            atendimentoItem.ValorTotalLiquido = valorTotal;

            atendimentoItem.Comissao = formacaoPrecoVW.ProdutoEmbalagem.Comissao;
            // Net unit price is net total over quantity, for example 37.50 / 3 = 12.50. A quantity
            // of zero makes this decimal division throw DivideByZeroException.
            atendimentoItem.ValorUnitarioLiquido = atendimentoItem.ValorTotalLiquido / atendimentoItem.Quantidade;
            atendimentoItem.Estado = AtendimentoItemEstadoEnum.Valido;
            // The item is saved before the totals are recomputed and before the log is generated,
            // all on the same manager.
            em.Save(atendimentoItem);

            //Atualiza os totais do atendimento
            AtendimentoBusiness.AtualizarESalvarTotaisAtendimento(em, atendimentoItem.Atendimento);                 

            //Insere Log
            AtendimentoItemLogVO atendimentoItemLog = GerarLogItem(em, empresa, usuario, atendimentoItem, AtendimentoItemLogTipoEnum.Inclusao);
            // The log entry is saved after the totals, so it shares the caller's transaction and
            // is discarded with the item on rollback.
            em.Save(atendimentoItemLog);
            
            return atendimentoItem;
        }

        #endregion

        #region EditarAtendimentoItemCondicional

        /// <summary>
        /// Transactional wrapper for changing an item's quantity, with the same commit, or rollback
        /// and rethrow, pattern as inclusion.
        /// </summary>
        public static void EditarAtendimentoItemCondicional(AtendimentoItemVO atendimentoItem, decimal quantidade, UsuarioVO usuario, EmpresaVO empresa)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    EditarAtendimentoItemCondicional(em, atendimentoItem, quantidade, usuario, empresa);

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
        /// Changes the quantity and resets all item-level adjustments to zero. Prices are not read
        /// again from the price table: the stored ValorUnitarioBruto is reused.
        /// </summary>
        public static void EditarAtendimentoItemCondicional(IEntityManager em, AtendimentoItemVO atendimentoItem, decimal quantidade, UsuarioVO usuario, EmpresaVO empresa)
        {           
            //Insere Log
            AtendimentoItemLogVO atendimentoItemLog = GerarLogItem(em, empresa, usuario, atendimentoItem, AtendimentoItemLogTipoEnum.Edicao);
            em.Save(atendimentoItemLog);

            atendimentoItem.Quantidade = quantidade;
            // With a stored unit price of 12.50 and a new quantity of 4, the gross total becomes
            // 50.00.
            atendimentoItem.ValorTotalBruto = atendimentoItem.ValorUnitarioBruto * atendimentoItem.Quantidade;
            // Any discount, surcharge or other expense previously on the item is dropped by these
            // assignments, so after an edit the net total equals the gross total.
            atendimentoItem.DescontoValor = 0;
            atendimentoItem.DescontoProdutoValor = 0;
            atendimentoItem.DescontoProdutoPercentual = 0;
            atendimentoItem.AcrescimoValor = 0;
            atendimentoItem.AcrescimoProdutoValor = 0;
            atendimentoItem.AcrescimoProdutoPercentual = 0;
            atendimentoItem.OutrasDespesasValor = 0;
            atendimentoItem.OutrasDespesasProdutoValor = 0;
            atendimentoItem.OutrasDespesasProdutoPercentual = 0;

            decimal valorTotal = (atendimentoItem.ValorTotalBruto - atendimentoItem.DescontoValor - atendimentoItem.DescontoProdutoValor + atendimentoItem.AcrescimoValor + atendimentoItem.AcrescimoProdutoValor + atendimentoItem.OutrasDespesasValor + atendimentoItem.OutrasDespesasProdutoValor).Round(2);
            atendimentoItem.ValorTotalLiquido = valorTotal;
            // With 50.00 net and a quantity of 4, this gives 12.50. A quantity of zero makes this
            // division throw.
            atendimentoItem.ValorUnitarioLiquido = atendimentoItem.ValorTotalLiquido / atendimentoItem.Quantidade;

            // Only the listed columns are written. ValorUnitarioLiquido is computed above and is
            // in this list, so it is saved by this call.
            em.Save(atendimentoItem, 
                () => atendimentoItem.Quantidade,
                () => atendimentoItem.ValorTotalBruto,
                () => atendimentoItem.DescontoValor,
                () => atendimentoItem.DescontoProdutoValor,
                () => atendimentoItem.DescontoProdutoPercentual,
                () => atendimentoItem.AcrescimoValor,
                () => atendimentoItem.AcrescimoProdutoValor,
                () => atendimentoItem.AcrescimoProdutoPercentual,
                () => atendimentoItem.OutrasDespesasValor,
                () => atendimentoItem.OutrasDespesasProdutoValor,
                () => atendimentoItem.OutrasDespesasProdutoPercentual,
                () => atendimentoItem.ValorTotalLiquido,
                () => atendimentoItem.ValorUnitarioLiquido
            );
            
            // Runs after the partial save, so the atendimento totals are recomputed after the new
            // item values are written on the same manager.
            AtendimentoBusiness.AtualizarESalvarTotaisAtendimento(em, atendimentoItem.Atendimento);
        }       

        #endregion

        #region ExcluirAtendimentoItemCondicional

        /// <summary>
        /// Transactional wrapper for cancelling an item. If the state check below throws, the
        /// rollback also discards the log already saved.
        /// </summary>
        public static void ExcluirAtendimentoItemCondicional(AtendimentoItemVO atendimentoItem, UsuarioVO usuario, EmpresaVO empresa)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    ExcluirAtendimentoItemCondicional(em, atendimentoItem, usuario, empresa);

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
        /// Cancels by changing state rather than deleting the row. The item then drops out of the
        /// Valido-filtered lists and out of AtendimentoItensEmAbertoCount.
        /// </summary>
        public static void ExcluirAtendimentoItemCondicional(IEntityManager em, AtendimentoItemVO atendimentoItem, UsuarioVO usuario, EmpresaVO empresa)
        {
            AtendimentoItemLogVO atendimentoItemLog = GerarLogItem(em, empresa, usuario, atendimentoItem, AtendimentoItemLogTipoEnum.Cancelamento);
            em.Save(atendimentoItemLog);

            // Only Valido items can be cancelled. Any other state raises a plain Exception with
            // the message below, which the transactional overload rethrows after rollback.
            if (atendimentoItem.Estado != AtendimentoItemEstadoEnum.Valido)
            {
                throw new Exception("Apenas itens válidos podem ser cancelados.");
            }            

            atendimentoItem.Estado = AtendimentoItemEstadoEnum.Cancelado;
            // Only the Estado column is written, and the other item values stay as they were.
            em.Save(atendimentoItem, () => atendimentoItem.Estado);

            // Totals are recomputed after the cancellation is saved. If this was the last valid
            // item, the gross total can reach 0, and the percentage fallback in
            // AtualizarESalvarTotaisAtendimento then applies.
            AtendimentoBusiness.AtualizarESalvarTotaisAtendimento(em, atendimentoItem.Atendimento);
        }

        #endregion

        #region AtendimentoItensEmAbertoCount

        /// <summary>
        /// Read-only wrapper: it opens a manager with no transaction and disposes it after the
        /// query.
        /// </summary>
        public static decimal AtendimentoItensEmAbertoCount(EmpresaVO empresa, ProdutoEmbalagemVO produtoEmbalagem)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return AtendimentoItensEmAbertoCount(em, empresa, produtoEmbalagem);
            }
        }

        /// <summary>
        /// Returns the summed Quantidade, not a row count, of Valido items for one packaging within
        /// atendimentos of the empresa in the Aberto state. For example, two such items with
        /// quantities 2 and 1.5 give 3.5.
        /// </summary>
        public static decimal AtendimentoItensEmAbertoCount(IEntityManager em, EmpresaVO empresa, ProdutoEmbalagemVO produtoEmbalagem)
        {
            // These instances are never saved. They only supply table names and field expressions
            // to the SQL builder.
            PelnoDex.Domain.Entities.Operacao.Atendimento.AtendimentoVO atendimento = new PelnoDex.Domain.Entities.Operacao.Atendimento.AtendimentoVO();
            PelnoDex.Domain.Entities.Operacao.Atendimento.AtendimentoItemVO atendimentoItem = new PelnoDex.Domain.Entities.Operacao.Atendimento.AtendimentoItemVO();

            // SUM is wrapped in COALESCE with a decimal 0, so when no item matches, the scalar is
            // 0 instead of NULL. The join matches on both atendimento id and empresa id.
            var selectQuery = Veltatec.Data.SqlBuilder.Query.DBQuery.Select()
                .Field(Veltatec.Data.SqlBuilder.Query.DBFunction.Function(Veltatec.Data.SqlBuilder.Function.Coalesce,
                    Veltatec.Data.SqlBuilder.Query.DBAggregate.Aggregate(Veltatec.Data.SqlBuilder.AggregateFunction.Sum,
                        Veltatec.Data.SqlBuilder.Query.DBField.Field(() => atendimentoItem.Quantidade)), Veltatec.Data.SqlBuilder.Query.DBConst.Decimal(0)))
                .From(atendimentoItem)
                .InnerJoin(atendimento.TableAttribute.Name)
                    .On(Veltatec.Data.SqlBuilder.Query.DBField.Field(() => atendimento.Id, atendimento.TableAttribute.Name),
                        Veltatec.Data.SqlBuilder.Compare.Equal,
                        Veltatec.Data.SqlBuilder.Query.DBField.Field(() => atendimentoItem.Atendimento.Id, atendimentoItem.TableAttribute.Name))
                    .And(Veltatec.Data.SqlBuilder.Query.DBField.Field(() => atendimento.Empresa.Id, atendimento.TableAttribute.Name),
                        Veltatec.Data.SqlBuilder.Compare.Equal,
                        Veltatec.Data.SqlBuilder.Query.DBField.Field(() => atendimentoItem.Atendimento.Empresa.Id, atendimentoItem.TableAttribute.Name))
                .WhereField(atendimento.TableAttribute.Name,
                    () => atendimentoItem.Atendimento.Empresa.Id,
                    Veltatec.Data.SqlBuilder.Compare.Equal,
                    Veltatec.Data.SqlBuilder.Query.DBConst.Int32(empresa.Id))
                .AndWhere(atendimento.TableAttribute.Name,
                    () => atendimentoItem.Atendimento.Estado,
                    Veltatec.Data.SqlBuilder.Compare.Equal,
                    Veltatec.Data.SqlBuilder.Query.DBConst.Int32(AtendimentoEstadoEnum.Aberto))
                .AndWhere(atendimentoItem.TableAttribute.Name,
                    () => atendimentoItem.Estado,
                    Veltatec.Data.SqlBuilder.Compare.Equal,
                    Veltatec.Data.SqlBuilder.Query.DBConst.Int32(AtendimentoItemEstadoEnum.Valido))
                .AndWhere(atendimentoItem.TableAttribute.Name,
                    () => atendimentoItem.ProdutoEmbalagem,
                    Veltatec.Data.SqlBuilder.Compare.Equal,
                    Veltatec.Data.SqlBuilder.Query.DBConst.Int32(produtoEmbalagem.Id));

            // Renders the query as SQL for the database dialect reported by this manager.
            string sql = selectQuery.ToSQLString(em.DatabaseSqlBuilder());

            // Runs the rendered SQL and reads the single COALESCE value as a decimal.
            decimal result = DataUtils.ExecuteScalar<decimal>(em, sql);
            return result;
        }

        #endregion

        #endregion
    }
}
