/*
 * Maps the fuel movement book header, one row per product, date and company, with those three
 * forming the composite key and up to 1000 characters of observations. PostoCombustivelLmcTanqueVO
 * rows point back to this entity and reuse its product, company and date in their own default
 * text.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Operacao.PostoCombustivel
{
    /// <summary>
    /// DataInclusao keeps only its date part, so a product and company entered at 08:00 and again
    /// at 17:00 on the same day map to the same key.
    /// </summary>
    [Table(Name = "TbOpr_PostoCombustivelLmc", Description = "Tabela do Livro de Movimentação de Combustível")]
    public class PostoCombustivelLmcVO : PelnoDexPersistableEntity
    {
        /// <summary>
        /// Gets or sets the associated product
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cProduto", ForeignKey = "cProduto", Description = "Produto")]
        public ProdutoVO Produto { get; set; }
        
        /// <summary>
        /// Gets or sets the inclusion date
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "DataInclusao", Header = "DataInclusao", IsOnlyDatePart = true)]
        public DateTime DataInclusao { get; set; }
        
        /// <summary>
        /// Gets or sets the associated company
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Empresa")]
        public EmpresaVO Empresa { get; set; }

        /// <summary>
        /// Gets or sets observations
        /// </summary>        
        [Column(Name = "Observacoes", Header = "Observações", Description = "Observações LMC", IsNullable = true, Length = 1000)]
        public string Observacoes { get; set; }

        #region Data Text

        /// <summary>
        /// Gets the default text expression
        /// </summary>
        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
                get
                {
                // The expressions capture this local, so Produto and Empresa must be set before
                // they are evaluated, or reading their Id or Descricao throws.
                var entity = this;
                
                return new List<Expression<Func<object>>>()
                {
                    ()=>entity.Produto.Id,
                    ()=>entity.Produto.Descricao,
                    ()=>entity.Empresa.Id,
                    ()=>entity.DataInclusao
                };
            }
        }
        #endregion
    }
}
