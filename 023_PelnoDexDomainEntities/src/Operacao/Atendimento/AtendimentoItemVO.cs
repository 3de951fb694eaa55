using System;
using System.Linq.Expressions;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Collections;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Newtonsoft.Json;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.CRM;
using PelnoDex.Domain.Entities.Cadastro.Estoque;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Operacao.OrdemServico;
using PelnoDex.Domain.Enums;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Domain.Enums.EFD;
using Veltatec.Base;

namespace PelnoDex.Domain.Entities.Operacao.Atendimento
{
    /// <summary>
    /// Maps one item of an Atendimento to TbOpr_AtendimentoItem. Several totals and percentages
    /// here are derived on each read, and their setters are deliberately empty.
    /// </summary>
    [Table(Name = "TbOpr_AtendimentoItem", Description = "Tabela de Itens de Atendimento")]
    public class AtendimentoItemVO : PelnoDexEntity
    {
        #region Propriedades

        /// <summary>
        /// Identificador do Item do Atendimento
        /// </summary>
        [IncrementalKey]
        [Veltatec.Data.Framework.Attributes.Column(Name = "cAtendimentoItem", Header = "Código", Description = "Código do Item do Atendimento")]
        public Double? Id { get; set; }

        /// <summary>
        /// Assigns the key directly. The key is marked IncrementalKey, so normally the persistence
        /// layer supplies it; assigning it here bypasses that.
        /// </summary>
        public void SetId(Double? id)
        {
            this.Id = id;
        }

        /// <summary>
        /// Atendimento que pertence
        /// </summary>
        [
            BelongsTo(Name = "cAtendimento", ForeignKey = "cAtendimento", Description = "Código da Atendimento", IsNullable = false, Lazy = true)
        ]
        public AtendimentoVO Atendimento { get; set; }

        /// <summary>
        /// Embalagem que pertence
        /// </summary>
        [
            BelongsTo(Name = "cProdutoEmbalagem", ForeignKey = "cProdutoEmbalagem", Description = "Código da Embalagem do Produto", IsNullable = false, Lazy = true)
        ]
        public ProdutoEmbalagemVO ProdutoEmbalagem { get; set; }

        /// <summary>
        /// Kit que pertence
        /// </summary>
        [
            BelongsTo(Name = "cAtendimentoKit", ForeignKey = "cAtendimentoKit", IsNullable = true)
        ]
        public AtendimentoKitVO AtendimentoKit { get; set; }

        /// <summary>
        /// PontoVenda que pertence
        /// </summary>
        [
            BelongsTo(Name = "cPontoVenda", ForeignKey = "cPontoVenda", IsNullable = true)
        ]
        public PontoVendaVO PontoVenda { get; set; }

        /// <summary>
        /// EAN do Produto
        /// </summary>
        [Index]
        [Veltatec.Data.Framework.Attributes.Column(Name = "Ean", Header = "Ean", Description = "Ean do Produto", IsNullable = false, Length = 13 + 1)]
        public String Ean { get; set; }

