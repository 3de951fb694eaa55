using System;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Upload;

namespace PelnoDex.Domain.Entities.Cadastro.Produto
{
    /// <summary>
    /// View de Consulta de Produtos Veltatec Gourmet.
    /// </summary>
    [Table(Name = "VwCad_ProdutoConsultaGourmet", Description = "View de Consulta de Produtos Veltatec Gourmet", IsView = true, Resource = "View.VwCad_ProdutoConsultaGourmet.sql")]
    public class ProdutoConsultaGourmetVW : PelnoDexEntity
    {
        #region Propriedades
        /// <summary>
        /// Id Embalagem do Produto.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cProdutoEmbalagem", Header = "Código Embalagem", Description = "Código da Embalagem")]
        public Nullable<double> Id { get; set; }

        /// <summary>
        /// Id Empresa do Produto.
        /// </summary>
        [Column(Name = "cEmpresa", Header = "cEmpresa", Description = "Código da Empresa")]
        public double Empresa { get; set; }

        /// <summary>
        /// Id do Produto.
        /// </summary>
        [Column(Name = "cProduto", Header = "cProduto", Description = "Código do Produto")]
        public double Produto { get; set; }

        /// <summary>
        /// Id Categoria Carépio
        /// </summary>
        [Column(Name = "cProdutoAdicionalCategoria")]
        public double ProdutoAdicionalCategoria { get; set; }

        /// <summary>
        /// Descrição Embalagem do Produto.
        /// </summary>
        [Column(Name = "Descricao", Header = "Descrição Embalagem", Description = "Descrição Embalagem")]
        public string Descricao { get; set; }

        /// <summary>
        /// Preço dos Produtos.
        /// </summary>
        [Column(Name = "PrecoVenda", Header = "Preço de Venda", Description = "Preço de Venda")]
        public Double? PrecoVenda { get; set; }

        /// <summary>
        /// Estoque Atual dos Produtos.
        /// </summary>
        [Column(Name = "EstoqueAtual", Header = "Estoque Atual", Description = "Estoque Atual")]
        public Double? EstoqueAtual { get; set; }

        /// <summary>
        /// Unidade do Produto.
        /// </summary>
        [Column(Name = "Unidade", Header = "Unidade do Produto", Description = "Unidade do Produto")]
        public String Unidade { get; set; }

        /// <summary>
        /// This is an optional image file and is nullable, so a menu item can exist without an
        /// image. Check for null before reading Arquivo.
        /// </summary>
        [BelongsTo(Name = "cArquivo", ForeignKey = "cArquivo", IsNullable = true)]
        public ArquivoUploadVO Arquivo { get; set; }
        
        /// <summary>
        /// Produto permite Quantidade Fracionada na Venda?
        /// </summary>
        [Column(Name = "PermiteQtdFracionadaNaVenda", Header = "Quantidade Fracionada?", Description = "Produto permite Quantidade Fracionada na Venda?")]
        public bool PermiteQtdFracionadaNaVenda { get; set; }

        /// <summary>
        /// Id do Grupo do Produto.
        /// </summary>
        [Column(Name = "cProdutoGrupo", Header = "cProdutoGrupo", Description = "Código do Grupo")]
        public double Grupo { get; set; }

        #endregion
        /// <summary>
        /// The text is the packaging Descricao only. This view does not override
        /// DefaultTextExpressions, so any searching uses the inherited expressions rather than
        /// Descricao.
        /// </summary>
        public override string DefaultText { get { return this.Descricao; } }
    }
}
