using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq.Expressions;
using System.Net;
using Dapper;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using PelnoDex.PDV.Business.BusinessResult;
using PelnoDex.PDV.Business.Models.Operacoes.Venda;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Resources.Utils;

namespace PelnoDex.PDV.Business.Operacoes.Venda
{
    /// <summary>
    /// Classe de Regras de Negócio para a Venda.
    /// </summary>
    public static partial class VendaBusiness
    {
        /// <summary>
        /// Verifica se na Venda (Itens) contém Tabela de Preço e Forma de Pagto (Plano Id).
        /// </summary>
        /// <param name="venda">Parâmetro Venda.</param>
        /// <param name="formaPagamento">Parâmetro Forma Pagamento.</param>
        /// <param name="vendaItemComTabelaPrecoFormaPagamentoList">Parâmetro com os Itens.</param>
        /// <returns>Retorna a Condição.</returns>
        public static bool ContemVendaItemComTabelaPrecoFormaPagamento(VendaVO venda, FinanceiroFormaPagamentoVO formaPagamento, out IList<VendaItemComTabelaPrecoFormaPagamentoResult> vendaItemComTabelaPrecoFormaPagamentoList)
        {
            // Both objects must exist and carry Ids, because the Ids are the procedure parameters.
            // Otherwise no query runs.
            if (venda == null || formaPagamento == null || !venda.Id.HasValue || !formaPagamento.Id.HasValue)
            {
                // The out list is always assigned, never null. On invalid input it is an empty
                // array.
                vendaItemComTabelaPrecoFormaPagamentoList = Array.Empty<VendaItemComTabelaPrecoFormaPagamentoResult>();
                return false;
            }

            vendaItemComTabelaPrecoFormaPagamentoList = new List<VendaItemComTabelaPrecoFormaPagamentoResult>();
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                List<DbParameter> parametros = new List<DbParameter>();
                // The Ids are sent as DbType.Double to match the procedure parameters.
                DataUtils.AddInputParameter(parametros, em, "@pVendaId", DbType.Double, venda.Id.Value);
                DataUtils.AddInputParameter(parametros, em, "@pPlanoId", DbType.Double, formaPagamento.Id.Value);

                using (var reader = DataUtils.ExecuteProcedureReader(em, "SpOpr_VendaItemComTabelaPrecoFormaPagamento", parametros))
                {
                    // The loop stops at the first row whose cProduto is DBNull, so any rows after
                    // it are never read. HasRows is checked on every pass, so an empty result set
                    // skips reading altogether.
                    while (reader.HasRows && reader.Read() && reader["cProduto"] != DBNull.Value)
                    {
                        vendaItemComTabelaPrecoFormaPagamentoList.Add(new VendaItemComTabelaPrecoFormaPagamentoResult
                        {
                            ProdutoId = Convert.ToDouble(reader["cProduto"]),
                            TabelaPrecoId = Convert.ToInt32(reader["cTabelaPrecoVenda"]),
                            TabelaPrecoDescricao = Convert.ToString(reader["TabelaPrecoVendaDescricao"]),
                            FormaPagamentoId = Convert.ToInt32(reader["cFormaPagamentoVenda"]),
                            FormaPagamentoDescricao = Convert.ToString(reader["FormaPagamentoVendaDescricao"]),
                            PrecoVenda = Convert.ToDecimal(reader["PrecoVenda"]),
                            PrecoTabela = Convert.ToDecimal(reader["PrecoTabela"])
                        });
                    }
                }
            }
            // The result is true only when at least one item was read before the first null
            // product row.
            return vendaItemComTabelaPrecoFormaPagamentoList.Count > 0;
        }

        /// <summary>
        /// Verifica se na Venda (Itens) contém alguma Tabela de Preço e Forma de Pagto (Plano Id).
        /// </summary>
        /// <param name="venda">Parâmetro Venda.</param>
        /// <returns>Retorna a Condição.</returns>
        public static bool ContemAlgumaVendaItemComTabelaPrecoFormaPagamento(VendaVO venda)
        {
            // A null is passed for the payment form, and both out values are discarded. Only the
            // boolean result is used.
            return ContemAlgumaVendaItemComTabelaPrecoFormaPagamento(venda, null, out TabelaPrecoVO _, out FinanceiroFormaPagamentoVO _);
        }

