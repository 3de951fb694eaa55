/*
 * Holds one price-formation record for a product package in a price table as a flat set of stored
 * values. These cover the purchase price, entry-side percentages and money amounts, effective
 * purchase price and cost, exit-side percentages and amounts, functional cost, commission, retail
 * and wholesale profit, break-even prices, markups and the sale and wholesale prices. No member
 * derives one value from another, so code that recalculates a price must itself keep each
 * percentual and valor pair and the final prices in step. ProdutoEmbalagem and TabelaPreco are
 * declared virtual without mapping attributes, and FormacaoPrecoVO overrides them to add the
 * composite key and foreign keys. DefaultTextExpressions names the package description and the
 * unit abbreviation.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace PelnoDex.Domain.Entities.Cadastro.Produto
{
    /// <summary>
    /// Class FormacaoPrecoBaseVO
    /// 
    /// </summary>
    [Table(IsNotDefinition = true)]
    public class FormacaoPrecoBaseVO : PelnoDexEntity, IProdutoEmbalagemContainerEntity
    {
        /// <summary>
        /// This declaration carries no key or foreign-key attribute. FormacaoPrecoVO overrides it
        /// to mark it as a composite key part on cProdutoEmbalagem, and that override needs it to
        /// stay virtual.
        /// </summary>
        public virtual ProdutoEmbalagemVO ProdutoEmbalagem { get; set; }
        /// <summary>
        /// Virtual for the same reason as ProdutoEmbalagem: FormacaoPrecoVO overrides it to attach
        /// cTabelaPreco as the other composite key part.
        /// </summary>
        public virtual TabelaPrecoVO TabelaPreco { get; set; }
        /// <summary>
        /// The column is cUsuarioUltimaAlteracao while the foreign key names cUsuario, so the
        /// stored column and the referenced key have different names. FormacaoPrecoHistoricoVO adds
        /// a separate Usuario that uses cUsuario for both.
        /// </summary>
        [BelongsTo(Name = "cUsuarioUltimaAlteracao", ForeignKey = "cUsuario", Description = "Código do Usuario")]
        public UsuarioVO UsuarioUltimaAlteracao { get; set; }


        /// <summary>
        /// Nullable, so null stands for no recorded change. It has its own column apart from
        /// DataAlteracao at the end of the class, and nothing in this class sets either date.
        /// </summary>
        [Column(Name = "DataUltimaAlteracao", Header = "Data Alteração", Description = "Descrição da Última Alteração", IsNullable = true, IsOnlyDatePart = false)]
        public DateTime? DataUltimaAlteracao { get; set; }

        /// <summary>
        /// Precision 20 and scale 4, the same as PrecoEfetivoDeCompra, PrecoCusto, PrecoVenda and
        /// PrecoAtacado. All these prices therefore carry four decimal places and up to 16 digits
        /// before the point.
        /// </summary>
        [Column(Name = "PrecoCompra", Header = "Pr. Compra", Precision = 20, Scale = 4)]
        public decimal PrecoCompra { get; set; }

        /// <summary>
        /// PercentFrete
        /// </summary>
        [Column(Name = "FreteValorEntradaPercentual", Header = "FreteValorEntradaPercentual", Scale = 10)]
        public decimal FreteValorEntradaPercentual { get; set; }

        /// <summary>
        /// PercentOutrasDespesas
        /// </summary>
        [Column(Name = "OutrasDespesasEntradaPercentual", Header = "OutrasDespesasEntradaPercentual", Scale = 10)]
        public decimal OutrasDespesasEntradaPercentual { get; set; }

        /// <summary>
        /// This and the following entry rates declare neither Precision nor Scale, unlike the
        /// freight, other-expense and discount percentuals, which set Scale = 10.
        /// </summary>
        [Column(Name = "AliquotaReducaoIcmsEntradaPercentual", Header = "AliquotaReducaoIcmsEntradaPercentual")]
        public decimal AliquotaReducaoIcmsEntradaPercentual { get; set; }
        /// <summary>
        /// Its amount is AliquotaPisEntradaValor below, and nothing in the class ties the two
        /// together. The same holds for the Cofins and Ipi pairs that follow.
        /// </summary>
        [Column(Name = "AliquotaPisEntradaPercentual", Header = "AliquotaPisEntradaPercentual")]
        public decimal AliquotaPisEntradaPercentual { get; set; }
        [Column(Name = "AliquotaCofinsEntradaPercentual", Header = "AliquotaCofinsEntradaPercentual")]
        public decimal AliquotaCofinsEntradaPercentual { get; set; }
        [Column(Name = "AliquotaIpiEntradaPercentual", Header = "AliquotaIpiEntradaPercentual")]
        public decimal AliquotaIpiEntradaPercentual { get; set; }

        /// <summary>
        /// AliquotaReducaoIcmsStEntradaPercentual
        /// </summary>
        [Column(Name = "AliquotaReducaoIcmsStEntradaPercentual", Header = "AliquotaReducaoIcmsStEntradaPercentual")]
        public decimal AliquotaReducaoIcmsStEntradaPercentual { get; set; }

        /// <summary>
        /// AliquotaIcmsStCreditoEntradaPercentual
        /// </summary>
        [Column(Name = "AliquotaIcmsStCreditoEntradaPercentual", Header = "AliquotaIcmsStCreditoEntradaPercentual", Default = 0)]
        public decimal AliquotaIcmsStCreditoEntradaPercentual { get; set; }

        /// <summary>
        /// Unlike AliquotaIcmsStCreditoEntradaPercentual just above, this rate declares no Default
        /// = 0.
        /// </summary>
        [Column(Name = "AliquotaIcmsStEntradaPercentual", Header = "AliquotaIcmsStEntradaPercentual")]
        public decimal AliquotaIcmsStEntradaPercentual { get; set; }

        /// <summary>
        /// MvaEntradaPercentual
        /// </summary>
        [Column(Name = "MvaEntradaPercentual", Header = "MvaEntradaPercentual")]
        public decimal MvaEntradaPercentual { get; set; }

        /// <summary>
        /// Its amount counterpart is AliquotaIcmsEntradaValor, and the two are stored independently
        /// like every other percentual and valor pair.
        /// </summary>
        [Column(Name = "AliquotaIcmsEntradaPercentual", Header = "AliquotaIcmsEntradaPercentual")]
        public decimal AliquotaIcmsEntradaPercentual { get; set; }

        /// <summary>
        /// IcmsDesoneradoEntradaPercentual
        /// </summary>
        [Column(Name = "IcmsDesoneradoEntradaPercentual", Header = "IcmsDesoneradoEntradaPercentual", Default = 0)]
        public decimal IcmsDesoneradoEntradaPercentual { get; set; }

        /// <summary>
        /// The property name contains DescontoValor but the column is DescontoEntradaPercentual.
        /// SQL and the view use that column name, and renaming the property leaves the column
        /// unchanged.
        /// </summary>
        [Column(Name = "DescontoEntradaPercentual", Header = "DescontoEntradaPercentual", Scale = 10)]
        public decimal DescontoValorEntradaPercentual { get; set; }


        /// <summary>
        /// First of the entry amounts: one for each entry percentual above, plus PautaEntradaValor,
        /// FcpStEntradaValor and the three Faturamento amounts, which have no percentual
        /// counterpart. None of these amounts declares Precision or Scale.
        /// </summary>
        [Column(Name = "FreteValorEntradaValor", Header = "FreteValorEntradaValor")]
        public decimal FreteValorEntradaValor { get; set; }
        [Column(Name = "OutrasDespesasEntradaValor", Header = "OutrasDespesasEntradaValor")]
        public decimal OutrasDespesasEntradaValor { get; set; }
        [Column(Name = "AliquotaReducaoIcmsEntradaValor", Header = "AliquotaReducaoIcmsEntradaValor")]
        public decimal AliquotaReducaoIcmsEntradaValor { get; set; }
        [Column(Name = "AliquotaPisEntradaValor", Header = "AliquotaPisEntradaValor")]
        public decimal AliquotaPisEntradaValor { get; set; }
        [Column(Name = "AliquotaCofinsEntradaValor", Header = "AliquotaCofinsEntradaValor")]
        public decimal AliquotaCofinsEntradaValor { get; set; }
        [Column(Name = "AliquotaIpiEntradaValor", Header = "AliquotaIpiEntradaValor")]
        public decimal AliquotaIpiEntradaValor { get; set; }
        [Column(Name = "AliquotaReducaoIcmsStEntradaValor", Header = "AliquotaReducaoIcmsStEntradaValor")]
        public decimal AliquotaReducaoIcmsStEntradaValor { get; set; }

        /// <summary>
        /// AliquotaIcmsStCreditoEntradaValor
        /// </summary>
        [Column(Name = "AliquotaIcmsStCreditoEntradaValor", Header = "AliquotaIcmsStCreditoEntradaValor", Default = 0)]
        public decimal AliquotaIcmsStCreditoEntradaValor { get; set; }

        /// <summary>
        /// Sits beside AliquotaIcmsStCreditoEntradaValor, which declares Default = 0 where this one
        /// does not.
        /// </summary>
        [Column(Name = "AliquotaIcmsStEntradaValor", Header = "AliquotaIcmsStEntradaValor")]
        public decimal AliquotaIcmsStEntradaValor { get; set; }

        /// <summary>
        /// MvaEntradaValor
        /// </summary>
        [Column(Name = "MvaEntradaValor", Header = "MvaEntradaValor")]
        public decimal MvaEntradaValor { get; set; }

        /// <summary>
        /// No PautaEntradaPercentual exists, so the entry pauta is kept only as an amount. On the
        /// exit side, PautaSaidaPercentual is marked Obsolete while PautaSaidaValor is not.
        /// </summary>
        [Column(Name = "PautaEntradaValor", Header = "PautaEntradaValor")]
        public decimal PautaEntradaValor { get; set; }

        /// <summary>
        /// FcpStEntradaValor
        /// </summary>
        [Column(Name = "FcpStEntradaValor", Header = "FcpStEntradaValor", Default = 0)]
        public decimal FcpStEntradaValor { get; set; }
        /// <summary>
        /// Amount counterpart of AliquotaIcmsEntradaPercentual. Callers set it; it is not computed
        /// from that rate and PrecoCompra.
        /// </summary>
        [Column(Name = "AliquotaIcmsEntradaValor", Header = "AliquotaIcmsEntradaValor")]
        public decimal AliquotaIcmsEntradaValor { get; set; }

        /// <summary>
        /// IcmsDesoneradoEntradaValor
        /// </summary>
        [Column(Name = "IcmsDesoneradoEntradaValor", Header = "IcmsDesoneradoEntradaValor", Default = 0)]
        public decimal IcmsDesoneradoEntradaValor { get; set; }
        /// <summary>
        /// As with the discount percentual, the property says DescontoValor while the column is
        /// DescontoEntradaValor.
        /// </summary>
        [Column(Name = "DescontoEntradaValor", Header = "DescontoEntradaValor")]
        public decimal DescontoValorEntradaValor { get; set; }

        /// <summary>
        /// FreteFaturamentoEntradaValor
        /// </summary>
        [Column(Name = "FreteFaturamentoEntradaValor", Header = "FreteFaturamentoEntradaValor", Default = 0)]
        public decimal FreteFaturamentoEntradaValor { get; set; }

        /// <summary>
        /// ImpostosFaturamentoEntradaValor
        /// </summary>
        [Column(Name = "ImpostosFaturamentoEntradaValor", Header = "ImpostosFaturamentoEntradaValor", Default = 0)]
        public decimal ImpostosFaturamentoEntradaValor { get; set; }

        /// <summary>
        /// OutrosFaturamentoEntradaValor
        /// </summary>
        [Column(Name = "OutrosFaturamentoEntradaValor", Header = "OutrosFaturamentoEntradaValor", Default = 0)]
        public decimal OutrosFaturamentoEntradaValor { get; set; }

        /// <summary>
        /// ValorPrecoEfetivoDeCompra
        /// </summary>
        [Column(Name = "PrecoEfetivoDeCompra", Header = "Pr. Efetivo de Compra", Precision = 20, Scale = 4, Default = 0)]
        public decimal PrecoEfetivoDeCompra { get; set; }

        /// <summary>
        /// Stored like every other field rather than computed from PrecoCompra and the entry
        /// amounts. Code that changes those amounts must also set PrecoCusto for the row to stay
        /// consistent.
        /// </summary>
        [Column(Name = "PrecoCusto", Header = "Pr. Custo", Precision = 20, Scale = 4)]
        public decimal PrecoCusto { get; set; }

        /// <summary>
        /// PercentAliquotaSimplesSaida
        /// </summary>
        [Column(Name = "AliquotaSimplesSaidaPercentual", Header = "AliquotaSimplesSaidaPercentual", Default = 0)]
        public decimal AliquotaSimplesSaidaPercentual { get; set; }

        /// <summary>
        /// PercentImpostoRenda
        /// </summary>
        [Column(Name = "ImpostoRendaSaidaPercentual", Header = "ImpostoRendaSaidaPercentual")]
        public decimal ImpostoRendaSaidaPercentual { get; set; }

        /// <summary>
        /// PercentICMSSaida
        /// </summary>
        [Column(Name = "AliquotaIcmsSaidaPercentual", Header = "AliquotaIcmsSaidaPercentual")]
        public decimal AliquotaIcmsSaidaPercentual { get; set; }

        /// <summary>
        /// PercentICMSReducaoSaida
        /// </summary>
        [Column(Name = "AliquotaReducaoIcmsSaidaPercentual", Header = "AliquotaReducaoIcmsSaidaPercentual")]
        public decimal AliquotaReducaoIcmsSaidaPercentual { get; set; }


        /// <summary>
        /// Exists beside ImpostoRendaSaidaPercentual above, each with its own column. Nothing here
        /// links them, so a caller must know which one it reads or writes.
        /// </summary>
        [Column(Name = "AliquotaImpostoRendaSaidaPercentual", Header = "AliquotaImpostoRendaSaidaPercentual")]
        public decimal AliquotaImpostoRendaSaidaPercentual { get; set; }
        /// <summary>
        /// The exit Pis, Cofins and Ipi rates each pair with an amount column in the exit amount
        /// block further down.
        /// </summary>
        [Column(Name = "AliquotaPisSaidaPercentual", Header = "AliquotaPisSaidaPercentual")]
        public decimal AliquotaPisSaidaPercentual { get; set; }
        [Column(Name = "AliquotaCofinsSaidaPercentual", Header = "AliquotaCofinsSaidaPercentual")]
        public decimal AliquotaCofinsSaidaPercentual { get; set; }
        [Column(Name = "AliquotaIpiSaidaPercentual", Header = "AliquotaIpiSaidaPercentual")]
        public decimal AliquotaIpiSaidaPercentual { get; set; }

        /// <summary>
        /// PercentAliquotaReducaoIcmsStSaida
        /// </summary>
        [Column(Name = "AliquotaReducaoIcmsStSaidaPercentual", Header = "AliquotaReducaoIcmsStSaidaPercentual")]
        public decimal AliquotaReducaoIcmsStSaidaPercentual { get; set; }

        /// <summary>
        /// AliquotaIcmsStSaidaPercentual
        /// </summary>
        [Column(Name = "AliquotaIcmsStSaidaPercentual", Header = "AliquotaIcmsStSaidaPercentual")]
        public decimal AliquotaIcmsStSaidaPercentual { get; set; }

        /// <summary>
        /// PercentMVASaida
        /// </summary>
        [Column(Name = "MvaSaidaPercentual", Header = "MvaSaidaPercentual")]
        public decimal MvaSaidaPercentual { get; set; }

        /// <summary>
        /// PercentPauta
        /// </summary>
        [Obsolete]
        [Column(Name = "PautaSaidaPercentual", Header = "PautaSaidaPercentual", IsDeprecated = true)]
        public decimal PautaSaidaPercentual { get; set; }
        /// <summary>
        /// The Csll and Cpp rates have matching amounts, AliquotaCsllSaidaValor and
        /// AliquotaCppSaidaValor. Neither rate declares a default, unlike
        /// AliquotaSimplesSaidaPercentual.
        /// </summary>
        [Column(Name = "AliquotaCsllSaidaPercentual", Header = "AliquotaCsllSaidaPercentual")]
        public decimal AliquotaCsllSaidaPercentual { get; set; }
        [Column(Name = "AliquotaCppSaidaPercentual", Header = "AliquotaCppSaidaPercentual")]
        public decimal AliquotaCppSaidaPercentual { get; set; }


        /// <summary>
        /// ValorAliquotaSimplesSaida
        /// </summary>
        [Column(Name = "AliquotaSimplesSaidaValor", Header = "AliquotaSimplesSaidaValor", Default = 0)]
        public decimal AliquotaSimplesSaidaValor { get; set; }

        /// <summary>
        /// ValorImpostoRenda
        /// </summary>
        [Column(Name = "ImpostoRendaSaidaValor", Header = "ImpostoRendaSaidaValor")]
        public decimal ImpostoRendaSaidaValor { get; set; }

        /// <summary>
        /// ValorICMSSaida
        /// </summary>
        [Column(Name = "AliquotaIcmsSaidaValor", Header = "AliquotaIcmsSaidaValor")]
        public decimal AliquotaIcmsSaidaValor { get; set; }

        /// <summary>
        /// ValorICMSReducaoSaida
        /// </summary>
        [Column(Name = "AliquotaReducaoIcmsSaidaValor", Header = "AliquotaReducaoIcmsSaidaValor")]
        public decimal AliquotaReducaoIcmsSaidaValor { get; set; }
        /// <summary>
        /// Amount for AliquotaImpostoRendaSaidaPercentual, kept apart from ImpostoRendaSaidaValor
        /// in the same way the two rates are kept apart.
        /// </summary>
        [Column(Name = "AliquotaImpostoRendaSaidaValor", Header = "AliquotaImpostoRendaSaidaValor")]
        public decimal AliquotaImpostoRendaSaidaValor { get; set; }
        [Column(Name = "AliquotaPisSaidaValor", Header = "AliquotaPisSaidaValor")]
        public decimal AliquotaPisSaidaValor { get; set; }
        [Column(Name = "AliquotaCofinsSaidaValor", Header = "AliquotaCofinsSaidaValor")]
        public decimal AliquotaCofinsSaidaValor { get; set; }
        [Column(Name = "AliquotaIpiSaidaValor", Header = "AliquotaIpiSaidaValor")]
        public decimal AliquotaIpiSaidaValor { get; set; }

        /// <summary>
        /// ValorAliquotaReducaoIcmsStSaida
        /// </summary>
        [Column(Name = "AliquotaReducaoIcmsStSaidaValor", Header = "AliquotaReducaoIcmsStSaidaValor")]
        public decimal AliquotaReducaoIcmsStSaidaValor { get; set; }
        [Column(Name = "AliquotaIcmsStSaidaValor", Header = "AliquotaIcmsStSaidaValor")]
        public decimal AliquotaIcmsStSaidaValor { get; set; }

        /// <summary>
        /// ValorMVASaida
        /// </summary>
        [Column(Name = "MvaSaidaValor", Header = "MvaSaidaValor")]
        public decimal MvaSaidaValor { get; set; }

        /// <summary>
        /// ValorPauta
        /// </summary>
        [Column(Name = "PautaSaidaValor", Header = "PautaSaidaValor")]
        public decimal PautaSaidaValor { get; set; }
        /// <summary>
        /// Amount counterparts of the Csll and Cpp rates. Like the other exit amounts, they declare
        /// no Precision or Scale.
        /// </summary>
        [Column(Name = "AliquotaCsllSaidaValor", Header = "AliquotaCsllSaidaValor")]
        public decimal AliquotaCsllSaidaValor { get; set; }
        [Column(Name = "AliquotaCppSaidaValor", Header = "AliquotaCppSaidaValor")]
        public decimal AliquotaCppSaidaValor { get; set; }


        /// <summary>
        /// PercentCustoFuncional
        /// </summary>
        [Column(Name = "CustoFuncionalPercentual", Header = "CustoFuncionalPercentual")]
        public decimal CustoFuncionalPercentual { get; set; }

        /// <summary>
        /// PercentComissao
        /// </summary>
        [Column(Name = "ComissaoSaidaPercentual", Header = "ComissaoSaidaPercentual")]
        public decimal ComissaoSaidaPercentual { get; set; }

        /// <summary>
        /// PercentLucro
        /// </summary>
        [Column(Name = "LucroPercentual", Header = "Lucro(%)", Precision = 25, Scale = 10)]
        public decimal LucroPercentual { get; set; }

        /// <summary>
        /// Wholesale profit rate, sized like LucroPercentual at precision 25 and scale 10, which
        /// leaves 15 integer digits. It declares a default of 0.
        /// </summary>
        [Column(Name = "LucroAtacadoPercentual", Header = "Lucro Atacado(%)", Default = 0, Precision = 25, Scale = 10)]
        public decimal LucroAtacadoPercentual { get; set; }

        /// <summary>
        /// ValorCustoFuncional
        /// </summary>
        [Column(Name = "CustoFuncionalValor", Header = "CustoFuncionalValor")]
        public decimal CustoFuncionalValor { get; set; }

        /// <summary>
        /// ValorComissao
        /// </summary>
        [Column(Name = "ComissaoSaidaValor", Header = "ComissaoSaidaValor")]
        public decimal ComissaoSaidaValor { get; set; }

        /// <summary>
        /// Profit in money. The header (R$) tells it apart from LucroPercentual, whose header ends
        /// in (%).
        /// </summary>
        [Column(Name = "LucroValor", Header = "Lucro(R$)")]
        public decimal LucroValor { get; set; }

        /// <summary>
        /// Money counterpart of LucroAtacadoPercentual, and like it, it declares a default of 0.
        /// </summary>
        [Column(Name = "LucroAtacadoValor", Header = "Lucro Atacado(R$)", Default = 0)]
        public decimal LucroAtacadoValor { get; set; }

        /// <summary>
        /// Neither break-even price declares Precision or Scale, unlike the other prices, which use
        /// 20 and 4.
        /// </summary>
        [Column(Name = "PrecoEquilibrio", Header = "PrecoEquilibrio")]
        public decimal PrecoEquilibrio { get; set; }
        [Column(Name = "PrecoEquilibrioFiscal", Header = "PrecoEquilibrioFiscal")]
        public decimal PrecoEquilibrioFiscal { get; set; }

        /// <summary>
        /// Precision 29 with scale 10 makes this the widest column here: 19 digits before the point
        /// and 10 after.
        /// </summary>
        [Column(Name = "MarkUpPercentual", Header = "MarkUpPercentual", Precision = 29, Scale = 10)]
        public decimal MarkUpPercentual { get; set; }

        /// <summary>
        /// Same size as MarkUpPercentual, plus a default of 0 that MarkUpPercentual lacks.
        /// </summary>
        [Column(Name = "MarkUpPrecoCompraPercentual", Header = "MarkUpPrecoCompraPercentual", Precision = 29, Scale = 10, Default = 0)]
        public decimal MarkUpPrecoCompraPercentual { get; set; }

        /// <summary>
        /// Sale price, with the same 20,4 sizing as the purchase and cost prices.
        /// </summary>
        [Column(Name = "PrecoVenda", Header = "Pr. Venda", Precision = 20, Scale = 4)]
        public decimal PrecoVenda { get; set; }
        [Column(Name = "PrecoAtacado", Header = "Pr. Atacado", Precision = 20, Scale = 4, Default = 0)]
        public decimal PrecoAtacado { get; set; }
        /// <summary>
        /// Uses price sizing 20,4, so a fractional minimum such as 2.5 fits. The class does not
        /// check this value against any quantity.
        /// </summary>
        [Column(Name = "QtdeMinimaPrecoAtacado", Header = "QtdeMinimaPrecoAtacado", Precision = 20, Scale = 4, Default = 0)]
        public decimal QtdeMinimaPrecoAtacado { get; set; }

        /// <summary>
        /// A second nullable change date with its own column, separate from DataUltimaAlteracao.
        /// The class never sets either.
        /// </summary>
        [Column(Name = "DataAlteracao", Header = "Data Alteração", Description = "Data da Alteração do Cadastro", IsNullable = true, IsOnlyDatePart = false)]
        public DateTime? DataAlteracao { get; set; }

        /// <summary>
        /// Returns expression trees, not values, so nothing is read when the getter runs. A null
        /// ProdutoEmbalagem or ProdutoUnidade only shows up when a caller compiles and runs an
        /// expression. Each get builds a new two-item array.
        /// </summary>
        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                // The expressions capture this local, which refers to this same instance, so each
                // body is a member path starting from the captured variable.
                var formacaoPreco = this;

                // The order is the package description first, then the unit's Sigla.
                return new Expression<Func<object>>[]
            {
                () => formacaoPreco.ProdutoEmbalagem.Descricao
                , () => formacaoPreco.ProdutoEmbalagem.ProdutoUnidade.Sigla
            };
            }
        }
    }

}
