/*
 * Holds stock quantities for one product packaging in one company, keyed by the ProdutoEmbalagem
 * and Empresa pair. Each of its 27 quantity columns, from EntradasNFe to EstoqueAtual, has a twin
 * whose name adds Absoluto, giving 54 decimal columns. No member here computes one column from
 * another, so any relation between them, such as how EstoqueAtual relates to the movements, is not
 * kept by this class. ProdutoEstoqueVW inherits every column and both display members and only
 * swaps the Table attribute to read from a view.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;

namespace PelnoDex.Domain.Entities.Cadastro.Produto;

[Table(Name = "TbCad_ProdutoEstoque", Description = "View de Estoque de Produtos")]
public class ProdutoEstoqueVO : PelnoDexEntity, IProdutoEmbalagemContainerEntity
{
    #region Propriedades

    #region Referências

    /// <summary>
    /// This reference is marked Lazy = true, while the company reference below says Lazy = false.
    /// DefaultText reads through this packaging, so it must be set before DefaultText is called.
    /// </summary>
    [CompositeKeyPart]
    [BelongsTo(Name = "cProdutoEmbalagem", ForeignKey = "cProdutoEmbalagem", Description = "Código do Produto Embalagem", Lazy = true)]
    public ProdutoEmbalagemVO ProdutoEmbalagem { get; set; }

    /// <summary>
    /// The company and the packaging together form the composite key, so a row is identified only
    /// when both are set.
    /// </summary>
    [CompositeKeyPart]
    [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa", Lazy = false)]
    public EmpresaVO Empresa { get; set; }

    #endregion Referências

    #region Campos

    /// <summary>
    /// Scale = 4 keeps four decimal places, so a quantity such as 0.125 of a unit is kept whole.
    /// Every quantity column in this class has the same Scale = 4 and Default = 0.
    /// </summary>
    [Column(Name = "EntradasNFe", Scale = 4, Default = 0)]
    public decimal EntradasNFe { get; set; }

    [Column(Name = "EntradasPropriaNFe", Scale = 4, Default = 0)]
    public decimal EntradasPropriaNFe { get; set; }

    [Column(Name = "SaidasNFe", Scale = 4, Default = 0)]
    public decimal SaidasNFe { get; set; }

    [Column(Name = "SaidasECF", Scale = 4, Default = 0)]
    public decimal SaidasECF { get; set; }

    [Column(Name = "Vendas", Scale = 4, Default = 0)]
    public decimal Vendas { get; set; }

    [Column(Name = "EstoqueInicial", Scale = 4, Default = 0)]
    public decimal EstoqueInicial { get; set; }

    [Column(Name = "EntradaEstoque", Scale = 4, Default = 0)]
    public decimal EntradaEstoque { get; set; }

    [Column(Name = "SaidasEstoque", Scale = 4, Default = 0)]
    public decimal SaidasEstoque { get; set; }

    [Column(Name = "CompraNaoFiscal", Scale = 4, Default = 0)]
    public decimal CompraNaoFiscal { get; set; }

    [Column(Name = "Condicional", Scale = 4, Default = 0)]
    public decimal Condicional { get; set; }

    [Column(Name = "Estorno", Scale = 4, Default = 0)]
    public decimal Estorno { get; set; }

    [Column(Name = "SaidaDiversa", Scale = 4, Default = 0)]
    public decimal SaidaDiversa { get; set; }

    [Column(Name = "VendaEstorno", Scale = 4, Default = 0)]
    public decimal VendaEstorno { get; set; }

    [Column(Name = "CondicionalSaida", Scale = 4, Default = 0)]
    public decimal CondicionalSaida { get; set; }

    [Column(Name = "CondicionalEntrada", Scale = 4, Default = 0)]
    public decimal CondicionalEntrada { get; set; }

    [Column(Name = "EntregaFuturaFaturamento", Scale = 4, Default = 0)]
    public decimal EntregaFuturaFaturamento { get; set; }

    [Column(Name = "EntregaFuturaFaturamentoNota", Scale = 4, Default = 0)]
    public decimal EntregaFuturaFaturamentoNota { get; set; }

    [Column(Name = "EntregaFuturaRetirada", Scale = 4, Default = 0)]
    public decimal EntregaFuturaRetirada { get; set; }

    [Column(Name = "EntregaFuturaRetiradaNota", Scale = 4, Default = 0)]
    public decimal EntregaFuturaRetiradaNota { get; set; }

    [Column(Name = "DevolucaoEntradaNf", Scale = 4, Default = 0)]
    public decimal DevolucaoEntradaNf { get; set; }

    [Column(Name = "DevolucaoSaidaNf", Scale = 4, Default = 0)]
    public decimal DevolucaoSaidaNf { get; set; }

    [Column(Name = "FichaTecnicaEntrada", Scale = 4, Default = 0)]
    public decimal FichaTecnicaEntrada { get; set; }

    [Column(Name = "FichaTecnicaSaida", Scale = 4, Default = 0)]
    public decimal FichaTecnicaSaida { get; set; }

    [Column(Name = "VendasNF", Scale = 4, Default = 0)]
    public decimal VendasNF { get; set; }

    [Column(Name = "SaidasNFeManual", Scale = 4, Default = 0)]
    public decimal SaidasNFeManual { get; set; }

    [Column(Name = "EntradasNFeManual", Scale = 4, Default = 0)]
    public decimal EntradasNFeManual { get; set; }

    /// <summary>
    /// EstoqueAtual is a stored column like the movements before it. Nothing in this class sums the
    /// movements into it, so changing a movement here leaves EstoqueAtual as it was.
    /// </summary>
    [Column(Name = "EstoqueAtual", Scale = 4, Default = 0)]
    public decimal EstoqueAtual { get; set; }

    /// <summary>
    /// The Absoluto group starts here and repeats the 27 names above in the same order, each with
    /// the suffix. A new quantity column above needs its Absoluto twin here to keep the pairs
    /// aligned.
    /// </summary>
    [Column(Name = "EntradasNFeAbsoluto", Scale = 4, Default = 0)]
    public decimal EntradasNFeAbsoluto { get; set; }

    [Column(Name = "EntradasPropriaNFeAbsoluto", Scale = 4, Default = 0)]
    public decimal EntradasPropriaNFeAbsoluto { get; set; }

    [Column(Name = "SaidasNFeAbsoluto", Scale = 4, Default = 0)]
    public decimal SaidasNFeAbsoluto { get; set; }

    [Column(Name = "SaidasECFAbsoluto", Scale = 4, Default = 0)]
    public decimal SaidasECFAbsoluto { get; set; }
    
    [Column(Name = "VendasAbsoluto", Scale = 4, Default = 0)]
    public decimal VendasAbsoluto { get; set; }

    [Column(Name = "EstoqueInicialAbsoluto", Scale = 4, Default = 0)]
    public decimal EstoqueInicialAbsoluto { get; set; }

    [Column(Name = "EntradaEstoqueAbsoluto", Scale = 4, Default = 0)]
    public decimal EntradaEstoqueAbsoluto { get; set; }

    [Column(Name = "SaidasEstoqueAbsoluto", Scale = 4, Default = 0)]
    public decimal SaidasEstoqueAbsoluto { get; set; }

    [Column(Name = "CompraNaoFiscalAbsoluto", Scale = 4, Default = 0)]
    public decimal CompraNaoFiscalAbsoluto { get; set; }

    [Column(Name = "CondicionalAbsoluto", Scale = 4, Default = 0)]
    public decimal CondicionalAbsoluto { get; set; }

    [Column(Name = "EstornoAbsoluto", Scale = 4, Default = 0)]
    public decimal EstornoAbsoluto { get; set; }

    [Column(Name = "SaidaDiversaAbsoluto", Scale = 4, Default = 0)]
    public decimal SaidaDiversaAbsoluto { get; set; }

    [Column(Name = "VendaEstornoAbsoluto", Scale = 4, Default = 0)]
    public decimal VendaEstornoAbsoluto { get; set; }

    [Column(Name = "CondicionalSaidaAbsoluto", Scale = 4, Default = 0)]
    public decimal CondicionalSaidaAbsoluto { get; set; }

    [Column(Name = "CondicionalEntradaAbsoluto", Scale = 4, Default = 0)]
    public decimal CondicionalEntradaAbsoluto { get; set; }

    [Column(Name = "EntregaFuturaFaturamentoAbsoluto", Scale = 4, Default = 0)]
    public decimal EntregaFuturaFaturamentoAbsoluto { get; set; }

    [Column(Name = "EntregaFuturaFaturamentoNotaAbsoluto", Scale = 4, Default = 0)]
    public decimal EntregaFuturaFaturamentoNotaAbsoluto { get; set; }

    [Column(Name = "EntregaFuturaRetiradaAbsoluto", Scale = 4, Default = 0)]
    public decimal EntregaFuturaRetiradaAbsoluto { get; set; }

    [Column(Name = "EntregaFuturaRetiradaNotaAbsoluto", Scale = 4, Default = 0)]
    public decimal EntregaFuturaRetiradaNotaAbsoluto { get; set; }

    [Column(Name = "DevolucaoEntradaNfAbsoluto", Scale = 4, Default = 0)]
    public decimal DevolucaoEntradaNfAbsoluto { get; set; }

    [Column(Name = "DevolucaoSaidaNfAbsoluto", Scale = 4, Default = 0)]
    public decimal DevolucaoSaidaNfAbsoluto { get; set; }

    [Column(Name = "FichaTecnicaEntradaAbsoluto", Scale = 4, Default = 0)]
    public decimal FichaTecnicaEntradaAbsoluto { get; set; }

    [Column(Name = "FichaTecnicaSaidaAbsoluto", Scale = 4, Default = 0)]
    public decimal FichaTecnicaSaidaAbsoluto { get; set; }

    [Column(Name = "VendasNFAbsoluto", Scale = 4, Default = 0)]
    public decimal VendasNFAbsoluto { get; set; }

    [Column(Name = "SaidasNFeManualAbsoluto", Scale = 4, Default = 0)]
    public decimal SaidasNFeManualAbsoluto { get; set; }

    [Column(Name = "EntradasNFeManualAbsoluto", Scale = 4, Default = 0)]
    public decimal EntradasNFeManualAbsoluto { get; set; }

    /// <summary>
    /// EstoqueAtualAbsoluto closes the group, mirroring EstoqueAtual as the last plain column.
    /// </summary>
    [Column(Name = "EstoqueAtualAbsoluto", Scale = 4, Default = 0)]
    public decimal EstoqueAtualAbsoluto { get; set; }

    #endregion Campos

    #endregion Propriedades

    #region Métodos

    /// <summary>
    /// Delegates to the packaging's own DefaultText, so a stock row displays like its packaging.
    /// With ProdutoEmbalagem null this getter throws NullReferenceException instead of falling back
    /// to base.DefaultText.
    /// </summary>
    public override string DefaultText => ProdutoEmbalagem.DefaultText;

    /// <summary>
    /// Each read builds a new array of four lambdas and copies it into a List. The lambdas are
    /// expression trees, so building them dereferences nothing. The chain
    /// ProdutoEmbalagem.Produto.Marca.Descricao is read only when a consumer compiles and runs the
    /// tree, and then needs each link non-null.
    /// </summary>
    public override IEnumerable<Expression<System.Func<object>>> DefaultTextExpressions => new Expression<System.Func<object>>[]
    {
        () => ProdutoEmbalagem.Id,
        () => ProdutoEmbalagem.Descricao,
        () => ProdutoEmbalagem.ProdutoUnidade.Sigla,
        () => ProdutoEmbalagem.Produto.Marca.Descricao
    }.ToList();

    #endregion Métodos
}