        /// <summary>
        /// Descrição do Produto
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "Descricao", Header = "Descrição", Description = "Descrição do Produto", IsNullable = false, Length = 200)]
        public String Descricao { get; set; }

        /// <summary>
        /// Preço de Compra do Produto
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "PrecoCompra", Header = "Pr. Compra", Description = "Preço de Compra da Embalagem do Produto", Precision = 20, Scale = 4)]
        public Decimal PrecoCompra { get; set; }

        /// <summary>
        /// Preço de Custo do Produto
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "PrecoCusto", Header = "Pr. Custo", Description = "Preço de Custo da Embalagem do Produto", Precision = 20, Scale = 4)]
        public Decimal PrecoCusto { get; set; }

        /// <summary>
        /// Preço de Atendimento do Produto
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "PrecoVenda", Header = "Pr. Venda", Description = "Preço de Atendimento da Embalagem do Produto", Precision = 20, Scale = 4)]
        public Decimal PrecoVenda { get; set; }

        /// <summary>
        /// Qtde Minima Preço Atacado
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "QtdeMinimaPrecoAtacado", Header = "Qtde Minima Pr. Atacado", Precision = 20, Scale = 4, Default = 0)]
        public Decimal QtdeMinimaPrecoAtacado { get; set; }

        /// <summary>
        /// Preço Atacado do Produto
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "PrecoAtacado", Header = "Pr. Atacado", Precision = 20, Scale = 4, Default = 0)]
        public Decimal PrecoAtacado { get; set; }

        /// <summary>
        /// Tipo de Preco do Item
        /// </summary>
        [Index]
        [Veltatec.Data.Framework.Attributes.Column(Name = "TipoPreco", Header = "Tipo Preço", Default = AtendimentoItemTipoPrecoEnum.PrecoVenda)]
        public AtendimentoItemTipoPrecoEnum TipoPreco { get; set; }

        /// <summary>
        /// Valor unitario Liquido
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "ValorUnitarioLiquido", Header = "ValorUnitarioLiquido", Precision = 20, Scale = 4)]
        public Decimal ValorUnitarioLiquido { get; set; }

        /// <summary>
        /// Valor unitario Bruto
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "ValorUnitarioBruto", Header = "ValorUnitarioBruto", Precision = 20, Scale = 4)]
        public Decimal ValorUnitarioBruto { get; set; }

        /// <summary>
        /// Valor Total Bruto
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "ValorTotalBruto", Header = "ValorTotalBruto", Precision = 20, Scale = 2)]
        public Decimal ValorTotalBruto { get; set; }

        /// <summary>
        /// Valor Total Liquido
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "ValorTotalLiquido", Header = "ValorTotalLiquido", Precision = 20, Scale = 2)]
        public Decimal ValorTotalLiquido { get; set; }

        #region Descontos

        /// <summary>
        /// Valor do Desconto no Valor Unitario
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "DescontoValorUnitario", Header = "Desconto Un.(R$)", Default = 0, Scale = 4)]
        public Decimal DescontoValorUnitario { get; set; }

        /// <summary>
        /// Valor do Desconto
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "DescontoValor", Header = "Desconto(R$)", Default = 0)]
        public Decimal DescontoValor { get; set; }

        /// <summary>
        /// Valor do Desconto Produto
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "DescontoProdutoValor", Header = "Desconto Produto(R$)", Default = 0)]
        public Decimal DescontoProdutoValor { get; set; }

        /// <summary>
        /// Percentual do Desconto Produto
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "DescontoProdutoPercentual", Header = "Desconto Produto(%)", Default = 0)]
        public Decimal DescontoProdutoPercentual { get; set; }

        /// <summary>
        /// Valor Total do Desconto
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "DescontoValorTotal", Header = "Desconto Valor Total(R$)", IsComputed = true, IsAppComputed = true, Computed = "(DescontoValor + DescontoProdutoValor)")]
        public Decimal DescontoValorTotal
        {
            // This must stay equal to the Computed expression declared on the column,
            // (DescontoValor + DescontoProdutoValor), so the in-memory and database values agree.
            // DescontoPercentual and the remaining-discount figures are built on this total.
            get { return (DescontoProdutoValor + DescontoValor); }
        }

        /// <summary>
        /// Percentual de Desconto
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "DescontoPercentual", Header = "Desconto Total(%)", Default = 0)]
        public Decimal DescontoPercentual
        {
            get
            {
                // Derived on every read from the two discount amounts and the gross total. A gross
                // total of zero or less yields 0 and avoids division by zero. Example: a product
                // discount of 5.00 plus a discount of 15.00 on a gross total of 200.00 gives 10.
                // The result is not clamped, so it can exceed 100.
                return (this.ValorTotalBruto <= 0) ? 0 :
                    (((this.DescontoProdutoValor + this.DescontoValor) * 100) / this.ValorTotalBruto);
            }
            // The empty setter lets the mapped column be loaded or assigned without effect. The
            // value read back always comes from the getter.
            set { }
        }

        #endregion

        #region Acrescimos

        /// <summary>
        /// Valor do Acrescimo Unitario
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "AcrescimoValorUnitario", Header = "Acréscimo Un.(R$)", Default = 0, Scale = 4)]
        public Decimal AcrescimoValorUnitario { get; set; }

        /// <summary>
        /// Valor do Acrescimo
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "AcrescimoValor", Header = "Acréscimo(R$)", Default = 0)]
        public Decimal AcrescimoValor { get; set; }

        /// <summary>
        /// Valor do Acrescimo no Produto
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "AcrescimoProdutoValor", Header = "Acréscimo Produto(R$)", Default = 0)]
        public Decimal AcrescimoProdutoValor { get; set; }

        /// <summary>
        /// % do Acréscimo no Produto
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "AcrescimoProdutoPercentual", Header = "Acréscimo Produto(%)", Default = 0)]
        public Decimal AcrescimoProdutoPercentual { get; set; }

        /// <summary>
        /// Valor Total do Acréscimo
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "AcrescimoValorTotal", Header = "Acréscimo Valor Total(R$)", IsComputed = true, IsAppComputed = true, Computed = "(AcrescimoValor + AcrescimoProdutoValor)")]
        public Decimal AcrescimoValorTotal
        {
            // This must stay equal to the column's Computed expression.
            // AcrescimoValorUnitarioTotal divides this total by the quantity.
            get { return (this.AcrescimoValor + this.AcrescimoProdutoValor); }
        }

        /// <summary>
        /// Percentual de Acréscimo
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "AcrescimoPercentual", Header = "Acréscimo(%)", Default = 0)]
        public Decimal AcrescimoPercentual
        {
            get
            {
                // Same rule as DescontoPercentual, applied to surcharges: a gross total of zero or
                // less gives 0. Example: surcharges of 3.00 and 7.00 on a gross total of 100.00
                // give 10.
                return (this.ValorTotalBruto <= 0) ? 0 :
                    (((this.AcrescimoProdutoValor + this.AcrescimoValor) * 100) / this.ValorTotalBruto);
            }
            // Any assigned value is discarded, so the getter stays the only source.
            set
            {
            }
        }

        /// <summary>
        /// Valor do Acrescimo Unitario
        /// </summary>
        public Decimal AcrescimoValorUnitarioTotal
        {
            get
            {
                // Divides by Quantidade whenever the total surcharge is positive. A zero quantity
                // with a positive surcharge throws DivideByZeroException, so keep Quantidade above
                // zero before reading this. Example: a surcharge total of 12.00 over 4 units gives
                // 3.00. The setter ignores its value because the result is always derived.
                return this.AcrescimoValorTotal <= 0 ? 0 : this.AcrescimoValorTotal / this.Quantidade;
            }
            // The empty setter lets serializers and mappers assign the value without error.
            // Whatever they assign is discarded.
            set
            {
            }
        }

        #endregion


        /// <summary>
        /// Valor da Outras Despesas Unitario
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "OutrasDespesasValorUnitario", Header = "Outras Despesas Un.(R$)", Default = 0, Scale = 4)]
        public Decimal OutrasDespesasValorUnitario { get; set; }

        /// <summary>
        /// Valor da Outras Despesas
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "OutrasDespesasValor", Header = "Outras Despesas(R$)", Default = 0)]
        public Decimal OutrasDespesasValor { get; set; }

        /// <summary>
        /// Valor da Outras Despesas do Produto
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "OutrasDespesasProdutoValor", Header = "Outras Despesas Produto(R$)", Default = 0)]
        public Decimal OutrasDespesasProdutoValor { get; set; }

        /// <summary>
        /// Percentual da Outras Despesas do Produto
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "OutrasDespesasProdutoPercentual", Header = "Outras Despesas Produto(%)", Default = 0)]
        public Decimal OutrasDespesasProdutoPercentual { get; set; }

        /// <summary>
        /// Valor Total da Outras Despesas
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "OutrasDespesasValorTotal", Header = "Outras Despesas Valor Total(R$)", IsComputed = true, IsAppComputed = true, Computed = "(OutrasDespesasValor + OutrasDespesasProdutoValor)")]
        public Decimal OutrasDespesasValorTotal
        {
            // This must stay equal to the column's Computed expression (OutrasDespesasValor +
            // OutrasDespesasProdutoValor).
            get { return (this.OutrasDespesasValor + this.OutrasDespesasProdutoValor); }
        }

        /// <summary>
        /// Percentual de Outras Despesas
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "OutrasDespesasPercentual", Header = "Outras Despesas(%)", Default = 0)]
        public Decimal OutrasDespesasPercentual
        {
            get
            {
                // Same rule as the other percentages: a gross total of zero or less gives 0.
                // Otherwise the result is both other-expense amounts times 100, divided by the
                // gross total.
                return (this.ValorTotalBruto <= 0) ? 0 :
                    (((this.OutrasDespesasProdutoValor + this.OutrasDespesasValor) * 100) / this.ValorTotalBruto);
            }
            // The assigned value is ignored; the getter always recomputes it.
            set
            {
            }
        }

        #region Frete

        /// <summary>
        /// Valor do Frete Unitario
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "FreteValorUnitario", Header = "Frete Un.(R$)", Default = 0, Scale = 4)]
        public Decimal FreteValorUnitario { get; set; }

        /// <summary>
        /// Valor do Frete
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "FreteValor", Header = "Frete(R$)", Default = 0)]
        public Decimal FreteValor { get; set; }

        /// <summary>
        /// Valor do Frete no Produto
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "FreteProdutoValor", Header = "Frete Produto(R$)", Default = 0)]
        public Decimal FreteProdutoValor { get; set; }

        /// <summary>
        /// % do Frete no Produto
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "FreteProdutoPercentual", Header = "Frete Produto(%)", Default = 0)]
        public Decimal FreteProdutoPercentual { get; set; }

        /// <summary>
        /// Valor Total do Frete
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "FreteValorTotal", Header = "Frete Valor Total(R$)", IsComputed = true, IsAppComputed = true, Computed = "(FreteValor + FreteProdutoValor)")]
        public Decimal FreteValorTotal
        {
            // This must stay equal to the column's Computed expression (FreteValor +
            // FreteProdutoValor).
            get { return (this.FreteValor + this.FreteProdutoValor); }
        }

        /// <summary>
        /// Percentual de Frete
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "FretePercentual", Header = "Outras Despesas(%)", Default = 0)]
        public Decimal FretePercentual
        {
            get
            {
                // Same rule as the other percentages: a gross total of zero or less gives 0.
                // Example: freight of 10.00 on a gross total of 250.00 gives 4.
                return (this.ValorTotalBruto <= 0) ? 0 :
                    (((this.FreteProdutoValor + this.FreteValor) * 100) / this.ValorTotalBruto);
            }
            // The assigned value is ignored; the getter always recomputes it.
            set
            {
            }
        }

        #endregion

        #region Imbutido

        /// <summary>
        /// Valor do Imbutido no Item do Atendimento
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "ImbutidoValor", Header = "Imbutido(R$)", Default = 0)]
        public Decimal ImbutidoValor { get; set; }

        /// <summary>
        /// Percentual do Imbutido
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "ImbutidoPercentual", Header = "Imbutido(%)", Default = 0)]
        public Decimal ImbutidoPercentual { get; set; }

        /// <summary>
        /// Valor do Imbutido no Produto
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "ImbutidoProdutoValor", Header = "Imbutido Produto(R$)", Default = 0, Scale = 3)]
        public Decimal ImbutidoProdutoValor { get; set; }

        /// <summary>
        /// % do Imbutido no Produto
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "ImbutidoProdutoPercentual", Header = "Imbutido Produto(%)", Default = 0, Scale = 3)]
        public Decimal ImbutidoProdutoPercentual { get; set; }

        /// <summary>
        /// Valor Total do Imbutido
        /// </summary>
        public Decimal ImbutidoValorTotal
        {
            // This total has no Column attribute, so it is computed in memory only.
            // ImbutidoProdutoValor is mapped with scale 3, while ImbutidoValor uses the column
            // default.
            get { return (this.ImbutidoValor + this.ImbutidoProdutoValor); }
        }

        #endregion

        /// <summary>
        /// Estado do Registro
        /// </summary>
        [Index]
        [Veltatec.Data.Framework.Attributes.Column(Name = "Estado", Header = "Estado", Default = 0)]
        public AtendimentoItemEstadoEnum Estado { get; set; }

        /// <summary>
        /// Quantidade da Embalagem
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "Quantidade", Header = "Quantidade", Description = "Quantidade de Embalagens do Produto", Precision = 15, Scale = 4)]
        public Decimal Quantidade { get; set; }

        /// <summary>
        /// Data/Hora Inclusao
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "DataInclusao", Header = "Data Inclusão", Description = "Data / Hora Inclusão", IsNullable = true, IsOnlyDatePart = false)]
        public DateTime DataInclusao { get; set; }

        /// <summary>
        /// Valor da Comissão
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "Comissao", Header = "Comissão", Default = 0)]
        public Decimal Comissao { get; set; }

        #region Lucro

        /// <summary>
        /// % de Custo Funcional
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "CustoFuncionalPercentual", Header = "CustoFuncionalPercentual", Default = 0)]
        public Decimal CustoFuncionalPercentual { get; set; }

        /// <summary>
        /// % de Comissao de Preco
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "ComissaoPrecoPercentual", Header = "ComissaoPrecoPercentual", Default = 0)]
        public Decimal ComissaoPrecoPercentual { get; set; }

        /// <summary>
        /// % de Lucro
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "LucroPercentual", Header = "Lucro(%)", Default = 0)]
        public Decimal LucroPercentual { get; set; }

        /// <summary>
        /// % de Lucro Atacado
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "LucroAtacadoPercentual", Header = "Lucro(%)", Default = 0)]
        public Decimal LucroAtacadoPercentual { get; set; }

        /// <summary>
        /// Valor de Custo Funcional
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "CustoFuncionalValor", Header = "CustoFuncionalValor", Default = 0)]
        public Decimal CustoFuncionalValor { get; set; }

        /// <summary>
        /// Valor da Comissão de Preco
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "ComissaoPrecoValor", Header = "ComissaoPrecoValor", Default = 0)]
        public Decimal ComissaoPrecoValor { get; set; }

        /// <summary>
        /// Valor do Lucro
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "LucroValor", Header = "Lucro(R$)", Default = 0)]
        public Decimal LucroValor { get; set; }

        /// <summary>
        /// Valor do Lucro Atacado
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "LucroAtacadoValor", Header = "Lucro(R$)", Default = 0)]
        public Decimal LucroAtacadoValor { get; set; }

        #endregion

        #region Tributação

        /// <summary>
        /// CST ICMS Consumidor Final
        /// </summary>
        [
            BelongsTo(Name = "cCstIcms", ForeignKey = "cCstIcms", Description = "Código do CST ICMS", IsNullable = true)
        ]
        public EfdCstIcmsVO CstIcms { get; set; }

        /// <summary>
        /// Valor da Base de Cálculo ICMS Consumidor Final
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "BaseCalculoIcms", Header = "BaseCalculoIcms", Default = 0)]
        public Decimal BaseCalculoIcms { get; set; }

        /// <summary>
        /// Percentual de ICMS
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "IcmsPercentual", Header = "IcmsPercentual", Default = 0)]
        public Decimal IcmsPercentual { get; set; }

        /// <summary>
        /// Valor de ICMS
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "IcmsValor", Header = "IcmsValor", Default = 0)]
        public Decimal IcmsValor { get; set; }

        /// <summary>
        /// Percentual de Redução de ICMS
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "ReducaoIcmsPercentual", Header = "ReducaoIcmsPercentual", Default = 0)]
        public Decimal ReducaoIcmsPercentual { get; set; }

        /// <summary>
        /// Valor da Redução de ICMS
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "ValorReducaoIcms", Header = "ValorReducaoIcms", Default = 0)]
        public Decimal ValorReducaoIcms { get; set; }

        /// <summary>
        /// Valor da Base de Cálculo ICMS-ST
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "BaseCalculoIcmsSt", Header = "BaseCalculoIcmsSt", Default = 0)]
        public Decimal BaseCalculoIcmsSt { get; set; }

        /// <summary>
        /// Percentual de Redução ICMS ST
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "ReducaoIcmsStPercentual", Header = "ReducaoIcmsStPercentual", Default = 0)]
        public Decimal ReducaoIcmsStPercentual { get; set; }

        /// <summary>
        /// Percentual de ICMS ST
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "IcmsStPercentual", Header = "IcmsStPercentual", Default = 0)]
        public Decimal IcmsStPercentual { get; set; }

        /// <summary>
        /// Valor de ICMS-ST
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "IcmsStValor", Header = "IcmsStValor", Default = 0)]
        public Decimal IcmsStValor { get; set; }

        /// <summary>
        /// Modalidade ST no ICMS de Saída (Localmente)
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "ModalidadeSt", Header = "Modalidade Cobrança St Saida", Description = "Modalidade de Cobrança de Substituição Tributária Saída", Default = 0)]
        public ModalidadeSt ModalidadeSt { get; set; }

        /// <summary>
        /// Percentual de MVA - Margem de Valor Agregado
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "MvaPercentual", Header = "MvaPercentual", Default = 0)]
        public Decimal MvaPercentual { get; set; }

        /// <summary>
        /// Valor de PAUTA do ICMS-ST
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "PautaValor", Header = "PautaValor", Default = 0)]
        public Decimal PautaValor { get; set; }

        #region Tributacao - PIS

        /// <summary>
        /// CST PIS Consumidor Final
        /// </summary>
        [
            BelongsTo(Name = "cCstPis", ForeignKey = "cCstPis", Description = "Código do CST PIS", IsNullable = true)
        ]
        public EfdCstPisVO CstPis { get; set; }

        /// <summary>
        /// Valor da Base de Cálculo PIS Consumidor Final
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "BaseCalculoPis", Header = "BaseCalculoPis", Default = 0)]
        public Decimal BaseCalculoPis { get; set; }

        /// <summary>
        /// Percentual de PIS
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "PisPercentual", Header = "PisPercentual", Default = 0)]
        public Decimal PisPercentual { get; set; }

        /// <summary>
        /// Valor de PIS
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "PisValor", Header = "PisValor", Default = 0)]
        public Decimal PisValor { get; set; }

        #endregion

        #region Tributacao - COFINS

        /// <summary>
        /// CST COFINS Consumidor Final
        /// </summary>
        [
            BelongsTo(Name = "cCstCofins", ForeignKey = "cCstCofins", Description = "Código do CST COFINS", IsNullable = true)
        ]
        public EfdCstCofinsVO CstCofins { get; set; }

        /// <summary>
        /// Valor da Base de Cálculo COFINS Consumidor Final
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "BaseCalculoCofins", Header = "BaseCalculoCofins", Default = 0)]
        public Decimal BaseCalculoCofins { get; set; }

        /// <summary>
        /// Percentual de COFINS
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "CofinsPercentual", Header = "CofinsPercentual", Default = 0)]
        public Decimal CofinsPercentual { get; set; }

        /// <summary>
        /// Valor de COFINS
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "CofinsValor", Header = "CofinsValor", Default = 0)]
        public Decimal CofinsValor { get; set; }

        #endregion

        #region Tributacao - IPI

        /// <summary>
        /// CST IPI Consumidor Final
        /// </summary>
        [
            BelongsTo(Name = "cCstIpi", ForeignKey = "cCstIpi", Description = "Código do CST IPI", IsNullable = true)
        ]
        public EfdCstIpiVO CstIpi { get; set; }

        /// <summary>
        /// Valor da Base de Cálculo IPI Consumidor Final
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "BaseCalculoIpi", Header = "BaseCalculoIpi", Default = 0)]
        public Decimal BaseCalculoIpi { get; set; }

        /// <summary>
        /// Percentual de IPI
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "IpiPercentual", Header = "IpiPercentual", Default = 0)]
        public Decimal IpiPercentual { get; set; }

        /// <summary>
        /// Valor de IPI
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "IpiValor", Header = "IpiValor", Default = 0)]
        public Decimal IpiValor { get; set; }

        #endregion

        #endregion

        /// <summary>
        /// Vendedor que pertence
        /// </summary>
        [
            BelongsTo(Name = "cVendedor", ForeignKey = "cVendedor", Description = "Código do Vendedor", IsNullable = true)
        ]
        public VendedorVO Vendedor { get; set; }

        /// <summary>
        /// Identificador da Tabela de Preço
        /// </summary>
        [Index]
        [Veltatec.Data.Framework.Attributes.Column(Name = "IdTabelaPreco", Header = "IdTabelaPreco", IsNullable = false, Default = 1)]
        public Double? IdTabelaPreco { get; set; }

        /// <summary>
        /// AtendimentoMesaPedido que pertence
        /// </summary>
        [
            BelongsTo(Name = "cAtendimentoMesaPedido", ForeignKey = "cAtendimentoMesaPedido", Description = "Atendimento Mesa Pedido", IsNullable = true)
        ]
        public AtendimentoMesaPedidoVO AtendimentoMesaPedido { get; set; }

        /// <summary>
        /// Data Entrega
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "DataEntrega", Header = "Data Entrega", Description = "Data / Hora Entrega", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataEntrega { get; set; }

        /// <summary>
        /// Se é uma entrega ou não
        /// </summary>
        [Index]
        [Veltatec.Data.Framework.Attributes.Column(Name = "IsEntrega", Header = "Entrega?", Description = "Entrega?", Default = false)]
        public bool IsEntrega { get; set; }

        /// <summary>
        /// ID do Item de Origem que Deu Lançamento na retirada de Kit
        /// </summary>
        [Index]
        [Veltatec.Data.Framework.Attributes.Column(Name = "IdAtendimentoItemOrigem", Header = "Atendimento Item Origem", Description = "Atendimento Item Origem", IsNullable = true)]
        public Double? IdAtendimentoItemOrigem { get; set; }

        /// <summary>
        /// É mobile
        /// </summary>
        [Index]
        [Veltatec.Data.Framework.Attributes.Column(Name = "IsMobile", Header = "Mobile?", Description = "Mobile?", Default = false)]
        public bool IsMobile { get; set; }

        /// <summary>
        /// Observação do item ex: cor muito clara.
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "Observacao", Header = "Observação", IsNullable = true, Length = 1000)]
        public String Observacao { get; set; }

        /// <summary>
        /// Justificativa do Cancelamento
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "JustificativaCancelamento", Header = "Justificativa Cancelamento", IsAppComputed = true, IsSubQuery = true, SubQueryFuncName = "HasJustificativaCancelamentoQuery")]
        public Double? JustificativaCancelamento { get; set; }
        
        /// <summary>
        /// Valor do Acrescimo Adicional no Item
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "AcrescimoAdicionalValor", Header = "Acréscimo Adicional(R$)", Default = 0)]
        public Decimal AcrescimoAdicionalValor { get; set; }

        /// <summary>
        /// Valor do Desconto Adicional no Item
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "DescontoAdicionalValor", Header = "Desconto Adicional(R$)", Default = 0)]
        public Decimal DescontoAdicionalValor { get; set; }
        
        /// <summary>
        /// É Adicional
        /// </summary>
        [Index]
        [Veltatec.Data.Framework.Attributes.Column(Name = "HasAdicional", Header = "Adicional?", Default = false)]
        public bool HasAdicional { get; set; }

        /// <summary>
        /// FichaTecnicaProducao que pertence
        /// </summary>
        [
            BelongsTo(Name = "cFichaTecnicaProducaoOperacao", ForeignKey = "cFichaTecnicaProducaoOperacao", IsNullable = true)
        ]
        public FichaTecnicaProducaoOperacaoVO FichaTecnicaProducaoOperacao { get; set; }

        /// <summary>
        /// É lançamento do PCP
        /// </summary>
        [Index]
        [Veltatec.Data.Framework.Attributes.Column(Name = "IsPCP", Header = "PCP?", Default = false)]
        public bool IsPCP { get; set; }

        /// <summary>
        /// Codigo do ServicoItem que usa esse item
        /// </summary>
        [BelongsTo(Name = "cServicoItem", ForeignKey = "cServicoItem", Description = "Código da Servico Item que usa esse produto", IsNullable = true)]
        public ServicoItemVO ServicoItem { get; set; }


        /// <summary>
        /// Simples Percentual 
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "SimplesPercentual", Header = "SimplesPercentual", Default = 0)]
        public Decimal SimplesPercentual { get; set; }

        /// <summary>
        /// Simples Valor
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "SimplesValor", Header = "SimplesValor", Default = 0)]
        public Decimal SimplesValor { get; set; }

        /// <summary>
        /// Imposto Renda Percentual 
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "ImpostoRendaPercentual", Header = "ImpostoRendaPercentual", Default = 0)]
        public Decimal ImpostoRendaPercentual { get; set; }

        /// <summary>
        /// Imposto Renda Valor
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "ImpostoRendaValor", Header = "ImpostoRendaValor", Default = 0)]
        public Decimal ImpostoRendaValor { get; set; }

        /// <summary>
        /// Csll Percentual 
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "CsllPercentual", Header = "CsllPercentual", Default = 0)]
        public Double CsllPercentual { get; set; }

        /// <summary>
        /// Csll Valor
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "CsllValor", Header = "CsllValor", Default = 0)]
        public Double CsllValor { get; set; }

        /// <summary>
        /// Cpp Percentual 
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "CppPercentual", Header = "CppPercentual", Default = 0)]
        public Double CppPercentual { get; set; }

        /// <summary>
        /// Cpp Valor
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "CppValor", Header = "CppValor", Default = 0)]
        public Double CppValor { get; set; }

        #endregion

        #region Propriedades Calculadas

        public decimal DescontoMaximoValor
        {
            get
            {
                // Throws NullReferenceException when ProdutoEmbalagem or its Produto has not been
                // loaded. ProdutoEmbalagem is mapped with Lazy = true, so reading this property
                // can trigger a load. The divisor is 100 as a decimal, so the percentage keeps its
                // fraction. Example: a gross total of 200.00 with a 10% maximum gives 200.00 *
                // 0.10 = 20.00.
                return this.ValorTotalBruto * (this.ProdutoEmbalagem.Produto.DescontoMaximoNaVendaPercentual / 100);
            }
        }

        public decimal DescontoValorDisponivel
        {
            get
            {
                // When no maximum is configured (zero or negative), this reports 0 available
                // rather than an unlimited amount. Example: a maximum of 20.00 with 15.00 already
                // granted leaves 5.00. The result can go negative once the granted discount passes
                // the maximum; nothing here clamps it.
                return this.DescontoMaximoValor > 0 ? this.DescontoMaximoValor - this.DescontoValorTotal : 0;
            }
        }

        public decimal DescontoPercentualDisponivel
        {
            get
            {
                // Unlike DescontoValorDisponivel, this has no guard for a zero maximum. With no
                // maximum set and any discount given, the result is negative. Example: a 10%
                // maximum and a 4% current discount leave 6. It needs a loaded
                // ProdutoEmbalagem.Produto, the same as DescontoMaximoValor.
                return this.ProdutoEmbalagem.Produto.DescontoMaximoNaVendaPercentual - this.DescontoPercentual;
            }
        }

        #endregion
        #region Sub Queries
        
        /// <summary>
        /// Sub Query para saber se a Item Atendimento tem Justificativa de cancelamento.
        /// </summary>
        /// <param name="fatherQuery">Query Pai</param>
        public QueryCommand HasJustificativaCancelamentoQuery(QueryCommand fatherQuery, string accessPathReference)
        {
            try
            {
                AtendimentoDesistenciaVO atendimentoDesistenciaVO = new AtendimentoDesistenciaVO();
                AtendimentoItemVO atendimentoItemVO = new AtendimentoItemVO();
                
                // Builds a correlated subquery over the cancellation records. It selects the
                // record id, capped by Max(1). The JustificativaCancelamento column names this
                // method as its SubQueryFuncName, so a non-null value there means a cancellation
                // record exists for the item.
                QueryCommand query = QueryCommand.OfSub(atendimentoDesistenciaVO)
                    .Select(() => atendimentoDesistenciaVO.Id)
                    .Max(1);

                // Ties the subquery to the outer row: the record's AtendimentoItem id must equal
                // this item's Id in fatherQuery, resolved through accessPathReference. The two new
                // instances are only used to name properties in the expression trees; they are
                // never persisted.
                return query.Where(DetachedCriteria.New(() => query.EqProperty(atendimentoDesistenciaVO.AtendimentoItem, atendimentoDesistenciaVO.AtendimentoItem.Id, fatherQuery, accessPathReference, atendimentoItemVO.Id)));
            }
            catch
            {
                // Rethrows with the original stack trace, so callers see the framework's exception
                // unchanged.
                throw;
            }
        }
        #endregion
    }
}
