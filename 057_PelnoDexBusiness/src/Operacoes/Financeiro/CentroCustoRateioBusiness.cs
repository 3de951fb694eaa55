using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Financeiro;

namespace PelnoDex.Business.Operacoes.Financeiro
{
    /// <summary>
    /// One cost centre's share of the total (Valor) and how much of it has already been assigned to
    /// entries (ValorProcessado).
    /// </summary>
    public class CentroCustoGroupBy
    {
        public FinanceiroCentroCustoVO CentroCusto;
        public decimal Valor;
        public decimal ValorProcessado;
    }

    /// <summary>
    /// Splits financial entries across cost centres so the sum of the split always matches the
    /// entry totals.
    /// </summary>
    public static class CentroCustoRateioBusiness
    {
        /// <summary>
        /// Gera o rateio totalmente espelho ao registroFinanceiroOriginal no para o original
        /// </summary>
        /// <param name="em"></param>
        /// <param name="usuario"></param>
        /// <param name="registroFinanceiroOriginal"></param>
        /// <param name="registroFinanceiroContraPartida"></param>
        public static void GerarRateioRegistroFinanceiroContraPartida(IEntityManager em, UsuarioVO usuario, IRegistroFinanceiro registroFinanceiroOriginal, IRegistroFinanceiro registroFinanceiroContraPartida)
        {
            //Pegar rateio
            var centroCustoRateioOriginalVO = new CentroCustoRateioVO();
            // Loads only Valor and CentroCusto.Id of the original entry's split, filtered by entry
            // and company.
            var centroCustoRateioOriginalList = em.GetAllList(centroCustoRateioOriginalVO, ExpressionList.New<object>(
                () => centroCustoRateioOriginalVO.Valor,
                () => centroCustoRateioOriginalVO.CentroCusto.Id)
                , DetachedCriteria.New(new Expression<Func<bool>>[] { 
                        () => centroCustoRateioOriginalVO.RegistroFinanceiro.Id == registroFinanceiroOriginal.RegistroFinanceiro.Id
                        ,() => centroCustoRateioOriginalVO.RegistroFinanceiro.Empresa.Id == registroFinanceiroOriginal.RegistroFinanceiro.Empresa.Id
                    })

                );

            // If the original has no split rows, the counter-entry gets none either.
            foreach (var rateioOriginal in centroCustoRateioOriginalList)
            {
                var rateioContraPartida = new CentroCustoRateioVO();

                //Escrever rateio
                rateioContraPartida.RegistroFinanceiro = registroFinanceiroContraPartida.RegistroFinanceiro;
                // Negating each share mirrors the original split, e.g. 60 and 40 become -60 and
                // -40.
                rateioContraPartida.Valor = rateioOriginal.Valor * decimal.MinusOne;
                rateioContraPartida.CentroCusto = rateioOriginal.CentroCusto;
                rateioContraPartida.DataHora = DateTime.Now;
                rateioContraPartida.Usuario = usuario;

                em.Save(rateioContraPartida);
            }
        }

        /// <summary>
        /// Retorna lista de rateio de todos os lote incluindo os que não estão rateados
        /// </summary>
        /// <param name="em"></param>
        /// <param name="registroFinanceiroOrigemList"></param>
        /// <returns></returns>
        public static List<CentroCustoRateioVO> GetCentroCustoRateioOrigemList(IEntityManager em, List<IRegistroFinanceiro> registroFinanceiroOrigemList)
        {
            // Per entry, returns its saved split rows, or a single row built from the entry's own
            // cost centre and full value.
            var centroCustoRateioList = new List<CentroCustoRateioVO>();

            foreach (var registroFinanceiro in registroFinanceiroOrigemList)
            {
                var centroCustoRateioVO = new CentroCustoRateioVO();


                var centroCustoRateioList2 = em.GetAllList(centroCustoRateioVO, ExpressionList.New<object>(
                () => centroCustoRateioVO.Id,
                () => centroCustoRateioVO.CentroCusto.Id,
                () => centroCustoRateioVO.Valor)
                , DetachedCriteria.New(new Expression<Func<bool>>[] {
                        () => centroCustoRateioVO.RegistroFinanceiro.Id == registroFinanceiro.RegistroFinanceiro.Id
                        ,() => centroCustoRateioVO.RegistroFinanceiro.Empresa.Id == registroFinanceiro.RegistroFinanceiro.Empresa.Id
                    })
                );

                //Só pega o centro de custo original do lote se ele não está rateado
                if (centroCustoRateioList2.Count == 0)
                {
                    centroCustoRateioVO.CentroCusto = registroFinanceiro.CentroCusto;
                    centroCustoRateioVO.Valor = registroFinanceiro.Valor;
                    centroCustoRateioList2.Add(centroCustoRateioVO);
                }

                centroCustoRateioList.AddRange(centroCustoRateioList2);
            }

            return centroCustoRateioList;
        }

