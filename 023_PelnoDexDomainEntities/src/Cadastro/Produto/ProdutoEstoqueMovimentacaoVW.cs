/*
 * Describes one row of a database view of product movements, flagged IsView with a Resource naming
 * its SQL script. Unlike the other stock classes above, it marks no property as CompositeKeyPart
 * and overrides neither DefaultText nor DefaultTextExpressions. Each row links to a product and a
 * packaging, and optionally to a company, client, seller, Cfop and user through BelongsTo. It
 * carries quantities both in the taxable unit and adjusted by packaging quantity.
 */
using System;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Domain.Contracts;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;

namespace PelnoDex.Domain.Entities.Cadastro.Produto
{
    [Table(Name = "VwCad_ProdutoEstoqueMovimentacao", Description = "View de Movimentação de Produtos", IsView = true, Resource = "View.VwCad_ProdutoEstoqueMovimentacao.sql")]
    public class ProdutoEstoqueMovimentacaoVW : PelnoDexEntity
    {
        /// <summary>
        /// Codigo is a nullable double, so a row can carry no code; CodigoTipo below is a
        /// non-nullable double that declares Default = 0.
        /// </summary>
        [Column(Name = "Codigo", Header = "Código")]
        public double? Codigo { get; set; }

        [Column(Name = "cTipo", Header = "cTipo", Default = 0)]
        public double CodigoTipo { get; set; }

        [Column(Name = "TipoDescricao", Header = "TipoDescricao")]
        public string TipoDescricao { get; set; }

        /// <summary>
        /// Of the first three links, only Empresa is declared IsNullable; Produto and
        /// ProdutoEmbalagem are declared without it.
        /// </summary>
        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", IsNullable = true)]
        public EmpresaVO Empresa { get; set; }

        [BelongsTo(Name = "cProduto", ForeignKey = "cProduto")]
        public ProdutoVO Produto { get; set; }

        [BelongsTo(Name = "cProdutoEmbalagem", ForeignKey = "cProdutoEmbalagem")]
        public ProdutoEmbalagemVO ProdutoEmbalagem { get; set; }

        [Column(Name = "UN", Header = "UN")]
        public string UN { get; set; }

        /// <summary>
        /// A nullable DateTime, so a row with no movement time holds null rather than
        /// DateTime.MinValue.
        /// </summary>
        [Column(Name = "DataHora", Header = "Data/Hora Última Movimentação", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataHora { get; set; }

        /// <summary>
        /// Per their Description texts, Entradas and Saidas count the taxable unit, while
        /// EntradasComercial and SaidasComercial take the packaging quantity into account; the view
        /// supplies all four and this class does no conversion between them.
        /// </summary>
        [Column(Name = "Entradas", Description = "Entrada da Unidade Tributável (tributável)")]
        public decimal Entradas { get; set; }

        [Column(Name = "Saidas", Description = "Saida da Unidade Tributável (tributável)")]
        public decimal Saidas { get; set; }

        [Column(Name = "QtdeEmbalagem")]
        public decimal QtdeEmbalagem { get; set; }

        [Column(Name = "EntradasComercial", Description = "Entrada levando em consideração a quantidade Embalagem (não tributável)")]
        public decimal EntradasComercial { get; set; }

        [Column(Name = "SaidasComercial", Description = "Saida levando em consideração a quantidade Embalagem (não tributável)")]
        public decimal SaidasComercial { get; set; }

        [Column(Name = "EstoqueFator")]
        public decimal EstoqueFator { get; set; }

        [Column(Name = "ValorUnitario")]
        public decimal ValorUnitario { get; set; }

        /// <summary>
        /// PessoaCliente and PessoaVendedor come from different columns, cPessoaCliente and
        /// cPessoaVendedor, but both point at the same cPessoa key, so one row can reference two
        /// different people or the same person twice.
        /// </summary>
        [BelongsTo(Name = "cPessoaCliente", ForeignKey = "cPessoa", IsNullable = true, Description = "Código da Pessoa Cliente")]
        public PessoaVO PessoaCliente { get; set; }

        [BelongsTo(Name = "cPessoaVendedor", ForeignKey = "cPessoa", IsNullable = true, Description = "Código da Pessoa Vendedor")]
        public PessoaVO PessoaVendedor { get; set; }

        /// <summary>
        /// Cfop and Usuario are declared IsNullable like the person links, so code that reads them
        /// must handle a null link.
        /// </summary>
        [BelongsTo(Name = "cCfop", ForeignKey = "cCfop", IsNullable = true, Description = "Código do CFOP")]
        public EfdCfopVO Cfop { get; set; }

        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario", IsNullable = true, Description = "Usuário")]
        public UsuarioVO Usuario { get; set; }
    }
}
