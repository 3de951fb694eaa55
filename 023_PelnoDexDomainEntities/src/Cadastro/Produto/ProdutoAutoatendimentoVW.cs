using System.Linq.Expressions;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Cadastro.Produto
{
    /// <summary>
    /// View de Cadastro de Produtos - Autoatendimento.
    /// </summary>
    [Table(Name = "VwCad_ProdutoAutotendimento", Description = "Tabela de Cadastro de Produtos - Autoatendimento", IsView = true, Resource = "View.VwCad_ProdutoAutotendimento.sql")]
    public class ProdutoAutoatendimentoVW : PelnoDexEntity
    {
        #region Propriedades
        /// <summary>
        /// Id do Produto.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "cProduto")]
        public double Id { get; set; }

        /// <summary>
        /// Id da Empresa do Produto.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "cEmpresa")]
        public double EmpresaId { get; set; }

        /// <summary>
        /// Id da Tabela de Preço do Produto.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "cTabelaPreco")]
        public double TabelaPrecoId { get; set; }

        /// <summary>
        /// Ean do Produto.
        /// </summary>
        [Column(Name = "Ean")]
        public string Ean { get; set; }

        /// <summary>
        /// Nome do Produto.
        /// </summary>
        [Column(Name = "Descricao")]
        public string Descricao { get; set; }

        /// <summary>
        /// Unidade do Produto.
        /// </summary>
        [Column(Name = "Unidade")]
        public string Unidade { get; set; }

        /// <summary>
        /// Id do Grupo do Produto.
        /// </summary>
        [Column(Name = "cProdutoGrupo")]
        public double ProdutoGrupoId { get; set; }

        /// <summary>
        /// Quantidade da Embalagem do Produto.
        /// </summary>
        [Column(Name = "QuantidadeEmbalagem")]
        public decimal QuantidadeEmbalagem { get; set; }

        /// <summary>
        /// Preco de Venda do Produto.
        /// </summary>
        [Column(Name = "PrecoVenda")]
        public decimal PrecoVenda { get; set; }

        /// <summary>
        /// Preco de Atacado do Produto.
        /// </summary>
        [Column(Name = "PrecoAtacado")]
        public decimal PrecoAtacado { get; set; }

        /// <summary>
        /// Quantidade de Atacado do Produto.
        /// </summary>
        [Column(Name = "QuantidadeAtacado")]
        public double QuantidadeAtacado { get; set; }

        /// <summary>
        /// Produto é Fracionado?
        /// </summary>
        [Column(Name = "IsFracionado")]
        public bool IsFracionado { get; set; }

        /// <summary>
        /// Produto é Kit?
        /// </summary>
        [Column(Name = "IsKit")]
        public bool IsKit { get; set; }

        /// <summary>
        /// Emoji do Produto.
        /// </summary>
        [Column(Name = "Emoji")]
        public string Emoji { get; set; }

        /// <summary>
        /// Codigo da Balança do Produto.
        /// </summary>
        [Column(Name = "CodigoBalanca")]
        public string CodigoBalanca { get; set; }

        /// <summary>
        /// Produto é Pesavel?
        /// </summary>
        [Column(Name = "IsPesavel")]
        public bool IsPesavel { get; set; }
        #endregion

    }
}
