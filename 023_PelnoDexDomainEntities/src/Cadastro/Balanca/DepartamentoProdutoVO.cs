/*
 * Maps the per-department settings of one product package to TbCad_DepartamentoProduto. A row is
 * identified by the pair of department and ProdutoEmbalagemVO rather than by its own counter. It
 * adds an indexed scale code, a number of validity days, a per-unit flag and five optional recipe
 * lines. No DefaultText override exists here, so display text comes from PelnoDexEntity.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using System;

namespace PelnoDex.Domain.Entities.Cadastro.Balanca
{
    [Table(
        Name = "TbCad_DepartamentoProduto",
        Description = "Tabela de Produtos por Departamento"
    )]
    public class DepartamentoProdutoVO : PelnoDexEntity
    {
        #region Propriedades

        /// <summary>
        /// Departamento and ProdutoEmbalagem are both CompositeKeyPart. A given department and
        /// package pair therefore forms one key, and the same package may still appear under other
        /// departments.
        /// </summary>
        [CompositeKeyPart()]
        [BelongsTo(
             Name = "cDepartamento",
             ForeignKey = "cDepartamento"
        )]
        public DepartamentoVO Departamento { get; set; }

        [CompositeKeyPart()]
        [BelongsTo(
            Name = "cProdutoEmbalagem",
            ForeignKey = "cProdutoEmbalagem"
        )]
        public ProdutoEmbalagemVO ProdutoEmbalagem { get; set; }

        /// <summary>
        /// The scale code is indexed and nullable, and it is kept as text rather than a number
        /// type.
        /// </summary>
        [Index()]
        [Column(
            Name = "CodigoBalanca",
            Header = "Código Balança",
            IsNullable = true
        )]
        public String CodigoBalanca { get; set; }

        /// <summary>
        /// DiasValidade is an Int32 that defaults to 0 when unset.
        /// </summary>
        [Column(
            Name = "DiasValidade",
            Header = "Dias de Validade",
            Default = 0
        )]
        public Int32 DiasValidade { get; set; }

        [Column(
            Name = "IsProdutoPorUnidade",
            Header = "Produto por Unidade?",
            Default = false
        )]
        public Boolean IsProdutoPorUnidade { get; set; }

        /// <summary>
        /// Each of the five recipe lines is a separate nullable column of at most 50 characters.
        /// Longer text has to be split across the lines in order.
        /// </summary>
        [Column(
           Name = "LinhaReceita1",
            Header = "Linha Receita 1",
            Length = 50,
            IsNullable = true
        )]
        public String LinhaReceita1 { get; set; }

        [Column(
            Name = "LinhaReceita2",
            Header = "Linha Receita 2",
            Length = 50,
            IsNullable = true
        )]
        public String LinhaReceita2 { get; set; }

        [Column(
            Name = "LinhaReceita3",
            Header = "Linha Receita 3",
            Length = 50,
            IsNullable = true
        )]
        public String LinhaReceita3 { get; set; }

        [Column(
            Name = "LinhaReceita4",
            Header = "Linha Receita 4",
            Length = 50,
            IsNullable = true
        )]
        public String LinhaReceita4 { get; set; }

        [Column(
            Name = "LinhaReceita5",
            Header = "Linha Receita 5",
            Length = 50,
            IsNullable = true
        )]
        public String LinhaReceita5 { get; set; }

        #endregion
    }
}
