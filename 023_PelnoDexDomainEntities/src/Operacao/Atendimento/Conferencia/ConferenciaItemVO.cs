/*
 * Maps one line of a conference to TbOpr_ConferenciaItem, which compares an expected quantity of a
 * product package against the quantity registered. Each line has its own incremental Id. It points
 * to its ConferenciaVO through the cOperacao column and to the ProdutoEmbalagemVO being checked.
 * Both quantities are decimals with a column default of 0.
 */
using Veltatec.Data.Framework.Attributes;

using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Enums.Atendimento.Distribuidora;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Operacao.Atendimento.Conferencia
{
    /// <summary>
    /// Tabela de Itens da Conferência de Atendimento
    /// </summary>
    [Table(Name = "TbOpr_ConferenciaItem", Description = "Tabela de Itens da Conferência de Atendimento")]
    public class ConferenciaItemVO: PelnoDexEntity
    {
        #region Propriedades de Chave
        
        /// <summary>
        /// Código do Item da Conferência
        /// </summary>
        [Column(Name = "cConferenciaItem", Header = "Código", Description = "Código do Item da Conferência")]
        [IncrementalKey]
        public double? Id { get; protected set; }
        
        /// <summary>
        /// Código da Operação
        /// </summary>
        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao")]
        public ConferenciaVO Conferencia { get; set; }

        /// <summary>
        /// Código do Produto Embalagem
        /// </summary>
        [BelongsTo(Name = "cProdutoEmbalagem", ForeignKey = "cProdutoEmbalagem", Description = "Código do Produto Embalagem")]
        public ProdutoEmbalagemVO ProdutoEmbalagem { get; set; }
        
        
        #endregion
            
        /// <summary>
        /// Quantidade Esperada
        /// </summary>
        [Column(Name = "QuantidadeEsperada", Header = "Quantidade Esperada", Description = "Quantidade Esperada", Default = 0)]
        public decimal QuantidadeEsperada { get; set; }
        
        /// <summary>
        /// Quantidade Registrada
        /// </summary>
        [Column(Name = "QuantidadeRegistrada", Header = "Quantidade Registrada", Description = "Quantidade Registrada", Default = 0)]
        public decimal QuantidadeRegistrada { get; set; }
        
        /// <summary>
        /// The divergence flag is its own column, and this class never computes it from
        /// QuantidadeEsperada and QuantidadeRegistrada. It holds whatever value it is given, so it
        /// can disagree with the two quantities.
        /// </summary>
        [Column(Name = "IsDivergente", Header = "IsDivergente")]
        public bool IsDivergente { get; set; }

        #region Outros

        /// <summary>
        /// The product description is reached with null-conditional access through package and
        /// product, so a missing ProdutoEmbalagem or Produto passes null to GetDefaultTex rather
        /// than throwing. The line's Id is passed as well.
        /// </summary>
        public override string DefaultText => base.GetDefaultTex(this.ProdutoEmbalagem?.Produto?.Descricao, this.Id);

        #endregion
    }
}