        /// <summary>
        /// Retorna os Itens com os Preços de uma Tabela de Preços informada.
        /// </summary>
        /// <param name="venda">Parâmetro Venda.</param>
        /// <param name="tabelaPreco">Parâmetro Tabela de Preços.</param>
        /// <param name="onValidaItensVendidos">Parâmetro "OnValidaItensVendidos".</param>
        /// <param name="onConfirmaAplicacaoPrecosItensVendidos">Parâmetro "OnConfirmaAplicacaoPrecosItensVendidos".</param>
        /// <returns>Retorna uma lista do tipo "VendaItemVO".</returns>
        public static IList<VendaItemVO> GetVendaItensComValoresDeTabelaPreco(VendaVO venda, TabelaPrecoVO tabelaPreco,
            Action<TabelaPrecoVO, IList<double>> onValidaItensVendidos, Func<int, bool> onConfirmaAplicacaoPrecosItensVendidos)
        {
            // This overload owns the entity manager and disposes it once the list is built.
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return GetVendaItensComValoresDeTabelaPreco(em, venda, tabelaPreco, onValidaItensVendidos, onConfirmaAplicacaoPrecosItensVendidos);
            }
        }

        /// <summary>
        /// Retorna os Itens da Venda que estão aberta (não finalizado o fluxo).
        /// </summary>
        /// <param name="venda">Parâmetro Venda que esteja Aberta (Ids vinculados).</param>
        /// <param name="expressions">Parâmetro com os atributos.</param>
        /// <returns>Retorna uma lista de VendaItemVO.</returns>
        public static IList<VendaItemVO> GetVendaItensPorVendaAberta(VendaVO venda, IEnumerable<Expression<Func<Object>>> expressions = null)
        {
            // No entity manager is created when the sale has no Id.
            if (venda?.Id == null)
            {
                return Array.Empty<VendaItemVO>();
            }

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return GetVendaItensPorVendaAberta(em, venda, expressions);
            }
        }

        /// <summary>
        /// Retorna os Itens da Venda que estão aberta (não finalizado o fluxo).
        /// </summary>
        /// <param name="em">Parâmetro EntityManager.</param>
        /// <param name="venda">Parâmetro Venda que esteja Aberta (Ids vinculados).</param>
        /// <param name="expressions">Parâmetro com os atributos.</param>
        /// <returns>Retorna uma lista de VendaItemVO.</returns>
        public static IList<VendaItemVO> GetVendaItensPorVendaAberta(IEntityManager em, VendaVO venda, IEnumerable<Expression<Func<Object>>> expressions = null)
        {
            // This guard is repeated because callers can reach this overload directly with their
            // own entity manager.
            if (venda?.Id == null)
            {
                return Array.Empty<VendaItemVO>();
            }

            var vendaItemVO = new VendaItemVO();

            // This default column list is used only when the caller passes null. A list the caller
            // passes replaces it entirely.
            expressions = expressions ?? ExpressionList.New(
                                () => vendaItemVO.Id,
                                () => vendaItemVO.Produto.Id,
                                () => vendaItemVO.Produto.Unidade,
                                () => vendaItemVO.Produto.Descricao,
                                () => vendaItemVO.Produto.Ean,
                                () => vendaItemVO.Ean,
                                () => vendaItemVO.Descricao,
                                () => vendaItemVO.Unidade,
                                () => vendaItemVO.Quantidade,
                                () => vendaItemVO.PrecoVenda,
                                () => vendaItemVO.Preco,
                                () => vendaItemVO.DescontoValor,
                                () => vendaItemVO.AcrescimoValor,
                                () => vendaItemVO.PrecoTotal,
                                () => vendaItemVO.IcmsAliquota,
                                () => vendaItemVO.Cancelado,
                                () => vendaItemVO.AtendimentoIdOrigem,
                                () => vendaItemVO.ItemIdOrigem,
                                () => vendaItemVO.ComandaIdOrigem,
                                () => vendaItemVO.VendedorIdOrigem,
                                () => vendaItemVO.PontoVendaIdOrigem,
                                () => vendaItemVO.AtendimentoMesaPedidoIdOrigem,
                                () => vendaItemVO.DataHoraOrigem,
                                () => vendaItemVO.IsPromocaoAtiva);

            // Items come back in Id order and only for this sale.
            return em.GetAllArray(vendaItemVO, OrderBy.New(() => vendaItemVO.Id),
                expressions,
                DetachedCriteria.New(() => vendaItemVO.Venda.Id == venda.Id));
        }

        /// <summary>
        /// Retorna os Itens com desconto em Geral (Total da Venda) da última Venda.
        /// </summary>
        /// <param name="em">Parâmetro EntityManager.</param>
        /// <param name="venda">Parâmetro Venda.</param>
        /// <param name="expressions">Parâmetro com os atributos.</param>
        /// <returns>Retorna uma lista de VendaItemVW.</returns>
        public static IList<VendaItemVW> GetVendaItensComDescontoEmGeral(IEntityManager em, VendaVO venda, IEnumerable<Expression<Func<Object>>> expressions = null)
        {
            if (venda?.Id == null)
            {
                return Array.Empty<VendaItemVW>();
            }

            var vendaItemVO = new VendaItemVW();

            expressions = expressions ?? ExpressionList.New(
                                () => vendaItemVO.Id,
                                () => vendaItemVO.Produto.Id,
                                () => vendaItemVO.Ean,
                                () => vendaItemVO.Descricao,
                                () => vendaItemVO.DescontoValorTotal);

            // Only items with a total discount greater than zero are returned. Items with zero or
            // negative DescontoValorTotal are excluded.
            return em.GetAllArray(vendaItemVO, OrderBy.New(() => vendaItemVO.Id),
                expressions,
                DetachedCriteria.New(() => vendaItemVO.Venda.Id == venda.Id, () => vendaItemVO.DescontoValorTotal > 0));
        }

        /// <summary>
        /// Retorna os Itens com desconto por item (Total de Itens) da última Venda.
        /// </summary>
        /// <param name="venda">Parâmetro Venda.</param>
        /// <returns>Retorna uma lista de VendaItemComDescontoVW.</returns>
        public static IList<VendaItemComDescontoVW> GetVendaItensComDesconto(VendaVO venda)
        {
            if (venda?.Id == null)
            {
                return Array.Empty<VendaItemComDescontoVW>();
            }

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                var vendaItemComDescontoVW = new VendaItemComDescontoVW();
                // The rows are ordered by Tipo rather than by item Id.
                return em.GetAllArray(vendaItemComDescontoVW, OrderBy.New(() => vendaItemComDescontoVW.Tipo),
                    DetachedCriteria.New(() => vendaItemComDescontoVW.VendaId == venda.Id));
            }
        }

        #region VendaItemCancelado 

        /// <summary>
        /// Retorna os Itens cancelados da Registradora (Itens dos PDVs).
        /// </summary>
        /// <param name="em">Parâmetro EntityManager.</param>
        /// <param name="registradoraAbertura">Parâmetro Registradora Abertura.</param>
        /// <param name="operador">Parâmetro Operador.</param>
        /// <param name="registradora">Parâmetro Registradora.</param>
        /// <param name="dataInicial">Parâmetro Data Inicial.</param>
        /// <param name="dataFinal">Parâmetro Data Final.</param>
        /// <returns>Retorna uma lista de VendaItemCanceladoVW.</returns>
        public static IList<VendaItemCanceladoVW> GetVendaItensCancelados(IEntityManager em, FinanceiroRegistradoraAberturaVO registradoraAbertura, OperadorVO operador, FinanceiroRegistradoraVO registradora, DateTime? dataInicial, DateTime? dataFinal)
        {
            var vendaItemCancelado = new VendaItemCanceladoVW();
            DetachedCriteria criteria = new DetachedCriteria();
            // Every filter added below goes into this conjunction, so all of them must hold. When
            // every argument is null, no condition is added.
            criteria.Conjunction = new Conjunction();

            if (dataInicial != null)
            {
                // Only the date part of dataInicial is kept, so the time of day it carries is
                // dropped before the comparison.
                criteria.Add(() => vendaItemCancelado.DataHoraCancelamento >= ((DateTime)dataInicial).Date);
            }

            if (dataFinal != null)
            {
                // Only the date part of dataFinal is kept. The comparison is against midnight at
                // the start of the following day, so the whole final day is included.
                DateTime dataFinalLimite = ((DateTime)dataFinal).Date.AddDays(1);
                criteria.Add(() => vendaItemCancelado.DataHoraCancelamento < dataFinalLimite);
            }

            if (registradoraAbertura != null)
            {
                criteria.Add(() => vendaItemCancelado.RegistradoraAberturaId == registradoraAbertura.Id);
            }

            if (operador != null)
            {
                criteria.Add(() => vendaItemCancelado.OperadorId == operador.Id);
            }

            if (registradora != null)
            {
                criteria.Add(() => vendaItemCancelado.RegistradoraId == registradora.Id);
            }

            // No ordering is applied, so the row order is whatever the query returns.
            return em.GetAllArray(vendaItemCancelado, criteria);
        }

        /// <summary>
        /// Retorna os totais dos Itens cancelados da Registradora (Itens dos PDVs).
        /// </summary>
        /// <param name="em">Parâmetro EntityManager.</param>
        /// <param name="registradoraAberturaId">Parâmetro Abertura da Registradora Id.</param>
        /// <param name="tipo">Parâmetro Tipo.</param>
        /// <returns>Retorna os totais em VendaItensCanceladosTotaisMdl.</returns>
        public static VendaItensCanceladosTotaisMdl GetVendaItensCanceladosTotaisByAberturaId(IEntityManager em, double registradoraAberturaId,  int tipo)
        {
            VendaItensCanceladosTotaisMdl result = new VendaItensCanceladosTotaisMdl();
            string select = SelectUtils.GetSelectVendaItensCanceladosTotais();
            var param = new
            {
                RegistradoraAberturaId = registradoraAberturaId,
                Tipo = tipo
            };

            using (var dataReader = em.Connection.ExecuteReader(select, param))
            {
                // If the query returns no row, PrecoTotalLiquido and Contador keep the defaults of
                // a new VendaItensCanceladosTotaisMdl. Only the first row is read.
                if(dataReader.Read())
                {
                    // Column 0 must be a non-null decimal and column 1 a non-null int, or
                    // GetDecimal and GetInt32 throw.
                    result.PrecoTotalLiquido = dataReader.GetDecimal(0);
                    result.Contador = dataReader.GetInt32(1);
                }
            }

            // Only tipo 1 replaces Contador with the value from a second query. That query runs
            // only when the first one counted something, so a zero count avoids the extra round
            // trip. Both queries receive the same RegistradoraAberturaId and Tipo parameters.
            if (tipo == 1 && result.Contador != 0)
            {
                select = SelectUtils.GetSelectVendaItensCanceladosContador();
                using (var dataReader = em.Connection.ExecuteReader(select, param))
                {
                    if (dataReader.Read())
                    {
                        result.Contador = dataReader.GetInt32(0);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Retorna os Descontos e Acréscimos das Vendas da Registradora.
        /// </summary>
        /// <param name="em">Parâmetro EntityManager.</param>
        /// <param name="registradoraAberturaId">Parâmetro Abertura da Registradora Id.</param>
        /// <returns>Retorna uma lista de VendaDescontoAcrescimoVW.</returns>
        public static IList<VendaDescontoAcrescimoVW> GetVendaTotaisJurosAcrescimo(IEntityManager em, double registradoraAberturaId)
        {
            var vendaDescontoAcrescimoVw = new VendaDescontoAcrescimoVW();
            // All rows for the register opening are returned, with no filter on the value.
            return em.GetAllArray(vendaDescontoAcrescimoVw, DetachedCriteria.New(() => vendaDescontoAcrescimoVw.RegistradoraAberturaId == registradoraAberturaId));
        }

        #endregion 

        #region Texto da Venda

        /// <summary>
        /// Formata o Modelo da Venda.
        /// </summary>
        /// <param name="venda">Parâmetro Venda.</param>
        /// <param name="modelo">Parâmetro Modelo.</param>
        /// <returns>Retorna a menagem.</returns>
        private static string FormatVendaModelo(VendaVO venda, string modelo)
        {
            // A sale without an Id, or without a registradora Id, yields an empty text rather than
            // a partial one.
            if (venda?.Id == null || venda?.Registradora == null || venda?.Registradora.Id == null)
            {
                return String.Empty;
            }

            // This is the host name of the machine running this code, not one stored with the
            // sale.
            string nomeEstacao = Dns.GetHostName();
            string modeloNfce = String.Empty;
            if (venda.IsFiscal)
            {
                // Convert.ToInt32 throws on text that is not numeric. A null modelo converts to 0
                // and falls into the default case.
                switch (System.Convert.ToInt32(modelo))
                {
                    case 55: modeloNfce = "NFe"; break;
                    case 65: modeloNfce = "NFCe"; break;
                    default: modeloNfce = "ECF"; break;
                }

                // The model is wrapped in brackets only for fiscal sales. For any other sale
                // modeloNfce stays empty and nothing appears between "PDV" and the colon.
                modeloNfce = $" ({modeloNfce})";
            }

            string descricaoVendaTipo = FormatTipoVenda(venda);
            // For example, a fiscal sale with Id 120, model "65" and Registradora 3 gives "<tipo>
            // PDV (NFCe): 120 - Registradora: 3 - Terminal: <host>". The code, CPF/CNPJ and plate
            // parts follow it, in that order.
            return $"{descricaoVendaTipo} PDV{modeloNfce}: {venda.Id} - Registradora: {venda.Registradora.Id} - Terminal: {nomeEstacao}{FormatVendaItemValoresAdicionaisCodigo(venda)}{FormatVendaItemValoresAdicionaisCpfCnpj(venda)}{FormatVendaItemValoresAdicionaisPlaca(venda)}";
        }

    
        /// <summary>
        /// Retorna a Descrição do Tipo Venda.
        /// </summary>
        /// <param name="venda">Parâmetro Venda (IsVendaGeradaPreVenda, IsPreVendaGerada).</param>
        /// <returns>Retorna o texto.</returns>
        public static string FormatTipoVenda(VendaVO venda)
        {
            // A null venda returns empty text instead of throwing.
            if (venda == null)
            {
                return String.Empty;
            }
            else if (IsPreVendaGerada(venda))
            {
                return EnumUtils.Description(venda.Tipo);
            }

            return EnumUtils.Description(VendaTipoEnum.Venda);
        }

        #endregion

        /// <summary>
        /// Atribuir Atendimento Gourmet Id na Venda.
        /// </summary>
        /// <param name="atendimentoId">Parâmetro identificador.</param>
        public static void AtribuirAtendimentoGourmetIdNaVenda(VendaVO venda, double atendimentoId)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    // The field is set on the caller's object before saving. If the save fails,
                    // the rollback undoes the database change but leaves this value in memory.
                    venda.PreVendaId = atendimentoId;
                    // Only PreVendaId is written, so other unsaved changes on venda are not
                    // persisted here.
                    em.Save(venda, () => venda.PreVendaId);
                    em.CommitTransaction();
                }
                catch(Exception)
                {
                    // The transaction is rolled back and the original exception is rethrown, so
                    // the caller still sees the failure.
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Atribuir Chamada de senha no Atendimento Gourmet Id na Venda.
        /// </summary>
        /// <param name="venda">Parâmetro Venda.</param>
        /// <param name="chamadaSenha">Parâmetro chamada senha.</param>
        public static void AtribuirChamadaSenhaAtendimentoGourmetNaVenda(VendaVO venda, int chamadaSenha)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    // The value is assigned before the save. A rollback does not restore the
                    // previous ChamadaSenhaAtendimento on the object.
                    venda.ChamadaSenhaAtendimento = chamadaSenha;
                    // Only ChamadaSenhaAtendimento is saved.
                    em.Save(venda, () => venda.ChamadaSenhaAtendimento);
                    em.CommitTransaction();
                }
                catch(Exception)
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }
    }
}
