/*
 * Maps a stored table of monthly stock figures for one product in one company. Four properties
 * marked CompositeKeyPart form the key: the product and company links plus the integers Ano and
 * Mes, so the same product in the same company has a separate row for each month. Every movement
 * column is a decimal that declares Scale = 4 and Default = 0. Estoque is the only column also
 * marked Index.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;

namespace PelnoDex.Domain.Entities.Cadastro.Produto
{
    [Table(Name = "TbCad_ProdutoEstoqueMensal", Description = "View de Estoque Mensal de Produtos")]
    public class ProdutoEstoqueMensalVO : PelnoDexEntity 
    {
        [CompositeKeyPart]
        [BelongsTo(Name = "cProduto", ForeignKey = "cProduto")]
        public ProdutoVO Produto { get; set; }

        [CompositeKeyPart]
        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa")]
        public EmpresaVO Empresa { get; set; }

        /// <summary>
        /// Ano and Mes are plain ints, and this class applies no range check to either of them.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "Ano", Header = "Ano")]
        public int Ano { get; set; }

        [CompositeKeyPart]
        [Column(Name = "Mes", Header = "Mês")]
        public int Mes { get; set; }

        /// <summary>
        /// None of these decimals is nullable, so each starts at 0 in a new instance until a value
        /// is assigned or loaded.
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
      
        /// <summary>
        /// EstoqueInicial, EntradaEstoque and SaidasEstoque sit beside the document-based totals;
        /// this class computes nothing from any of them and only stores what the table holds.
        /// </summary>
        [Column(Name = "EstoqueInicial", Scale = 4, Default = 0)]
        public decimal EstoqueInicial { get; set; }

        [Column(Name = "EntradaEstoque", Scale = 4, Default = 0)]
        public decimal EntradaEstoque { get; set; }

        [Column(Name = "SaidasEstoque", Scale = 4, Default = 0)]
        public decimal SaidasEstoque { get; set; }

        [Column(Name = "CompraNaoFiscal", Scale = 4, Default = 0)]
        public decimal CompraNaoFiscal { get; set; }

        [Column(Name = "SaidaDiversa", Scale = 4, Default = 0)]
        public decimal SaidaDiversa { get; set; }

        [Column(Name = "VendaEstorno", Scale = 4, Default = 0)]
        public decimal VendaEstorno { get; set; }

        /// <summary>
        /// Entry and exit figures are kept as separate columns in pairs here (CondicionalSaida and
        /// CondicionalEntrada, DevolucaoEntradaNf and DevolucaoSaidaNf, FichaTecnicaEntrada and
        /// FichaTecnicaSaida), never as a single net value.
        /// </summary>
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
        /// Estoque is stored, not derived: no code in this class combines the columns above into
        /// it, and it is the only indexed column the class declares.
        /// </summary>
        [Index]
        [Column(Name = "Estoque", Scale = 4, Default = 0)]
        public decimal Estoque { get; set; }

        /// <summary>
        /// Reads through Produto, so a null Produto throws NullReferenceException here.
        /// </summary>
        public override string DefaultText => Produto.DefaultText;
        
        /// <summary>
        /// Returns a new two-item list on every read; the lambdas are expression trees, so Produto
        /// is only accessed when a consumer evaluates them.
        /// </summary>
        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                return new List<Expression<Func<object>>>
                {
                    () => Produto.Id,
                    () => Produto.Descricao,
                };
            }
        }
    }
}
