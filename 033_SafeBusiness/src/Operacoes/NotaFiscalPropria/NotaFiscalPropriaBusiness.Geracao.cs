/*
 * Builds and saves the header and items of an outgoing own invoice from a sale in the back-office
 * database. The sale, its non-cancelled items and each item's product tax view are read through
 * the entity manager. Each item's net value drives its ICMS, PIS and COFINS bases and values, and
 * the header totals are sums over the items. A missing sale, an empty sale or an unknown product
 * throws InvalidOperationException before anything is saved.
 */
using System;
using System.Linq;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Veltatec.NFe.Model.Enums;
using Safe.Domain.Entities.Cadastro.Empresa;
using Safe.Domain.Entities.Cadastro.Produto;
using Safe.Domain.Entities.Operacao.NFe;
using Safe.Domain.Entities.Operacao.Venda;

namespace Safe.Business.Operacoes.NotaFiscalPropria
{
    public static partial class NotaFiscalPropriaBusiness
    {
        /// <summary>
        /// The outgoing own invoice of a sale, not issued yet (the monitor builds its XML): the
        /// sale's customer and seller, one item per sale item that is not cancelled, with the
        /// product's tax data (CFOP, NCM, CSTs and rates) and the invoice totals. The CFOP of the
        /// first item is the invoice's nature of operation.
        /// </summary>
        private static SafeNotaFiscalPropriaVO GerarNotaFiscalPropria(IEntityManager em, double vendaId, string modelo, double serie, double numero, EmpresaSafeVO empresa)
        {
            // Only Id, Cliente and Vendedor are loaded; a null result is turned into an exception
            // below.
            var venda = new VendaVO();
            venda = EntityUtils.GetEntityByCriteria(em, venda,
                ExpressionList.New(() => venda.Id, () => venda.Cliente, () => venda.Vendedor),
                DetachedCriteria.New(() => venda.Id == vendaId));

            if (venda == null)
            {
                throw new InvalidOperationException($"Venda '{vendaId}' inválida no Sistema Gestor.");
            }

            var vendaItem = new VendaItemVO();
            // Cancelled items are filtered out in the query, so they never reach the invoice or
            // its totals.
            var vendaItens = em.GetAllArray(vendaItem,
                ExpressionList.New(() => vendaItem.Produto, () => vendaItem.Numero, () => vendaItem.Descricao, () => vendaItem.Quantidade,
                    () => vendaItem.PrecoTabela, () => vendaItem.PrecoVenda, () => vendaItem.DescontoValor, () => vendaItem.DescontoGeralValor,
                    () => vendaItem.FreteGeralItemValor),
                DetachedCriteria.New(() => vendaItem.Venda == vendaId, () => vendaItem.Cancelada == false));

            if (vendaItens.Length == 0)
            {
                throw new InvalidOperationException($"Venda '{vendaId}' não contém itens no Sistema Gestor.");
            }

            var regimeTributario = GetRegimeTributario(em, empresa);
            // The regime is read once, stored on the header and used to shape every item's
            // IcmsCst.
            var isSimplesNacional = GetCrt(regimeTributario) == 1;
            // One timestamp fills Emissao, Saida, HoraSaida and DataLancamento, so the four values
            // are identical.
            var agora = DateTime.Now;

            var notaFiscalPropria = new SafeNotaFiscalPropriaVO
            {
                Modelo = modelo,
                Serie = serie,
                NumeroNF = numero,
                EntradaSaida = "S",
                Cliente = venda.Cliente,
                Vendedor = venda.Vendedor,
                Emissao = agora,
                Saida = agora,
                HoraSaida = agora,
                DataLancamento = agora,
                Venda = vendaId,
                RegimeTributario = regimeTributario,
                Estado = (int)NFeEstado.NaoEmitida
            };

            var notaFiscalPropriaItens = vendaItens.Select(item =>
            {
                var produto = new PdvProdutoVW();
                // The product is read once per item, and an unknown product aborts the whole
                // invoice before anything is saved.
                produto = EntityUtils.GetEntityByCriteria(em, produto,
                    ExpressionList.New(() => produto.Ean, () => produto.Unidade, () => produto.Ncm, () => produto.Cfop, () => produto.Origem,
                        () => produto.IcmsCst, () => produto.IcmsAliquota, () => produto.IcmsReducaoBaseCalculo, () => produto.PisCst,
                        () => produto.PisAliquota, () => produto.CofinsCst, () => produto.CofinsAliquota),
                    DetachedCriteria.New(() => produto.Id == item.Produto));

                if (produto == null)
                {
                    throw new InvalidOperationException($"Produto '{item.Produto}' inválido no Sistema Gestor.");
                }

                // Example: PrecoVenda 10, Quantidade 3, DescontoValor 2 and DescontoGeralValor 1
                // give a gross of 30, a discount of 3 and a net of 27. Freight is not part of the
                // net value.
                var valorTotalBruto = item.PrecoVenda * item.Quantidade;
                var desconto = item.DescontoValor + item.DescontoGeralValor;
                var valorTotalLiquido = valorTotalBruto - desconto;
                // The formatted CST is used both to pick the ICMS base and as the stored CST, so
                // both see the same text.
                var icmsCst = FormaterUtils.FormatString(produto.IcmsCst);
                // Each base depends on its CST and the net value, and the ICMS base also takes the
                // base reduction and the invoice model. Each tax is the base times its rate in
                // percent, rounded to two places: a base of 27 at 18 gives 4.86.
                var icmsBase = ValorBaseCalculoIcms(icmsCst, produto.IcmsReducaoBaseCalculo, valorTotalLiquido, modelo);
                var pisBase = ValorBaseCalculoPis(produto.PisCst, valorTotalLiquido);
                var cofinsBase = ValorBaseCalculoCofins(produto.CofinsCst, valorTotalLiquido);

                // Preco is the net unit price (27 / 3 = 9 in the example above); a zero quantity
                // keeps the gross unit price instead of dividing by zero. DescontoGeral holds the
                // item discount and the general discount together.
                return new SafeNotaFiscalPropriaItemVO
                {
                    Modelo = modelo,
                    Serie = serie,
                    NumeroNF = numero,
                    EntradaSaida = "S",
                    Cliente = venda.Cliente,
                    Produto = item.Produto,
                    Ean = produto.Ean,
                    Numero = item.Numero,
                    Descricao = item.Descricao,
                    Unidade = produto.Unidade,
                    Ncm = produto.Ncm,
                    Cfop = produto.Cfop,
                    Quantidade = item.Quantidade,
                    PrecoTabela = item.PrecoTabela,
                    PrecoBruto = item.PrecoVenda,
                    Preco = item.Quantidade == 0 ? item.PrecoVenda : valorTotalLiquido / item.Quantidade,
                    DescontoGeral = desconto,
                    Frete = item.FreteGeralItemValor,
                    ValorTotalBruto = valorTotalBruto,
                    ValorTotalLiquido = valorTotalLiquido,
                    // Simples Nacional keeps the CSOSN; the other regimes carry the origin digit first.
                    IcmsCst = isSimplesNacional ? icmsCst : FormaterUtils.FormatString(produto.Origem) + icmsCst,
                    IcmsAliquota = produto.IcmsAliquota,
                    IcmsReducaoBaseCalculo = produto.IcmsReducaoBaseCalculo,
                    IcmsValorBaseCalculo = icmsBase,
                    IcmsValor = MathUtils.Round(icmsBase * produto.IcmsAliquota / 100, 2),
                    IpiCst = "99",
                    PisCst = produto.PisCst,
                    PisAliquota = produto.PisAliquota,
                    PisValorBaseCalculo = pisBase,
                    PisValor = MathUtils.Round(pisBase * produto.PisAliquota / 100, 2),
                    CofinsCst = produto.CofinsCst,
                    CofinsAliquota = produto.CofinsAliquota,
                    CofinsValorBaseCalculo = cofinsBase,
                    CofinsValor = MathUtils.Round(cofinsBase * produto.CofinsAliquota / 100, 2)
                };
            }).ToList();

            // Index 0 always exists because an empty sale threw earlier; that item's CFOP text is
            // converted to a number for NaturezaOperacao.
            notaFiscalPropria.NaturezaOperacao = ConvertibleUtils.ToDouble(notaFiscalPropriaItens[0].Cfop);
            notaFiscalPropria.DescontoProdutosValor = notaFiscalPropriaItens.Sum(x => x.DescontoGeral);
            notaFiscalPropria.FreteValor = notaFiscalPropriaItens.Sum(x => x.Frete);
            notaFiscalPropria.IcmsValorBaseCalculo = notaFiscalPropriaItens.Sum(x => x.IcmsValorBaseCalculo);
            // The header taxes add the items' already rounded values, so they match the sum of the
            // item lines exactly.
            notaFiscalPropria.IcmsValor = notaFiscalPropriaItens.Sum(x => x.IcmsValor);
            notaFiscalPropria.PisValor = notaFiscalPropriaItens.Sum(x => x.PisValor);
            notaFiscalPropria.CofinsValor = notaFiscalPropriaItens.Sum(x => x.CofinsValor);
            // Freight is added here because the items' net values exclude it: items netting 27 and
            // 50 with freight 5 give a total of 82.
            notaFiscalPropria.ValorTotal = notaFiscalPropriaItens.Sum(x => x.ValorTotalLiquido) + notaFiscalPropria.FreteValor;

            // The header is saved before its items, which repeat its Modelo, Serie, NumeroNF and
            // EntradaSaida.
            em.Save(notaFiscalPropria);
            foreach (var notaFiscalPropriaItem in notaFiscalPropriaItens)
            {
                em.Save(notaFiscalPropriaItem);
            }

            return notaFiscalPropria;
        }
    }
}
