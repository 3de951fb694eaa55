/*
 * Describes rows of the VwCad_ProdutoFornecedor view, built from its SQL resource. There is one
 * row per company, cPessoa number and product packaging. Each row carries a description, current
 * stock, a bought quantity, a net unit value and a last-note date as plain columns, and may also
 * point to the packaging's preference record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Newtonsoft.Json;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Contracts;
using Veltatec.Data.Framework.Attributes;

namespace PelnoDex.Domain.Entities.Cadastro.Produto;

[Table(Name = "VwCad_ProdutoFornecedor", Description = "View de Produtos por Forneceodr", IsView = true, Resource = "View.VwCad_ProdutoFornecedor.sql")]
public class ProdutoFornecedorVW : PelnoDexEntity
{
    #region Propriedades

    #region Chaves

    [CompositeKeyPart]
    [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa")]
    public EmpresaVO Empresa { get; set; }

    /// <summary>
    /// Pessoa is kept as the plain cPessoa number, not as a reference. No related entity is
    /// attached, and the display expressions show the number itself.
    /// </summary>
    [CompositeKeyPart]
    [Column(Name = "cPessoa")]
    public double Pessoa { get; set; }

    [CompositeKeyPart]
    [BelongsTo(Name = "cProdutoEmbalagem", ForeignKey = "cProdutoEmbalagem")]
    public ProdutoEmbalagemVO ProdutoEmbalagem { get; set; }
    /// <summary>
    /// IsNullable = true lets a row exist with no preference record. This reference is not part of
    /// the composite key, even though it sits in the Chaves region.
    /// </summary>
    [BelongsTo(Name = "cProdutoEmbalagemPreferencia", ForeignKey = "cProdutoEmbalagemPreferencia", IsNullable = true)]
    public ProdutoEmbalagemPreferenciaVO ProdutoEmbalagemPreferencia { get; set; }

    #endregion Chaves

    #region Campos

    [Column(Name = "Descricao")]
    public string Descricao { get; set; }

    [Column(Name = "EstoqueAtual")]
    public decimal EstoqueAtual { get; set; }

    [Column(Name = "QuantidadeComprada")]
    public decimal QuantidadeComprada { get; set; }

    [Column(Name = "ValorUnitarioLiquido")]
    public decimal ValorUnitarioLiquido { get; set; }

    [Column(Name = "DataUltimaNotaFornecedor")]
    public DateTime? DataUltimaNotaFornecedor { get; set; }

    #endregion Campos

    #endregion Propriedades

    #region Métodos

    /// <summary>
    /// There is no DefaultText override, so the text comes from the base class. These expressions
    /// list the supplier number before the description.
    /// </summary>
    public override IEnumerable<Expression<System.Func<object>>> DefaultTextExpressions => new Expression<System.Func<object>>[]
    {
        () => Pessoa,
        () => Descricao
    }.ToList();

    #endregion Métodos
}
