/*
 * Declares the persisted shape of a stock entry record. Attributes tie the class to table
 * TbOpr_EntradaEstoque and each property to a column or a referenced entity. The class adds no
 * behaviour beyond what PelnoDexEntity supplies.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Generic;
using System;

namespace PelnoDex.Domain.Entities.Operacao.Estoque
{
    [Table(Name = "TbOpr_EntradaEstoque", Description = "Tabela de Estoque Inicial de Produtos")]
    public class EntradaEstoqueVO : PelnoDexEntity
    {
        /// <summary>
        /// The setter is protected, so only this class or a subclass can assign the incremental
        /// key; other code can only read it.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cEntradaEstoque", Header = "Código")]
        public double? Id { get; protected set; }

        /// <summary>
        /// Company is flagged as part of a composite key together with the incremental Id.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa")]
        public EmpresaVO Empresa { get; set; }

        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao")]
        public OperacaoVO Operacao { get; set; }

        [BelongsTo(Name = "cProdutoEmbalagem", ForeignKey = "cProdutoEmbalagem", Description = "Código do Produto Embalagem")]
        public ProdutoEmbalagemVO ProdutoEmbalagem { get; set; }

        [Column(Name = "DataHora", Header = "Data/Hora", IsOnlyDatePart = false)]
        public DateTime DataHora { get; set; }

        /// <summary>
        /// Scale = 4 declares four decimal places for the quantity, so a value such as 1.2345 units
        /// fits.
        /// </summary>
        [Column(Name = "Quantidade", Header = "Quantidade", Scale = 4)]
        public decimal Quantidade { get; set; }

        [Column(Name = "Observacao", Header = "Observação", Length = 200, IsNullable = true)]
        public string Observacao { get; set; }


    }
}