        /// <summary>
        /// Distributes valorTotal across cost centres proportionally and then across each generated
        /// entry, pushing rounding leftovers into the last centre and last entry.
        /// </summary>
        public static void GerarRateio(IEntityManager em, UsuarioVO usuario, List<CentroCustoRateioVO> centroCustoRateioOriginalList, List<IRegistroFinanceiro> registroFinanceiroGeradoList,
            decimal valorTotal)
        {
            try
            {
                // Nothing to split; no rows are written.
                if(centroCustoRateioOriginalList.Count == 0)
                {
                    return;
                }

                //O valor total dos rateios passados em centroCustoOriginalList tem que bater com o valorTotalRateioOrigem
                var valorTotalRateioOrigem = centroCustoRateioOriginalList.Sum(x => x.Valor);

                var centroCustoRateioGeradoList = new List<CentroCustoRateioVO>();

                //Agrupar centro de custo por id
                var centroCustoGroupBy = centroCustoRateioOriginalList.GroupBy(x => (double?) x.CentroCusto.Id, (z, enumerable) =>
                {
                    var valorTotalGroupBy = enumerable.Sum(a => a.Valor);
                    //Se tiver mais de um titulo pegar valor relativo de cada centro de custo pois pode estar ratiado com centros de valores diferentes
                    if (valorTotal != valorTotalRateioOrigem)
                    {
                        valorTotalGroupBy = (valorTotal * valorTotalGroupBy) / valorTotalRateioOrigem;
                        valorTotalGroupBy = valorTotalGroupBy.Round(2);
                    }

                    var centroCusto = new CentroCustoGroupBy
                    {
                        CentroCusto = enumerable.First().CentroCusto,
                        Valor = valorTotalGroupBy,
                        ValorProcessado = 0
                    };

                    return centroCusto;
                }).ToList();


                var somaCentroCustoGroupBy = centroCustoGroupBy.Sum(x => x.Valor);
                
                //Se a soma do valorRateio que estamos passando em centroCustoOriginalList é diferente do valorTotal, fazer um arredondamento no último registro pela diferença
                if (somaCentroCustoGroupBy != valorTotal)
                {
                    var valorTotalDiferenca = valorTotal - somaCentroCustoGroupBy;
                    //Só colocar a diferença no último rateio
                    var lastRateio = centroCustoGroupBy.Last();
                    lastRateio.Valor = lastRateio.Valor + valorTotalDiferenca;
                }

                if (!(centroCustoGroupBy.Count > 0))
                {
                    throw new Exception("Falha ao agrupar centros de custos");
                }

                //Pegar titulo último da lista para um tratamento especifico usando valor arredondado
                var titulpUltimo = registroFinanceiroGeradoList.Last();
                var registroFinanceiroGeradoList2 = new List<KeyValuePair<IRegistroFinanceiro, List<CentroCustoRateioVO>>>();


                foreach (var titulo in registroFinanceiroGeradoList)
                {
                    registroFinanceiroGeradoList2.Add(new KeyValuePair<IRegistroFinanceiro, List<CentroCustoRateioVO>>(titulo, new List<CentroCustoRateioVO>()));
                }

                //Objeto que vai contabilizar os valores dos rateios para comparar com o valor total no fim, dar msg erro se necessario
                var valorTotalRetornoRateio = 0m;
                //Para cada lote Financeiro
                foreach (var item in registroFinanceiroGeradoList2)
                {
                    var valorTotalRetornoRateioItem = 0m;
                    var registroFinanceiro = item.Key;
                    var centroCustoRateio = item.Value;
                    
                    CentroCustoGroupBy centroCusto = null;
                    CentroCustoRateioVO centroCustoRateioGerado = null;

                    //Para cada centro de custo que esta pagando esse lote financeiro
                    foreach (var ccGroupBy in centroCustoGroupBy)
                    {
                        var valorCentroCustoGroupBy = ccGroupBy.Valor;
                        // Each centre's share of this entry is in proportion to its share of
                        // valorTotal; a valorTotal of zero throws here.
                        var valorCentroCustoOriginalRateado = (registroFinanceiro.Valor*valorCentroCustoGroupBy)/valorTotal;
                        valorCentroCustoOriginalRateado = valorCentroCustoOriginalRateado.Round(2);

                        var centroCustoRateioGeradoAux = new CentroCustoRateioVO
                        {
                            RegistroFinanceiro = registroFinanceiro.RegistroFinanceiro,
                            Valor = valorCentroCustoOriginalRateado,
                            CentroCusto = ccGroupBy.CentroCusto,
                            DataHora = DateTime.Now,
                            Usuario = usuario
                        };

                        // Absolute values are used, so the totals are checked in magnitude even
                        // for negative entries.
                        ccGroupBy.ValorProcessado += Math.Abs(valorCentroCustoOriginalRateado);
                        valorTotalRetornoRateioItem += Math.Abs(valorCentroCustoOriginalRateado);

                        centroCustoRateioGeradoList.Add(centroCustoRateioGeradoAux);

                        //Pode acontecer de ter quebra de valor no ultimo item do centro de custo por conta da divisão, por que é impar
                        //Nesse caso devemos colocar a diferença no valor do ultimo LOTE + CENTRO DE CUSTO PPROCESSADO
                        if (registroFinanceiro.RegistroFinanceiro.PrimaryKey == titulpUltimo.RegistroFinanceiro.PrimaryKey)
                        {
                            var diferenca = ccGroupBy.Valor - ccGroupBy.ValorProcessado;
                            valorTotalRetornoRateioItem += diferenca;
                            ccGroupBy.ValorProcessado +=  diferenca;
                            centroCustoRateioGeradoAux.Valor += registroFinanceiro.Valor < 0 ? -diferenca : diferenca;
                        }

                        centroCustoRateio.Add(centroCustoRateioGeradoAux);

                        centroCusto = ccGroupBy;
                        centroCustoRateioGerado = centroCustoRateioGeradoAux;
                    }

                    //Sim por que nessa ultima comparação o valor pode bater por conta das quebras
                    if (Math.Abs(registroFinanceiro.Valor) != valorTotalRetornoRateioItem)
                    {
                        var valorDiferencaTotalItem = (Math.Abs(registroFinanceiro.Valor) - valorTotalRetornoRateioItem);
                        valorTotalRetornoRateioItem += valorDiferencaTotalItem;
                        centroCusto.ValorProcessado += valorDiferencaTotalItem;
                        centroCustoRateioGerado.Valor += registroFinanceiro.Valor < 0 ? -valorDiferencaTotalItem : valorDiferencaTotalItem;
                    }

                    //Contabilizar um valor total de retorno do rateio para comparar com o valor total no fim, dar msg erro se necessario
                    valorTotalRetornoRateio += valorTotalRetornoRateioItem;
                }

                // Entry values summed in magnitude must equal valorTotal; if not, nothing is
                // saved.
                if (valorTotal != valorTotalRetornoRateio)
                {
                    throw new Exception("O valor total rateado não bate com o valor total processado. (Contatar Suporte)");
                }

                // All generated rows are saved together only after every check passes.
                em.SaveEntityCollection(centroCustoRateioGeradoList);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Rateion de contrato param pegar rateio da coluna virtual MontarRateio do repository + rateio contrato
        /// </summary>
        /// <param name="usuario"></param>
        /// <param name="centroCustoRateio"></param>
        /// <param name="registroFinanceiroList"></param>
        public static void CentroCustoRatearContrato(UsuarioVO usuario, List<CentroCustoRateioVO> centroCustoRateio, List<IRegistroFinanceiro> registroFinanceiroList)
        {
            // Runs in its own transaction; note that `throw ex` resets the stack trace.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    CentroCustoRatearContrato(em, usuario, centroCustoRateio, registroFinanceiroList);

                    em.CommitTransaction();
                }
                catch (Exception ex)
                {
                    em.RollbackTransaction();
                    throw ex;
                }
            }
        }

        /// <summary>
        /// The grid's own sum is the target, so shares are not rescaled, only spread across the
        /// entries.
        /// </summary>
        public static void CentroCustoRatearContrato(IEntityManager em, UsuarioVO usuario, List<CentroCustoRateioVO> centroCustoRateioGrid, List<IRegistroFinanceiro> registroFinanceiroList)
        {
            var valorTotalRateioGrid = centroCustoRateioGrid.Sum(x => x.Valor);

            GerarRateio(em, usuario, centroCustoRateioGrid, registroFinanceiroList
                ,
                valorTotalRateioGrid
                );
        }
    }
}
