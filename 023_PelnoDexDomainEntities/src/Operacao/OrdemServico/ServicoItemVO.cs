/*
 * Maps one row of the service-item table to an object through the data framework's attributes. It
 * holds plain columns for prices, discounts, surcharges, other expenses, embedded amounts, taxes,
 * commission and profit, plus links to the attendance, service, point of sale, tax codes, seller
 * and production operation. Several totals and percentages are recomputed in getters from the
 * stored component values, and their empty setters discard any assignment. Two columns are filled
 * by correlated subqueries built by methods named in their attributes. The available-discount
 * properties read the linked service's maximum discount percentage, so they need Servico set.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.CRM;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Estoque;
using PelnoDex.Domain.Entities.Cadastro.OrdemServico;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Enums.EFD;
using PelnoDex.Domain.Enums.Atendimento;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Linq;
using Veltatec.Data.Framework.SqlCommand;

namespace PelnoDex.Domain.Entities.Operacao.OrdemServico
{
    /// <summary>
    /// Interação VO da tabela TbOpr_ServicoItem
    /// <para>Tabela de Itens do Servico</para>
    /// </summary>
    [Table(Name = "TbOpr_ServicoItem", Description = "Tabela de Itens de Serviço")]
    public class ServicoItemVO : PelnoDexEntity
    {

        /// <summary>
        /// Coluna cServicoItem da tabela TbOpr_ServicoItem
        /// <para>Código do Item do Servico</para>
        /// </summary>
        [IncrementalKey, Column(Name = "cServicoItem", Header = "Código", Description = "Código do Item do Servico")]
        public double? Id { get; set; }

        /// <summary>
        /// Assigns the key directly, with the same effect as setting Id; a null id leaves the item
        /// without a key value.
        /// </summary>
        public void SetId(double? id)
        {
            this.Id = id;
        }

        /// <summary>
        /// Coluna cAtendimento da tabela TbAtd_Atendimento
        /// <para>Código da Atendimento</para>
        /// </summary>
        [BelongsTo(Name = "cAtendimento", ForeignKey = "cAtendimento", Description = "Código da Atendimento", IsNullable = false, Lazy = true)]
        public AtendimentoVO Atendimento { get; set; }

        /// <summary>
        /// Coluna cServico da tabela TbDom_Servico
        /// <para>Código da Servico</para>
        /// </summary>
        [BelongsTo(Name = "cServico", ForeignKey = "cServico", Description = "Código da Servico", IsNullable = false, Lazy = true)]
        public ServicoVO Servico { get; set; }

        /// <summary>
        /// Coluna cPontoVenda da tabela TbAtd_PontoVenda
        /// <para>Código da Ponto de Venda</para>
        /// </summary>
        [BelongsTo(Name = "cPontoVenda", ForeignKey = "cPontoVenda", IsNullable = true)]
        public PontoVendaVO PontoVenda { get; set; }

        /// <summary>
        /// Coluna Descricao da tabela TbOpr_ServicoItem
        /// <para>Descrição do Produto</para>
        /// </summary>
        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição do Produto", IsNullable = false, Length = 200)]
        public string Descricao { get; set; }

        /// <summary>
        /// Preço Base de Atendimento
        /// </summary>
        [Column(Name = "PrecoVendaBase", Header = "Pr. Venda Base", Description = "Preço Base de Atendimento da Embalagem do Produto", Precision = 20, Scale = 4)]
        public decimal PrecoVendaBase { get; set; }

        /// <summary>
        /// Preço de Atendimento
        /// </summary>
        [Column(Name = "PrecoVenda", Header = "Pr. Venda", Description = "Preço de Atendimento da Embalagem do Produto", Precision = 20, Scale = 4)]
        public decimal PrecoVenda { get; set; }

        /// <summary>
        /// ValorUnitarioLiquido
        /// </summary>
        [Column(Name = "ValorUnitarioLiquido", Header = "ValorUnitarioLiquido", Precision = 20, Scale = 4)]
        public decimal ValorUnitarioLiquido { get; set; }

        /// <summary>
        /// ValorUnitarioBruto
        /// </summary>
        [Column(Name = "ValorUnitarioBruto", Header = "ValorUnitarioBruto", Precision = 20, Scale = 4)]
        public decimal ValorUnitarioBruto { get; set; }

        /// <summary>
        /// ValorTotalBruto
        /// </summary>
        [Column(Name = "ValorTotalBruto", Header = "ValorTotalBruto", Precision = 20, Scale = 2)]
        public decimal ValorTotalBruto { get; set; }

        /// <summary>
        /// ValorTotalLiquido
        /// </summary>
        [Column(Name = "ValorTotalLiquido", Header = "ValorTotalLiquido", Precision = 20, Scale = 2)]
        public decimal ValorTotalLiquido { get; set; }

        /// <summary>
        /// Valor do Desconto
        /// </summary>
        [Column(Name = "DescontoValorUnitario", Header = "Desconto Un.(R$)", Default = 0, Scale = 4)]
        public decimal DescontoValorUnitario { get; set; }


        /// <summary>
        /// Valor do Desconto
        /// </summary>
        [Column(Name = "DescontoValor", Header = "Desconto(R$)", Default = 0)]
        public decimal DescontoValor { get; set; }


        /// <summary>
        /// Valor do Desconto
        /// </summary>
        [Column(Name = "DescontoProdutoValor", Header = "Desconto Produto(R$)", Default = 0)]
        public decimal DescontoProdutoValor { get; set; }


        /// <summary>
        /// Percentual do Desconto
        /// </summary>
        [Column(Name = "DescontoProdutoPercentual", Header = "Desconto Produto(%)", Default = 0)]
        public decimal DescontoProdutoPercentual { get; set; }

        /// <summary>
        /// The app getter and the SQL Computed expression must add the same two columns, or values
        /// read from the database and values recalculated in memory will disagree. Example:
        /// DescontoValor 5 and DescontoProdutoValor 10 give 15 on both sides.
        /// </summary>
        [Column(Name = "DescontoValorTotal", Header = "Desconto Valor Total(R$)", IsComputed = true, IsAppComputed = true, Computed = "(DescontoValor + DescontoProdutoValor)")]
        public decimal DescontoValorTotal
        {
            get { return DescontoProdutoValor + DescontoValor; }
            // The empty setter lets code assign the property without effect, so the getter's sum
            // always wins over any assigned or loaded value.
            set { }
        }

        /// <summary>
        /// Although mapped as an ordinary column with default 0, the value is always derived from
        /// the two discount amounts over ValorTotalBruto. Anything written to it is dropped by the
        /// empty setter.
        /// </summary>
        [Column(Name = "DescontoPercentual", Header = "Desconto Total(%)", Default = 0)]
        public decimal DescontoPercentual
        {
            // Example: ValorTotalBruto 200, DescontoProdutoValor 10 and DescontoValor 20 give 30 *
            // 100 / 200 = 15.
            get
            {
                // Guards the division, so a zero or negative gross total yields 0 instead of
                // throwing DivideByZeroException or producing a negative base.
                if (ValorTotalBruto > 0)
                {
                    // Multiplying by 100 before dividing keeps decimal precision on small ratios.
                    // DescontoAdicionalValor is not part of this sum.
                    return (DescontoProdutoValor + DescontoValor) * 100 / ValorTotalBruto;
                }

                return 0;
            }
            // Setter ignored, so the stored percentage cannot drift from the recomputed one within
            // the object.
            set { }
        }

        /// <summary>
        /// Valor do Acréscimo
        /// </summary>
        [Column(Name = "AcrescimoValorUnitario", Header = "Acréscimo Un.(R$)", Default = 0, Scale = 4)]
        public decimal AcrescimoValorUnitario { get; set; }


        /// <summary>
        /// Valor do Acréscimo
        /// </summary>
        [Column(Name = "AcrescimoValor", Header = "Acréscimo(R$)", Default = 0)]
        public decimal AcrescimoValor { get; set; }


        /// <summary>
        /// Valor do Acréscimo
        /// </summary>
        [Column(Name = "AcrescimoProdutoValor", Header = "Acréscimo Produto(R$)", Default = 0)]
        public decimal AcrescimoProdutoValor { get; set; }


        /// <summary>
        /// Percentual do Acréscimo
        /// </summary>
        [Column(Name = "AcrescimoProdutoPercentual", Header = "Acréscimo Produto(%)", Default = 0)]
        public decimal AcrescimoProdutoPercentual { get; set; }

        /// <summary>
        /// Same pattern as the discount total. The app getter and the SQL Computed text must stay
        /// identical. Example: AcrescimoValor 3 plus AcrescimoProdutoValor 2 gives 5.
        /// </summary>
        [Column(Name = "AcrescimoValorTotal", Header = "Acréscimo Valor Total(R$)", IsComputed = true, IsAppComputed = true, Computed = "(AcrescimoValor + AcrescimoProdutoValor)")]
        public decimal AcrescimoValorTotal
        {
            // AcrescimoAdicionalValor is not included, so additional surcharges stay outside this
            // total and every value derived from it.
            get { return AcrescimoValor + AcrescimoProdutoValor; }
            set { }
        }

        /// <summary>
        /// Derived from the surcharge amounts over ValorTotalBruto, like DescontoPercentual.
        /// Example: gross 50 with 2.5 + 2.5 in surcharges gives 5 * 100 / 50 = 10.
        /// </summary>
        [Column(Name = "AcrescimoPercentual", Header = "Acréscimo(%)", Default = 0)]
        public decimal AcrescimoPercentual
        {
            get
            {
                // A zero or negative gross total returns 0 rather than dividing.
                if (ValorTotalBruto > 0)
                {
                    return (AcrescimoProdutoValor + AcrescimoValor) * 100 / ValorTotalBruto;
                }

                return 0;
            }
            set { }
        }
        /// <summary>
        /// Has no Column attribute, so it exists only in memory and spreads the total surcharge
        /// over the quantity.
        /// </summary>
        public decimal AcrescimoValorUnitarioTotal
        {
            get
            {
                // Only a positive total surcharge is divided. The quantity check avoids division
                // by zero, but a negative quantity still passes and gives a negative result.
                // Example: total 12 and quantity 4 give 3, while total 12 and quantity 0 give 0.
                if (AcrescimoValorTotal > 0 && Quantidade != 0)
                {
                    return AcrescimoValorTotal / Quantidade;
                }

                return 0;
            }
            set { }
        }

        /// <summary>
        /// Valor das Outras Despesas
        /// </summary>
        [Column(Name = "OutrasDespesasValorUnitario", Header = "Outras Despesas Un.(R$)", Default = 0, Scale = 4)]
        public decimal OutrasDespesasValorUnitario { get; set; }

        /// <summary>
        /// Valor das Outras Despesas
        /// </summary>
        [Column(Name = "OutrasDespesasValor", Header = "Outras Despesas(R$)", Default = 0)]
        public decimal OutrasDespesasValor { get; set; }

        /// <summary>
        /// Valor das Outras Despesas
        /// </summary>
        [Column(Name = "OutrasDespesasProdutoValor", Header = "Outras Despesas Produto(R$)", Default = 0)]
        public decimal OutrasDespesasProdutoValor { get; set; }

        /// <summary>
        /// Percentual das Outras Despesas 
        /// </summary>
        [Column(Name = "OutrasDespesasProdutoPercentual", Header = "Outras Despesas Produto(%)", Default = 0)]
        public decimal OutrasDespesasProdutoPercentual { get; set; }

        /// <summary>
        /// App getter and SQL Computed must add the same columns. Example: OutrasDespesasValor 7
        /// plus OutrasDespesasProdutoValor 3 gives 10.
        /// </summary>
        [Column(Name = "OutrasDespesasValorTotal", Header = "Outras Despesas Valor Total(R$)", IsComputed = true, IsAppComputed = true, Computed = "(OutrasDespesasValor + OutrasDespesasProdutoValor)")]
        public decimal OutrasDespesasValorTotal
        {
            get { return OutrasDespesasValor + OutrasDespesasProdutoValor; }
            set { }
        }

        /// <summary>
        /// Recomputed from the other-expense amounts over ValorTotalBruto. Assignments are dropped
        /// by the empty setter.
        /// </summary>
        [Column(Name = "OutrasDespesasPercentual", Header = "Outras Despesas(%)", Default = 0)]
        public decimal OutrasDespesasPercentual
        {
            get
            {
                // Same zero guard as the discount and surcharge percentages. Example: gross 100
                // with expenses 10 gives 10, and gross 0 gives 0.
                if (ValorTotalBruto > 0)
                {
                    return (OutrasDespesasProdutoValor + OutrasDespesasValor) * 100 / ValorTotalBruto;
                }

                return 0;
            }
            set { }
        }

        /// <summary>
        /// Valor do Imbutido
        /// </summary>
        [Column(Name = "ImbutidoValor", Header = "Imbutido(R$)", Default = 0)]
        public decimal ImbutidoValor { get; set; }

        /// <summary>
        /// Percentual do Imbutido
        /// </summary>
        [Column(Name = "ImbutidoPercentual", Header = "Imbutido(%)", Default = 0)]
        public decimal ImbutidoPercentual { get; set; }

        /// <summary>
        /// Valor do Imbutido
        /// </summary>
        [Column(Name = "ImbutidoProdutoValor", Header = "Imbutido Produto(R$)", Default = 0, Scale = 3)]
        public decimal ImbutidoProdutoValor { get; set; }

        /// <summary>
        /// Percentual do Imbutido
        /// </summary>
        [Column(Name = "ImbutidoProdutoPercentual", Header = "Imbutido Produto(%)", Default = 0, Scale = 3)]
        public decimal ImbutidoProdutoPercentual { get; set; }

        /// <summary>
        /// Unlike the other totals, this carries no Column attribute and no SQL expression, so it
        /// is computed in memory only. Example: ImbutidoValor 1.5 plus ImbutidoProdutoValor 0.25
        /// gives 1.75.
        /// </summary>
        public decimal ImbutidoValorTotal
        {
            get { return this.ImbutidoValor + this.ImbutidoProdutoValor; }
            set { }
        }

        /// <summary>
        /// Estado do ServicoItem
        /// </summary>
        [Index, Column(Name = "Estado", Header = "Estado", Default = 0)]
        public ServicoItemEstadoEnum Estado { get; set; }

        /// <summary>
        /// Quantidade de Embalagens do Produto
        /// </summary>
        [Column(Name = "Quantidade", Header = "Quantidade", Description = "Quantidade de Embalagens do Produto", Precision = 15, Scale = 4)]
        public decimal Quantidade { get; set; }

        /// <summary>
        /// Data Inclusão
        /// </summary>
        [Column(Name = "DataInclusao", Header = "Data Inclusão", Description = "Data / Hora Inclusão", IsNullable = true, IsOnlyDatePart = false)]
        public DateTime DataInclusao { get; set; }

        /// <summary>
        /// Comissao
        /// </summary>
        [Column(Name = "Comissao", Header = "Comissão", Default = 0)]
        public decimal Comissao { get; set; }

        /// <summary>
        /// CustoFuncionalPercentual
        /// </summary>
        [Column(Name = "CustoFuncionalPercentual", Header = "CustoFuncionalPercentual", Default = 0)]
        public decimal CustoFuncionalPercentual { get; set; }

        /// <summary>
        /// ComissaoPrecoPercentual
        /// </summary>
        [Column(Name = "ComissaoPrecoPercentual", Header = "ComissaoPrecoPercentual", Default = 0)]
        public decimal ComissaoPrecoPercentual { get; set; }

        /// <summary>
        /// Lucro Percentual
        /// </summary>
        [Column(Name = "LucroPercentual", Header = "Lucro(%)", Default = 0)]
        public decimal LucroPercentual { get; set; }

        /// <summary>
        /// Lucro Atacado Percentual
        /// </summary>
        [Column(Name = "LucroAtacadoPercentual", Header = "Lucro(%)", Default = 0)]
        public decimal LucroAtacadoPercentual { get; set; }

        /// <summary>
        /// CustoFuncionalValor
        /// </summary>
        [Column(Name = "CustoFuncionalValor", Header = "CustoFuncionalValor", Default = 0)]
        public decimal CustoFuncionalValor { get; set; }

        /// <summary>
        /// ComissaoPrecoValor
        /// </summary>
        [Column(Name = "ComissaoPrecoValor", Header = "ComissaoPrecoValor", Default = 0)]
        public decimal ComissaoPrecoValor { get; set; }

        /// <summary>
        /// Lucro do Produto
        /// </summary>
        [Column(Name = "LucroValor", Header = "Lucro(R$)", Default = 0)]
        public decimal LucroValor { get; set; }

        /// <summary>
        /// Coluna cCstIcms da tabela TbEFD_CstIcms
        /// <para>Código da CST ICMS</para>
        /// </summary>
        [BelongsTo(Name = "cCstIcms", ForeignKey = "cCstIcms", Description = "Código do CST ICMS", IsNullable = true)]
        public EfdCstIcmsVO CstIcms { get; set; }

        /// <summary>
        /// Base Cálculo Icms
        /// </summary>
        [Column(Name = "BaseCalculoIcms", Header = "BaseCalculoIcms", Default = 0)]
        public decimal BaseCalculoIcms { get; set; }

        /// <summary>
        /// Icms Percentual
        /// </summary>
        [Column(Name = "IcmsPercentual", Header = "IcmsPercentual", Default = 0)]
        public decimal IcmsPercentual { get; set; }

        /// <summary>
        /// Icms Valor
        /// </summary>
        [Column(Name = "IcmsValor", Header = "IcmsValor", Default = 0)]
        public decimal IcmsValor { get; set; }

        /// <summary>
        /// Percentual Redução Icms
        /// </summary>
        [Column(Name = "ReducaoIcmsPercentual", Header = "ReducaoIcmsPercentual", Default = 0)]
        public decimal ReducaoIcmsPercentual { get; set; }

        /// <summary>
        /// Valor Redução do Icms
        /// </summary>
        [Column(Name = "ValorReducaoIcms", Header = "ValorReducaoIcms", Default = 0)]
        public decimal ValorReducaoIcms { get; set; }

        /// <summary>
        /// Base Cálculo ICMS Retido ST
        /// </summary>
        [Column(Name = "BaseCalculoIcmsSt", Header = "BaseCalculoIcmsSt", Default = 0)]
        public decimal BaseCalculoIcmsSt { get; set; }

        /// <summary>
        /// Percentual da Redução de Base de Cálculo do ICMS ST
        /// </summary>
        [Column(Name = "ReducaoIcmsStPercentual", Header = "ReducaoIcmsStPercentual", Default = 0)]
        public decimal ReducaoIcmsStPercentual { get; set; }

        /// <summary>
        /// Alíquota do ICMS ST
        /// </summary>
        [Column(Name = "IcmsStPercentual", Header = "IcmsStPercentual", Default = 0)]
        public decimal IcmsStPercentual { get; set; }

        /// <summary>
        /// Valor do ICMS ST
        /// </summary>
        [Column(Name = "IcmsStValor", Header = "IcmsStValor", Default = 0)]
        public decimal IcmsStValor { get; set; }

        /// <summary>
        /// Modalidade Cobrança St
        /// </summary>
        [Column(Name = "ModalidadeSt", Header = "Modalidade Cobrança St Saida", Description = "Modalidade de Cobrança de Substituição Tributária Saída", Default = 0)]
        public ModalidadeSt ModalidadeSt { get; set; }

        /// <summary>
        /// MvaPercentual
        /// </summary>
        [Column(Name = "MvaPercentual", Header = "MvaPercentual", Default = 0)]
        public decimal MvaPercentual { get; set; }

        /// <summary>
        /// PautaValor
        /// </summary>
        [Column(Name = "PautaValor", Header = "PautaValor", Default = 0)]
        public decimal PautaValor { get; set; }

        /// <summary>
        /// Coluna cCstPis da tabela TbEFD_CstPis
        /// <para>Código da CST PIS</para>
        /// </summary>
        [BelongsTo(Name = "cCstPis", ForeignKey = "cCstPis", Description = "Código do CST PIS", IsNullable = true)]
        public EfdCstPisVO CstPis { get; set; }

        /// <summary>
        /// Base Calculo Pis
        /// </summary>
        [Column(Name = "BaseCalculoPis", Header = "BaseCalculoPis", Default = 0)]
        public decimal BaseCalculoPis { get; set; }

        /// <summary>
        /// Pis Percentual
        /// </summary>
        [Column(Name = "PisPercentual", Header = "PisPercentual", Default = 0)]
        public decimal PisPercentual { get; set; }

        /// <summary>
        /// Pis Valor
        /// </summary>
        [Column(Name = "PisValor", Header = "PisValor", Default = 0)]
        public decimal PisValor { get; set; }

        /// <summary>
        /// Coluna cCstCofins da tabela TbEFD_CstCofins
        /// <para>Código da CST Cofins</para>
        /// </summary>
        [BelongsTo(Name = "cCstCofins", ForeignKey = "cCstCofins", Description = "Código do CST COFINS", IsNullable = true)]
        public EfdCstCofinsVO CstCofins { get; set; }

        /// <summary>
        /// Base Calculo Cofins
        /// </summary>
        [Column(Name = "BaseCalculoCofins", Header = "BaseCalculoCofins", Default = 0)]
        public decimal BaseCalculoCofins { get; set; }

        /// <summary>
        /// Cofins Percentual
        /// </summary>
        [Column(Name = "CofinsPercentual", Header = "CofinsPercentual", Default = 0)]
        public decimal CofinsPercentual { get; set; }

        /// <summary>
        /// Cofins Valor
        /// </summary>
        [Column(Name = "CofinsValor", Header = "CofinsValor", Default = 0)]
        public decimal CofinsValor { get; set; }

        /// <summary>
        /// Coluna cCstIpi
        /// <para>Código da CST Ipi</para>
        /// </summary>
        [BelongsTo(Name = "cCstIpi", ForeignKey = "cCstIpi", Description = "Código do CST IPI", IsNullable = true)]
        public EfdCstIpiVO CstIpi { get; set; }

        /// <summary>
        /// Base Calc Ipi
        /// </summary>
        [Column(Name = "BaseCalculoIpi", Header = "BaseCalculoIpi", Default = 0)]
        public decimal BaseCalculoIpi { get; set; }

        /// <summary>
        /// Ipi Percentual
        /// </summary>
        [Column(Name = "IpiPercentual", Header = "IpiPercentual", Default = 0)]
        public decimal IpiPercentual { get; set; }

        /// <summary>
        /// Ipi Valor
        /// </summary>
        [Column(Name = "IpiValor", Header = "IpiValor", Default = 0)]
        public decimal IpiValor { get; set; }

        /// <summary>
        /// Vendedor 
        /// </summary>
        [BelongsTo(Name = "cVendedor", ForeignKey = "cVendedor", Description = "Código do Vendedor", IsNullable = true)]
        public VendedorVO Vendedor { get; set; }


        /// <summary>
        /// Id TbDom_TabelaPreco
        /// </summary>
        [Column(Name = "IdTabelaPreco", Header = "IdTabelaPreco", IsNullable = true)]
        public double? IdTabelaPreco { get; set; }

        /// <summary>
        /// Id AtendimentoItemOrigem 
        /// </summary>
        [Index, Column(Name = "IdAtendimentoItemOrigem", Header = "Atendimento Item Origem", Description = "Atendimento Item Origem", IsNullable = true)]
        public double? IdAtendimentoItemOrigem { get; set; }

        /// <summary>
        /// IsMobile
        /// </summary>
        [Index, Column(Name = "IsMobile", Header = "Mobile?", Description = "Mobile?", Default = false)]
        public bool IsMobile { get; set; }

        /// <summary>
        /// Observacao
        /// </summary>
        [Column(Name = "Observacao", Header = "Observação", IsNullable = true, Length = 1000)]
        public string Observacao { get; set; }

        /// <summary>
        /// JustificativaCancelamento
        /// </summary>
        [Column(Name = "JustificativaCancelamento", Header = "Justificativa Cancelamento", IsAppComputed = true, IsSubQuery = true, SubQueryFuncName = nameof(HasJustificativaCancelamentoQuery))]
        public double? JustificativaCancelamento { get; set; }

        /// <summary>
        /// Stored apart from AcrescimoValor and AcrescimoProdutoValor, so it does not enter
        /// AcrescimoValorTotal, AcrescimoPercentual or AcrescimoValorUnitarioTotal.
        /// </summary>
        [Column(Name = "AcrescimoAdicionalValor", Header = "Acréscimo Adicional(R$)", Default = 0)]
        public decimal AcrescimoAdicionalValor { get; set; }

        /// <summary>
        /// Stored apart from the other discount amounts, so it does not count in
        /// DescontoValorTotal, DescontoPercentual or the available-discount properties.
        /// </summary>
        [Column(Name = "DescontoAdicionalValor", Header = "Desconto Adicional(R$)", Default = 0)]
        public decimal DescontoAdicionalValor { get; set; }

        /// <summary>
        /// Indexed flag, default false. Nothing in this class sets it from the additional amounts,
        /// so callers must keep it consistent with them.
        /// </summary>
        [Index, Column(Name = "HasAdicional", Header = "Adicional?", Default = false)]
        public bool HasAdicional { get; set; }

        /// <summary>
        /// Optional link to a production operation. Null leaves the foreign key column empty, since
        /// IsNullable is true.
        /// </summary>
        [BelongsTo(Name = "cFichaTecnicaProducaoOperacao", ForeignKey = "cFichaTecnicaProducaoOperacao", IsNullable = true)]
        public FichaTecnicaProducaoOperacaoVO FichaTecnicaProducaoOperacao { get; set; }

        /// <summary>
        /// Indexed flag, default false. Like HasAdicional, it is not derived from
        /// FichaTecnicaProducaoOperacao here.
        /// </summary>
        [Index, Column(Name = "IsPCP", Header = "PCP?", Default = false)]
        public bool IsPCP { get; set; }

        /// <summary>
        ///  Desconto Máximo Disponível
        /// </summary>
        public decimal DescontoMaximoValor
        {
            // Has no Column attribute, so it is never persisted. Reading it dereferences Servico,
            // so Servico must be set or a NullReferenceException is thrown.
            get
            {
                // The percentage is divided by 100 first, then applied to the gross total.
                // Example: ValorTotalBruto 200 with a 10% service maximum gives 200 * 0.1 = 20.
                return this.ValorTotalBruto * (this.Servico.DescontoMaximoNaVendaPercentual / 100);
            }
        }

        /// <summary>
        ///  Desconto Valor Disponível
        /// </summary>
        public decimal DescontoValorDisponivel
        {
            get
            {
                // Returns 0 whenever the maximum is 0 or less, for example when gross is 0 or the
                // service allows no discount. Otherwise it can go negative. Example: maximum 20
                // with 15 already granted leaves 5, and with 25 granted gives -5.
                return this.DescontoMaximoValor > 0 ? this.DescontoMaximoValor - this.DescontoValorTotal : 0;
            }
        }

        /// <summary>
        ///  Desconto Percentual Disponível
        /// </summary>
        public decimal DescontoPercentualDisponivel
        {
            get
            {
                // Has no guard of its own. When ValorTotalBruto is 0, DescontoPercentual is 0, so
                // this returns the full service maximum while DescontoValorDisponivel returns 0.
                // Example: maximum 10% with 15% already granted gives -5.
                return this.Servico.DescontoMaximoNaVendaPercentual - this.DescontoPercentual;
            }
        }
        /// <summary>
        /// Query para determinar se tem JustificativaCancelamento
        /// </summary>
        /// <param name="fatherQuery">Query Pai</param>
        /// <returns>QueryCommand</returns>
        public QueryCommand HasJustificativaCancelamentoQuery(QueryCommand fatherQuery, string accessPathReference)
        {
            // Builds the subquery that fills JustificativaCancelamento. The attribute names this
            // method, and the framework passes in the outer query and the access path of this item
            // within it.
            try
            {
                // An empty instance used only to name the cancellation table's members inside the
                // expressions below. It carries no data.
                AtendimentoDesistenciaVO query = new AtendimentoDesistenciaVO();
                // Supplies the Id member that points the correlation at the parent query's item
                // key column.
                ServicoItemVO servicoItemVO = new ServicoItemVO();

                // Selects the cancellation record's own Id, so the column receives that record's
                // id and not the item's.
                QueryCommand q1 = QueryCommand.OfSub(query).Select(() => query.Id)
                    .Max(1);

                // Correlates the subquery: only cancellation rows whose ServicoItem id equals the
                // outer row's item Id, reached through accessPathReference, are considered.
                QueryCommand sub = q1.Where(DetachedCriteria.New(() => q1.EqProperty(query.ServicoItem, query.ServicoItem.Id, fatherQuery, accessPathReference, servicoItemVO.Id)));


                return sub;
            }
            catch
            {
                // Rethrows with the original stack trace, so failures while building the query
                // reach the caller unchanged.
                throw;
            }
        }
        /// <summary>
        /// Query para determinar se tem RateioComissao
        /// </summary>
        /// <param name="fatherQuery">Query Pai</param>
        /// <returns>QueryCommand</returns>
        public QueryCommand HasRateioComissaoQuery(QueryCommand fatherQuery, string accessPathReference)
        {
            // Builds the subquery that fills RateioComissao. It follows the same correlation
            // pattern as HasJustificativaCancelamentoQuery, but over the commission split rows.
            try
            {
                // An empty template instance used only so the expressions can name the split
                // table's members.
                ServicoItemComissaoRateioVO query = new ServicoItemComissaoRateioVO();
                ServicoItemVO servicoItemVO = new ServicoItemVO();

                // Unlike the cancellation query, this selects the split row's ServicoItem.Id. The
                // value is therefore the item's own id when a split row matches, and not the split
                // row's key.
                QueryCommand q1 = QueryCommand.OfSub(query).Select(() => query.ServicoItem.Id)
                    .Max(1);

                // Restricts split rows to those belonging to the outer query's item, matching
                // their ServicoItem id to the parent Id through accessPathReference.
                QueryCommand sub = q1.Where(DetachedCriteria.New(() => q1.EqProperty(query.ServicoItem, query.ServicoItem.Id, fatherQuery, accessPathReference, servicoItemVO.Id)));


                return sub;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Stored as given. No code here ties it to ValorBaseComissaoTotal or Quantidade, so
        /// callers keep the two consistent.
        /// </summary>
        [Column(Name = "ValorBaseComissaoUnitario", Header = "Valor Base Comissão Unitário", Default = 0)]
        public decimal ValorBaseComissaoUnitario { get; set; }

        /// <summary>
        /// Stored total commission base. It is not recomputed from the unit value in this class.
        /// </summary>
        [Column(Name = "ValorBaseComissaoTotal", Header = "Valor Base Comissão Total", Default = 0)]
        public decimal ValorBaseComissaoTotal { get; set; }

        /// <summary>
        /// Filled at query time by HasRateioComissaoQuery through SubQueryFuncName. Using nameof
        /// keeps the link valid if the method is renamed.
        /// </summary>
        [Column(Name = "RateioComissao", Header = "Rateio Comissão", IsAppComputed = true, IsSubQuery = true, SubQueryFuncName = nameof(HasRateioComissaoQuery))]
        public double? RateioComissao { get; set; }


        /// <summary>
        /// DefaultText
        /// </summary>
        public override string DefaultText
        {
            // Falls back to the base text only when Descricao is null. An empty description is
            // returned as is.
            get { return this.Descricao ?? base.DefaultText; }
        }

        /// <summary>
        /// DefaultTextExpressions
        /// </summary>
        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            // Returns a new list on each read, with Id first and Descricao second. Callers that
            // depend on that order must keep it.
            get
            {
                return (new Expression<Func<object>>[]
                {
                    () => this.Id,
                    () => this.Descricao
                }).ToList();
            }
        }
    }
}
