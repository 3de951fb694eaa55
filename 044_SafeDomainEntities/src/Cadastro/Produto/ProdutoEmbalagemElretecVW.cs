/*
 * Maps rows of VwCad_ProdutoEmbalagemElretec, one per cProdutoEmbalagem, to entities. Each row
 * links a product code to a barcode, unit and quantity, a set of cost components and several
 * prices, plus scale, supplier and extra number fields. Its source name starts with Vw, but unlike
 * the other views here the Table attribute sets no IsView flag. The class only holds values and
 * computes no price from the cost fields.
 */
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Cadastro.Produto
{
  /// <summary>
  /// Caminho: Cadastro >> ProdutoEmbalagemElretecVW
  /// Tabela: VwCad_ProdutoEmbalagemElretec
  /// </summary>
  [Table(Name = "VwCad_ProdutoEmbalagemElretec", Description = "Tabela de Cadastro de Produtos")]
  public class ProdutoEmbalagemElretecVW : SafeEntity
  {
    /// <summary>
    /// The key is marked IncrementalKey but has a public setter, unlike the VO entities whose
    /// incremental ids have protected setters.
    /// </summary>
    [IncrementalKey, Column(Name = "cProdutoEmbalagem", Header = "Código", Description = "Código do Produto")]
    public double? Id { get; set; }
    [Column(Name = "cProduto")]
    public double Produto { get; set; }
    [Column(Name = "EAN")]
    public string EAN { get; set; }
    [Column(Name = "Descricao")]
    public string Descricao { get; set; }
    [Column(Name = "Unidade")]
    public string Unidade { get; set; }
    /// <summary>
    /// QtdeEmbalagem is a whole number (long), while QtdeMinimaPrecoAtacado further down is a
    /// decimal.
    /// </summary>
    [Column(Name = "QtdeEmbalagem")]
    public long QtdeEmbalagem { get; set; }
    [Column(Name = "PrecoCompra")]
    public decimal PrecoCompra { get; set; }
    /// <summary>
    /// RegraTributaria has a protected setter, so only this class or a subclass can assign it.
    /// </summary>
    [Column(Name = "cRegraTributaria", Header = "Código Regra Tributária", Description = "Código da Regra Tributária")]
    public double? RegraTributaria { get; protected set; }
    [Column(Name = "Outros", Header = "Outros")]
    public decimal Outros { get; set; }
    [Column(Name = "Frete", Header = "Frete")]
    public decimal Frete { get; set; }
    [Column(Name = "Descontos", Header = "Descontos")]
    public decimal Descontos { get; set; }
    [Column(Name = "CustoFuncionamento", Header = "CustoFuncionamento")]
    public decimal CustoFuncionamento { get; set; }
    [Column(Name = "Comissao", Header = "Comissao")]
    public decimal Comissao { get; set; }
    [Column(Name = "Lucro", Header = "Lucro")]
    public decimal Lucro { get; set; }
    [Column(Name = "PrecoCusto", Header = "PrecoCusto")]
    public decimal PrecoCusto { get; set; }
    [Column(Name = "PrecoVenda", Header = "PrecoVenda")]
    public decimal PrecoVenda { get; set; }
    [Column(Name = "PrecoVista", Header = "PrecoVista")]
    public decimal PrecoVista { get; set; }
    [Column(Name = "PrecoAtacado", Header = "PrecoAtacado")]
    public decimal PrecoAtacado { get; set; }
    [Column(Name = "QtdeMinimaPrecoAtacado", Header = "QtdeMinimaPrecoAtacado")]
    public decimal QtdeMinimaPrecoAtacado { get; set; }
    [Column(Name = "Balanca", Header = "Balanca")]
    public bool Balanca { get; set; }
    /// <summary>
    /// ValidadeBalanca and Fornecedor are non-nullable doubles, so an unset value reads as 0.
    /// </summary>
    [Column(Name = "ValidadeBalanca")]
    public double ValidadeBalanca { get; set; }
    [Column(Name = "Fornecedor")]
    public double Fornecedor { get; set; }
    /// <summary>
    /// Numero through Numero4 are five separate string columns; nothing in this class ties them
    /// together.
    /// </summary>
    [Column(Name = "Numero")]
    public string Numero { get; set; }
    [Column(Name = "Numero1")]
    public string Numero1 { get; set; }
    [Column(Name = "Numero2")]
    public string Numero2 { get; set; }
    [Column(Name = "Numero3")]
    public string Numero3 { get; set; }
    [Column(Name = "Numero4")]
    public string Numero4 { get; set; }
    [Column(Name = "RefFornecedor")]
    public string RefFornecedor { get; set; }
  }
}
