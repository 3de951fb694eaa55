using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.PostoCombustivel;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Operacao.PostoCombustivel
{
    /// <summary>
    /// Table that stores the LMC (Livro de Movimentação de Combustível) fuel tanks
    /// </summary>
    [Table(Name = "TbOpr_PostoCombustivelLmcTanque")]
    public class PostoCombustivelLmcTanqueVO : PelnoDexPersistableEntity
    {
        /// <summary>
        /// Gets or sets the associated fuel tank
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cPostoTanque", ForeignKey = "cPostoTanque", Description = "Posto Tanque")]
        public PostoCombustivelTanqueVO Tanque { get; set; }
        
        /// <summary>
        /// Gets or sets the associated product
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cProduto", ForeignKey = "cProduto", Description = "")]
        public PostoCombustivelLmcVO PostoCombustivelLmc { get; set; }

        /// <summary>
        /// Gets or sets the opening stock
        /// </summary>
        [Column(Name = "EstoqueAbertura", Header = "Estoque Abertura", Precision = 15, Scale = 3, IsNullable = true)]
        public decimal EstoqueAbertura { get; set; }

        /// <summary>
        /// Gets or sets the escritural stock
        /// </summary>
        [Column(Name = "EstoqueEscritural", Header = "Estoque Escritural", Precision = 15, Scale = 3, IsNullable = true)]
        public decimal EstoqueEscritural { get; set; }

        /// <summary>
        /// Gets or sets the closing stock
        /// </summary>
        [Column(Name = "EstoqueFechamento", Header = "Estoque Fechamento", Precision = 15, Scale = 3, IsNullable = true)]
        public decimal EstoqueFechamento { get; set; }

        /// <summary>
        /// Gets or sets the entry amount
        /// </summary>
        [Column(Name = "Entrada", Header = "Entrada", Precision = 15, Scale = 3, IsNullable = true)]
        public decimal Entrada { get; set; }

        /// <summary>
        /// Gets or sets the exit amount
        /// </summary>
        [Column(Name = "Saida", Header = "Saída", Precision = 15, Scale = 3, IsNullable = true)]
        public decimal Saida { get; set; }
        
        /// <summary>
        /// Gets or sets the loss amount
        /// </summary>
        [Column(Name = "Perca", Header = "Perca", Precision = 15, Scale = 3, IsNullable = true)]
        public decimal Perca { get; set; }
        
        /// <summary>
        /// Gets or sets the gain amount
        /// </summary>
        [Column(Name = "Ganho", Header = "Ganho", Precision = 15, Scale = 3, IsNullable = true)]
        public decimal Ganho { get; set; }
        
        /// <summary>
        /// Gets or sets the measurement ruler reading
        /// </summary>
        [Column(Name = "MedicaoRegua", Header = "Medição Regua", Precision = 15, Scale = 3, IsNullable = true)]

        public decimal MedicaoRegua { get; set; }

        #region Data Text

        /// <summary>
        /// Gets the default text expression
        /// </summary>
        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            // Lists the members that make up this row's default text, in display order: tank id
            // and description, then product, company and date reached through the parent LMC.
            get
            {
                // The lambdas capture this local, so each expression reads the values of this
                // instance when evaluated.
                var entity = this;

                // Every expression walks through Tanque or PostoCombustivelLmc, so both must be
                // loaded, and the LMC's Produto and Empresa as well, before these are evaluated.
                return new List<Expression<Func<object>>>()
                {
                    ()=>entity.Tanque.Id,
                    ()=>entity.Tanque.Descricao,
                    ()=>entity.PostoCombustivelLmc.Produto.Id,
                    ()=>entity.PostoCombustivelLmc.Produto.Descricao,
                    ()=>entity.PostoCombustivelLmc.Empresa.Id,
                    ()=>entity.PostoCombustivelLmc.DataInclusao
                };
            }
        }
        #endregion
    }
}
