/*
 * Builds lists of expression trees that each name one property path on value objects related to an
 * atendimento, so callers get the members to work with as data they can inspect. There are three
 * lists: the atendimento header paths, kept in a static field after the first read; the service
 * item paths, rebuilt on every read; and the item paths from GetAtendimentoItemExpression,
 * extended with the tax rule paths of the product packaging. Each lambda captures a newly created
 * value object that serves only as the root the paths hang from. Because the lambdas become
 * expression trees and are not invoked here, chains like Cliente.Pessoa.Id are never evaluated, so
 * null navigation properties on that root cannot throw while the lists are built.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Data.SqlClient;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Extensions;
using Veltatec.Data.Framework.Criteria;
using Dapper;

using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Enums;

using PelnoDex.Domain.Entities.Operacao.OrdemServico;

namespace PelnoDex.Business.Operacoes.Atendimento
{
    public static partial class AtendimentoBusiness
    {
        #region Metodos

        /// <summary>
        /// Returns the item path list followed by 76 tax rule paths under
        /// ProdutoEmbalagem.RegraTributaria, in source order. For example, if
        /// GetAtendimentoItemExpression yields 40 entries, the result holds 116, with the first tax
        /// rule path, Descricao, at index 40. The tax rule entries are appended, not merged, so a
        /// path already in the base list would appear twice. Nothing is cached, so each call builds
        /// new trees and a new array.
        /// </summary>
        public static ICollection<Expression<Func<object>>> GetAtendimentoItemWithRegraTributariaExpression()
        {
            // The instance is only a root for the captured paths and its values are never read
            // here. ProdutoEmbalagem and RegraTributaria are only named inside expression trees,
            // so it does not matter whether they are null on a new instance.
            AtendimentoItemVO atendimentoItemFilter = new AtendimentoItemVO();
            // Concat is lazy, so the sequence returned by GetAtendimentoItemExpression is
            // enumerated only when ToArray runs. ToArray then fixes the result as an array. That
            // satisfies the ICollection return type, but it throws NotSupportedException if a
            // caller tries Add or Remove. Value-typed members such as the rates and flags are
            // boxed to object, so the body of those trees is a conversion around the member
            // access, and code that reads a path must look through that conversion.
            return GetAtendimentoItemExpression()
                    .Concat(
                            ExpressionList.New(
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.Descricao,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.Empresa.Id,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.IdRegraTributariaDevolucao,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.RegraTributariaNaoContribuinte.Id,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.RegraTributariaSimplesNacional.Id,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.AliquotaSimplesNacionalSaida,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.AliquotaCofinsEntrada,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.AliquotaCofinsSaida,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.AliquotaCofinsSaidaFora,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.AliquotaIcmsStCreditoEntrada,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.AliquotaIcmsStCreditoSaida,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.AliquotaIcmsEcfSaida,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.AliquotaIcmsEntrada,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.AliquotaIcmsSaida,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.AliquotaIcmsSaidaFora,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.AliquotaIcmsStCreditoSaidaFora,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.AliquotaIcmsStEntrada,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.AliquotaIcmsStSaida,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.AliquotaIcmsStSaidaFora,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.AliquotaIpiEntrada,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.AliquotaIpiSaida,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.AliquotaIpiSaidaFora,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.AliquotaPisEntrada,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.AliquotaPisSaida,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.AliquotaPisSaidaFora,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.AliquotaReducaoIcmsEntrada,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.AliquotaReducaoIcmsSaida,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.AliquotaReducaoIcmsSaidaFora,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.AliquotaReducaoIcmsStEntrada,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.AliquotaReducaoIcmsStSaida,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.AliquotaReducaoIcmsStSaidaFora,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.CfopEntrada.Id,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.CfopEntrada.Descricao,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.CfopSaida.Id,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.CfopSaida.Descricao,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.CfopSaidaFora.Id,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.CfopSaidaFora.Descricao,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.CstCofinsEntrada.Id,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.CstCofinsEntrada.Descricao,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.CstCofinsSaida.Id,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.CstCofinsSaida.Descricao,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.CstCofinsSaidaFora.Id,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.CstCofinsSaidaFora.Descricao,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.CstIcmsEntrada.Id,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.CstIcmsEntrada.Descricao,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.CstIcmsSaida.Id,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.CstIcmsSaida.Descricao,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.CstIcmsSaidaFora.Id,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.CstIcmsSaidaFora.Descricao,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.CstIpiEntrada.Id,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.CstIpiEntrada.Descricao,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.CstIpiSaida.Id,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.CstIpiSaida.Descricao,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.CstIpiSaidaFora.Id,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.CstIpiSaidaFora.Descricao,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.CstPisEntrada.Id,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.CstPisEntrada.Descricao,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.CstPisSaida.Id,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.CstPisSaida.Descricao,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.CstPisSaidaFora.Id,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.CstPisSaidaFora.Descricao,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.DataUltimaAlteracao,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.IsImportarIpiNotaEntrada,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.IsSomaIpiOutrasDespesasEntrada,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.IsSomaOutrasDespesasBaseCalculoEntrada,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.IsUsarStComoOutrasDespesasEntrada,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.ModalidadeStEntrada,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.ModalidadeStSaida,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.ModalidadeStSaidaFora,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.MvaEntrada,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.MvaSaida,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.MvaSaidaFora,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.PautaEntrada,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.PautaSaida,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.PautaSaidaFora,
                                () => atendimentoItemFilter.ProdutoEmbalagem.RegraTributaria.IsUsarIcmsComoCreditoIcmsStZerarIcmsSaida
                            )
                    ).ToArray();
        }

        #endregion

        #region Propriedades

        /// <summary>
        /// Backing field for the cached header list. It is null until the first read of
        /// AtendimentoExpressionList; the getter assigns it only while it is null, and every later
        /// read reuses that instance.
        /// </summary>
        private static IEnumerable<Expression<Func<object>>> atendimentoExpressionList;
        /// <summary>
        /// A lista das propriedades do atendimento, criada na primeira leitura e reaproveitada depois.
        /// </summary>
        public static IEnumerable<Expression<Func<object>>> AtendimentoExpressionList
        {
            // All callers share one list object and one set of trees. Order in the list follows
            // the source order of the lambdas below, so any consumer that relies on positions
            // depends on that sequence.
            get
            {
                // A new AtendimentoVO is constructed on every read. The right side of ?? runs only
                // while the field is null, so only the instance from the first read is captured by
                // the cached trees, and the ones built on later reads are discarded.
                AtendimentoVO atendimento = new AtendimentoVO();

                // The null-coalescing operator makes this lazy. On the first read the field is
                // null, so ExpressionList.New runs and its result is stored. On later reads the
                // field is non-null, the lambdas are not created again, and the stored list is
                // assigned back to itself. The paths run from the ids of the atendimento, company,
                // customer and seller, through the header totals and the discount, surcharge and
                // other-expense values, to the delivery fields, and end with OsCampo1 through
                // OsCampo15.
                atendimentoExpressionList = atendimentoExpressionList ?? ExpressionList.New(
                    () => atendimento.Id,
                    () => atendimento.Empresa.Id,
                    () => atendimento.Cliente.Id,
                    () => atendimento.Cliente.Pessoa.Id,
                    () => atendimento.Cliente.Pessoa.NomeRazao,
                    () => atendimento.Cliente.Pessoa.CpfCnpj,
                    () => atendimento.Vendedor.Id,
                    () => atendimento.Vendedor.IsAlterarPrecoNegociado,
                    () => atendimento.Vendedor.PessoaFisica.Pessoa.Id,
                    () => atendimento.Vendedor.PessoaFisica.Pessoa.NomeRazao,
                    () => atendimento.CanalVenda.Id,
                    () => atendimento.CanalVenda.Descricao,
                    () => atendimento.Comprador,
                    () => atendimento.Fone,
                    () => atendimento.Observacoes,
                    () => atendimento.Estado,
                    () => atendimento.OrdemServicoEstado,
                    () => atendimento.Tipo,
                    () => atendimento.ValorTotalBruto,
                    () => atendimento.ValorTotalBrutoProduto,
                    () => atendimento.ValorTotalBrutoServico,
                    () => atendimento.ValorTotalLiquido,
                    () => atendimento.ValorTotalLiquidoProduto,
                    () => atendimento.ValorTotalLiquidoServico,
                    () => atendimento.DescontoProdutoValor,
                    () => atendimento.DescontoProdutoValorFinal,
                    () => atendimento.DescontoProdutoPercentual,
                    () => atendimento.DescontoServicoValor,
                    () => atendimento.DescontoServicoValorFinal,
                    () => atendimento.DescontoServicoPercentual,
                    () => atendimento.DescontoValor,
                    () => atendimento.AcrescimoProdutoPercentual,
                    () => atendimento.AcrescimoProdutoValor,
                    () => atendimento.AcrescimoProdutoValorFinal,
                    () => atendimento.AcrescimoServicoPercentual,
                    () => atendimento.AcrescimoServicoValor,
                    () => atendimento.AcrescimoServicoValorFinal,
                    () => atendimento.AcrescimoValor,
                    () => atendimento.OutrasDespesasProdutoPercentual,
                    () => atendimento.OutrasDespesasProdutoValor,
                    () => atendimento.OutrasDespesasProdutoValorFinal,
                    () => atendimento.OutrasDespesasServicoPercentual,
                    () => atendimento.OutrasDespesasServicoValor,
                    () => atendimento.OutrasDespesasServicoValorFinal,
                    () => atendimento.OutrasDespesasValor,
                    () => atendimento.Operacao.Id,
                    () => atendimento.IsRetirarItem,
                    () => atendimento.IsEntrega,
                    () => atendimento.Entregador.Id,
                    () => atendimento.Entregador.PessoaFisica.Pessoa.NomeRazao,
                    () => atendimento.Veiculo,
                                () => atendimento.OsCampo1,
                                () => atendimento.OsCampo2,
                                () => atendimento.OsCampo3,
                                () => atendimento.OsCampo4,
                                () => atendimento.OsCampo5,
                                () => atendimento.OsCampo6,
                                () => atendimento.OsCampo7,
                                () => atendimento.OsCampo8,
                                () => atendimento.OsCampo9,
                                () => atendimento.OsCampo10,
                                () => atendimento.OsCampo11,
                                () => atendimento.OsCampo12,
                                () => atendimento.OsCampo13,
                                () => atendimento.OsCampo14,
                                () => atendimento.OsCampo15
                    );
                // Returns the field itself rather than a copy, so what a caller gets is always the
                // list built on the first read.
                return atendimentoExpressionList;
            }
        }

        /// <summary>
        /// Unlike AtendimentoExpressionList, this property keeps no backing field, so each read
        /// calls ExpressionList.New again with new lambdas and a new root. Two reads therefore give
        /// different collection instances even though they hold the same paths in the same order.
        /// </summary>
        public static ICollection<Expression<Func<object>>> ServicoItemExpressionList
        {
            // Each read pays the cost of building every tree again, so a caller that needs the
            // list repeatedly can keep its own result instead of reading the property in a loop.
            get
            {
                // A fresh root on each read. As with the other lists, its navigation properties
                // such as Atendimento, Servico and Vendedor are only named inside the trees and
                // are never dereferenced, so their being null on a new instance is harmless.
                ServicoItemVO servicoItem = new ServicoItemVO();

                // The list reaches the owning atendimento through servicoItem.Atendimento, and the
                // service catalogue entry through Servico with its group, CFOP, CST and rate
                // fields. It also covers the quantity, price, discount, surcharge, other-expense,
                // commission base and inclusion date fields of the item itself. Vendedor appears
                // on two different roots, Atendimento.Vendedor and servicoItem.Vendedor. The
                // seller of the header and the seller of the item are therefore distinct paths
                // that end in the same member names, and a consumer that keys only on the final
                // member name would not tell them apart.
                return ExpressionList.New(
                    () => servicoItem.Atendimento.Id
                    , () => servicoItem.Atendimento.Empresa.Id
                    , () => servicoItem.Atendimento.Vendedor.Id
                    , () => servicoItem.Atendimento.Vendedor.PessoaFisica.Pessoa.NomeRazao
                    , () => servicoItem.Atendimento.Vendedor.PessoaFisica.Pessoa.ApelidoFantasia
                    , () => servicoItem.Servico.Id
                    , () => servicoItem.Servico.Descricao
                    , () => servicoItem.Servico.CodigoSPED
                    , () => servicoItem.Servico.ValorUnitario
                    , () => servicoItem.Servico.ValorBaseComissao
                    , () => servicoItem.Servico.Comissao
                    , () => servicoItem.Servico.ServicoGrupo.Id
                    , () => servicoItem.Servico.ServicoGrupo.Descricao
                    , () => servicoItem.Servico.Cfop.Id
                    , () => servicoItem.Servico.CstIssqn.Id
                    , () => servicoItem.Servico.AliquotaIssqn
                    , () => servicoItem.Servico.CstPis.Id
                    , () => servicoItem.Servico.AliquotaPis
                    , () => servicoItem.Servico.CstCofins.Id
                    , () => servicoItem.Servico.AliquotaCofins
                    , () => servicoItem.PrecoVenda
                    , () => servicoItem.Descricao
                    , () => servicoItem.PrecoVendaBase
                    , () => servicoItem.Estado
                    , () => servicoItem.Comissao
                    , () => servicoItem.Quantidade
                    , () => servicoItem.ValorUnitarioBruto
                    , () => servicoItem.ValorTotalBruto
                    , () => servicoItem.DescontoValor
                    , () => servicoItem.DescontoPercentual
                    , () => servicoItem.DescontoProdutoValor
                    , () => servicoItem.DescontoProdutoPercentual
                    , () => servicoItem.AcrescimoValor
                    , () => servicoItem.AcrescimoPercentual
                    , () => servicoItem.AcrescimoProdutoValor
                    , () => servicoItem.AcrescimoProdutoPercentual
                    , () => servicoItem.AcrescimoValorTotal
                    , () => servicoItem.OutrasDespesasValor
                    , () => servicoItem.OutrasDespesasPercentual
                    , () => servicoItem.OutrasDespesasProdutoValor
                    , () => servicoItem.OutrasDespesasProdutoPercentual
                    , () => servicoItem.OutrasDespesasValorTotal
                    , () => servicoItem.ValorTotalLiquido
                    , () => servicoItem.ValorUnitarioLiquido
                    , () => servicoItem.DataInclusao
                    , () => servicoItem.Vendedor.Id
                    , () => servicoItem.Vendedor.PessoaFisica.Pessoa.NomeRazao
                    , () => servicoItem.Vendedor.PessoaFisica.Pessoa.ApelidoFantasia
                    , () => servicoItem.ValorBaseComissaoUnitario
                    , () => servicoItem.ValorBaseComissaoTotal
                    );
            }
        }

        #endregion
    }
}
