/*
 * Reads and writes the back-office own-invoice records (SafeNotaFiscalPropriaVO) that mirror NF-e
 * documents issued at the PDV, and sums the interest on a sale's items. The lookups load a fixed
 * list of columns through the entity manager, filtered with DetachedCriteria by model, series and
 * number, by sale id or by service order id. The two public IniciarNotaFiscalPropria overloads
 * turn a sale or a service order into arguments for the private overload. That overload reuses the
 * record found through GetNotaFiscalPropriaByNFePdv or creates a new one, fills it from the PDV
 * NF-e and saves it. IncluirNotaFiscalPropriaItem needs that saved header first, because each item
 * copies its key fields and the header's tax regime.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Data.Utils;
using PelnoDex.Business.Extensions;
using PelnoDex.PDV.Domain.Entities.Operacao.NFe;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using Safe.Domain.Entities.Cadastro.Produto;
using Safe.Domain.Entities.Operacao.NFe;
using Safe.Domain.Entities.Operacao.OS;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Veltatec.NFe.Model.Enums;
using PdvVendaVO = Safe.Domain.Entities.Operacao.Venda.PdvVendaVO;
using PdvVendaItemVO = Safe.Domain.Entities.Operacao.Venda.PdvVendaItemVO;
using SafeVendaVO = Safe.Domain.Entities.Operacao.Venda.VendaVO;

namespace PelnoDex.PDV.Web.IntegratorBusiness
{
    public static partial class SafeIntegratorBusiness
    {
        /// <summary>
        /// Retorna o valor total dos juros do item da venda
        /// </summary>
        /// <param name="em">EntityManager</param>
        /// <param name="venda">Entidade VendaVO</param>
        /// <param name="isAtendimentoMesa"> Atendimento integrador passa o parametro para buscar campo atendimentomesapedidopdvvalido, caso o IF seja nulo,
        /// as informações repassadas para integração será dados errados como vendaitem, por isso foi adicionado para visão de futuro</param>
        /// <returns>Valor total dos juros da venda</returns>

        public static decimal GetVendaItemValorTotalJurosGeral(IEntityManager em, SafeVendaVO venda, bool isAtendimentoMesa = false)
        {
            // This instance is never loaded from the database; it only supplies the table name and
            // the property expressions for the query builder.
            PdvVendaItemVO vendaItem = new PdvVendaItemVO();

            // Builds SELECT COALESCE(SUM(JurosGeralValor), 0) over the sale's items. COALESCE
            // makes a sale with no items return 0 instead of NULL, so ExecuteScalar<decimal>
            // always receives a number.
            DBSelectQuery qry = DBQuery.Select()
                                       .Field(DBFunction.Function(Veltatec.Data.SqlBuilder.Function.COALESCE,
                                                                        DBAggregate.Aggregate(AggregateFunction.SUM,
                                                                                              DBField.Field(() => vendaItem.JurosGeralValor)),
                                                                                              DBConst.Decimal(decimal.Zero)))
                                       .From(vendaItem)
                                       .WhereField(vendaItem.TableAttribute.Name, () => vendaItem.Venda, Compare.Equals, DBConst.Int32(venda.Id));

            // With the flag set, only items whose AtendimentoMesaPedidoPDVValido equals 1 count
            // towards the sum. Without it, every item of the sale counts.
            if (isAtendimentoMesa)
            {
                qry = qry.AndWhere(vendaItem.TableAttribute.Name, () => vendaItem.AtendimentoMesaPedidoPDVValido, Compare.Equals, DBConst.Int32(1));
            }

            // The SQL is rendered with the entity manager's own builder, so it follows the dialect
            // of the connected database.
            string sql = qry.ToSQLString(em.DatabaseSqlBuilder(), false);

            decimal valorTotalJuros = em.ExecuteScalar<decimal>(sql);

            // The sum is rounded to two decimals by MathUtils.Round. For example, item interest of
            // 1.204 and 2.003 sums to 3.207 and returns 3.21.
            return MathUtils.Round(valorTotalJuros, 2);
        }

        /// <summary>
        /// Finds the outgoing invoice (EntradaSaida "S") with the given model, series and number.
        /// The caller can pass its own column list; only the listed columns are filled on the
        /// returned entity. IniciarNotaFiscalPropria treats a missing invoice as a null result.
        /// </summary>
        public static SafeNotaFiscalPropriaVO GetNotaFiscalPropria(IEntityManager em, string modelo, double serie, double numeroNf, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            // This instance exists so the lambdas can name its properties. It is replaced by the
            // query result below.
            SafeNotaFiscalPropriaVO notaFiscalPropriaSafe = new SafeNotaFiscalPropriaVO();

            // When the caller passes no column list, this default of six columns is used. It
            // leaves out protocols, OS and amounts.
            if (expressions == null)
            {
                expressions = ExpressionList.New(() => notaFiscalPropriaSafe.Modelo,
                                                 () => notaFiscalPropriaSafe.Serie,
                                                 () => notaFiscalPropriaSafe.NumeroNF,
                                                 () => notaFiscalPropriaSafe.EntradaSaida,
                                                 () => notaFiscalPropriaSafe.Estado,
                                                 () => notaFiscalPropriaSafe.Venda);
            }

            // All four criteria must match. An entry invoice with the same model, series and
            // number is never returned here.
            notaFiscalPropriaSafe = em.GetEntityByCriteria(notaFiscalPropriaSafe, expressions, DetachedCriteria.New(() => notaFiscalPropriaSafe.Modelo == modelo,
                                                                                        () => notaFiscalPropriaSafe.Serie == serie, () => notaFiscalPropriaSafe.NumeroNF == numeroNf, () => notaFiscalPropriaSafe.EntradaSaida == "S"));


            return notaFiscalPropriaSafe;
        }

        /// <summary>
        /// Loads every invoice linked to the sale, with no filter on EntradaSaida. Zero matches
        /// return null and one match returns that invoice.
        /// </summary>
        public static SafeNotaFiscalPropriaVO GetNotaFiscalPropriaByVendaId(IEntityManager em, double vendaId)
        {
            SafeNotaFiscalPropriaVO notaFiscalPropriaSafeVO = new SafeNotaFiscalPropriaVO();

            var listaNotaFiscalPropria = em.GetAllArray(notaFiscalPropriaSafeVO, ExpressionList.New(() => notaFiscalPropriaSafeVO.Modelo,
                                                                              () => notaFiscalPropriaSafeVO.Serie,
                                                                              () => notaFiscalPropriaSafeVO.NumeroNF,
                                                                              () => notaFiscalPropriaSafeVO.EntradaSaida,
                                                                              () => notaFiscalPropriaSafeVO.Estado,
                                                                              () => notaFiscalPropriaSafeVO.Venda),
                                                                              DetachedCriteria.New(() => notaFiscalPropriaSafeVO.Venda == vendaId));

            // A sale linked to two or more invoices throws, so no caller silently picks one of the
            // duplicates.
            if (listaNotaFiscalPropria.Length > 1)
            {
                throw new InvalidOperationException($"A venda '{vendaId}' possui mais que uma NF-e.");
            }

            // On an empty array, FirstOrDefault gives null.
            return listaNotaFiscalPropria.FirstOrDefault();
        }

        /// <summary>
        /// Same rule as the sale lookup, but keyed on OS. The column list loads Venda and not OS,
        /// so the returned entity does not carry the OS id it was found by.
        /// </summary>
        public static SafeNotaFiscalPropriaVO GetNotaFiscalPropriaByOsId(IEntityManager em, double osId)
        {
            SafeNotaFiscalPropriaVO notaFiscalPropriaSafeVO = new SafeNotaFiscalPropriaVO();

            var listaNotaFiscalPropria = em.GetAllArray(notaFiscalPropriaSafeVO, ExpressionList.New(() => notaFiscalPropriaSafeVO.Modelo, 
                                                                              () => notaFiscalPropriaSafeVO.Serie, 
                                                                              () => notaFiscalPropriaSafeVO.NumeroNF,
                                                                              () => notaFiscalPropriaSafeVO.EntradaSaida, 
                                                                              () => notaFiscalPropriaSafeVO.Estado, 
                                                                              () => notaFiscalPropriaSafeVO.Venda), 
                                                                              DetachedCriteria.New(() => notaFiscalPropriaSafeVO.OS == osId));

            if (listaNotaFiscalPropria.Length > 1)
            {
                throw new InvalidOperationException($"A OS '{osId}' possui mais que uma NF-e.");
            }

            return listaNotaFiscalPropria.FirstOrDefault();
        }

        public static SafeNotaFiscalPropriaVO GetNotaFiscalPropriaIncompletaById(IEntityManager em, string modelo, string serie, double numeroNf)
        {
            SafeNotaFiscalPropriaVO notaFiscalPropriaSafe = new SafeNotaFiscalPropriaVO();

            notaFiscalPropriaSafe = em.GetEntityByCriteria(notaFiscalPropriaSafe, ExpressionList.New(() => notaFiscalPropriaSafe.Modelo, 
                                                                                                      () => notaFiscalPropriaSafe.Serie, 
                                                                                                      () => notaFiscalPropriaSafe.NumeroNF, 
                                                                                                      () => notaFiscalPropriaSafe.EntradaSaida,
                                                                                                      () => notaFiscalPropriaSafe.Estado),
                                                                                           DetachedCriteria.New(() => notaFiscalPropriaSafe.Modelo == modelo, 
                                                                                                                () => notaFiscalPropriaSafe.Serie == ConvertibleUtils.ToDouble(serie), 
                                                                                                                () => notaFiscalPropriaSafe.NumeroNF == numeroNf,
                                                                                                                () => notaFiscalPropriaSafe.EntradaSaida == "S", 
                                                                                                                () => notaFiscalPropriaSafe.Estado == 0));

            return notaFiscalPropriaSafe;
        }

        /// <summary>
        /// Like the lookup above, but it matches NumeroNFimp instead of NumeroNF. NumeroNFimp is
        /// not among the loaded columns, so it is not filled on the result.
        /// </summary>
        public static SafeNotaFiscalPropriaVO GetNotaFiscalPropriaIncompletaByNumeroNFimp(IEntityManager em, string modelo, string serie, double NumeroNFimp)
        {
            SafeNotaFiscalPropriaVO notaFiscalPropriaSafe = new SafeNotaFiscalPropriaVO();

            notaFiscalPropriaSafe = em.GetEntityByCriteria(notaFiscalPropriaSafe, ExpressionList.New(() => notaFiscalPropriaSafe.Modelo,
                                                                                                      () => notaFiscalPropriaSafe.Serie,
                                                                                                      () => notaFiscalPropriaSafe.NumeroNF,
                                                                                                      () => notaFiscalPropriaSafe.EntradaSaida,
                                                                                                      () => notaFiscalPropriaSafe.Estado),
                                                                                           DetachedCriteria.New(() => notaFiscalPropriaSafe.Modelo == modelo,
                                                                                                                () => notaFiscalPropriaSafe.Serie == ConvertibleUtils.ToDouble(serie),
                                                                                                                () => notaFiscalPropriaSafe.NumeroNFimp == NumeroNFimp,
                                                                                                                () => notaFiscalPropriaSafe.EntradaSaida == "S",
                                                                                                                () => notaFiscalPropriaSafe.Estado == 0));

            return notaFiscalPropriaSafe;
        }

        /// <summary>
        /// Converts the PDV NF-e series and number strings to doubles and delegates to
        /// GetNotaFiscalPropria. It asks for a wider column list that includes the three protocol
        /// fields, Venda and OS. IniciarNotaFiscalPropria relies on this lookup to detect an
        /// invoice that was already started.
        /// </summary>
        public static SafeNotaFiscalPropriaVO GetNotaFiscalPropriaByNFePdv(IEntityManager em, NfeVO nfePdv)
        {
            // Only used so the column lambdas can name properties; it is never filled or returned.
            SafeNotaFiscalPropriaVO notaFiscalPropriaSafe = new SafeNotaFiscalPropriaVO();

            return GetNotaFiscalPropria(em, nfePdv.Modelo, ConvertibleUtils.ToDouble(nfePdv.Serie),
                ConvertibleUtils.ToDouble(nfePdv.NumeroNf), ExpressionList.New(() => notaFiscalPropriaSafe.NumeroNF,
                                                                                    () => notaFiscalPropriaSafe.Modelo,
                                                                                    () => notaFiscalPropriaSafe.Serie,
                                                                                    () => notaFiscalPropriaSafe.Estado,
                                                                                    () => notaFiscalPropriaSafe.NFeProtocolo,
                                                                                    () => notaFiscalPropriaSafe.NFeProtocoloCancelamento,
                                                                                    () => notaFiscalPropriaSafe.NFeProtocoloInutilizacao,
                                                                                    () => notaFiscalPropriaSafe.Venda,
                                                                                    () => notaFiscalPropriaSafe.OS,
                                                                                    () => notaFiscalPropriaSafe.EntradaSaida));
        }

        /// <summary>
        /// Sale variant: it passes the sale's client and seller and the sale id as vendaVO. osVO
        /// stays null, so the header's OS becomes 0.
        /// </summary>
        public static SafeNotaFiscalPropriaVO IniciarNotaFiscalPropria(IEntityManager em, PdvVendaVO vendaSafe, VendaVO vendaPdv, NfeVO nfePdv, double naturezaOperacaoId, string xmlNFe, bool isXmlValido)
        {
            return IniciarNotaFiscalPropria(em, vendaPdv, nfePdv, vendaSafe.Cliente, vendaSafe.Vendedor, naturezaOperacaoId, vendaVO: vendaSafe.Id, xmlNFe: xmlNFe, isXmlValido: isXmlValido);
        }

        /// <summary>
        /// Service order variant: the order's Responsavel is stored as the seller and the OS id as
        /// osVO. Venda becomes 0.
        /// </summary>
        public static SafeNotaFiscalPropriaVO IniciarNotaFiscalPropria(IEntityManager em, PdvOsVO osSafe, VendaVO vendaPdv, NfeVO nfePdv, double naturezaOperacaoId, string xmlNFe, bool isXmlValido)
        {
            return IniciarNotaFiscalPropria(em, vendaPdv, nfePdv, osSafe.Cliente, osSafe.Responsavel, naturezaOperacaoId, osVO: osSafe.Id, xmlNFe: xmlNFe, isXmlValido: isXmlValido);
        }

        /// <summary>
        /// The outgoing own invoice of the NF-e the PDV issued (its model, series, number, key and
        /// date), for a sale or a service order. A resend finds the invoice already started for
        /// that NF-e and updates it. A valid XML is kept with its protocol and receipt and the
        /// invoice is authorised; otherwise it stays not issued with the validation message.
        /// </summary>
        private static SafeNotaFiscalPropriaVO IniciarNotaFiscalPropria(IEntityManager em, VendaVO vendaPdv, NfeVO nfePdv, double cliente, double vendedor,
            double naturezaOperacaoId, double? vendaVO = null, double? osVO = null, string xmlNFe = null, bool isXmlValido = false)
        {
            // Because the lookup keys on model, series, number and direction "S", sending the same
            // NF-e again updates the same header instead of inserting a second one.
            var notaFiscalPropriaSafe = GetNotaFiscalPropriaByNFePdv(em, nfePdv) ?? new SafeNotaFiscalPropriaVO();

            // On reuse these key fields are written again with the same values that matched. On a
            // new record they form its key.
            notaFiscalPropriaSafe.Modelo = nfePdv.Modelo;
            notaFiscalPropriaSafe.Serie = ConvertibleUtils.ToDouble(nfePdv.Serie);
            notaFiscalPropriaSafe.NumeroNF = ConvertibleUtils.ToDouble(nfePdv.NumeroNf);
            notaFiscalPropriaSafe.EntradaSaida = "S";
            notaFiscalPropriaSafe.Cliente = cliente;
            notaFiscalPropriaSafe.Vendedor = vendedor;
            // Emission, exit date and exit time all take the PDV sale timestamp. DataLancamento
            // takes the server clock at the moment of the call.
            notaFiscalPropriaSafe.Emissao = vendaPdv.DataHora;
            notaFiscalPropriaSafe.Saida = vendaPdv.DataHora;
            notaFiscalPropriaSafe.HoraSaida = vendaPdv.DataHora;
            notaFiscalPropriaSafe.DataLancamento = DateTime.Now;
            notaFiscalPropriaSafe.NaturezaOperacao = naturezaOperacaoId;
            // Only one of Venda and OS receives an id, depending on the overload used; the other
            // is stored as 0.
            notaFiscalPropriaSafe.Venda = vendaVO ?? 0;
            notaFiscalPropriaSafe.OS = osVO ?? 0;
            notaFiscalPropriaSafe.NFeNumero = nfePdv.Chave;
            // The contingency flag is true only when the PDV emission type is exactly the string
            // "9".
            notaFiscalPropriaSafe.NFeContingencia = nfePdv.TipoEmissao == "9";
            // The regime is read again on every call and stored on the header.
            // IncluirNotaFiscalPropriaItem later uses it to decide the ICMS CST format.
            notaFiscalPropriaSafe.RegimeTributario = GetRegimeTributario(em);
            notaFiscalPropriaSafe.PDV = true;

            // With a valid XML, the XML, receipt and protocol are copied from nfePdv and the state
            // becomes Autorizada. Otherwise the xmlNFe argument goes into Motivo and the state
            // becomes NaoEmitida. On a reused header, the invalid branch does not clear the XML,
            // receipt or protocol stored earlier.
            if (isXmlValido)
            {
                notaFiscalPropriaSafe.NFeXml = nfePdv.XmlNFe;
                notaFiscalPropriaSafe.NFeRecibo = nfePdv.NumeroRecibo;
                notaFiscalPropriaSafe.NFeProtocolo = nfePdv.NumeroProtocolo;
                notaFiscalPropriaSafe.Estado = (int)NFeEstado.Autorizada;
            }
            else
            {
                notaFiscalPropriaSafe.Motivo = xmlNFe;
                notaFiscalPropriaSafe.Estado = (int)NFeEstado.NaoEmitida;
            }

            // Saves the new or reused header. The returned entity is the one item inserts must
            // receive.
            em.Save(notaFiscalPropriaSafe);
            return notaFiscalPropriaSafe;
        }

        /// <summary>
        /// Writes one item row for the header from one PDV sale item, taking its tax codes from the
        /// item or, when the item has no origin, from the product.
        /// </summary>
        public static void IncluirNotaFiscalPropriaItem(IEntityManager em, SafeNotaFiscalPropriaVO notaFiscalPropriaSafe, double clienteId, VendaItemVW vendaItemPdv)
        {
            // Cancelled items and service items produce no row. The invoice can therefore have
            // fewer items than the sale.
            if (vendaItemPdv.Cancelado || vendaItemPdv.IsServico)
                return;

            // Starts from the PDV item's own tax codes. Only IcmsCst goes through FormatString
            // here.
            string icmsCst = vendaItemPdv.IcmsCst.FormatString();
            string origem = vendaItemPdv.Origem;
            string ncm = vendaItemPdv.Ncm;
            string cfop = vendaItemPdv.Cfop;
            string pisCst = vendaItemPdv.PisCst;
            string cofinsCst = vendaItemPdv.CofinsCst;

            // When the item has no origin, all six tax codes are replaced by those of the product
            // view, matched by both product id and EAN. If no product matches, the PDV values
            // stay, including the empty origin. Codes taken from the product do not go through
            // FormatString.
            if (string.IsNullOrEmpty(vendaItemPdv.Origem))
            {
                PdvProdutoVW produtoSafeVW = new PdvProdutoVW();

                DetachedCriteria dcProduto = DetachedCriteria.New(() => produtoSafeVW.Id == vendaItemPdv.ProdutoId,
                                                                  () => produtoSafeVW.Ean == vendaItemPdv.Ean);

                ICollection<Expression<Func<object>>> produtoExpression = ExpressionList.New(() => produtoSafeVW.Origem,
                                                                                  () => produtoSafeVW.IcmsCst,
                                                                                  () => produtoSafeVW.Ncm,
                                                                                  () => produtoSafeVW.Cfop,
                                                                                  () => produtoSafeVW.PisCst,
                                                                                  () => produtoSafeVW.CofinsCst);

                produtoSafeVW = em.GetEntityByCriteria(produtoSafeVW, produtoExpression, dcProduto);

                if (produtoSafeVW != null)
                {
                    origem = produtoSafeVW.Origem;
                    icmsCst = produtoSafeVW.IcmsCst;
                    ncm = produtoSafeVW.Ncm;
                    cfop = produtoSafeVW.Cfop;
                    pisCst = produtoSafeVW.PisCst;
                    cofinsCst = produtoSafeVW.CofinsCst;
                }
            }


            // Under CRT 1 the code is kept as it is. Any other regime prefixes the origin, so
            // origin "0" with CST "00" gives "000".
            icmsCst = (GetCrt(notaFiscalPropriaSafe.RegimeTributario) == 1
                        ? icmsCst
                        : origem + icmsCst);

            // Rejects results longer than three characters. For example, a three-character code
            // such as "102" with origin "0" under a regime other than CRT 1 becomes "0102" and
            // throws, naming the product.
            if (icmsCst.Length > 3)
            {
                throw new InvalidOperationException($"ICMS ST '{icmsCst}' inválido para o regime {notaFiscalPropriaSafe.RegimeTributario} no produto {vendaItemPdv.ProdutoId}.");
            }

            // The item key (model, series, number, direction) is copied from the header, and
            // Numero repeats the EAN. Totals are price times quantity. For example, Preco 10,
            // PrecoUnitarioLiquido 9 and Quantidade 3 give a gross total of 30 and a net total of
            // 27. IPI is fixed at CST "99" with zero rate and value, OutrasDespesas is 0, and
            // NItem is null when the PDV item has no Id.
            var notaFiscalPropriaItemSafe = new SafeNotaFiscalPropriaItemVO
            {
                Modelo = notaFiscalPropriaSafe.Modelo,
                Serie = ConvertibleUtils.ToDouble(notaFiscalPropriaSafe.Serie),
                NumeroNF = ConvertibleUtils.ToDouble(notaFiscalPropriaSafe.NumeroNF),
                EntradaSaida = notaFiscalPropriaSafe.EntradaSaida,
                Cliente = clienteId,
                Produto = vendaItemPdv.ProdutoId,
                Ean = vendaItemPdv.Ean,
                Numero = vendaItemPdv.Ean,
                Descricao = vendaItemPdv.Descricao,
                Unidade = vendaItemPdv.Unidade,
                Ncm = ncm,
                Cfop = cfop,
                Quantidade = vendaItemPdv.Quantidade,
                PrecoTabela = vendaItemPdv.Preco,
                PrecoBruto = vendaItemPdv.Preco,
                Preco = vendaItemPdv.PrecoUnitarioLiquido,
                DescontoGeral = vendaItemPdv.DescontoValorTotal,
                Frete = vendaItemPdv.FreteValor,
                OutrasDespesas = 0,
                ValorTotalBruto = (decimal)(vendaItemPdv.Preco * vendaItemPdv.Quantidade),
                ValorTotalLiquido = (decimal)(vendaItemPdv.PrecoUnitarioLiquido * vendaItemPdv.Quantidade),
                IcmsCst = icmsCst,
                IcmsAliquota = vendaItemPdv.IcmsAliquota,
                IcmsValorBaseCalculo = vendaItemPdv.IcmsValorBaseCalculo,
                IcmsReducaoBaseCalculo = vendaItemPdv.IcmsReducaoBaseCalculo,
                IcmsValor = vendaItemPdv.IcmsValor,
                IpiCst = "99",
                IpiAliquota = 0,
                IpiValor = 0,
                PisCst = pisCst,
                PisAliquota = vendaItemPdv.PisAliquota,
                PisValorBaseCalculo = vendaItemPdv.PisValorBaseCalculo,
                PisValor = vendaItemPdv.PisValor,
                CofinsCst = cofinsCst,
                CofinsAliquota = vendaItemPdv.CofinsAliquota,
                CofinsValorBaseCalculo = vendaItemPdv.CofinsValorBaseCalculo,
                CofinsValor = vendaItemPdv.CofinsValor,
                NItem = vendaItemPdv.Id == null ? (double?)null : (double?)vendaItemPdv.Id
            };

            // Each call saves exactly one item. The caller must call it once per sale item, after
            // the header has been saved.
            em.Save(notaFiscalPropriaItemSafe);
        }
    }
}
